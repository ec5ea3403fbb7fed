/*
 * Lets the user add a firmware .zip that was downloaded by hand. The file is copied into a folder
 * under the firmware path named model-region-PDA, the copy's path is stored on
 * RepairModuleParameter, and the flow moves on through the flash guide. WebSamRomModel, set by an
 * earlier step or filled in here, supplies both the folder name and the link built by
 * CreateClickText. The link text blocks are rebuilt on every navigation to the page, and their
 * click handlers read RepairModuleParameter only when clicked.
 */
using Core.Tracing.Enum;
using Microsoft.Win32;
using Module.Base.Model.Parameter;
using Module.Base.Utilities;
using Module.Base.ViewModel;
using Module.Base.ViewModel.Module;
using Module.Repair.Model;
using Module.Repair.View;
using Prism.Commands;
using Prism.Regions;
using Project.AndroidData.Connect;
using Project.Enums.Control;
using Project.Enums.Control.ConfirmWindow;
using Service.Android;
using Service.Android.Connection;
using Service.Android.Rom.Model;
using System;
using System.IO;
using System.Windows.Controls;
using Utilities;
using Utilities.AppTool;
using Utilities.FileOperation;
using Utilities.FileFolderDialog;
using Utilities.ThreadInvoke;
using Utilities.WPF.UI;


namespace Module.Repair.ViewModel
{
    public class WebDownloadAndroidRomViewModel : ModuleBase
    {
        public DelegateCommand CommandBack { get; }
        public DelegateCommand CommandAdd { get; }
        /// <summary>
        /// The view model holds finished TextBlock elements, not strings, and CreateClickText
        /// replaces them on each visit.
        /// </summary>
        private TextBlock _samfwUrl;
        public TextBlock SamfwUrl
        {
            get { return _samfwUrl; }
            set { SetProperty(ref _samfwUrl, value); }
        }
        /// <summary>
        /// True while the chosen file is copied on the worker thread; the completion callback
        /// clears it.
        /// </summary>
        private bool _loading;
        public bool Loading
        {
            get { return _loading; }
            set { SetProperty(ref _loading, value); }
        }
        private TextBlock _samStep3;
        public TextBlock SamStep3
        {
            get { return _samStep3; }
            set { SetProperty(ref _samStep3, value); }
        }

        public WebDownloadAndroidRomViewModel()
        {
            CommandBack = new DelegateCommand(OnCommandBack);
            CommandAdd = new DelegateCommand(OnCommandAdd);
        }

        /// <summary>
        /// Tracks the click and asks for one file, using only the first selection. A name ending in
        /// .zip is copied off the UI thread and then leads to the flash guide; any other name opens
        /// an error window.
        /// </summary>
        private void OnCommandAdd()
        {
            ModuleParameter.SubmitAction(EventAction.Action_Guide, TrackingLableType.By, "Add");
            var fileList = ChooseDialogTool.OpenSelectFileDialog("(*.zip)|*.zip");
            if (fileList.Count > 0)
            {
                FileInfo fileInfo = new FileInfo(fileList[0]);
                // EndsWith here is case-sensitive, so a file named ROM.ZIP fails this check and
                // shows the error window even though the dialog filter allowed it.
                if (fileInfo.Name.EndsWith(".zip"))
                {
                    Loading = true;
                    FunctionInvoke.InvokeByThread(() =>
                    {
                        // An existing WebSamRomModel is used as is. Otherwise it is built from
                        // SamRomModel's model, region and PDA (CSC and modem are not copied), or
                        // from placeholder strings when neither model exists.
                        if ((ModuleParameter as RepairModuleParameter).WebSamRomModel == null && (ModuleParameter as RepairModuleParameter).SamRomModel != null)
                        {
                            (ModuleParameter as RepairModuleParameter).WebSamRomModel = new SamRomModel();
                            (ModuleParameter as RepairModuleParameter).WebSamRomModel.Model = (ModuleParameter as RepairModuleParameter).SamRomModel.Model;
                            (ModuleParameter as RepairModuleParameter).WebSamRomModel.Region = (ModuleParameter as RepairModuleParameter).SamRomModel.Region;
                            (ModuleParameter as RepairModuleParameter).WebSamRomModel.PDAVersion = (ModuleParameter as RepairModuleParameter).SamRomModel.PDAVersion;
                        }
                        else if ((ModuleParameter as RepairModuleParameter).WebSamRomModel == null && (ModuleParameter as RepairModuleParameter).SamRomModel == null)
                        {
                            (ModuleParameter as RepairModuleParameter).WebSamRomModel = new SamRomModel();
                            (ModuleParameter as RepairModuleParameter).WebSamRomModel.Model = "UnknownModel";
                            (ModuleParameter as RepairModuleParameter).WebSamRomModel.Region = "UnknownRegion";
                            (ModuleParameter as RepairModuleParameter).WebSamRomModel.PDAVersion = "UnknownPDA";
                        }
                        var model = (ModuleParameter as RepairModuleParameter).WebSamRomModel.Model;
                        var region = (ModuleParameter as RepairModuleParameter).WebSamRomModel.Region;
                        var pdaVersion = (ModuleParameter as RepairModuleParameter).WebSamRomModel.PDAVersion;
                        // For example, model M1, region R1 and PDA P1 give the folder
                        // Repair\SamsungROM\M1-R1-P1 under the firmware path. With the
                        // placeholders it becomes UnknownModel-UnknownRegion-UnknownPDA.
                        DirectoryInfo selectRomDirectory = new DirectoryInfo(Path.Combine(ApplicationTool.GetFirmwarePath(), "Repair", "SamsungROM", string.Format("{0}-{1}-{2}", model, region, pdaVersion)));
                        // DirectoryInfo.Create does nothing when the folder already exists, so
                        // adding again for the same ROM reuses the folder.
                        selectRomDirectory.Create();
                        string copyFilePath = Path.Combine(selectRomDirectory.FullName, fileInfo.Name);
                        FileTool.CopyFile(fileList[0], copyFilePath);
                        // fileInfo is captured by both lambdas, so pointing it at the copy here
                        // makes the completion callback store the copied path, not the picked one.
                        fileInfo = new FileInfo(copyFilePath);
                    }, "Repair_Web_Download_Rom", (errorEvent) => { }, (result) =>
                    {
                        FunctionInvoke.InvokeByMainThread(() =>
                        {
                            Loading = false;
                            (ModuleParameter as RepairModuleParameter).romPath = fileInfo.FullName;
                            // Records this page as the previous step and the flash page as the
                            // next one, for the guide that follows.
                            GuideParameter guideParameter = new GuideParameter
                            {
                                PreRegionName = "Repair_MainView",
                                PreViewName = NavigationName.RepairWebDownloadAndroidRom,
                                NextRegionName = "Repair_MainView",
                                NextViewName = NavigationName.RepairFlashAndroidRom,
                            };
                            AddNavigateParameter(NavigationParameter.GuideParameter, guideParameter);
                            ModuleParameter.SubmitAction(EventAction.Btn_Click, TrackingLableType.By, "Click");
                            // When CheckIsRegisted returns false the page stays put; Loading has
                            // already been cleared and romPath already set.
                            if (!CheckIsRegisted(PageType.Fix_Feature, "", true, false))
                            {
                                return;
                            }
                            // The flash guide continues to the flash page with the guide parameter
                            // added above.
                            RequestNavigate("Repair_MainView", NavigationName.FlashGuideView);
                        });
                    });
                }
                else
                {
                  // Shown only when the selected name does not end in lower-case .zip; nothing is
                  // copied.
                  OpenConfirmationWindow(GetResourceValue("Pepair_Search_Rom_Error_Step1"),ConfirmWindowButtonType.OK,"","","");

                }
            }
        }

        private void OnCommandBack()
        {
            ModuleParameter.SubmitAction(EventAction.Action_Guide, TrackingLableType.By, "Back");
            OnGoBackEvent();
        }

        public override void OnGoBackEvent()
        {
            RequestNavigate("Repair_MainView", NavigationName.RepairHome);
        }

        /// <summary>
        /// Builds two clickable text blocks. The first opens a firmware site page built when
        /// clicked from the current RepairModuleParameter. The second opens a URL taken from
        /// resources.
        /// </summary>
        public void CreateClickText()
        {

            SamfwUrl = UITool.CreateClickTextBlock(GetResourceValue("Pepair_Search_Rom_Error_Step1"), GetResourceObject("Brush_Foreground_Normal") as System.Windows.Media.Brush, "https://samfw.com/", "https://samfw.com/", new DelegateCommand(() =>
                {
                    string url = null;
                    // With no WebSamRomModel the link uses WebPhoneModel alone; otherwise it ends
                    // in model/region/PDA, for example M1/R1/P1.
                    if ((ModuleParameter as RepairModuleParameter).WebSamRomModel == null)
                    {
                        url = string.Format("https://samfw.com/firmware/{0}", (ModuleParameter as RepairModuleParameter).WebPhoneModel);
                    }
                    else
                    {
                        var model = (ModuleParameter as RepairModuleParameter).WebSamRomModel.Model;
                        var region = (ModuleParameter as RepairModuleParameter).WebSamRomModel.Region;
                        var pdaVersion = (ModuleParameter as RepairModuleParameter).WebSamRomModel.PDAVersion;
                        url = string.Format("https://samfw.com/firmware/{0}/{1}/{2}", model, region, pdaVersion);
                    }
                    // The click is tracked with the exact URL before the page is opened.
                    ModuleParameter.SubmitAction(EventAction.Btn_Next, TrackingLableType.ByUrl, "Click", url);
                    Utilities.TWeb.WebTool.OpenWebPage(url);
                }), "StyleFontButton");
            // The font size is set after creation, so it overrides whatever size UITool gives the
            // block.
            SamfwUrl.FontSize = 14;


            // The link spans the {0} placeholder of the Step3 text and shows the BtnText resource
            // as its label.
            SamStep3 = UITool.CreateClickTextBlock(GetResourceValue("Pepair_Search_Rom_Error_Step3"), GetResourceObject("Brush_Foreground_Explian") as System.Windows.Media.Brush, "{0}", GetResourceValue("Pepair_Search_Rom_Error_Step3_BtnText"), new DelegateCommand(() =>
                 {
                     Utilities.TWeb.WebTool.OpenWebPage(GetResourceValue("Pepair_Search_Rom_Error_Step3_url"));
                 }), "StyleFontButton");
            SamStep3.FontSize = 14;

        }
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            ModuleParameter.SubmitAction(EventAction.Page_Load);
            // Runs on every arrival, so the links are rebuilt each time and the new TextBlocks
            // replace the old ones.
            CreateClickText();
        }
    }
}
