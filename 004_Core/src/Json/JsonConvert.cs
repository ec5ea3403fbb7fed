using System.Collections.Generic;

namespace Core.Json
{
    /// <summary>
    /// The project's JSON entry point; the work is handed on to Newtonsoft.Json.
    /// </summary>
    public static class JsonConvert
    {
        public static string SerializeObject(object value)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(value);
        }

        public static T DeserializeObject<T>(string value)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(value);
        }

        public static List<T> DeserializeObjectList<T>(string value)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<List<T>>(value);
        }
    }
}
