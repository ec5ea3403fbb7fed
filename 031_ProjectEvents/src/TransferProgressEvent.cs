/*
 * Holds only delegate types, which define the callback shapes for Google login results, an Android
 * login URL, per-file transfer, completion, progress and errors.
 */
using Core.Google.AndroidBackup;
using Core.Google.Data.Models.user;
using Prism.Events;

namespace Project.Events
{
    /// <summary>
    /// 迁移进度处理
    /// </summary>
    public static class TransferProgressEvent
    {
        /// <summary>
        /// 登录google相关
        /// </summary>
        public delegate void LoginGoogleResultHandle(bool msg, CloudLoginInfoModel cloudLoginInfoModel);

        public delegate void LoginGoogleAndroidResultHandle(bool msg, GoogleMobileService googleMobileService);

        public delegate void LoginGoogleAndroidTwoAuthHandle(string url);

        /// <summary>
        /// Returns a bool to its caller and receives a page index, a flag that marks the last page,
        /// and the path of each file.
        /// </summary>
        public delegate bool TransferSignleFile(int pageIndex, bool lastPage, string filePath);

        public delegate void TransferCompleteHandle(bool msg);

        /// <summary>
        /// 传输进度值
        /// </summary>
        public delegate void TransferProgressValueHandle(string msg, double progress);

        /// <summary>
        /// 传输错误
        /// </summary>
        public delegate void TransferErrorHandle(string fileName, string msg);
    }
}
