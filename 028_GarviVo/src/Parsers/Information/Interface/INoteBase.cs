/*
 * A note contract with two queries, QueryNotes and QueryHightDBNotes, both returning lists.
 */
using System.Collections.Generic;
using GarviVo.Parsers.Information.Model;

namespace GarviVo.Parsers.Information.Interface
{
    public interface INoteBase
    {
        List<Note> QueryNotes();
        List<Note> QueryHightDBNotes();
    }
}
