/*
 * Base for converters that map export data between device-side and PC-side models. Each subclass
 * turns a list of mixed objects into objects for the other side.
 */
using System.Collections.Generic;
using GarviVo.Parsers.Information.Model;

namespace Service.Export.ExportService.Android.DataConvert
{
  abstract class ConvertBase
  {
    abstract internal List<object> ConvertToExportToPCModel(List<object> list);

    abstract internal List<object> ConvertToExportToDeviceModel(List<object> list);

    /// <summary>
    /// Returns the first name that is neither null nor empty, or "" when there is none. For
    /// example, ("", null, "Home") gives "Home".
    /// </summary>
    protected string GetAvailableName(params string[] names)
    {
      string name = "";
      foreach (string wammerName in names)
      {
        if (!Utilities.Extensions.StringExtension.IsNullOrEmpty(wammerName))
        {
          name = wammerName;
          break;
        }
      }
      return name;
    }
  }
}
