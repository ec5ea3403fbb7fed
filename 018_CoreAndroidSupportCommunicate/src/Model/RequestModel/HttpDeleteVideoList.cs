using System.Collections.Generic;

namespace Core.AndroidSupport.Model.RequestModel
{
    /// <summary>
    /// The videos to delete in one request.
    /// </summary>
    public class HttpDeleteVideoList
    {
        public List<HttpDeleteVideoModel> delVideoData { get; set; }
    }
}
