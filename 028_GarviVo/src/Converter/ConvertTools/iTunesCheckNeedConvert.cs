/*
 * Decides whether a media file must be transcoded before import, using two extension lists built
 * once per instance. Init asks CommonTools for the device-supported list and the convertible list
 * for the given node, each as a ';'-separated string, and splits them into arrays. NeedConvert
 * checks the supported list before the convertible one, so an extension found in both lists counts
 * as importable and is not converted.
 */
using System;
using System.Linq;
using System.IO;
using GarviVo.CommonEnum;
using ToolsHelper.Tool;
using ToolsHelper.SysLog;
using GarviVo.Converter.MediaEntity;

namespace GarviVo.Converter.ConvertTools
{
    public class iTunesCheckNeedConvert
    {
        private Nodes _nodes;
        public Nodes Nodes { get { return _nodes; } }
        private string[] _deviceSupprtExt;
        private string[] _supportConvertExt;

        public string[] DeviceSupprtExt
        {
            get
            {
                return _deviceSupprtExt;
            }
        }

        public string[] SupportConvertExt
        {
            get
            {
                return _supportConvertExt;
            }
        }
        public iTunesCheckNeedConvert(Nodes nodes, bool supportVideo, bool supportAudio)
        {
            _nodes = nodes;
            Init(supportVideo, supportAudio);
        }
        /// <summary>
        /// If either returned string is null or empty, the matching array keeps its previous value,
        /// which is null on the first call; a null array makes its matching check return false.
        /// </summary>
        public void Init(bool supportVideo, bool supportAudio)
        {
            string S = CommonTools.GetSupportFile(_nodes.ToString(), out supportVideo, out supportAudio, true, false);
            if (!string.IsNullOrEmpty(S))
            {
                _deviceSupprtExt = S.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

            }

            string s = CommonTools.GetConvertFile(_nodes.ToString());
            if (!string.IsNullOrEmpty(s))
            {
                _supportConvertExt = s.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            }
        }

        /// <summary>
        /// The outcome depends on the order of the checks: a missing file gives false, a file with
        /// no extension gives true, a supported extension gives false, a convertible one gives
        /// true, and any other extension gives false.
        /// </summary>
        public bool NeedConvert(string path)
        {
            if (!File.Exists(path))
            {
                return false;
            }
            string extension = Path.GetExtension(path);
            if (!string.IsNullOrEmpty(extension))
            {
                if (CheckIsSupportImportFile(extension))
                {
                    return false;
                }
                if (CheckIsConvertFile(extension))
                {
                    return true;
                }

            }
            else
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 是否是可转换的文件
        /// </summary>
        /// <param name="extension"></param>
        /// <returns></returns>
        private bool CheckIsConvertFile(string extension)
        {
            bool flag = false;
            string fileExt = extension.ToLower();
            if (!string.IsNullOrEmpty(fileExt) && SupportConvertExt != null)
            {
                // Each entry is stripped of '*' and trimmed before the comparison, so the entry
                // "*.mp4" becomes ".mp4" and matches the extension of "clip.MP4" once that has
                // been lowered to ".mp4".
                flag = SupportConvertExt.ToList().Where(e => (e.Replace('*', ' ').Trim()) == fileExt).ToList().Count > 0 ? true : false;
            }
            return flag;
        }
        private bool CheckIsSupportImportFile(string extension)
        {
            string fileExt = "";
            bool flag = false;
            fileExt = extension.ToLower();
            if (!string.IsNullOrEmpty(fileExt) && DeviceSupprtExt != null)
            {
                try
                {
                    flag = DeviceSupprtExt.ToList().Where(e => (e.Replace('*', ' ').Trim()) == fileExt).ToList().Count > 0 ? true : false;
                }
                catch
                {
                    flag = false;
                }
            }
            return flag;
        }
    }
}
