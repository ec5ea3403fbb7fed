/*
 * Maps a USB vendor ID, taken from a device identifier string, to a brand name. The lookup table
 * is filled once, when the lazily created single instance is built. The static GetBrand goes
 * through Instance, so the first call pays for construction.
 */
using Core.Json;
using System.Collections.Generic;

namespace Core.Connection.Android.Utilities
{
    internal class AndroidBrandTool
    {
        #region Constructor
        /// <summary>
        /// Guards first creation in Instance with the usual double-checked test.
        /// </summary>
        private static object _lockInit = new object();

        private static AndroidBrandTool _instance;
        /// <summary>
        /// Keys are four lowercase hex digits, matching the lowercasing GetBrand applies to its
        /// input; values are display names, returned as stored.
        /// </summary>
        private Dictionary<string, string> brands;

        private AndroidBrandTool()
        {
            InitBrand();
        }

        public static AndroidBrandTool Instance
        {
            get
            {
                if (null == _instance)
                {
                    lock (_lockInit)
                    {
                        if (null == _instance)
                        {
                            _instance = new AndroidBrandTool();
                        }
                    }
                }

                return _instance;
            }
        } 
        #endregion // Constructor
        #region Method

        /// <summary>
        /// Dictionary.Add throws on a repeated key, which would make the constructor, and so
        /// Instance, fail. A new entry needs a key not already present, written in lowercase, or
        /// GetBrand will never match it.
        /// </summary>
        private void InitBrand()
        {
            brands = new Dictionary<string, string>();
            brands.Add("0489", "Foxconn");
            brands.Add("1782", "Ivvi");    
            brands.Add("04c5", "Fujitsu");
            brands.Add("201e", "Haier");   
            brands.Add("2116", "KT Tech"); 
            brands.Add("0482", "Kyocera"); 
            brands.Add("1d4d", "Pegatron"); 
            brands.Add("0471", "Philips");
            brands.Add("04da", "PMC-Sierra");
            brands.Add("1f53", "SK Telesys");
            brands.Add("04dd", "Sharp");   
            brands.Add("054c", "Sony");    
            brands.Add("2340", "Teleepoch");          
            brands.Add("0930", "Toshiba");
            brands.Add("9bb5", "ViVo");
            brands.Add("29a9", "Smartisan");
            brands.Add("0502", "ACER");
            brands.Add("1f3a", "ALLWINNER");
            brands.Add("1b8e", "AMLOGIC");
            brands.Add("0b05", "ASUS");
            brands.Add("413c", "Dell Streak 7");
            brands.Add("091e", "GARMIN_ASUS");
            brands.Add("271d", "GIONEE");
            brands.Add("18d1", "GOOGLE");
            brands.Add("109b", "HISENSE");
            brands.Add("0bb4", "HTC");
            brands.Add("12d1", "HUAWEI");
            brands.Add("24e3", "K_TOUCH");
            brands.Add("17ef", "LENOVO");
            brands.Add("2006", "LENOVOMOBILE");
            brands.Add("1004", "LG");
            brands.Add("25e3", "LUMIGON");
            brands.Add("22b8", "MOTOROLA");
            brands.Add("0e8d", "MediaTek");
            brands.Add("0409", "NEC");
            brands.Add("0955", "NVIDIA");
            brands.Add("22d9", "OPPO");
            brands.Add("2d95", "vivo");
            brands.Add("2257", "OTGV");
            brands.Add("10a9", "PANTECH");
            brands.Add("05c6", "QUALCOMM");
            brands.Add("2207", "ROCKCHIP");
            brands.Add("04e8", "SAMSUNG");
            brands.Add("0fce", "SONY_ERICSSON");
            brands.Add("2717", "XIAOMI");
            brands.Add("0a9d", "Xiaomi");
            brands.Add("2916", "YOTADEVICES");
            brands.Add("1ebf", "YULONG_COOLPAD");
            brands.Add("19d2", "ZTE");
            brands.Add("2a45", "MeiZu");
            brands.Add("2a70", "OnePlus");
            brands.Add("2ae5", "Fairphone");
            brands.Add("2b0e", "LeShi");
            brands.Add("29d5", "DOOV");
            brands.Add("2b4c", "ZUK");
            brands.Add("0fca", "BlackBerry(Priv)");
            brands.Add("2c73", "360N4");
            brands.Add("2e04", "Nokia");
            brands.Add("2e17", "PH");
            brands.Add("339b", "Honor");
        }

        /// <summary>
        /// Takes the segment after the first underscore, lowercases it and looks it up; input
        /// without an underscore, or a segment not in the table, gives an empty string. Example:
        /// PREFIX_ABCD looks up abcd, which is absent, so the result is empty. Only the second
        /// segment is used, so A_B_C looks up B. A null vid throws.
        /// </summary>
        public static string GetBrand(string vid)
        {
            if (vid.Contains("_"))
            {
                string key = vid.Split('_')[1];
                if (Instance.brands.ContainsKey(key.ToLower()))
                {
                    return Instance.brands[key.ToLower()];
                }
            }

            return string.Empty;
        }
        #endregion // Method
    }
}
