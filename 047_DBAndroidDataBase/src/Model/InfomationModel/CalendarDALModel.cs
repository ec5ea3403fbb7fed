namespace DB.AndroidDataBase.Model.InfomationModel
{
    /// <summary>
    /// One event of an Android calendar; times in ms since 1970, AllDay as its column (0 or 1).
    /// </summary>
    public class CalendarDALModel
    {
        public string Summary { get; set; }

        public string Description { get; set; }

        public string Location { get; set; }

        public long StartTime { get; set; }

        public long EndTime { get; set; }

        public int AllDay { get; set; }
    }
}
