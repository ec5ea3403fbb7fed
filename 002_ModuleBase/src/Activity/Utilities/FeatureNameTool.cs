using Module.Base.Activity.Enum;
using Resource.Utilities;
using System.Diagnostics;
using Utilities.Extensions;

namespace Module.Base.Activity.Utilities
{
    /// <summary>
    /// 权限名称工具类
    /// </summary>
    public static class FeatureNameTool
    {
        /// <summary>
        /// 获取 权限名称
        /// </summary>
        /// <param name="featureCode"></param>
        /// <param name="istoolkit"></param>
        /// <returns></returns>
        public static string GetName(string featureCode, FeatureEnun feateue, ref bool istoolkit)
        {
            // Stays empty when the code is unknown or when feateue is none of the three handled
            // values, so callers get "" in those cases.
            string name = "";
            // istoolkit is assigned on every path: false for a single feature code, true for any
            // other feateue, even one that yields no name.
            if (feateue == FeatureEnun.feature)
            {
                istoolkit = false;
                // Codes 35-001 to 35-008 must stay in step with GetModelFromCode and
                // ExpiredProductModel.OnGet; a new code needs an entry in all three.
                if (featureCode == "35-001")
                {
                    name = ResourceManager.GetResourceValue("ModuleEntry_Remove_Title");
                }
                else if (featureCode == "35-002")
                {
                    name = ResourceManager.GetResourceValue("ModuleEntry_Repair_Title");
                }
                else if (featureCode == "35-003")
                {
                    name = ResourceManager.GetResourceValue("ModuleEntry_Bypass_Title");
                }
                else if (featureCode == "35-004")
                {
                    name = ResourceManager.GetResourceValue("ModuleEntry_Recover_Title");
                }
                else if (featureCode == "35-005")
                {
                    name = ResourceManager.GetResourceValue("ModuleEntry_Extract_Title");
                }
                else if (featureCode == "35-006")
                {
                    name = ResourceManager.GetResourceValue("ModuleEntry_Reinstall_Title");
                }
                else if (featureCode == "35-007")
                {
                    name = ResourceManager.GetResourceValue("ModuleEntry_Clean_Title");
                }
                else if (featureCode == "35-008")
                {
                    name = ResourceManager.GetResourceValue("ModuleEntry_DataManager_Title");
                }
                else
                {
                    // An unknown code only logs a warning and then returns an empty string; it
                    // never throws.
                    Trace.TraceWarning("Not exist featureCode.");
                }
            }
            else
            {
                istoolkit = true;
                if (feateue == FeatureEnun.fullToolkit)
                {
                    name = ResourceManager.GetResourceValue("DroidKip_35_All");
                }
                else if (feateue == FeatureEnun.Toolkit)
                {
                    name = ResourceManager.GetResourceValue("DroidKip_35");
                }
            }
            // When no branch assigned a name, the result is the empty string.
            if (name == "")
            {
                return "";
            }
            return name;
        }

        /// <summary>
        /// 根据FeatureCode获取功能名称
        /// </summary>
        /// <param name="featureCode"></param>
        /// <returns></returns>
        public static FunctionModel GetModelFromCode(string featureCode)
        {
            FunctionModel model = FunctionModel.None;
            // Null and any code outside the eight known ones both give FunctionModel.None.
            if (featureCode == null)
                return FunctionModel.None;
            switch (featureCode)
            {
                case "35-001":
                    model = FunctionModel.Remove_FRP_Lock;
                    break;
                case "35-002":
                    model = FunctionModel.Repair_System_Problem;
                    break;
                case "35-003":
                    model = FunctionModel.Bypass_FRP_Lock;
                    break;
                case "35-004":
                    model = FunctionModel.Recover_Lost_Data;
                    break;
                case "35-005":
                    model = FunctionModel.Extract_Importtant_Data;
                    break;
                case "35-006":
                    model = FunctionModel.Upgrade_OS;
                    break;
                case "35-007":
                    model = FunctionModel.Clear_System_Cache;
                    break;
                case "35-008":
                    model = FunctionModel.Manage_Device_Data;
                    break;

            }

            return model;
        }
  
        /// <summary>
        /// 剩余权限数量
        /// </summary>
        /// <param name="deviceMax"></param>
        /// <param name="computerMax"></param>
        /// <param name="deviceUsed"></param>
        /// <param name="computerUsed"></param>
        /// <returns></returns>
        public static string GetStatus(int deviceMax, int computerMax, int deviceUsed, int computerUsed)
        {
            // A maximum of -1 means no limit. When both are unlimited, one text with no counts is
            // shown.
            if (deviceMax == -1 && computerMax == -1)
            {
                return ResourceManager.GetResourceValue("DroidKit_User_AvaliableCount_UnLimit");
            }
            if (deviceMax == -1)
            {
                // Only the computer limit applies. Used counts of 0 and 1 pick the singular key,
                // and 2 or more the plural. computerUsed 2 with computerMax 5 formats the plural
                // text with (2, 5).
                if (computerUsed > 1)
                {
                    return ResourceManager.GetResourceValue("DroidKit_User_AvaliableComputers").Format(computerUsed, computerMax);
                }
                return ResourceManager.GetResourceValue("DroidKit_User_AvaliableComputer").Format(computerUsed, computerMax);
            }
            else if (computerMax == -1)
            {
                if (deviceUsed > 1)
                {
                    return ResourceManager.GetResourceValue("DroidKit_User_AvaliableDevices").Format(deviceUsed, deviceMax);
                }
                return ResourceManager.GetResourceValue("DroidKit_User_AvaliableDevice").Format(deviceUsed, deviceMax);
            }
            else
            {
                // Both limits apply. Each part picks singular or plural on its own, and the two
                // are joined with " | ", giving "device text | computer text".
                string dk_AD = string.Empty;
                string dk_Ac = string.Empty;
                if (deviceUsed > 1)
                {
                    dk_AD = ResourceManager.GetResourceValue("DroidKit_User_AvaliableDevices").Format(deviceUsed, deviceMax);
                }
                else
                {
                    dk_AD = ResourceManager.GetResourceValue("DroidKit_User_AvaliableDevice").Format(deviceUsed, deviceMax);
                }

                if (computerUsed > 1)
                {
                    dk_Ac = ResourceManager.GetResourceValue("DroidKit_User_AvaliableComputers").Format(computerUsed, computerMax);
                }
                else
                {
                    dk_Ac = ResourceManager.GetResourceValue("DroidKit_User_AvaliableComputer").Format(computerUsed, computerMax);
                }
                return dk_AD + " | " + dk_Ac;
            }
        }

        /// <summary>
        /// 获取剩余使用次数
        /// 用来显示Pop
        /// </summary>
        /// <param name="usedCount"></param>
        /// <returns></returns>
        public static string GetReminTimes(int usedCount)
        {
            // The free allowance is a fixed 3 uses. usedCount 1 gives remcount 2, and the plural
            // text is formatted with (2, 3).
            var remcount = 3 - usedCount;
            // With no uses yet, a separate text without numbers is shown.
            if (remcount == 3)
            {
                return ResourceManager.GetResourceValue("3_Useing_Time");
            }
            // 1 and 0 remaining both take the singular key.
            if (remcount == 1 || remcount == 0)
            {
                return ResourceManager.GetResourceValue("Remaining_Time").Format(remcount, 3);
            }
            else if (remcount > 1)
            {
                return ResourceManager.GetResourceValue("Remaining_Times").Format(remcount, 3);
            }
            // Reached only when usedCount exceeds 3 and remcount goes negative. A negative
            // usedCount gives remcount above 3 and takes the plural branch instead.
            return "--";
        }

        /// <summary>
        /// 剩余多少次
        /// </summary>
        /// <param name="usedCount"></param>
        /// <returns></returns>
        public static string GetReminCounts(int usedCount)
        {
            // Negative counts are clamped to 0. Only the key choice depends on the count: 0 and 1
            // get the singular template, 2 and above the plural one. The caller formats the
            // returned template with the count and its total.
            int rem = System.Math.Max(0, usedCount);
            string code = "--";
            if (rem <= 1)
            {
                code = "TimeLeft_Tip";
            }
            else
            {
                code = "TimesLeft_Tip";
            }
            return ResourceManager.GetResourceValue(code);
        }

    }

}
