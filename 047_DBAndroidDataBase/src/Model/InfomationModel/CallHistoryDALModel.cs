namespace DB.AndroidDataBase.Model.InfomationModel
{
    /// <summary>
    /// One call of an Android call log: the number (Address), the contact's name, when (Date, ms
    /// since 1970), how long (Duration, seconds) and its kind.
    /// </summary>
    public class CallHistoryDALModel
    {
        public string Address { get; set; }

        public string Name { get; set; }

        public long Date { get; set; }

        public long Duration { get; set; }

        public CallingFlags CallingType { get; set; }
    }
}
