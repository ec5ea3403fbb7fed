using System.Collections.Generic;

namespace Core.AndroidSupport.Model
{
    /// <summary>
    /// One page of an album's photos; start is where the next page begins, -1 after the last.
    /// </summary>
    public class HttpPhotoRoot
    {
        public int start { get; set; }

        public List<HttpPhotoModel> list { get; set; }
    }
}
