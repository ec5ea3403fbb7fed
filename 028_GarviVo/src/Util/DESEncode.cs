using System;

namespace GarviVo.Util
{
    /// <summary>
    /// Stands in for the decoder of the values the settings file keeps encrypted: they stay
    /// encoded here, so decrypting always fails and the callers take the value as absent.
    /// </summary>
    internal static class DESEncode
    {
        public static string DesDecrypt(string value)
        {
            throw new NotSupportedException("encrypted settings values are not decoded");
        }
    }
}
