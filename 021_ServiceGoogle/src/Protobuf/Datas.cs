using System;
using System.IO;
using System.Linq;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;

namespace Google.Protobuf.Datas
{
    // The backup protocol messages the Google restore uploads to the phone's helper app
    // (IMBDevice with its chats, calendars, contacts and call logs), written by hand in place of
    // protoc's output: the fields and numbers below are the whole message.

    /// <summary>
    /// What a message writes and reads; the rest of IMessage is done here from those two.
    /// </summary>
    public abstract class DatasMessage<T> : IMessage<T> where T : DatasMessage<T>, new()
    {
        public MessageDescriptor Descriptor => null;

        protected abstract void Write(CodedOutputStream output);

        /// <summary>
        /// Reads the field of the last tag; false for a field this message doesn't know.
        /// </summary>
        protected abstract bool Read(int field, CodedInputStream input);

        public void WriteTo(CodedOutputStream output)
        {
            Write(output);
        }

        public int CalculateSize()
        {
            using (var stream = new MemoryStream())
            {
                var output = new CodedOutputStream(stream);
                Write(output);
                output.Flush();
                return (int)stream.Length;
            }
        }

        public void MergeFrom(CodedInputStream input)
        {
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            {
                if (!Read(WireFormat.GetTagFieldNumber(tag), input))
                {
                    input.SkipLastField();
                }
            }
        }

        public void MergeFrom(T message)
        {
            MergeFrom(new CodedInputStream(message.ToByteArray()));
        }

        public T Clone()
        {
            var clone = new T();
            clone.MergeFrom((T)this);
            return clone;
        }

        public bool Equals(T other)
        {
            return other != null && this.ToByteArray().SequenceEqual(other.ToByteArray());
        }

        public override bool Equals(object other)
        {
            return Equals(other as T);
        }

        public override int GetHashCode()
        {
            return Convert.ToBase64String(this.ToByteArray()).GetHashCode();
        }

        protected static void WriteString(CodedOutputStream output, int field, string value)
        {
            if (string.IsNullOrEmpty(value)) return;
            output.WriteTag(field, WireFormat.WireType.LengthDelimited);
            output.WriteString(value);
        }

        protected static void WriteInt64(CodedOutputStream output, int field, long value)
        {
            if (value == 0) return;
            output.WriteTag(field, WireFormat.WireType.Varint);
            output.WriteInt64(value);
        }

        protected static void WriteMessages<TItem>(CodedOutputStream output, int field, RepeatedField<TItem> items) where TItem : IMessage
        {
            foreach (TItem item in items)
            {
                output.WriteTag(field, WireFormat.WireType.LengthDelimited);
                output.WriteMessage(item);
            }
        }

        protected static TItem ReadMessage<TItem>(CodedInputStream input) where TItem : IMessage, new()
        {
            var item = new TItem();
            input.ReadMessage(item);
            return item;
        }
    }

    /// <summary>
    /// The data restored to a phone in one upload.
    /// </summary>
    public sealed class IMBDevice : DatasMessage<IMBDevice>
    {
        public RepeatedField<SMSChat> SmsChat { get; } = new RepeatedField<SMSChat>();

        public RepeatedField<CalendarAccount> Account { get; } = new RepeatedField<CalendarAccount>();

        public RepeatedField<Contact> Contact { get; } = new RepeatedField<Contact>();

        public RepeatedField<CallContact> CallContact { get; } = new RepeatedField<CallContact>();

        protected override void Write(CodedOutputStream output)
        {
            WriteMessages(output, 1, SmsChat);
            WriteMessages(output, 2, Account);
            WriteMessages(output, 3, Contact);
            WriteMessages(output, 4, CallContact);
        }

        protected override bool Read(int field, CodedInputStream input)
        {
            switch (field)
            {
                case 1: SmsChat.Add(ReadMessage<SMSChat>(input)); return true;
                case 2: Account.Add(ReadMessage<CalendarAccount>(input)); return true;
                case 3: Contact.Add(ReadMessage<Contact>(input)); return true;
                case 4: CallContact.Add(ReadMessage<CallContact>(input)); return true;
                default: return false;
            }
        }
    }

    /// <summary>
    /// The text messages with one address (CId).
    /// </summary>
    public sealed class SMSChat : DatasMessage<SMSChat>
    {
        public string CId { get; set; } = "";

        public RepeatedField<SMS> Sms { get; } = new RepeatedField<SMS>();

        protected override void Write(CodedOutputStream output)
        {
            WriteString(output, 1, CId);
            WriteMessages(output, 2, Sms);
        }

        protected override bool Read(int field, CodedInputStream input)
        {
            switch (field)
            {
                case 1: CId = input.ReadString(); return true;
                case 2: Sms.Add(ReadMessage<SMS>(input)); return true;
                default: return false;
            }
        }
    }

    /// <summary>
    /// One text message: Type 1 received, 2 sent; Date in milliseconds since 1970.
    /// </summary>
    public sealed class SMS : DatasMessage<SMS>
    {
        public string Body { get; set; } = "";

        public long Date { get; set; }

        public long Type { get; set; }

        protected override void Write(CodedOutputStream output)
        {
            WriteString(output, 1, Body);
            WriteInt64(output, 2, Date);
            WriteInt64(output, 3, Type);
        }

        protected override bool Read(int field, CodedInputStream input)
        {
            switch (field)
            {
                case 1: Body = input.ReadString(); return true;
                case 2: Date = input.ReadInt64(); return true;
                case 3: Type = input.ReadInt64(); return true;
                default: return false;
            }
        }
    }

    /// <summary>
    /// A calendar (CaName) with its events.
    /// </summary>
    public sealed class CalendarAccount : DatasMessage<CalendarAccount>
    {
        public string CaName { get; set; } = "";

        public RepeatedField<CalendarEvent> Event { get; } = new RepeatedField<CalendarEvent>();

        protected override void Write(CodedOutputStream output)
        {
            WriteString(output, 1, CaName);
            WriteMessages(output, 2, Event);
        }

        protected override bool Read(int field, CodedInputStream input)
        {
            switch (field)
            {
                case 1: CaName = input.ReadString(); return true;
                case 2: Event.Add(ReadMessage<CalendarEvent>(input)); return true;
                default: return false;
            }
        }
    }

    /// <summary>
    /// One calendar event; Start and End in milliseconds since 1970.
    /// </summary>
    public sealed class CalendarEvent : DatasMessage<CalendarEvent>
    {
        public string Title { get; set; } = "";

        public string Description { get; set; } = "";

        public string Location { get; set; } = "";

        public long Start { get; set; }

        public long End { get; set; }

        protected override void Write(CodedOutputStream output)
        {
            WriteString(output, 1, Title);
            WriteString(output, 2, Description);
            WriteString(output, 3, Location);
            WriteInt64(output, 4, Start);
            WriteInt64(output, 5, End);
        }

        protected override bool Read(int field, CodedInputStream input)
        {
            switch (field)
            {
                case 1: Title = input.ReadString(); return true;
                case 2: Description = input.ReadString(); return true;
                case 3: Location = input.ReadString(); return true;
                case 4: Start = input.ReadInt64(); return true;
                case 5: End = input.ReadInt64(); return true;
                default: return false;
            }
        }
    }

    /// <summary>
    /// One contact with its phone numbers and e-mail addresses.
    /// </summary>
    public sealed class Contact : DatasMessage<Contact>
    {
        public string CFullName { get; set; } = "";

        public RepeatedField<LabelValue> CPhone { get; } = new RepeatedField<LabelValue>();

        public RepeatedField<LabelValue> CEmail { get; } = new RepeatedField<LabelValue>();

        protected override void Write(CodedOutputStream output)
        {
            WriteString(output, 1, CFullName);
            WriteMessages(output, 2, CPhone);
            WriteMessages(output, 3, CEmail);
        }

        protected override bool Read(int field, CodedInputStream input)
        {
            switch (field)
            {
                case 1: CFullName = input.ReadString(); return true;
                case 2: CPhone.Add(ReadMessage<LabelValue>(input)); return true;
                case 3: CEmail.Add(ReadMessage<LabelValue>(input)); return true;
                default: return false;
            }
        }
    }

    /// <summary>
    /// A labelled value of a contact (mobile: +1555...).
    /// </summary>
    public sealed class LabelValue : DatasMessage<LabelValue>
    {
        public string Label { get; set; } = "";

        public string Value { get; set; } = "";

        protected override void Write(CodedOutputStream output)
        {
            WriteString(output, 1, Label);
            WriteString(output, 2, Value);
        }

        protected override bool Read(int field, CodedInputStream input)
        {
            switch (field)
            {
                case 1: Label = input.ReadString(); return true;
                case 2: Value = input.ReadString(); return true;
                default: return false;
            }
        }
    }

    /// <summary>
    /// The calls with one number (CcPhoneNumber).
    /// </summary>
    public sealed class CallContact : DatasMessage<CallContact>
    {
        public string CcPhoneNumber { get; set; } = "";

        public RepeatedField<CallRecord> Call { get; } = new RepeatedField<CallRecord>();

        protected override void Write(CodedOutputStream output)
        {
            WriteString(output, 1, CcPhoneNumber);
            WriteMessages(output, 2, Call);
        }

        protected override bool Read(int field, CodedInputStream input)
        {
            switch (field)
            {
                case 1: CcPhoneNumber = input.ReadString(); return true;
                case 2: Call.Add(ReadMessage<CallRecord>(input)); return true;
                default: return false;
            }
        }
    }

    /// <summary>
    /// One call: Type 1 incoming, 2 outgoing, 5 missed; Date in milliseconds since 1970,
    /// Duration in seconds.
    /// </summary>
    public sealed class CallRecord : DatasMessage<CallRecord>
    {
        public long Type { get; set; }

        public long Date { get; set; }

        public long Duration { get; set; }

        protected override void Write(CodedOutputStream output)
        {
            WriteInt64(output, 1, Type);
            WriteInt64(output, 2, Date);
            WriteInt64(output, 3, Duration);
        }

        protected override bool Read(int field, CodedInputStream input)
        {
            switch (field)
            {
                case 1: Type = input.ReadInt64(); return true;
                case 2: Date = input.ReadInt64(); return true;
                case 3: Duration = input.ReadInt64(); return true;
                default: return false;
            }
        }
    }
}
