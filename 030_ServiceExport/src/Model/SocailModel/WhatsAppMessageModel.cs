/*
 * Gives the JSON shape of exported WhatsApp chat messages for Newtonsoft.Json.
 * WhatsAppMessageModel is one message: which of its optional fields get filled depends on the
 * message kind. WhatsAppMessageType and WhatsAppDocType hold fixed lowercase strings, each equal
 * to its field name. WhatsAppVoteSub is one option inside a vote message's subs list.
 */
using System.Collections.Generic;


namespace Service.Export.Model.SocailModel
{
    /// <summary>
    /// Nullable fields marked with NullValueHandling.Ignore are left out of the JSON when unset,
    /// which keeps each message limited to its kind's fields.
    /// </summary>
    public class WhatsAppMessageModel
    {
        /// <summary>
        /// 是否是自己发的。
        /// </summary>
        public bool fromMe { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string text { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool warning { get; set; }

        /// <summary>   
        /// 类型。
        /// </summary>   
        public string type { get; set; }

        /// <summary>
        /// Carries a text value, so any string can be stored, not only the WhatsAppDocType
        /// constants.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string docType { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string docName { get; set; }

        /// <summary>
        /// Stored as text, so its units and format are up to whoever fills it.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string docSize { get; set; }

        /// <summary>
        /// 图片地址
        /// </summary>
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string url { get; set; }

        /// <summary>
        /// 名片的名字
        /// </summary>
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string contactName { get; set; }
        /// <summary>
        /// 名片的号码
        /// </summary>
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string contactNumber { get; set; }

        /// <summary>
        /// latitude and longtitude are doubles, so a message without a location still serializes 0
        /// for each.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public double latitude { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public double longtitude { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string title { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int totalCount { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string countText { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string countTexts { get; set; }
        /// <summary>
        /// A null list is omitted, but an empty list is still written as [].
        /// </summary>
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public List<WhatsAppVoteSub> subs { get; set; }
        /// <summary>
        /// time has no JsonProperty setting, so a null time is written as an explicit null, as are
        /// fromMe and type.
        /// </summary>
        public string time { get; set; }

        /// <summary>
        /// As ints, videoWidth and videoHeight default to 0 and are written for every message.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int videoWidth { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int videoHeight { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string videoThumbnailPath { get; set; }
    }

    /// <summary>
    /// The constants are static readonly rather than const, so they cannot be used as switch case
    /// labels.
    /// </summary>
    public class WhatsAppMessageType
    {
        public static readonly string system = "system";

        public static readonly string text = "text";

        public static readonly string image = "image";

        public static readonly string video = "video";

        public static readonly string audio = "audio";

        public static readonly string contact = "contact";

        public static readonly string face = "face";

        public static readonly string doc = "doc";

        public static readonly string vote = "vote";

        public static readonly string location = "location";

        public static readonly string circle_video = "circle_video";

        public static readonly string link = "link";
    }

    /// <summary>
    /// doc also appears in WhatsAppMessageType with the same value, so the same string can be both
    /// a message kind and a document kind.
    /// </summary>
    public class WhatsAppDocType
    {
        public static readonly string pdf = "pdf";

        public static readonly string xls = "xls";

        public static readonly string txt = "txt";

        public static readonly string ppt = "ppt";

        public static readonly string doc = "doc";

        /// <summary>
        /// generic is the one entry here that is not a file extension.
        /// </summary>
        public static readonly string generic = "generic";
    }
    /// <summary>
    /// Has no null handling settings, so a null title is written as null.
    /// </summary>
    public class WhatsAppVoteSub
    {
        public string title { get; set; }
        /// <summary>
        /// Defaults to 0 when the option has no votes set.
        /// </summary>
        public int count { get; set; }
    }
}
