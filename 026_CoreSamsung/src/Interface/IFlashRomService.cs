/*
 * Contract for flashing a ROM onto a device: extract an archive, start flashing with repair and
 * optional erase flags, stop, and report connection, stepwise progress and completion through
 * events.
 */
using System;
using Core.Samsung.Model;

namespace Core.Samsung.Interface
{
    public interface IFlashRomService
    {
        void StartFlash(string path, bool repair,bool erase=false);
        string ExtractRom(string zipPath);
        event Action<string,bool> DeviceConnectEvent;
        event Action<FlashStep, double, double> ProgressEvent;
        event Action<bool> CompleteEvent;

        void Stop();
        void Init();
    }
}
