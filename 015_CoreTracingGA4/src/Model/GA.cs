/*
 * Defines the shape of the Measurement Protocol JSON body that GA4Core serializes with
 * Newtonsoft.Json. That library honours DataContract, so on a DataContract class only the
 * DataMember members are written, under the names given there. OnSubmit fills one GA with one
 * GAEvent whose params carry the event's context.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Core.Tracing.GA4.Model
{
    [DataContract]
    class GA
    {
        [DataMember(Name = "client_id")]
        public string WebClientID { get; set; }
        /// <summary>
        /// Carries the MachineID given to SetTraceParameter.
        /// </summary>
        [DataMember(Name = "user_id")]
        public string UserID { get; set; }
        [DataMember(Name = "user_properties")]
        public GAUserProperty UserProperities { get; set; }
        /// <summary>
        /// Initialized here so that OnSubmit can Add without a null check.
        /// </summary>
        [DataMember(Name = "events")]
        public List<GAEvent> Events { get; set; } = new List<GAEvent>();
    }

    [DataContract]
    class GAEvent
    {
        /// <summary>
        /// Filled with the name passed to Tracing, after spaces become underscores.
        /// </summary>
        [DataMember(Name = "name")]
        public string EventCategory { get; set; }
        [DataMember(Name = "params")]
        public GAEventParmeter Parmeter { get; set; }
    }

    [DataContract]
    class GAEventParmeter
    {
        public string engagement_time_msec = "1";
        /// <summary>
        /// "ea" and "el" carry the action and label arguments of Tracing.
        /// </summary>
        [DataMember(Name = "ea")]
        public string eventAction;
        [DataMember(Name = "el")]
        public string eventLable;
        //device_model =devModel 手机型号 设置成不上报 ""
        [DataMember(Name = "devModel")]
        public string androidModel = "";
        //device_brand 手机厂商 基本上等于androidModel 设置成不上报 ""
        [DataMember(Name = "devBasebrand")]
        public string deviceBrand = "";
        [DataMember(Name = "androidVersion")]
        public string androidVersion = "";

        //cd2
        [DataMember(Name = "currentModule")]
        public string currentModule;
        /// <summary>
        /// Carries TrackSource, not a version number, under the product-version key.
        /// </summary>
        [DataMember(Name = "soft_productversion")]
        public string TrackSource;
        [DataMember(Name = "soft_os_version")]
        public string system;

        [DataMember(Name = "soft_trackversion")]
        public string traceVersion;

        //cd7
        [DataMember(Name = "detailPage")]
        public string detailPageSource = "";
        [DataMember(Name = "harassLocation")]
        public string harassLocation;

        [DataMember(Name = "lang")]
        public string language;
    }

    class GAUserProperty
    {
        public GVUserPropertyValue country;
        public GVUserPropertyValue city;
    }

    class GVUserPropertyValue
    {
        public string value;
    }
}
