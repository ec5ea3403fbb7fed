using System;
using System.Collections.Generic;
using System.Linq;
using Core.Google.AndroidBackup.Models;
using Core.Google.Data.Model.calendar;
using Core.Google.Data.Model.contact;
using Google.Protobuf.Datas;
using Service.Export.Model.SocailModel;
using Utilities.TimeStamp;

namespace Service.GoogleBuffTransfer.ConvertBak
{
    /// <summary>
    /// Turns the Google backup's data into the protocol messages the phone's helper app restores
    /// (GoolgeRestoreServer.CreateGoogleBuffData). Each method takes the list of its kind.
    /// </summary>
    public class AndroidConvert
    {
        private static readonly AndroidConvert _instance = new AndroidConvert();

        public static AndroidConvert Instance()
        {
            return _instance;
        }

        /// <summary>
        /// Messages (List&lt;Message&gt;), one chat a first recipient.
        /// </summary>
        public List<SMSChat> ConvertMessage(object data)
        {
            return ((IEnumerable<Message>)data).GroupBy(m => m.recipients?.FirstOrDefault() ?? "").Select(group =>
            {
                var chat = new SMSChat { CId = group.Key };
                chat.Sms.AddRange(group.Select(m => new SMS { Body = m.body ?? "", Date = m.date, Type = m.type }));
                return chat;
            }).ToList();
        }

        /// <summary>
        /// Calendar events (List&lt;EventItemsItem&gt;), all in one calendar.
        /// </summary>
        public List<CalendarAccount> ConvertCalendar(object data)
        {
            var account = new CalendarAccount { CaName = "Google" };
            account.Event.AddRange(((IEnumerable<EventItemsItem>)data).Select(e => new CalendarEvent
            {
                Title = e.summary ?? "",
                Description = e.description ?? "",
                Location = e.location ?? "",
                Start = ToTimeStamp(e.start?.dateTime),
                End = ToTimeStamp(e.end?.dateTime)
            }));
            return new List<CalendarAccount> { account };
        }

        /// <summary>
        /// Contacts (List&lt;EntryItem&gt;).
        /// </summary>
        public List<Contact> ConvertContact(object data)
        {
            return ((IEnumerable<EntryItem>)data).Select(item =>
            {
                var contact = new Contact { CFullName = item.contactName?.fullName?.name ?? "" };
                item.phoneNumber?.ForEach(p => contact.CPhone.Add(new LabelValue { Label = p.label ?? "", Value = p.phoneNumber ?? "" }));
                item.email?.ForEach(p => contact.CEmail.Add(new LabelValue { Label = p.label ?? "", Value = p.address ?? "" }));
                return contact;
            }).ToList();
        }

        /// <summary>
        /// Phone calls (List&lt;Call&gt;), one call log a number.
        /// </summary>
        public List<CallContact> ConvertCallHistory(object data)
        {
            return ((IEnumerable<Call>)data).GroupBy(c => c.number ?? "").Select(group =>
            {
                var contact = new CallContact { CcPhoneNumber = group.Key };
                contact.Call.AddRange(group.Select(c => new CallRecord { Type = c.type, Date = c.date, Duration = c.duration }));
                return contact;
            }).ToList();
        }

        /// <summary>
        /// WhatsApp calls (List&lt;SocialCallModel&gt;), one call log a number.
        /// </summary>
        public List<CallContact> ConvertWhatsAppCallHistory(object data)
        {
            return ((IEnumerable<SocialCallModel>)data).GroupBy(c => c.PhoneNumber ?? "").Select(group =>
            {
                var contact = new CallContact { CcPhoneNumber = group.Key };
                contact.Call.AddRange(group.Select(c => new CallRecord { Date = TimeStampConverter.GetTimeStamp1970(c.CallDatetime), Duration = (long)c.Duration }));
                return contact;
            }).ToList();
        }

        private static long ToTimeStamp(string dateTime)
        {
            return DateTime.TryParse(dateTime, out DateTime time) ? TimeStampConverter.GetTimeStamp1970(time) : 0;
        }
    }
}
