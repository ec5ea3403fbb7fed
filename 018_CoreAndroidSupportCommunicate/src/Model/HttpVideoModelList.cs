using System.Collections.Generic;

namespace Core.AndroidSupport.Model
{
    public class HttpVideoModelList
    {
        public List<HttpVideoModel> list { get; set; }
    }
}
