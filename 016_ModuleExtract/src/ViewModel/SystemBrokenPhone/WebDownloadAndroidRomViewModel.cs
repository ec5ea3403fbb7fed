/*
 * Lets the user import a firmware zip that was downloaded by hand from the firmware site when the
 * ROM could not be fetched automatically. On each visit CreateClickText builds two clickable text
 * blocks: one opens the site page that best matches what the flow knows about the phone, the other
 * opens a page from resources. Add checks the chosen zip's name, then on a worker thread makes
 * sure WebSamRomModel exists and copies the zip into a per-model folder under the firmware path.
 * Completion stores that path as romPath and opens the transfer-possibility page. Back and the
 * back command both return to download confirmation.
 */
using Module.Base.Model.Parameter;
using Module.Base.Utilities;
using Module.Base.ViewModel.Module;
using Module.Extract.Model;
using Project.Enums.Control;
using Prism.Commands;
using Prism.Regions;
using System;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media;
using Utilities.AppTool;
using Utilities.FileFolderDialog;
using Utilities.ThreadInvoke;
using Utilities.TWeb;
using Utilities.WPF.UI;

namespace Module.Extract.ViewModel.SystemBrokenPhone
{
    public class WebDownloadAndroidRomViewModel : ModuleBase
    {
        /// <summary>
        /// The view shows a TextBlock built in code, because it carries an embedded clickable link.
        /// </summary>
        private TextBlock _samfwUrl;
        public TextBlock SamfwUrl
        {
            get { return _samfwUrl; }
            set
            {
                SetProperty(ref _samfwUrl, value, "SamfwUrl");
            }
        }

        /// <summary>
        /// Loading is raised before the copy starts and cleared in the completion callback on the
        /// main thread.
        /// </summary>
        private bool _loading;
        public bool Loading
        {
            get { return _loading; }
            set
            {
                SetProperty(ref _loading, value, "Loading");
            }
        }

        private TextBlock _samStep3;
        public TextBlock SamStep3
        {
            get { return _samStep3; }
            set
            {
                SetProperty(ref _samStep3, value, "SamStep3");
            }
        }

        public WebDownloadAndroidRomViewModel()
        {
            CommandBack = new DelegateCommand(OnCommandBack);
            CommandAdd = new DelegateCommand(OnCommandAdd);
        }

        private void OnCommandAdd()
        {
            var result = ChooseDialogTool.OpenSelectFileDialog("(*.zip)|*.zip", false);
            // Only one zip can be selected; a cancelled dialog returns an empty list and nothing
            // happens.
            if (result.Count > 0)
            {
                FileInfo fileInfo = new FileInfo(result[0]);
                // The prefix check lowercases the name, but the suffix check is case-sensitive on
                // the original name, so a file ending in .ZIP does not pass.
                if (fileInfo.Name.ToLower().StartsWith("samfw.com_") && fileInfo.Name.EndsWith(".zip"))
                {
                    Loading = true;
                    FunctionInvoke.InvokeByThread(delegate
                    {
                        // WebSamRomModel is filled only if it is null: from SamRomModel when that
                        // exists, otherwise with placeholder strings. An existing WebSamRomModel
                        // is left as it is.
                        if ((ModuleParameter as ExtractModuleParameter).phoneParameter.WebSamRomModel == null && (ModuleParameter as ExtractModuleParameter).phoneParameter.SamRomModel != null)
                        {
                            (ModuleParameter as ExtractModuleParameter).phoneParameter.WebSamRomModel = new Service.Android.Rom.Model.SamRomModel();
                            (ModuleParameter as ExtractModuleParameter).phoneParameter.WebSamRomModel.Model = (ModuleParameter as ExtractModuleParameter).phoneParameter.SamRomModel.Model;
                            (ModuleParameter as ExtractModuleParameter).phoneParameter.WebSamRomModel.Region = (ModuleParameter as ExtractModuleParameter).phoneParameter.SamRomModel.Region;
                            (ModuleParameter as ExtractModuleParameter).phoneParameter.WebSamRomModel.PDAVersion = (ModuleParameter as ExtractModuleParameter).phoneParameter.SamRomModel.PDAVersion;
                        }
                        else if ((ModuleParameter as ExtractModuleParameter).phoneParameter.WebSamRomModel == null && (ModuleParameter as ExtractModuleParameter).phoneParameter.SamRomModel == null)
                        {
                            (ModuleParameter as ExtractModuleParameter).phoneParameter.WebSamRomModel = new Service.Android.Rom.Model.SamRomModel();
                            (ModuleParameter as ExtractModuleParameter).phoneParameter.WebSamRomModel.Model = "UnknownModel";
                            (ModuleParameter as ExtractModuleParameter).phoneParameter.WebSamRomModel.Region = "UnknownRegion";
                            (ModuleParameter as ExtractModuleParameter).phoneParameter.WebSamRomModel.PDAVersion = "UnknownPDA";
                        }
                        string model = (ModuleParameter as ExtractModuleParameter).phoneParameter.WebSamRomModel.Model;
                        string region = (ModuleParameter as ExtractModuleParameter).phoneParameter.WebSamRomModel.Region;
                        string pda = (ModuleParameter as ExtractModuleParameter).phoneParameter.WebSamRomModel.PDAVersion;
                        // The folder name joins model, region and PDA. With the placeholders it
                        // becomes UnknownModel-UnknownRegion-UnknownPDA under Repair and then
                        // SamsungROM in the firmware path.
                        DirectoryInfo dr = new DirectoryInfo(Path.Combine(ApplicationTool.GetFirmwarePath(), "Repair", "SamsungROM", $"{model}-{region}-{pda}"));
                        // Create does nothing if the folder already exists.
                        dr.Create();
                        string file = Path.Combine(dr.FullName, fileInfo.Name);
                        fileInfo.CopyTo(file);
                        // fileInfo is a captured variable, so pointing it at the copy here is what
                        // makes the completion callback store the copied file's path as romPath.
                        fileInfo = new FileInfo(file);
                    }, "SystemBrokenPhone_Web_Download_Rom", delegate (string errorEvent)
                    {

                    }, delegate (bool result)
                    {
                        FunctionInvoke.InvokeByMainThread(delegate
                        {
                            Loading = false;
                            (ModuleParameter as ExtractModuleParameter).phoneParameter.romPath = fileInfo.FullName;
                            // The guide parameter sets the web-search page as where this came
                            // from, and the error-download page as the next step for the page
                            // opened below.
                            GuideParameter gp = new GuideParameter()
                            {
                                PreRegionName = RegionNames.Extract_SwitchFunction,
                                PreViewName = NavigationName.WebDownloadSearch,
                                NextRegionName = RegionNames.Extract_SwitchFunction,
                                NextViewName = NavigationName.SamErrorDownload,
                                SelectedCategoryString = (this.ModuleParameter as ExtractModuleParameter).SelectedTypeString,
                            };
                            AddNavigateParameter(NavigationParameter.GuideParameter, gp);
                            (ModuleParameter as ExtractModuleParameter).SubmitAction(Core.Tracing.Enum.EventAction.EarliestOtaImage, TrackingLableType.ExtractDataDeviceType, "Click", (this.ModuleParameter as ExtractModuleParameter).SelectedTypeString);
                            #region AppQuiry
                            // The registration check runs after romPath is stored and the tracking
                            // event is sent; an unregistered user stays on this page with the copy
                            // already made.
                            if (!CheckIsRegisted(PageType.SystemBroken)) return;
                            #endregion
                            RequestNavigate(RegionNames.Extract_SwitchFunction, NavigationName.TransferPossibility);
                        });
                    });
                    return;
                }
                // A zip whose name does not have the expected prefix is rejected with the same
                // message text that the first step shows.
                OpenConfirmationWindow(GetResourceValue("Pepair_Search_Rom_Error_Step1"), Project.Enums.Control.ConfirmWindow.ConfirmWindowButtonType.Confirm);
            }
        }
        private void OnCommandBack()
        {
            RequestNavigate(RegionNames.Extract_SwitchFunction, NavigationName.DownloadConfirm);
        }

        public override void OnGoBackEvent()
        {
            RequestNavigate(RegionNames.Extract_SwitchFunction, NavigationName.DownloadConfirm);
        }

        public void CreateClickText()
        {
            // The link target is worked out only when it is clicked. It uses the model, region and
            // PDA page if WebSamRomModel exists, otherwise the model page if WebPhoneModel is set,
            // otherwise the site's home page.
            SamfwUrl = UITool.CreateClickTextBlock(GetResourceValue("Pepair_Search_Rom_Error_Step1"),
              GetResourceObject("Brush_Foreground_Normal") as Brush, "https://samfw.com/", "https://samfw.com/", new DelegateCommand(delegate
              {
                  string url = null;
                  if ((ModuleParameter as ExtractModuleParameter).phoneParameter.WebSamRomModel == null)
                  {
                      if ((ModuleParameter as ExtractModuleParameter).phoneParameter.WebPhoneModel == null)
                      {
                          url = string.Format("https://samfw.com/");
                      }
                      else
                      {
                          url = string.Format("https://samfw.com/firmware/{0}", (ModuleParameter as ExtractModuleParameter).phoneParameter.WebPhoneModel);
                      }
                  }
                  else
                  {
                      var model = (ModuleParameter as ExtractModuleParameter).phoneParameter.WebSamRomModel.Model;
                      var region = (ModuleParameter as ExtractModuleParameter).phoneParameter.WebSamRomModel.Region;
                      var pda = (ModuleParameter as ExtractModuleParameter).phoneParameter.WebSamRomModel.PDAVersion;
                      url = string.Format("https://samfw.com/firmware/{0}/{1}/{2}", model, region, pda);
                  }
                  WebTool.OpenWebPage(url);
              }), "StyleFontButton",new System.Windows.Thickness());
            // Size and width are set after creation because the helper returns a ready-made
            // TextBlock.
            SamfwUrl.FontSize = 14;
            SamfwUrl.MaxWidth = 400;


            // The third step's link opens a URL read from resources and sends a tracking event
            // first.
            SamStep3 = UITool.CreateClickTextBlock(GetResourceValue("Pepair_Search_Rom_Error_Step3"),
            GetResourceObject("Brush_Foreground_Explian") as Brush, "{0}", GetResourceValue("Pepair_Search_Rom_Error_Step3_BtnText"), new DelegateCommand(delegate
            {
                ModuleParameter.SubmitAction(Core.Tracing.Enum.EventAction.URL_Download_Model);
                WebTool.OpenWebPage(GetResourceValue("Pepair_Search_Rom_Error_Step3_url"));
            }), "StyleFontButton", new System.Windows.Thickness());
            SamStep3.FontSize = 14;


        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            // Both text blocks are rebuilt on every visit, so the bound properties always get new
            // controls.
            CreateClickText();
        }

        public DelegateCommand CommandBack { get; }
        public DelegateCommand CommandAdd { get; }


    }
}
