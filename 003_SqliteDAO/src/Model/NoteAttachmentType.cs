/*
 * Kinds of note attachment, implicitly numbered from zero, with Unkown last.
 */
namespace SqliteDAO.Model
{
    public enum NoteAttachmentType
    {
        Image,
        Draw,
        Unkown
    }
}
