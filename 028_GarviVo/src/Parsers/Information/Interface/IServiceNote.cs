using System.Collections.Generic;
using GarviVo.Parsers.Information.Model;

namespace GarviVo.Parsers.Information.Interface
{
    /// <summary>
    /// Device-side notes, as the other service readers: the service is opened and closed
    /// explicitly, and each edit takes a whole list and reports success as a bool.
    /// </summary>
    public interface IServiceNote : INoteBase
    {
        bool CheckNoteValid();
        bool InsertNotes(List<Note> notes);
        bool ModifyNotes(List<Note> notes);
        bool DeleteNotes(List<Note> notes);
        int QueryNotesCount();
        object getNoteObject();
        bool OpenNoteService();
        void CloseNoteService();
    }
}
