/*
 * Represents one note for sync, with a generated key of the form Note/<positive int>, timestamps,
 * author, content and content type. The constructor fills every default, so a new Note can be sent
 * as is. UpdateNoteKey regenerates the key the same way the constructor does.
 */
using System;
using System.Security.Cryptography;

namespace GarviVo.Parsers.Information.Model
{
    public class Note
    {
        private int _rowId = 0;
        public Note()
        {
	        int rnd = 0;
	        // Retries until the four random bytes read as a positive Int32, so zero and negative
	        // values never reach the key. For example, on a little-endian machine bytes 78 56 34
	        // 12 give Note/305419896.
	        while (rnd <= 0)
	        {
	            RNGCryptoServiceProvider rand = new RNGCryptoServiceProvider();
	            byte[] symbols = new byte[4];
	            rand.GetBytes(symbols);
	            rnd = System.BitConverter.ToInt32(symbols,0);
	        }
	        string notekey = string.Format("Note/{0}",rnd);
	        NoteKey = notekey;

	        // Formatting to whole seconds and parsing back drops the sub-second part of the UTC
	        // time.
	        DateTime curDate =Convert.ToDateTime(DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss"));
	        DateCreated = curDate;
	        DateModified = curDate;
            RecordEntityName = "com.apple.notes.Note";

            ContentType = "text/html";
            Author = "calriVio";
        }

        public int RowId
        {
            get { return _rowId; }
            set { this._rowId = value; }
        }
        public string NoteKey { get; set; }
        public string Subject { get; set; }
        public string Author { get; set; }
        public string Content { get; set; }
        public string RecordEntityName { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime DateModified { get; set; }
        public Double CreatedDate { get; set; }
        public Double ModifiedDate { get; set; }
        public string ContentType { get; set; }

        public void UpdateNoteKey()
        {
            int rnd = 0;
            while (rnd <= 0)
            {
                RNGCryptoServiceProvider rand = new RNGCryptoServiceProvider();
                byte[] symbols = new byte[4];
                rand.GetBytes(symbols);
                rnd = System.BitConverter.ToInt32(symbols, 0);
            }
            string notekey = string.Format("Note/{0}", rnd);
            NoteKey = notekey;
        }
    }
}
