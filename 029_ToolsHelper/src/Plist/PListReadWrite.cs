using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Claunia.PropertyList;

namespace ToolsHelper.Plist
{
    /// <summary>
    /// Reads and writes property lists (binary, XML or ASCII, through plist-cil) as plain .NET
    /// values: dictionary -> Dictionary&lt;string, object&gt;, array -> List&lt;object&gt;,
    /// integer -> long, real -> double, boolean -> bool, date -> DateTime, data -> byte[],
    /// string -> string.
    /// </summary>
    public static class PListReadWrite
    {
        /// <summary>
        /// Whether strings written drop the characters an XML plist cannot hold (control
        /// characters other than tab and line breaks, U+FFFE, U+FFFF).
        /// </summary>
        public static bool IsFilterSpecialCharacter { get; set; } = true;

        /// <summary>
        /// Whether data values in an XML plist are broken into lines; plist-cil always writes
        /// them so.
        /// </summary>
        public static bool InsertLineBreaks { get; set; } = true;

        public static object readPlist(string path)
        {
            return readPlist(File.ReadAllBytes(path));
        }

        public static object readPlist(Stream stream)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                return readPlist(ms.ToArray());
            }
        }

        public static object readPlist(byte[] data)
        {
            return ToValue(PropertyListParser.Parse(data));
        }

        public static string writeXml(object value)
        {
            return ToNSObject(value).ToXmlPropertyList();
        }

        public static void writeXml(object value, string path)
        {
            File.WriteAllText(path, writeXml(value), new UTF8Encoding(false));
        }

        public static byte[] writeBinary(object value)
        {
            return BinaryPropertyListWriter.WriteToArray(ToNSObject(value));
        }

        public static void writeBinary(object value, string path)
        {
            File.WriteAllBytes(path, writeBinary(value));
        }

        private static object ToValue(NSObject obj)
        {
            switch (obj)
            {
                case null:
                    return null;
                case NSDictionary dict:
                    Dictionary<string, object> result = new Dictionary<string, object>();
                    foreach (KeyValuePair<string, NSObject> pair in dict)
                    {
                        result[pair.Key] = ToValue(pair.Value);
                    }
                    return result;
                case NSArray array:
                    List<object> list = new List<object>();
                    foreach (NSObject item in array)
                    {
                        list.Add(ToValue(item));
                    }
                    return list;
                case NSSet set:
                    List<object> setList = new List<object>();
                    foreach (NSObject item in set)
                    {
                        setList.Add(ToValue(item));
                    }
                    return setList;
                case NSNumber number:
                    if (number.isBoolean()) return number.ToBool();
                    if (number.isInteger()) return number.ToLong();
                    return number.ToDouble();
                case NSString str:
                    return str.Content;
                case NSDate date:
                    return date.Date;
                case NSData data:
                    return data.Bytes;
                case UID uid:
                    return uid.Bytes;
                default:
                    return obj.ToObject();
            }
        }

        private static NSObject ToNSObject(object value)
        {
            switch (value)
            {
                case null:
                    return new NSString("");
                case NSObject ns:
                    return ns;
                case string s:
                    return new NSString(IsFilterSpecialCharacter ? Filter(s) : s);
                case bool b:
                    return new NSNumber(b);
                case byte[] bytes:
                    return new NSData(bytes);
                case DateTime dt:
                    return new NSDate(dt);
                case double d:
                    return new NSNumber(d);
                case float f:
                    return new NSNumber((double)f);
                case decimal m:
                    return new NSNumber((double)m);
                case IDictionary dictionary:
                    NSDictionary dict = new NSDictionary();
                    foreach (DictionaryEntry entry in dictionary)
                    {
                        dict.Add(entry.Key.ToString(), ToNSObject(entry.Value));
                    }
                    return dict;
                case IEnumerable enumerable:
                    List<NSObject> items = new List<NSObject>();
                    foreach (object item in enumerable)
                    {
                        items.Add(ToNSObject(item));
                    }
                    return new NSArray(items.ToArray());
                default:
                    if (value is IConvertible && value.GetType().IsPrimitive || value is System.Enum)
                    {
                        return new NSNumber(Convert.ToInt64(value));
                    }
                    return new NSString(value.ToString());
            }
        }

        private static string Filter(string text)
        {
            StringBuilder kept = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                if (c == '\t' || c == '\n' || c == '\r' || (c >= 0x20 && c != 0xFFFE && c != 0xFFFF))
                {
                    kept.Append(c);
                }
            }
            return kept.ToString();
        }
    }
}
