using System.Collections.Generic;

namespace Core.AndroidSupport.Model
{
    /// <summary>
    /// One page of the call log; start is where the next page begins, -1 after the last.
    /// </summary>
    public class HttpCallLogRoot
    {
        public int start { get; set; }

        public List<HttpCallLogModel> list { get; set; }
    }
}
