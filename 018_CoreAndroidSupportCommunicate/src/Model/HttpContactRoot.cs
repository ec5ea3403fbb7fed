using System.Collections.Generic;

namespace Core.AndroidSupport.Model
{
    /// <summary>
    /// One page of contacts; start is where the next page begins, -1 after the last.
    /// </summary>
    public class HttpContactRoot
    {
        public int start { get; set; }

        public List<HttpContactModel> list { get; set; }
    }
}
