using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Claunia.PropertyList;

namespace Core.MobileBackup.Utilities
{
    /// <summary>
    /// Reads a property list (XML or binary) into dictionaries (Dictionary&lt;string, object&gt;),
    /// lists (List&lt;object&gt;), strings, longs, doubles, bools, byte arrays and dates, and writes
    /// such a graph back as XML. A keyed-archive UID becomes a dictionary { "CF$UID": long }, the
    /// form the XML format gives it. Parsing is handed on to plist-cil.
    /// </summary>
    internal static class PListReadWrite
    {
        /// <summary>
        /// Returns null when the file is missing or is no property list.
        /// </summary>
        public static object readPlist(string path)
        {
            if (!File.Exists(path))
            {
                return null;
            }
            return readPlist(File.ReadAllBytes(path));
        }

        public static object readPlist(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return null;
            }
            try
            {
                return ToValue(PropertyListParser.Parse(data));
            }
            catch (Exception e)
            {
                Log.WriteWarning("read plist exception: " + e.Message);
                return null;
            }
        }

        public static string writeXml(object value)
        {
            return ToNSObject(value).ToXmlPropertyList();
        }

        private static object ToValue(NSObject obj)
        {
            switch (obj)
            {
                case NSDictionary dic:
                    return dic.ToDictionary(p => p.Key, p => ToValue(p.Value));
                case NSArray array:
                    return array.Select(ToValue).ToList();
                case NSSet set:
                    return set.AllObjects().Select(ToValue).ToList();
                case NSNumber number:
                    if (number.isBoolean()) return number.ToBool();
                    if (number.isInteger()) return number.ToLong();
                    return number.ToDouble();
                case NSString text:
                    return text.Content;
                case NSData data:
                    return data.Bytes;
                case NSDate date:
                    return date.Date;
                case UID uid:
                    long id = 0;
                    foreach (byte b in uid.Bytes)
                    {
                        id = (id << 8) | b;
                    }
                    return new Dictionary<string, object> { { "CF$UID", id } };
                default:
                    return null;
            }
        }

        private static NSObject ToNSObject(object value)
        {
            switch (value)
            {
                case null:
                    return new NSString("");
                case NSObject obj:
                    return obj;
                case string text:
                    return new NSString(text);
                case bool b:
                    return new NSNumber(b);
                case byte[] data:
                    return new NSData(data);
                case DateTime date:
                    return new NSDate(date);
                case float _:
                case double _:
                case decimal _:
                    return new NSNumber(Convert.ToDouble(value));
                case ulong big:
                    return new NSNumber((long)big);
                case IConvertible _ when value.GetType().IsPrimitive || value.GetType().IsEnum:
                    return new NSNumber(Convert.ToInt64(value));
                case IDictionary dic:
                    var nsDic = new NSDictionary();
                    foreach (DictionaryEntry entry in dic)
                    {
                        nsDic.Add(entry.Key.ToString(), ToNSObject(entry.Value));
                    }
                    return nsDic;
                case IEnumerable list:
                    return new NSArray(list.Cast<object>().Select(ToNSObject).ToArray());
                default:
                    return new NSString(value.ToString());
            }
        }
    }
}
