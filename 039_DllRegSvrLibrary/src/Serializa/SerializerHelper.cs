using System;
using System.Diagnostics;
using Newtonsoft.Json;

namespace DllRegSvrLibrary.Serializa
{
    /// <summary>
    /// JSON (de)serialization of request and response bodies, handed on to Newtonsoft.Json.
    /// Text that does not parse gives default(T) rather than an exception.
    /// </summary>
    public static class SerializerHelper
    {
        public static string SerializerObject(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        public static T DeserializeObject<T>(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return default(T);
            }
            try
            {
                return JsonConvert.DeserializeObject<T>(value);
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("deserialize <" + typeof(T).Name + "> failed: " + ex.Message);
                return default(T);
            }
        }
    }
}
