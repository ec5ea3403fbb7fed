/*
 * Signals a missing artwork database, with message id Ex_ArtworkDBNotFound and category Artwork
 * Problem.
 */
namespace GarviVo.Exceptions
{
    public class ArtworkDBNotFoundException : BaseSymeVexLibException
    {
        public ArtworkDBNotFoundException() : base("Ex_ArtworkDBNotFound")
        {
            this.Category = "Artwork Problem";
        }
    }
}
