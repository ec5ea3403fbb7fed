/*
 * Lists the items whose transfer failed, each with a name and a localized reason. On open the
 * dialog clears its list, sets IsLoadingData and builds the rows on a worker thread from
 * ResultDataManager's result list. Each row is added back on the main thread. GetName pulls a
 * display name from whichever model type the failed item is, and ReasonModel is the row type bound
 * to the list.
 */
using Project.Enums.Control;
using Service.Export.Model;
using System.Collections.ObjectModel;
using Utilities.AppTool;
using Utilities.ThreadInvoke;

namespace Module.Base.ViewModel.DialogWindow
{
    public class CheckReasonViewModel : DialogWindowBase
    {
        private bool isLoadingData;
        public bool IsLoadingData
        {
            get { return isLoadingData; }
            set
            {
                SetProperty(ref isLoadingData, value);
            }
        }

        public ObservableCollection<ReasonModel> DataItems { get; set; }

        public CheckReasonViewModel()
        {
            DataItems = new ObservableCollection<ReasonModel>();
        }


        public override void DialogOpened(Prism.Services.Dialogs.IDialogParameters parameters)
        {
            base.DialogOpened(parameters);

            IsLoadingData = true;
            // The list is cleared on the calling thread before the worker starts, so rows from an
            // earlier opening never mix with the new ones.
            DataItems.Clear();
            // The error callback also resets IsLoadingData, so a failure in CreateItems ends the
            // loading state just as success does.
            FunctionInvoke.InvokeByThread(() =>
            {
                this.CreateItems();
                IsLoadingData = false;
            },
            error =>
            {
                IsLoadingData = false;
            }
            );

        }

        private void CreateItems()
        {
            var temp = ResultDataManager.Instance.ResultList;
            foreach (ResultModel item in temp)
            {
                ReasonModel model = new ReasonModel();

                // Any FailedType other than the three handled cases keeps this unknown-error key.
                string str = "Error_File_UnKown";
                switch (item.FailedType)
                {
                    case EnumTransferResult.FileNotExist:
                        str = "Error_File_NotExist";
                        break;
                    case EnumTransferResult.FileCopyFailed:
                        str = "Error_File_CopyFail";
                        break;
                    case EnumTransferResult.DeviceCannotConnectNetwork:
                        str = "Error_Interner_Anomaly";
                        break;
                    default:
                        break;
                }


                model.Reason = GetResourceValue(str);

                model.Name = GetName(item);

                // Rows are added on the main thread because DataItems is an ObservableCollection
                // exposed to the view, while this loop runs on the worker.
                FunctionInvoke.InvokeByMainThread(() =>
                {
                    DataItems.Add(model);
                });
            }

        }

        /// <summary>
        /// Tests the item against known model types in order and returns the name field of the
        /// first match. An unknown type and a null item both return "" and differ only in what is
        /// logged: a warning naming the type, or an error.
        /// </summary>
        private string GetName(ResultModel result)
        {
            string name = "";

            if (result.TransferItem is string tempName)
            {
                name = tempName;
            }
            else if (result.TransferItem is IMBMedia media)
            {
                name = media.MName;
            }
            else if (result.TransferItem is IMBDocument targetDoc)
            {
                name = targetDoc.DName;
            }
            else if (result.TransferItem is IMBAlbum.Types.Photo photo)
            {
                name = photo.PName;
            }
            else if (result.TransferItem is IMBSMSChat.Types.Message.Types.Attachment attachment)
            {
                name = attachment.APartName;
            }
            else if (result.TransferItem is ECalendarModel calendarModel)
            {
                name = calendarModel.Title;
            }
            else if (result.TransferItem is ECallLogModel callLogModel)
            {
                name = callLogModel.Name;
            }
            else if (result.TransferItem is EContactModel contactModel)
            {
                name = contactModel.FullName;
            }
            else if (result.TransferItem is EWiFiModel wifiModel)
            {
                name = wifiModel.WifiName;
            }
            else if (result.TransferItem is Service.Export.Model.SocailModel.SocialChatModel socailModel)
            {
                name = socailModel.Title;
            }
            else if (result.TransferItem is SELLEVEXLabelValue labelValue)
            {
                name = labelValue.Value;
            }
            else
            {
                if (result.TransferItem != null)
                {
                    WriteWarning($"type <{result.TransferItem.GetType().Name}> is nost upport to view");
                }
                else
                {
                    WriteError("result Transferitem is null");
                }
            }

            return name;
        }

    }

    public class ReasonModel
    {
        public bool IsSelected { get; set; }
        public string Name { get; set; }
        public string Reason { get; set; }
    }
}
