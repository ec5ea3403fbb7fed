using Module.Base.Model.DataDisplayed;
using Service.Android.Rom.Model;

namespace Module.Extract.Model.Phone
{
    /// <summary>
    /// The broken phone function's state: the data types chosen and the firmware found for the
    /// phone.
    /// </summary>
    public class PhoneParameter
    {
        public DataCategoryBase CategoryRoot { get; set; }

        public string WebPhoneModel { get; set; }

        public SamRomModel WebSamRomModel { get; set; }

        public SamRomModel SamRomModel { get; set; }

        public string romPath { get; set; }
    }
}
