using System.Collections.Generic;
using GarviVo.Parsers.Information.Model;

namespace GarviVo.Parsers.Information.Interface
{
    /// <summary>
    /// The voicemail query every voicemail reader supplies.
    /// </summary>
    public interface IVoiceMailBase
    {
        List<VoiceMail> QueryVoicemail();
    }
}
