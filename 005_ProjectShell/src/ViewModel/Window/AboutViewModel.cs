using Module.Base.ViewModel.DialogWindow;

namespace Project.Shell.ViewModel.Window
{
    /// <summary>
    /// The view model of AboutView: the product's version and release date, from the language pack.
    /// </summary>
    public class AboutViewModel : DialogWindowBase
    {
        public string Version => GetResourceValue("Product_Version");

        public string ReleaseDate => GetResourceValue("Product_ReleaseDate");
    }
}
