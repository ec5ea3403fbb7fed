namespace GarviVo.Parsers.Information.Interface
{
    /// <summary>
    /// The device-side voicemail reader that InformationFactory.CreateVoiceMail builds.
    /// </summary>
    public interface IVoiceMail : IVoiceMailBase
    {
    }
}
