/*
 * A Safari history contract whose query takes a bool named fromDababase.
 */
using System.Collections.Generic;
using GarviVo.Parsers.Information.Model;

namespace GarviVo.Parsers.Information.Interface
{
    public interface ISafariHistoryBase
    {
        List<SafariHistory> QuerySafariHistory(bool fromDababase);
    }
}
