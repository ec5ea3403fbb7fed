/*
 * Saves an object as JSON text to a file and reads it back, using Json.NET in both directions.
 */
using System;
using System.IO;
using Newtonsoft.Json;

namespace ToolsHelper.GoogleTracing.Model
{
    public class BinarySerialize<T>
    {
        private string _strFilePath = string.Empty;

        public void Serialize(T obj, string strFilePath)
        {
            _strFilePath = strFilePath;
            FileInfo fileInfo = new FileInfo(_strFilePath);

            // Writes only when the file is absent, creating its directory first; if the file
            // exists, the call does nothing and the old content stays.
            if (!fileInfo.Exists)//当文件不存在时
            {
                Directory.CreateDirectory(Path.GetDirectoryName(_strFilePath));
                using (FileStream fs = new FileStream(_strFilePath, FileMode.Create))
                using (StreamWriter writer = new StreamWriter(fs))
                {
                    //序列化对象
                    writer.Write(JsonConvert.SerializeObject(obj));
                }
            }

        }

        /// <summary>
        /// The file is opened for reading, so a missing file throws; text that does not parse as T
        /// throws from the JSON reader, and that exception reaches the caller.
        /// </summary>
        public T DeSerialize(string filePath)
        {
            FileInfo info = new FileInfo(filePath);
            using (FileStream fileStream = new FileStream(filePath, FileMode.Open))
            {
                StreamReader reader = new StreamReader(fileStream);

                try
                {
                    T obj = JsonConvert.DeserializeObject<T>(reader.ReadToEnd());
                    return obj;
                }
                catch (System.Exception ex)
                {
                    throw ex;
                }
            }
        }

    }
}
