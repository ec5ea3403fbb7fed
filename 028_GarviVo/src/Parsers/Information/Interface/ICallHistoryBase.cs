/*
 * A call history contract whose single query takes an iOS version string.
 */
using System.Collections.Generic;
using GarviVo.Parsers.Information.Model;

namespace GarviVo.Parsers.Information.Interface
{
    public interface ICallHistoryBase
    {
        List<CallHistory> QueryCallHistory(string iosVersion);
    }
}
