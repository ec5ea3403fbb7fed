using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace calriVio.Service.WhatsApp.JavaBeanParse
{
    /// <summary>
    /// Reads the first object of a Java serialization stream (java.io.ObjectOutputStream, as
    /// Android WhatsApp stores thumb_image blobs): objects with their class descriptions,
    /// strings, arrays, enums and references to earlier objects. The extra data that a class's own
    /// writeObject adds is kept as the elements of a list (java.util.ArrayList) or skipped.
    /// </summary>
    public class ParseJavaBean
    {
        private const int Magic = 0xACED;
        private const int BaseHandle = 0x7E0000;
        private const byte SC_WRITE_METHOD = 0x01, SC_SERIALIZABLE = 0x02, SC_EXTERNALIZABLE = 0x04, SC_BLOCK_DATA = 0x08;

        private readonly byte[] _bytes;
        private BinaryReader _reader;
        private readonly List<object> _handles = new List<object>();

        public ParseJavaBean(byte[] bytes)
        {
            _bytes = bytes;
        }

        /// <summary>
        /// Null when the bytes are no Java serialization stream.
        /// </summary>
        public JavaBean execute()
        {
            try
            {
                _reader = new BinaryReader(new MemoryStream(_bytes));
                if (UShort() != Magic || UShort() != 5)
                {
                    return null;
                }
                object value = ReadContent();
                return value as JavaBean ?? new JavaBean { data = value };
            }
            catch (Exception e) when (e is EndOfStreamException || e is InvalidDataException || e is ArgumentOutOfRangeException)
            {
                return null;
            }
        }

        private class ClassDesc
        {
            public string Name;
            public byte Flags;
            public List<(char type, string name)> Fields = new List<(char, string)>();
            public ClassDesc Super;
        }

        private object ReadContent()
        {
            byte tc = _reader.ReadByte();
            switch (tc)
            {
                case 0x70: // TC_NULL
                    return null;
                case 0x71: // TC_REFERENCE
                    return _handles[Int() - BaseHandle];
                case 0x74: // TC_STRING
                    return NewHandle(Utf(UShort()));
                case 0x7C: // TC_LONGSTRING
                    return NewHandle(Utf((int)Long()));
                case 0x72: // TC_CLASSDESC
                case 0x7D: // TC_PROXYCLASSDESC
                    return ClassDescription(tc);
                case 0x76: // TC_CLASS
                    return ReadContent();
                case 0x75: // TC_ARRAY
                    return Array();
                case 0x7E: // TC_ENUM
                    {
                        var desc = (ClassDesc)ReadContent();
                        int handle = _handles.Count;
                        _handles.Add(null);
                        var bean = new JavaBean { className = desc?.Name, data = ReadContent() };
                        _handles[handle] = bean;
                        return bean;
                    }
                case 0x73: // TC_OBJECT
                    return Object();
                case 0x77: // TC_BLOCKDATA
                    return _reader.ReadBytes(_reader.ReadByte());
                case 0x7A: // TC_BLOCKDATALONG
                    return _reader.ReadBytes(Int());
                default:
                    throw new InvalidDataException("type code " + tc);
            }
        }

        private object NewHandle(object value)
        {
            _handles.Add(value);
            return value;
        }

        private ClassDesc ClassDescription(byte tc)
        {
            var desc = new ClassDesc();
            if (tc == 0x7D)
            {
                int interfaces = Int();
                for (int i = 0; i < interfaces; i++) Utf(UShort());
                NewHandle(desc);
            }
            else
            {
                desc.Name = Utf(UShort());
                Long(); // serialVersionUID
                NewHandle(desc);
                desc.Flags = _reader.ReadByte();
                int count = UShort();
                for (int i = 0; i < count; i++)
                {
                    char type = (char)_reader.ReadByte();
                    string name = Utf(UShort());
                    if (type == 'L' || type == '[')
                    {
                        ReadContent(); // the field's class name
                    }
                    desc.Fields.Add((type, name));
                }
            }
            Annotations();
            desc.Super = ReadContent() as ClassDesc;
            return desc;
        }

        private List<object> Annotations()
        {
            var contents = new List<object>();
            while (_reader.BaseStream.Position < _bytes.Length && _bytes[_reader.BaseStream.Position] != 0x78)
            {
                contents.Add(ReadContent());
            }
            _reader.ReadByte(); // TC_ENDBLOCKDATA
            return contents;
        }

        private object Array()
        {
            var desc = (ClassDesc)ReadContent();
            int handle = _handles.Count;
            _handles.Add(null);
            int length = Int();
            char type = desc.Name.Length > 1 ? desc.Name[1] : 'L';
            object value;
            if (type == 'B')
            {
                value = _reader.ReadBytes(length);
            }
            else
            {
                var items = new List<object>();
                for (int i = 0; i < length; i++) items.Add(Value(type));
                value = items.All(p => p is string || p == null) ? (object)items.Cast<string>().ToList() : items;
            }
            _handles[handle] = value;
            return value;
        }

        private JavaBean Object()
        {
            var desc = (ClassDesc)ReadContent();
            var bean = new JavaBean { className = desc?.Name };
            NewHandle(bean);
            var hierarchy = new List<ClassDesc>();
            for (var c = desc; c != null; c = c.Super) hierarchy.Insert(0, c);
            var fields = new Dictionary<string, object>();
            var extra = new List<object>();
            foreach (var c in hierarchy)
            {
                if ((c.Flags & SC_SERIALIZABLE) != 0)
                {
                    foreach (var field in c.Fields)
                    {
                        fields[field.name] = Value(field.type);
                    }
                    if ((c.Flags & SC_WRITE_METHOD) != 0)
                    {
                        extra.AddRange(Annotations());
                    }
                }
                else if ((c.Flags & SC_EXTERNALIZABLE) != 0 && (c.Flags & SC_BLOCK_DATA) != 0)
                {
                    extra.AddRange(Annotations());
                }
            }
            if (desc?.Name == "java.util.ArrayList" || desc?.Name == "java.util.LinkedList")
            {
                // writeObject: the size (and capacity) as block data, then the elements.
                var elements = extra.Where(p => !(p is byte[])).Select(p => (p as JavaBean)?.data ?? p).ToList();
                bean.data = elements.All(p => p is string || p == null) ? (object)elements.Cast<string>().ToList() : elements;
            }
            else
            {
                bean.data = fields;
            }
            return bean;
        }

        private object Value(char type)
        {
            switch (type)
            {
                case 'B': return _reader.ReadSByte();
                case 'C': return (char)UShort();
                case 'D': return BitConverter.Int64BitsToDouble(Long());
                case 'F': return BitConverter.ToSingle(BitConverter.GetBytes(Int()), 0);
                case 'I': return Int();
                case 'J': return Long();
                case 'S': return (short)UShort();
                case 'Z': return _reader.ReadByte() != 0;
                default:
                    object value = ReadContent();
                    return value is JavaBean bean && !(bean.data is Dictionary<string, object>) ? bean.data : value;
            }
        }

        private int UShort()
        {
            return (_reader.ReadByte() << 8) | _reader.ReadByte();
        }

        private int Int()
        {
            return (UShort() << 16) | UShort();
        }

        private long Long()
        {
            return ((long)Int() << 32) | (uint)Int();
        }

        private string Utf(int length)
        {
            return Encoding.UTF8.GetString(_reader.ReadBytes(length));
        }
    }
}
