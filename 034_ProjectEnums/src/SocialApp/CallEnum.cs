namespace Project.Enums.SocialApp
{
    /// <summary>
    /// Kinds of calls in a call history.
    /// </summary>
    public enum CallEnum
    {
        Unknown,
        AaudioOutgoing,
        Aincoming,
        Amissed,
        Incoming,
        Incoming_call_declined,
        IncomingCall,
        IncomingMissed,
        IncomingSimultaneousCall,
        iTunes_Alert,
        Missed,
        MissedCall,
        No_phone,
        Outgoing,
        Outgoing_call_declined,
        OutgoingCall,
        OutgoingSimultaneousCall,
        RejectedCall,
        UnKown,
        Video,
        Voice_Mail,
        VvideoIncoming,
        VvideoMissed,
        VvideoOutgoing
    }
}
