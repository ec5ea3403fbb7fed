namespace SqliteDAO.Model
{
  /// <summary>
  /// Values after Unkonw count up implicitly from 1, so inserting or reordering members changes
  /// every later code.
  /// </summary>
  public enum CallingFlags {
    Unkonw = 0,
    MissedCall,
    IncomingCall,
    OutgoingCall,
    CanceledCall,
    MissedFaceTime,
    IncomingFaceTime,
    OutgoingFaceTime,
    CanceledFacetime,
    // The same kinds under the names the export code reads.
    MISSED = MissedCall,
    INCOMING = IncomingCall,
    OUTGOING = OutgoingCall,
    REJECTED = CanceledCall,
  }
}
