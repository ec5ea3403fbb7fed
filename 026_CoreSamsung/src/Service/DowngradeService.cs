using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Text;
using Core.Samsung.Model;
using Newtonsoft.Json.Linq;

namespace Core.Samsung.Service
{
    /// <summary>
    /// Looks a phone's firmware up in the firmware list of its model (SamsungHosts.RomListUrl).
    /// </summary>
    public class DowngradeService
    {
        /// <summary>
        /// The builds of the PDA's model in the region (the region of the build with that PDA when
        /// region is empty), newest first, the one with that PDA marked CurrentRom. When the region
        /// holds none, the list is empty and webExistRomInfo gets the model's newest build, if the
        /// model has any. The model is read from the PDA: "G960FXXU1ARCC" is "SM-G960F".
        /// Throws when the list can't be read.
        /// </summary>
        public List<RomInfo> GetRomInfos(string region, string version, ref RomInfo webExistRomInfo)
        {
            var result = new List<RomInfo>();
            if (string.IsNullOrEmpty(version) || version.Length <= 8)
            {
                return result;
            }
            string model = "SM-" + version.Substring(0, version.Length - 8);
            List<RomInfo> roms = ReadRomList(model).OrderByDescending(p => p.BuildTime).ToList();
            var current = roms.FirstOrDefault(p => p.PDA.Equals(version, StringComparison.OrdinalIgnoreCase)
                && (string.IsNullOrEmpty(region) || p.Region.Equals(region, StringComparison.OrdinalIgnoreCase)));
            if (string.IsNullOrEmpty(region))
            {
                region = current?.Region;
            }
            if (!string.IsNullOrEmpty(region))
            {
                result = roms.Where(p => p.Region.Equals(region, StringComparison.OrdinalIgnoreCase)).ToList();
            }
            if (current != null)
            {
                current.CurrentRom = true;
            }
            if (result.Count == 0 && roms.Count > 0)
            {
                webExistRomInfo = roms.First();
            }
            Trace.TraceInformation("rom list of " + model + ": " + roms.Count + ", in region <" + region + ">: " + result.Count);
            return result;
        }

        private static List<RomInfo> ReadRomList(string model)
        {
            string json;
            try
            {
                using (var client = new WebClient { Encoding = Encoding.UTF8 })
                {
                    json = client.DownloadString(SamsungHosts.RomListUrl.TrimEnd('/') + "/" + Uri.EscapeDataString(model) + ".json");
                }
            }
            catch (WebException ex) when ((ex.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.NotFound)
            {
                // The site knows no firmware of this model.
                return new List<RomInfo>();
            }
            return JArray.Parse(json).Select(p => new RomInfo
            {
                PhoneName = (string)p["PhoneName"],
                Model = (string)p["Model"] ?? model,
                Region = (string)p["Region"] ?? "",
                PDA = (string)p["PDA"] ?? "",
                CSC = (string)p["CSC"],
                ModemCP = (string)p["ModemCP"],
                OSVersion = ParseVersion((string)p["OSVersion"]),
                ChangeList = (string)p["ChangeList"],
                BuildTime = (DateTime?)p["BuildTime"] ?? DateTime.MinValue,
            }).ToList();
        }

        /// <summary>
        /// "12" is read as 12.0; no or bad text gives null.
        /// </summary>
        private static Version ParseVersion(string text)
        {
            Version version;
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            return Version.TryParse(text.Contains(".") ? text : text + ".0", out version) ? version : null;
        }
    }
}
