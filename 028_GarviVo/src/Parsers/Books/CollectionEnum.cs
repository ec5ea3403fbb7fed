/*
 * Book collections numbered 0 to 4, with AllBooks as 0.
 */
namespace GarviVo.Parsers.Books
{
    public enum CollectionEnum
    { 
        AllBooks=0, 
        Books, 
        PDFs, 
        Purchased, 
        Other
    }
}
