namespace GarviVo.DataTypes
{
    /// <summary>
    /// A track's rating as the music database stores it (stars times 20: 0 to 100).
    /// </summary>
    public class ZenteVanRating
    {
        public ZenteVanRating(int rating)
        {
            Ratingnum = rating;
        }

        public int Ratingnum { get; private set; }

        public int Stars
        {
            get { return Ratingnum / 20; }
        }
    }
}
