/*
 * Adds a playback length in seconds to a file entry, along with a display string.
 */
namespace Module.Base.Model.DataDisplayed
{
    public class DataMediaBase : DataFileBase
    {
        private uint duration;

        public uint Duration
        {
            get { return this.duration; }
            set
            {
                // Format "c" turns 125 into 00:02:05 and 90061 into 1.01:01:01; DurationString
                // stays "--" until Duration is set.
                this.DurationString = System.TimeSpan.FromSeconds(value).ToString("c");
                this.duration = value;
            }
        }

        public string DurationString { get; private set; } = "--";

    }
}
