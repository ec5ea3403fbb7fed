using System;

namespace Core.MobileBackup
{
    /// <summary>
    /// Every message overload writes plain text to standard output with no level prefix, so
    /// information, warnings and errors look alike in the output.
    /// </summary>
    internal static class Log
    {
        #region 方法

        #region 调试信息

        /// <summary>
        /// 输出调试信息
        /// </summary>
        /// <param name="msg">日志消息</param>
        public static void WriteInfomation(string msg)
        {
            WriteDebug(msg);
        }

        /// <summary>
        /// 输出常规信息
        /// </summary>
        /// <param name="ex">异常</param>
        public static void WriteInfomation(Exception ex)
        {
        }

        #endregion

        #region 警示

        /// <summary>
        /// 输出警示信息
        /// </summary>
        /// <param name="msg">日志消息</param>
        public static void WriteWarning(string msg)
        {
            WriteDebug(msg);
        }

        /// <summary>
        /// 输出警示信息
        /// </summary>
        /// <param name="ex">异常</param>
        public static void WriteWarning(Exception ex)
        {
        }

        #endregion

        #region 错误

        /// <summary>
        /// 输出错误信息
        /// </summary>
        /// <param name="msg">日志消息</param>
        public static void WriteError(string msg)
        {
            WriteDebug(msg);
        }

        /// <summary>
        /// 输出错误信息
        /// </summary>
        /// <param name="ex">异常</param>
        public static void WriteError(Exception ex)
        {
        }

        #endregion

        private static void WriteDebug(string msg)
        {
            Console.WriteLine(msg);
        }

        #endregion
    }
}
