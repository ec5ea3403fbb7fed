/*
 * Holds one browser history entry: title, URL, visit count, and a last visit date kept as a raw
 * double rather than a DateTime, so converting it is left to the caller.
 */
namespace GarviVo.Parsers.Information.Model
{
    public class SafariHistory
    {
        private string _title = "";
        private string _url = "";
        private int _visitCount;
        private double _lastVisitDate;

        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }
        public string Url
        {
            get { return _url; }
            set { _url = value; }
        }
        public int VisitCount
        {
            get { return _visitCount; }
            set { _visitCount = value; }
        }
        public double LastVisitDate
        {
            get { return _lastVisitDate; }
            set { _lastVisitDate = value; }
        }
    }
}
