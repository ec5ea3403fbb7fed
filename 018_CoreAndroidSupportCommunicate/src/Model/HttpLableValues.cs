namespace Core.AndroidSupport.Model
{
    /// <summary>
    /// A labelled field of a contact (phone number, e-mail, address, event, IM).
    /// </summary>
    public class HttpLableValues
    {
        public long dataid { get; set; }

        public string value { get; set; }

        public string lable { get; set; }

        public string labletype { get; set; }

        public bool isdelete { get; set; }
    }
}
