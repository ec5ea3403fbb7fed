using System.Collections.Generic;

namespace Core.AndroidSupport.Model
{
    /// <summary>
    /// A contact as the phone's helper app sends and takes it.
    /// </summary>
    public class HttpContactModel
    {
        public string id { get; set; }

        public string rowContactId { get; set; }

        public HttpStringValues displayname { get; set; }

        public HttpStringValues nickname { get; set; }

        public HttpStringValues note { get; set; }

        public HttpStringValues companyName { get; set; }

        public HttpStringValues headImage { get; set; }

        public List<HttpLableValues> phoneData { get; set; }

        public List<HttpLableValues> emailData { get; set; }

        public List<HttpStringValues> websiteData { get; set; }

        public List<HttpLableValues> addressData { get; set; }

        public List<HttpLableValues> eventData { get; set; }

        public List<HttpLableValues> imData { get; set; }

        /// <summary>
        /// The phone has a picture for this contact; it is fetched separately into contactPhoto.
        /// </summary>
        public bool isImage { get; set; }

        public byte[] contactPhoto { get; set; }
    }
}
