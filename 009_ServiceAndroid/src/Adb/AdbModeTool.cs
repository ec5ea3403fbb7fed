/*
 * Runs adb commands for the device id taken from AndroidConnect.Instance, each through a new
 * cmd.exe process in ExecuteCmd. Every public method quotes that id with QuoteArg first, and
 * getbrand and getversion read a fixed line of the captured console text.
 */
using Service.Android.Adb.Enums;
using Service.Android.Connection;
using System;
using System.Diagnostics;
using System.Linq;

namespace Service.Android.Adb
{
    public class AdbModeTool
    {

        public bool reboot(DeviceType deviceType)
        {
            // The enum name is lowercased, so RECOVERY becomes "reboot recovery"; the console
            // output is ignored and true is returned once cmd.exe has exited.
            ExecuteCmd(string.Format("adb.exe -s {0} reboot {1}", QuoteArg(AndroidConnect.Instance.GetDeviceId), deviceType.ToString().ToLower()));
            return true;
        }

        /// <summary>
        /// 获取Android品牌
        /// </summary>
        /// <returns></returns>
        public string getbrand()
        {
            var result = ExecuteCmd(string.Format("adb.exe -s {0} shell getprop ro.product.brand", QuoteArg(AndroidConnect.Instance.GetDeviceId)));
            Trace.TraceInformation("get device brand result: <" + result + ">");
            // Index 4 counts lines of the whole cmd.exe session output, not only the adb reply;
            // output with fewer than five lines throws IndexOutOfRangeException.
            return result.Split('\n')[4].Trim();
        }

        /// <summary>
        /// 把参数放进引号，去掉引号和换行，防止命令注入
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string QuoteArg(string value)
        {
            // Null becomes an empty quoted string; a value such as a"b followed by a newline comes
            // back as "ab" in quotes.
            string text = (value ?? string.Empty).Replace("\"", string.Empty).Replace("\r", string.Empty).Replace("\n", string.Empty);
            return "\"" + text + "\"";
        }

        private string ExecuteCmd(string cmd)
        {
            Process p = new Process();
            p.StartInfo.FileName = "cmd.exe";
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.RedirectStandardInput = true;//接受来自调用程序的输入信息  
            p.StartInfo.RedirectStandardOutput = true;//由调用程序获取输出信息  
            p.StartInfo.RedirectStandardError = true;//重定向标准错误输出  
            p.StartInfo.CreateNoWindow = true;//不显示程序窗口  
            p.Start();//启动程序 
            // Appending &exit makes cmd.exe quit after the command, so ReadToEnd below reaches end
            // of stream instead of blocking.
            p.StandardInput.WriteLine(cmd + "&exit");
            p.StandardInput.AutoFlush = true;
            //获取cmd窗口的输出信息 
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();//等待程序执行完退出进程 
            p.Close();
            return output;
        }

        /// <summary>
        /// 获取Android系统版本
        /// </summary>
        /// <returns></returns>
        public int getversion()
        {

            string[] result = ExecuteCmd(string.Format("adb -s {0} shell getprop ro.build.version.release", QuoteArg(AndroidConnect.Instance.GetDeviceId))).Split('\n');
            string res = "0";
            // Only the major version is kept: "8.1.0" splits to "8", while "9" is just trimmed;
            // double.Parse and the int cast then give 8 or 9.
            if(result[4].Contains(".")){
                res = result[4].Split('.')[0];
            }
            else
            {
                res = result[4].Trim();
            }
            return (int)double.Parse(res);
        }
    }
}
