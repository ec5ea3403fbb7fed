using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Claunia.PropertyList;

namespace Utilities.Plist
{
    /// <summary>
    /// Reads and writes Apple property lists (XML or binary; plist-cil does the parsing) as plain
    /// .NET values: Dictionary&lt;string, object&gt;, List&lt;object&gt;, string, long, double,
    /// bool, DateTime and byte[]; a keyed archive's UID becomes a dictionary { "CF$UID": long }.
    /// </summary>
    public static class PListReadWrite
    {
        /// <summary>
        /// When true (the default), characters XML can't hold are left out of strings written
        /// as XML.
        /// </summary>
        public static bool IsFilterSpecialCharacter { get; set; } = true;

        /// <summary>
        /// Whether data values in an XML plist are broken into lines; plist-cil always writes
        /// them so.
        /// </summary>
        public static bool InsertLineBreaks { get; set; } = true;

        /// <summary>
        /// The property list in the file; null when it is missing or can't be read.
        /// </summary>
        public static object readPlist(string path)
        {
            try
            {
                return File.Exists(path) ? ToValue(PropertyListParser.Parse(File.ReadAllBytes(path))) : null;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceWarning("read plist {0} failed: {1}", path, ex.Message);
                return null;
            }
        }

        public static object readPlist(byte[] data)
        {
            try
            {
                return data == null || data.Length == 0 ? null : ToValue(PropertyListParser.Parse(data));
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceWarning("read plist failed: " + ex.Message);
                return null;
            }
        }

        public static object readPlist(Stream stream)
        {
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return readPlist(memory.ToArray());
            }
        }

        /// <summary>
        /// The value as XML property list text.
        /// </summary>
        public static string writeXml(object value)
        {
            return ToObject(value).ToXmlPropertyList();
        }

        public static void writeXml(object value, string path)
        {
            File.WriteAllText(path, writeXml(value), new UTF8Encoding(false));
        }

        public static byte[] writeBinary(object value)
        {
            return BinaryPropertyListWriter.WriteToArray(ToObject(value));
        }

        public static void writeBinary(object value, string path)
        {
            File.WriteAllBytes(path, writeBinary(value));
        }

        private static object ToValue(NSObject item)
        {
            switch (item)
            {
                case null:
                    return null;
                case NSDictionary dictionary:
                    return dictionary.ToDictionary(p => p.Key, p => ToValue(p.Value));
                case NSArray array:
                    return array.Select(ToValue).ToList();
                case NSSet set:
                    return set.AllObjects().Select(ToValue).ToList();
                case NSString text:
                    return text.Content;
                case NSNumber number:
                    if (number.isBoolean())
                    {
                        return number.ToBool();
                    }
                    return number.isInteger() ? (object)number.ToLong() : number.ToDouble();
                case NSDate date:
                    return date.Date;
                case NSData data:
                    return data.Bytes;
                case UID uid:
                    // A keyed archive's reference, in the form the XML format gives it: { "CF$UID": n }.
                    long id = 0;
                    foreach (byte b in uid.Bytes)
                    {
                        id = (id << 8) | b;
                    }
                    return new Dictionary<string, object> { { "CF$UID", id } };
                default:
                    return item.ToString();
            }
        }

        private static NSObject ToObject(object value)
        {
            switch (value)
            {
                case null:
                    return new NSString("");
                case NSObject item:
                    return item;
                case string text:
                    return new NSString(IsFilterSpecialCharacter ? Filter(text) : text);
                case bool flag:
                    return new NSNumber(flag);
                case byte[] bytes:
                    return new NSData(bytes);
                case DateTime time:
                    return new NSDate(time);
                case float _:
                case double _:
                case decimal _:
                    return new NSNumber(Convert.ToDouble(value));
                case Enum _:
                    return new NSNumber(Convert.ToInt64(value));
                case sbyte _:
                case byte _:
                case short _:
                case ushort _:
                case int _:
                case uint _:
                case long _:
                case ulong _:
                    return new NSNumber(Convert.ToInt64(value));
                case IDictionary dictionary:
                    var result = new NSDictionary();
                    foreach (DictionaryEntry entry in dictionary)
                    {
                        result.Add(Convert.ToString(entry.Key), ToObject(entry.Value));
                    }
                    return result;
                case IEnumerable list:
                    return new NSArray(list.Cast<object>().Select(ToObject).ToArray());
                default:
                    return new NSString(value.ToString());
            }
        }

        private static string Filter(string text)
        {
            return new string(text.Where(c => c == '\t' || c == '\n' || c == '\r' || (c >= 0x20 && c != 0xFFFE && c != 0xFFFF)).ToArray());
        }
    }
}
