using System.Collections.Generic;

namespace Core.AndroidSupport.Model
{
    /// <summary>
    /// One page of an album's audio; start is where the next page begins, -1 after the last.
    /// </summary>
    public class HttpAudioRoot
    {
        public int start { get; set; }

        public List<HttpAudioModel> list { get; set; }
    }
}
