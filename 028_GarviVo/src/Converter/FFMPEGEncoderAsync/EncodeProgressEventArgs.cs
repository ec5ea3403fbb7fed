using System;

namespace GarviVo.Converter.FFMPEGEncoderAsync
{
    /// <summary>
    /// CurrDateTime and TotalDateTime are whole seconds. Percentage is on a 0–100 scale.
    /// </summary>
    public class EncodeProgressEventArgs : EventArgs
    {
        public string RawOutputLine
        {
            get;
            set;
        }

        public short FPS { get; set; }

        public string MediaName { get; set; }

        public long CurrDateTime { get; set; }

        public long TotalDateTime { get; set; }

        public short Percentage { get; set; }

        /// <summary>
        /// How many frames have been processed
        /// </summary>
        public long CurrentFrame { get; set; }

        /// <summary>
        /// How many frames in all
        /// </summary>
        public long TotalFrames { get; set; }
        
        public EncodeProgressEventArgs()
        { }
    }
}
