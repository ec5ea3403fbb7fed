/*
 * Carries the finished job's result record to OnEncodeFinished handlers.
 */
using System;

namespace GarviVo.Converter.FFMPEGEncoderAsync
{
    public class EncodeFinishedEventArgs : EventArgs
    {
        public EncodedMedia EncodedMediaInfo { get; set; }
    }
}
