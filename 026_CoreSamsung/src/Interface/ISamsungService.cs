/*
 * Contract for obtaining a firmware package: look up candidate ROMs for a region and version,
 * check that a base version matches, download a chosen ROM into a directory and verify the
 * archive. Progress arrives per step with two counts, lookup failures come through ErrorEvent, and
 * Stop cancels work in progress.
 */
using System;
using System.Collections.Generic;
using Core.Samsung.Enums;
using Core.Samsung.Model;
using Core.Tracing;
using Core.Tracing.Enum;

namespace Core.Samsung.Interface
{
    public interface ISamsungService
    {
        //获取ROM信息
        List<RomInfo> GetRomInfo(string region,string version, ref RomInfo webExistRomInfo);

        //对比当前ROM是否适合Debranding
        bool CheckVersionAvailable(string region, ref RomInfo version, ref RomInfo webExistRomInfo);

        //下载ROM
        string StartDownload(EventCategory TrackingEventCategory,string version, string romPath);

        string StartDownload(EventCategory TrackingEventCategory, RomInfo samsungRomModel, string romPath);

        string GetRomPath(string romDir, RomInfo samsungRomModel);

        bool CheckRomCompleteness(string romPath);

        void Stop();

        event Action<PrepareRomStep, long, long> ProgressEvent;
        event Action<RomGetError> ErrorEvent;
    }
}
