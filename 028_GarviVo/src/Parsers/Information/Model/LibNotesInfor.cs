/*
 * Property bag for a note record in which every field, dates included, is kept as an unparsed
 * string.
 */
using System.Security.Cryptography;

namespace GarviVo.Parsers.Information.Model
{
    public class LibNotesInfor
    {
        public string ID { get; set; }
        public string Subject { get; set; }
        public string Content { get; set; }
        public string CreateDate { get; set; }
        public string ModifiedDate { get; set; }
        public string ContentType { get; set; }
        public string Author { get; set; }        
    }
}
