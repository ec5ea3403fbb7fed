/*
 * Stores one call-log row: its row id, the address, a date held as a double, a duration, a flags
 * integer, a contact id with a name, and whether the row came from deleted data. It is storage
 * only. ContactID starts at -1 rather than 0 until a contact id is assigned, and the strings start
 * empty.
 */
namespace GarviVo.Parsers.Information.Model
{
    public class CallHistory
    {
        private int _rowID;
        private string _address = "";
        private double _date;
        private int _duration;
        private int _flags;
        private int _contactID = -1;
        private string _name = "";
        private bool  _isDeletedData = false;

        public int RowID
        {
            get { return _rowID; }
            set { _rowID = value; }
        }
        public string Address
        {
            get { return _address; }
            set { _address = value; }
        }
        public double Date
        {
            get { return _date; }
            set { _date = value; }
        }
        public int Duration
        {
            get { return _duration; }
            set { _duration = value; }
        }
        public int Flags
        {
            get { return _flags; }
            set { _flags = value; }
        }
        public int ContactID
        {
            get { return _contactID; }
            set { _contactID = value; }
        }
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        public bool IsDeletedData
        {
            get { return _isDeletedData; }
            set { _isDeletedData = value; }
        }

        public CallHistory()
        {
        }
    }
}
