/*
 * Delegate signatures for encoding progress and completion events, each taking a sender and typed
 * event args.
 */
using System;


namespace GarviVo.Converter.FFMPEGEncoderAsync
{
    public delegate void EncodeProgressEventHandler(object sender, EncodeProgressEventArgs e);
    public delegate void EncodeFinishedEventHandler(object sender, EncodeFinishedEventArgs e);
}
