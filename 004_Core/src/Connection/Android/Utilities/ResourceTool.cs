/*
 * Reads files embedded in this assembly as manifest resources and can write one out to disk.
 * Resource names are built by prefixing a namespace-style path to the file name.
 * GetResourceFileBytes returns null when no resource has that name.
 */
using System.IO;
using System.Reflection;

namespace Core.Connection.Android.Utilities
{
    internal static class ResourceTool
    {
        /// <summary>
        /// 将资源中的文件（如：adb.exe等）释放到指定路径供程序调用
        /// </summary>
        /// <param name="sourceName">要释放的资源文件名（如：adb.exe等）</param>
        /// <param name="releasePath">文件完整路径</param>
        public static void ReleaseResource(string sourceName, string releasePath)
        {
            // Uses a fixed prefix, unlike ReadResource, which prefixes the assembly name. Nothing
            // is written when the resource is missing or empty.
            byte[] resource = GetResourceFileBytes("Core.AndroidConnect.New.Resources." + sourceName);
            if(null != resource && resource.Length > 0)
            {
                // FileMode.Create overwrites any existing file at releasePath.
                using (FileStream fs = new FileStream(releasePath, FileMode.Create, FileAccess.ReadWrite))
                {
                    BinaryWriter binaryWriter = new BinaryWriter(fs);
                    binaryWriter.Write(resource);
                    binaryWriter.Close();
                    binaryWriter.Dispose();
                }
            }
        }

        /// <summary>
        /// 读取资源文件
        /// </summary>
        public static byte[] ReadResource(string sourceName)
        {
            // Example: in an assembly named Core, ReadResource with adb.exe looks for
            // Core.Resources.adb.exe.
            var assm = Assembly.GetExecutingAssembly().GetName().Name;
            return GetResourceFileBytes($"{assm}.Resources.{sourceName}");
        }

        private static byte[] GetResourceFileBytes(string resourceUrl)
        {
            Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceUrl);
            if (null == stream)
            {
                return null;
            }

            int streamLength = (int)stream.Length;
            byte[] data = new byte[streamLength];
            stream.Read(data, 0, streamLength);
            stream.Close();
            stream.Dispose();

            return data;
        }
    }
}
