/*
 * Wraps one call record from one of three source types and exposes it as a checkable row with
 * contact, number, time, duration and call type. Each constructor copies the fields it needs and
 * works out CallType from the incoming, video and missed flags. The source object is kept in a
 * private field, or in WaCall for WACall records. Display helpers fall back when data is missing:
 * FullName returns the phone number when no name is set, and DatetimeStr builds its text from
 * CallDatetime when none was given.
 */
using Project.DB.WhatsApp.Model;
using Project.Enums.SocialApp;
using calriVio.DB.Line.Model;
using System;
using Utilities.TimeStamp;
using Utilities.WPF.Photo;

namespace Service.Export.Model.SocailModel
{
    /// <summary>
    /// 任意社交App通话记录
    /// </summary>
    public partial class SocialCallModel : SelectableBase
    {
        private WACallModel _whatsApp;
        private LineCallModel _line;
        private string contactID;
        private string phoneNumber;
        private string datetimeStr;
        private CallEnum callType;
        private string fullName;

        /// <summary>
        /// 构造方法
        /// 
        /// </summary>
        /// <param name="whatsApp"></param>
        public SocialCallModel(WACallModel whatsApp)
        {
            // Assigns the callType field directly. Both timestamp fields come from the same raw
            // CallDate read through the 2001-based converter, and only this constructor sets
            // HeadPath.
            _whatsApp = whatsApp;
            callType = CheckCallType(_whatsApp);
            ContactID = _whatsApp.JidString;
            PhoneNumber = _whatsApp.JidContact;
            CallDate = _whatsApp.CallDate;
            CallDatetime = TimeStampConverter.GetDateTimeFromTimeStamp2001(_whatsApp.CallDate);
            DatetimeStr = TimeStampConverter.GetDateTimeFromTimeStamp2001(_whatsApp.CallDate).ToString();
            HeadPath = whatsApp.HeadPath;
            // The source duration is cast to float, so any precision beyond float is lost.
            Duration = (float)_whatsApp.Duration;
            FullName = _whatsApp.FullName;
        }
        /// <summary>
        /// 构造方法
        /// 
        /// </summary>
        /// <param name="line"></param>
        public SocialCallModel(LineCallModel line)
        {
            // Line records get no head path here, so CreateCallGroup loads no icon for them unless
            // HeadPath is set afterwards.
            _line = line;
            callType = CheckCallType(_line);
            ContactID = _line.ContactID;
            PhoneNumber = _line.PhoneNumber;
            CallDate = _line.CallDate;
            CallDatetime = TimeStampConverter.GetDateTimeFromTimeStamp2001(_line.CallDate);
            DatetimeStr = TimeStampConverter.GetDateTimeFromTimeStamp2001(_line.CallDate).ToString();
            Duration = _line.Duration;
            FullName = _line.FullName;
        }

        public SocialCallModel(WACall p)
        {
            // Unlike the other two constructors, the raw CallDate goes through the 1970-based
            // converter. DatetimeStr is left empty so its getter formats CallDatetime later, and
            // FullName is seeded with the phone number.
            WaCall = p;
            callType = CheckCallType(p);
            ContactID = p.JidString;
            call_id = p.call_id;
            PhoneNumber = p.PhoneNumber;
            CallDate = p.CallDate;
            CallDatetime = TimeStampConverter.GetDateTimeFromTimeStamp1970((long)p.CallDate);
            Duration = (float)p.Duration;
            FullName = p.PhoneNumber;
        }

        /// <summary>
        /// 写入Android时发暂存该值
        /// </summary>
        public string call_id { get; set; }

        /// <summary>
        /// 会话ID
        /// 通讯录唯一标志
        /// </summary>
        public string ContactID
        {
            get
            {
                return contactID;
            }
            set
            {
                SetProperty(ref contactID, value);
            }
        }
        /// <summary>
        /// 通话号码
        /// </summary>
        public string PhoneNumber
        {
            get
            {
                return phoneNumber;
            }
            set
            {
                SetProperty(ref phoneNumber, value);
            }
        }
        /// <summary>
        /// 通话时间
        /// </summary>
        public DateTime CallDatetime { get; set; }

        /// <summary>
        /// 原始通话时间
        /// </summary>
        public double CallDate { get; set; }

        /// <summary>
        /// 通话时间字符串表示
        /// </summary>
        public string DatetimeStr
        {
            get
            {
                // The fallback text is written straight to the field, so it is cached without a
                // change notification, and later CallDatetime changes are not reflected.
                if (string.IsNullOrEmpty(datetimeStr))
                    datetimeStr = this.CallDatetime.ToString();
                return datetimeStr;
            }
            set
            {
                SetProperty(ref datetimeStr, value);
            }
        }
        /// <summary>
        /// 通话时长
        /// </summary>
        public float Duration { get; private set; }

        /// <summary>
        /// 通话类型
        /// </summary>
        public CallEnum CallType
        {
            get
            {
                return callType;
            }
            set
            {
                SetProperty(ref callType, value);
            }
        }

        public WACall WaCall { get; private set; }

        /// <summary>
        /// 根据来电信息获取来电 类型
        /// </summary>
        /// <param name="whatsApp"></param>
        /// <returns></returns>
        private CallEnum CheckCallType(WACallModel whatsApp)
        {
            // The initial value is overwritten on every branch. Missed only matters for incoming
            // calls: an outgoing video call maps to VvideoOutgoing whether or not it was missed.
            // Example: incoming, audio and missed gives Amissed.
            var tmpResult = CallEnum.AaudioOutgoing;
            if (whatsApp.IsIncoming)
            {
                if (whatsApp.IsVideo)
                    tmpResult = whatsApp.IsMissed ? CallEnum.VvideoMissed : CallEnum.VvideoIncoming; //视频来电
                else
                    tmpResult = whatsApp.IsMissed ? CallEnum.Amissed : CallEnum.Aincoming; //语音来电
            }
            else
            {
                tmpResult = whatsApp.IsVideo ? CallEnum.VvideoOutgoing : CallEnum.AaudioOutgoing; //去电
            }

            return tmpResult;
        }

        /// <summary>
        /// 根据来电信息获取来电 类型
        /// </summary>
        /// <param name="whatsApp"></param>
        /// <returns></returns>
        private CallEnum CheckCallType(WACall whatsApp)
        {
            // Same mapping as the WACallModel overload, applied to the WACall flags.
            var tmpResult = CallEnum.AaudioOutgoing;
            if (whatsApp.IsIncoming)
            {
                if (whatsApp.IsVideo)
                    tmpResult = whatsApp.IsMissed ? CallEnum.VvideoMissed : CallEnum.VvideoIncoming; //视频来电
                else
                    tmpResult = whatsApp.IsMissed ? CallEnum.Amissed : CallEnum.Aincoming; //语音来电
            }
            else
            {
                tmpResult = whatsApp.IsVideo ? CallEnum.VvideoOutgoing : CallEnum.AaudioOutgoing; //去电
            }

            return tmpResult;
        }

        public string FullName
        {
            get
            {
                // An empty name falls back to phoneNumber, so a call without a contact name still
                // gives its group a title.
                if (!string.IsNullOrEmpty(fullName))
                    return fullName;
                else
                    return phoneNumber;
            }
            set
            {
                SetProperty(ref fullName, value);
            }
        }

        public string HeadPath { get; set; }
    }
}
