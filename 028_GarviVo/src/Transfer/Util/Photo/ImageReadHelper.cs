/*
 * Loads an image file fully into memory and decodes it with GDI+, so the returned Image depends on
 * an in-memory stream rather than on the file. Files above a size threshold are copied in 1 MiB
 * chunks into a growing MemoryStream, and smaller ones are read into one array. A null result
 * means the path was empty, the file was missing, or decoding failed.
 */
using System;
using System.Drawing;
using System.IO;

namespace GarviVo.Transfer.Util.Photo
{
    /// <summary>
    /// 图片读取辅助类
    /// </summary>
    public static class ImageReadHelper
    {
        #region 读取文件的方法
        /// <summary>
        /// 读取文件
        /// </summary>
        /// <param name="ImagePath">文件的路径</param>
        /// <returns>图片对象</returns>
        public static Image GetOriginalImageObject(string ImagePath)
        {
            // Returns null without opening anything when the path is null or empty or the file
            // does not exist.
            Image CutImage = null;
            if (string.IsNullOrEmpty(ImagePath))
            {
                return CutImage;
            }
            if (!System.IO.File.Exists(ImagePath))
            {
                return CutImage;
            }
            // Only read access is asked for, so a read-only file opens normally; errors here are
            // outside the try and go straight to the caller. FileShare.ReadWrite lets other
            // handles stay open.
            FileStream fs = new FileStream(ImagePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            if (fs != null)
            {
                try
                {
                    if (fs.Length > 3670182)
                    {
                        int BufferLength = 1048576;
                        MemoryStream ImageStream = new MemoryStream();
                        while (fs.Position != fs.Length)
                        {
                            byte[] buffer = new byte[BufferLength];
                            fs.Seek(Convert.ToInt32(fs.Position), SeekOrigin.Begin);
                            fs.Read(buffer, 0, buffer.Length);
                            ImageStream.Seek(Convert.ToInt32(ImageStream.Position), SeekOrigin.Begin);
                            ImageStream.Write(buffer, 0, buffer.Length);
                            buffer = null;
                        }
                        fs.Close();
                        if (ImageStream != null && ImageStream.Length > 0)
                        {
                            try
                            {
                                ImageStream.Seek(0, SeekOrigin.Begin);
                                // Decode errors are swallowed here and leave CutImage null.
                                CutImage = Image.FromStream(ImageStream, true);
                            }
                            catch (Exception)
                            {
                            }
                        }
                        else
                        {
                            CutImage = null;
                        }
                        // After a successful decode the MemoryStream stays open, because GDI+
                        // requires the source stream to remain open for the Image's lifetime; it
                        // is closed only when decoding failed.
                        if (CutImage == null)
                        {
                            ImageStream.Close();
                            ImageStream.Dispose();
                        }
                    }
                    else
                    {
                        // Smaller files are read in one Read call into an array sized to the file,
                        // which the MemoryStream wraps; writing the same bytes back at position 0
                        // leaves the content unchanged.
                        byte[] images = new byte[fs.Length];
                        fs.Read(images, 0, (int)fs.Length);
                        fs.Close();
                        if (images != null && images.Length > 0)
                        {
                            try
                            {
                                MemoryStream ms = new MemoryStream(images);
                                ms.Write(images, 0, images.Length);
                                ms.Seek(0, SeekOrigin.Begin);
                                CutImage = Image.FromStream(ms, true);
                            }
                            catch (Exception)
                            {
                                CutImage = null;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Other read errors are logged, and whatever CutImage holds, normally null, is
                    // returned.
                    ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), ToolsHelper.SysLog.LogMessager.LogMessageType.Error);
                }
            }
            return CutImage;
        }
        #endregion
    }
}
