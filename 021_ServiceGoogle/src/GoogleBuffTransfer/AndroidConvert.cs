using System;
using System.Collections.Generic;
using System.Linq;
using Core.Google.AndroidBackup.Models;
using Core.Google.Data.Model.calendar;
using Core.Google.Data.Model.contact;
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
        public List<IMBSMSChat> ConvertMessage(object data)
        {
            return ((IEnumerable<Message>)data).GroupBy(m => m.recipients?.FirstOrDefault() ?? "").Select(group =>
            {
                var chat = new IMBSMSChat { CName = group.Key, CMessageCount = group.Count(), CDate = group.Last().date, CLastName = group.Last().body ?? "" };
                chat.ChatPhone.Add(new IMBSMSChat.Types.ChatPhone { PhoneName = group.Key });
                chat.SmsMessage.AddRange(group.Select(m => new IMBSMSChat.Types.Message { MName = m.body ?? "", MDate = m.date, MKindType = m.type }));
                return chat;
            }).ToList();
        }

        /// <summary>
        /// Calendar events (List&lt;EventItemsItem&gt;), all in one calendar.
        /// </summary>
        public List<IMBCalendarAccount> ConvertCalendar(object data)
        {
            var account = new IMBCalendarAccount { CaName = "Google" };
            account.Event.AddRange(((IEnumerable<EventItemsItem>)data).Select(e => new IMBCalendarAccount.Types.Event
            {
                EName = e.summary ?? "",
                EDescription = e.description ?? "",
                ELocation = e.location ?? "",
                EStartTime = ToTimeStamp(e.start?.dateTime),
                EEndTime = ToTimeStamp(e.end?.dateTime)
            }));
            return new List<IMBCalendarAccount> { account };
        }

        /// <summary>
        /// Contacts (List&lt;EntryItem&gt;).
        /// </summary>
        public List<SELLEVEXContact> ConvertContact(object data)
        {
            return ((IEnumerable<EntryItem>)data).Select(item =>
            {
                var contact = new SELLEVEXContact { CFullName = new SELLEVEXLabelValue { Value = item.contactName?.fullName?.name ?? "" } };
                item.phoneNumber?.ForEach(p => contact.CPhoneNumber.Add(new SELLEVEXLabelValue { Label = p.label ?? "", Value = p.phoneNumber ?? "" }));
                item.email?.ForEach(p => contact.CEmail.Add(new SELLEVEXLabelValue { Label = p.label ?? "", Value = p.address ?? "" }));
                return contact;
            }).ToList();
        }

        /// <summary>
        /// Phone calls (List&lt;Call&gt;), one call log a number.
        /// </summary>
        public List<IMBCallContact> ConvertCallHistory(object data)
        {
            return ((IEnumerable<Call>)data).GroupBy(c => c.number ?? "").Select(group =>
            {
                var contact = new IMBCallContact { CcPhoneNumber = group.Key };
                contact.History.AddRange(group.Select(c => new IMBCallContact.Types.History { HPhoneNumber = group.Key, HType = c.type.ToString(), HDate = c.date, HDuration = c.duration }));
                return contact;
            }).ToList();
        }

        /// <summary>
        /// WhatsApp calls (List&lt;SocialCallModel&gt;), one call log a number.
        /// </summary>
        public List<IMBCallContact> ConvertWhatsAppCallHistory(object data)
        {
            return ((IEnumerable<SocialCallModel>)data).GroupBy(c => c.PhoneNumber ?? "").Select(group =>
            {
                var contact = new IMBCallContact { CcPhoneNumber = group.Key };
                contact.History.AddRange(group.Select(c => new IMBCallContact.Types.History { HPhoneNumber = group.Key, HDate = TimeStampConverter.GetTimeStamp1970(c.CallDatetime), HDuration = (long)c.Duration }));
                return contact;
            }).ToList();
        }

        private static long ToTimeStamp(string dateTime)
        {
            return DateTime.TryParse(dateTime, out DateTime time) ? TimeStampConverter.GetTimeStamp1970(time) : 0;
        }
    }
}
