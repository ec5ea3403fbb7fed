/*
 * Shows the data of a connected Android device grouped into categories, and runs the toolbar
 * actions on the selected category: export to PC, import files to the device, transfer to another
 * device, delete, refresh, create an album, and in-place editing of contacts and calendar events.
 * On navigation in, OnNavigatedToNew takes the module parameter, rebuilds CategoryItems and starts
 * OnRefresh. OnRefresh walks the categories one by one, reusing those still valid in
 * AndroidDataCacheService and querying the rest. Transfers are not run here: each action fills
 * _parameter.SelectedData, the direction flags and TransmissionType, then navigates to the
 * transfer view. OnImport, OnSave, OnCancel and OnModifyHeader pass editing state between them
 * through dc, editcalendar and contactHeadImgPath, and changes to UI objects are marshalled to the
 * main thread through FunctionInvoke.
 */
using static IMBAlbum.Types;
using SELLEVEXMedia = IMBMedia;
using SELLEVEXApp = IMBApp;
using static IMBSMSChat.Types;
using Module.Base.Enums;
using Module.Base.Model;
using Module.Base.Model.DataDisplayed;
using Module.Base.Model.DataDisplayed.Data;
using Module.Base.Model.Parameter;
using Module.Base.Model.Parameter.Dialog.Permission;
using Module.Base.Tool;
using Module.Base.Utilities;
using Module.Base.ViewModel.CommonControl.DataDisplayed;
using Module.DeviceManager.Model;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;
using Project.AndroidData.Connect;
using Project.Enums;
using Project.Enums.Control;
using Project.Enums.Control.ConfirmWindow;
using Project.Enums.Data;
using Service.Android.Connection;
using Service.Android.Device;
using Service.DllResSvrLibrary;
using Service.Export.ExportService.Android;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Image = System.Windows.Controls.Image;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Utilities;
using Utilities.AppTool;
using TransmissionType = Utilities.AppTool.TransmissionType;
using Utilities.Config;
using Utilities.Extensions;
using Utilities.FileFolderDialog;
using Utilities.ThreadInvoke;
using Utilities.WPF.Photo;
using DataDisplayed = Module.Base.Model.DataDisplayed;

namespace Module.DeviceManager.ViewModel.DeviceManager
{
    internal class DisplayedViewModel : DataDisplayedViewModel
    {
        /// <summary>
        /// File path of a head image picked in OnModifyHeader. OnSave uploads it for the contact
        /// being saved when the path is non-empty, and both OnSave and OnRefresh reset it to empty.
        /// </summary>
        public string contactHeadImgPath = "";
        /// <summary>
        /// Set to true when the page is navigated away from and false on navigation in; the
        /// background loop in OnRefresh checks it before each category and stops loading once it is
        /// true.
        /// </summary>
        private bool _isExistedView = false;
        /// <summary>
        /// OnNavigatedToNew replaces this instance with the module parameter, so the empty instance
        /// only serves calls made before the first navigation.
        /// </summary>
        private DeviceManagerModuleParameter _parameter = new DeviceManagerModuleParameter();
        /// <summary>
        /// Item count reported in the tracking label built by OnToolButtonClick. It is set by the
        /// action that ran: 1 for a new contact, the selected count for delete and transfers, and
        /// the number of files walked for an import.
        /// </summary>
        private int TarckingCount;
        /// <summary>
        /// Tracking label sent with the event in OnToolButtonClick; it is cleared and rebuilt on
        /// every toolbar click.
        /// </summary>
        private string lable = "";
        /// <summary>
        /// For Books and Document, collects "Format:" followed by the type of each checked group
        /// with a trailing "/", and this text is appended to the tracking label. OnToolButtonClick
        /// clears it first, so it covers one click only.
        /// </summary>
        private string format = "";

        public DisplayedViewModel()
        {
            // CreateAllToolButtons builds every button once; OnSelectCategoryChanged later chooses
            // which ones are visible through SetButtonState and SetToolButtonVisibile.
            DataDisplayedRegionName = "DeviceManager_DataDisplayed";
            AddAlbumCommand = new DelegateCommand(OnAddAlbum);
            SaveCommand = new DelegateCommand<object>(OnSave);
            CancelCommand = new DelegateCommand(OnCancel);
            EditCommand = new DelegateCommand(OnEdit);
            ModifyHeaderCommand = new DelegateCommand<object>(OnModifyHeader);
            CreateAllToolButtons();
            IsShowFilterData = false;
            IsShowBottomExportPanel = false;
        }

        public DelegateCommand AddAlbumCommand { get; private set; }

        public DelegateCommand EditCommand { get; private set; }

        public DelegateCommand<object> SaveCommand { get; private set; }

        public DelegateCommand CancelCommand { get; private set; }

        public DelegateCommand<object> ModifyHeaderCommand { get; private set; }

        /// <summary>
        /// Contact being edited. OnImport sets it to a blank new contact and OnSave sets it to the
        /// contact passed in; OnCancel removes it from the contacts list if it was never saved.
        /// </summary>
        public DataDisplayed.Data.DataContact dc;
        /// <summary>
        /// Calendar event being created or edited. While it is non-null, OnImport will not start
        /// another new event. It is cleared on save, cancel, refresh and category change.
        /// </summary>
        public DataDisplayed.Data.DataCalendar editcalendar;
        /// <summary>
        /// Preview image of the head picked in OnModifyHeader; the upload in OnSave reads the file
        /// from contactHeadImgPath, not this bitmap.
        /// </summary>
        public BitmapSource chooseContactHead;

        /// <summary>
        /// Joins the date part of date with the hour and minute of time and drops the seconds. For
        /// example, day 5 combined with a time of 14:37:52 gives day 5 at 14:37:00.
        /// </summary>
        private DateTime CreateDateTime(DateTime date, DateTime time)
        {
            return new DateTime(date.Year, date.Month, date.Day, time.Hour, time.Minute, 0);
        }

        /// <summary>
        /// Hides the editor, shows loading, then creates or updates the calendar event or contact
        /// on a worker thread through AndroidDataService. The completion callback calls
        /// OnRefresh(true), which marks the selected category invalid and reloads it from the
        /// device.
        /// </summary>
        private void OnSave(object args)
        {
            IsEditVisibility = false;
            AndroidDataService androidData = new AndroidDataService(_parameter.DeviceNumber);
            List<DataItemBase> dataCategory = new List<DataItemBase>();
            bool result = false;
            IsLoadingData = true;
            FunctionInvoke.InvokeByThread(() =>
            {
                if (args is DataDisplayed.Data.DataCalendar)
                {
                    // The editor keeps the date and the time of day in separate properties, and
                    // they are merged here before sending. Reading .Value on a null StartDateTime,
                    // StartTime, EndDateTime or EndTime throws InvalidOperationException.
                    editcalendar = args as DataDisplayed.Data.DataCalendar;
                    editcalendar.StartDateTime = CreateDateTime(editcalendar.StartDateTime.Value, editcalendar.StartTime.Value);
                    editcalendar.EndDateTime = CreateDateTime(editcalendar.EndDateTime.Value, editcalendar.EndTime.Value);
                    dataCategory.Add(editcalendar);
                    // IsNewAdd, set by OnImport, chooses between CreateData for a new event and
                    // UpdateData for an existing one.
                    if (editcalendar.IsNewAdd)
                    {
                        result = androidData.CreateData(dataCategory, DataCategory.Calendar);
                    }
                    else
                    {
                        result = androidData.UpdateData(dataCategory, DataCategory.Calendar);
                    }

                    // Clearing the field lets OnImport start another new event afterwards.
                    editcalendar = null;
                }
                else
                {
                    // Any argument that is not a DataCalendar is handled as a contact; the as cast
                    // yields null for any other type.
                    dc = args as DataDisplayed.Data.DataContact;
                   
                    // A head image is sent only when one was picked through OnModifyHeader since
                    // the last save or refresh.
                    if (!string.IsNullOrEmpty(contactHeadImgPath))
                    {
                        string path;
                        // The thumbnail data is scaled to 60 by 60 before upload. If
                        // GetPhotoThumbnailData returns null, that null is passed on to
                        // UpdateHeader without scaling.
                        byte[] tempdata =  ImageHelper.GetPhotoThumbnailData(contactHeadImgPath);
                        if(tempdata != null)
                        {
                            tempdata = ImageHelper.GetScalingImageData(tempdata, 60, 60);
                        }
                        androidData.UpdateHeader(dc, tempdata, out path);
                        // The path is reset so that a later save of another contact does not
                        // upload the same image again.
                        contactHeadImgPath = "";
                    }

                    dataCategory.Add(dc);
                    if (dc.IsNewAdd)
                    {
                        result = androidData.CreateData(dataCategory, DataCategory.Contacts);
                    }
                    else
                    {
                        result = androidData.UpdateData(dataCategory, DataCategory.Contacts);
                    }
                }
            }, "Save", null, new Action<bool>((s) => { OnRefresh(true); }));
        }

        /// <summary>
        /// Bound to EditCommand: it records the tracking event that matches the selected category
        /// (calendar or contacts) and opens the editor.
        /// </summary>
        private void OnEdit()
        {
            if (_parameter.SelectedDataCategory == DataCategory.Calendar)
            {
                ModuleParameter.SubmitAction(Core.Tracing.Enum.EventAction.CLICK_CALENDAR_NEW_EVENT, "By:Click");
            }
            else if (_parameter.SelectedDataCategory == DataCategory.Contacts)
            {
                ModuleParameter.SubmitAction(Core.Tracing.Enum.EventAction.CLICK_CONTACT_NEW_CONTACT, "By:Click");
            }
            IsEditVisibility = true;
        }

        /// <summary>
        /// Closes the editor and drops any new item that was never saved, then reloads the selected
        /// category so that unsaved edits to existing items are replaced by device data.
        /// </summary>
        private void OnCancel()
        {
            IsEditVisibility = false;
            // With no categories there is nothing to remove and no refresh is started.
            if (CategoryItems == null || CategoryItems.Count == 0)
            {
                return;
            }
            // OnImport inserted the new event into SelectedItem's children, so it is removed from
            // the same list.
            if (editcalendar != null && editcalendar.IsNewAdd)
            {
                SelectedItem.Child.Remove(editcalendar);
            }
            editcalendar = null;
            // A new contact was added to the contacts category's children by OnImport, so it is
            // removed from there.
            if (dc != null && dc.IsNewAdd)
            {
                CategoryItems.FirstOrDefault((j) => j.CategoryType == DataCategory.Contacts).Child.Remove(dc);
                // After a new contact is dropped, the first remaining contact, if any, is selected.
                SelectedItem = CategoryItems.FirstOrDefault((j) => j.CategoryType == DataCategory.Contacts).Child.FirstOrDefault();
                if (SelectedItem != null)
                {
                    SelectedItem.IsSelected = true;
                }
            }

            // OnRefresh(true) marks the selected category invalid in the cache, so the reload
            // reads it from the device again.
            OnRefresh(true);
        }

        #region 加载数据

        /// <summary>
        /// Builds a read-only RichTextBox for a chat item on the main thread and adds one paragraph
        /// per attachment of the underlying Message. Image attachments become rotated thumbnail
        /// images and text attachments become their text.
        /// </summary>
        private void CreateMessageAttachment(DataItemBase data)
        {

            IMBSMSChat.Types.Message messasge = data.OriginalData as IMBSMSChat.Types.Message;
            var flag = messasge.MSubName.Contains("3.15");
            FunctionInvoke.InvokeByMainThread(() =>
            {
                (data as DataDisplayed.Data.DataChat).MutAttachment = new RichTextBox()
                {
                    MaxWidth = 260,
                    MaxHeight = 350,
                    BorderThickness = new Thickness(0),
                    Padding = new Thickness(2),
                    IsReadOnly = true,
                    Background = GetBrushValue("Brush_Item_Line"),
                    VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                    FocusVisualStyle = null,
                    VerticalContentAlignment = VerticalAlignment.Top,
                    HorizontalContentAlignment = HorizontalAlignment.Center
                };
            }
            );

            // Each attachment is classified by its content type string ACt. One that contains
            // "image/" gets a picture paragraph and one that contains "text/" gets a text
            // paragraph; any other attachment adds nothing.
            messasge.Attachment.ToList().ForEach((i) =>
            {
                if (i.ACt.Contains("image/"))
                {

                    // The thumbnail is fetched from the device off the UI thread. An empty path
                    // means no image paragraph is added for that attachment.
                    string attpath = AndroidDeviceTool.Instance.GetThumbnial(_parameter.DeviceNumber, i);
                    if (!string.IsNullOrEmpty(attpath))
                    {
                        FunctionInvoke.InvokeByMainThread(() =>
                        {
                            var source = ImageHelper.GetBitmapSource(attpath);
                            var image = new Image()
                            {
                                HorizontalAlignment = HorizontalAlignment.Center,
                                MaxWidth = 190,
                                Margin = new Thickness(25, 0, 0, 0),
                                Stretch = System.Windows.Media.Stretch.UniformToFill,
                                Source = source,
                                RenderTransformOrigin = new Point(0.5, 0.5)
                            };
                            // The image is rotated -90 degrees about its own centre, because
                            // RenderTransformOrigin (0.5, 0.5) was set above.
                            RotateTransform rotateTransform = new RotateTransform(-90);
                            image.RenderTransform = rotateTransform;
                            Paragraph imgPara = new Paragraph();
                            imgPara.Inlines.Add(image);
                            (data as DataChat).MutAttachment.Document.Blocks.Add(imgPara);
                        }
                            );

                    }
                }
                FunctionInvoke.InvokeByMainThread(() =>
                {
                    if (i.ACt.Contains("text/"))
                    {
                        Paragraph textPara = new Paragraph();
                        textPara.Inlines.Add(i.AText);
                        (data as DataChat).MutAttachment.Document.Blocks.Add(textPara);
                    }
                });
            });
        }

        /// <summary>
        /// Gets the local path of a Photo's thumbnail from AndroidDeviceTool and decodes it on the
        /// calling thread, then assigns it to ThumbnailImage on the main thread. It returns early
        /// when the device number is null or empty or the item is not a Photo, and assigns nothing
        /// when decoding yields null.
        /// </summary>
        private void LoadPhotoThumbnial(DataDisplayed.DataFileBase fileBase)
        {
            var photo = (fileBase as DataItemBase).OriginalData as Photo;
            if (photo != null)
            {
                if (_parameter.DeviceNumber == null || _parameter.DeviceNumber == "")
                {
                    return;
                }
                var tempPath = AndroidDeviceTool.Instance.GetThumbnial(_parameter.DeviceNumber, photo);

                BitmapSource imgThumbnail = ImageHelper.GetBitmapSource(tempPath);
                if (imgThumbnail != null)
                {
                    FunctionInvoke.InvokeByMainThread(() =>
                    {
                        fileBase.ThumbnailImage = imgThumbnail;
                    });
                }
            }
        }

        /// <summary>
        /// Same steps as LoadPhotoThumbnial for video items backed by SELLEVEXMedia, without the
        /// device number check.
        /// </summary>
        private void LoadVideoThumbnial(DataDisplayed.DataFileBase fileBase)
        {
            var photo = (fileBase as DataItemBase).OriginalData as SELLEVEXMedia;
            if (photo != null)
            {
                var tempPath = AndroidDeviceTool.Instance.GetThumbnial(_parameter.DeviceNumber, photo);

                BitmapSource imgThumbnail = ImageHelper.GetBitmapSource(tempPath);
                if (imgThumbnail != null)
                {
                    FunctionInvoke.InvokeByMainThread(() =>
                    {
                        fileBase.ThumbnailImage = imgThumbnail;
                    });
                }
            }
        }

        /// <summary>
        /// Same steps for app items backed by SELLEVEXApp, so each app row shows its thumbnail.
        /// </summary>
        private void LoadAppThumbnial(DataDisplayed.DataFileBase fileBase)
        {
            var app = (fileBase as DataItemBase).OriginalData as SELLEVEXApp;
            if (app != null)
            {
                var tempPath = AndroidDeviceTool.Instance.GetThumbnial(_parameter.DeviceNumber, app);

                BitmapSource imgThumbnail = ImageHelper.GetBitmapSource(tempPath);
                if (imgThumbnail != null)
                {
                    FunctionInvoke.InvokeByMainThread(() =>
                    {
                        fileBase.ThumbnailImage = imgThumbnail;
                    });
                }
            }
        }

        /// <summary>
        /// Fills the MessageAttachment category with a copy of every chat marked IsAttachment,
        /// taken from all conversations of the given message category, then finalizes its counts.
        /// Each child of categoryBase must be a conversation whose children are DataChat, or the
        /// foreach cast throws.
        /// </summary>
        private void LoadMessageAttachment(DataCategoryBase categoryBase)
        {
            // Without a MessageAttachment category under the root, the method returns and nothing
            // changes.
            DataItemBase attcategory = (CategoryRoot as DataItemBase).Child.FirstOrDefault((p) => (p as DataDisplayed.DataCategoryBase).CategoryType == DataCategory.MessageAttachment);
            if (attcategory == null)
                return;
            foreach (var i in (categoryBase as DataItemBase).Child)
            {
                foreach (DataChat item in i.Child)
                {
                    if (item.IsAttachment)
                    {
                        // The copy shares ThumbnailImage and OriginalData with the source message
                        // but is parented to the attachment category.
                        DataDisplayed.Data.DataChat temp = new DataChat(DataCategory.MessageAttachment)
                        {
                            Parent = attcategory,
                            ThumbnailImage = item.ThumbnailImage,
                            OriginalData = item.OriginalData
                        };
                       (attcategory as DataItemBase).Child.Add(temp);
                    }
                }
            }

            CategoryLoadCompleted(attcategory as DataDisplayed.DataCategoryBase);
        }

        /// <summary>
        /// Ends a category load: it clears the loading flag, sets ItemCount to the sum of the
        /// children's totals, enables checking only when there are items, and re-registers the
        /// selection-change event. For example, children with totals 3 and 0 give ItemCount 3 with
        /// checking enabled, while all zeros leave checking disabled.
        /// </summary>
        private void CategoryLoadCompleted(DataDisplayed.DataCategoryBase categoryBase)
        {
            if (categoryBase == null)
            {
                return;
            }
            categoryBase.IsLoadingData = false;
            categoryBase.ItemCount = (categoryBase as DataItemBase).Child.Sum(p => p.GetTotalCount());
            categoryBase.IsCheckEnabled = categoryBase.ItemCount > 0;
            RegistCategorySelectionChangeEvent();
        }

        /// <summary>
        /// 加载消息缩略图
        /// </summary>
        private void LoadMessageThumbnial(DataDisplayed.Data.DataChat fileBase)
        {
            // Loads a thumbnail for every attachment of the message. Each decodable one overwrites
            // both Img and ThumbnailImage, so the last attachment with a decodable thumbnail is
            // the one shown. A message with no attachments returns at once.
            var tempmessage = (fileBase as DataItemBase).OriginalData as IMBSMSChat.Types.Message;
            if (tempmessage != null)
            {
                if (tempmessage.Attachment.Count == 0)
                {
                    return;
                }
                foreach (var i in tempmessage.Attachment)
                {
                    var tempPath = AndroidDeviceTool.Instance.GetThumbnial(_parameter.DeviceNumber, i);

                    BitmapSource imgThumbnail = ImageHelper.GetBitmapSource(tempPath);
                    if (imgThumbnail != null)
                    {
                        FunctionInvoke.InvokeByMainThread(() =>
                        {
                            fileBase.Img = imgThumbnail;
                            fileBase.ThumbnailImage = imgThumbnail;
                        });
                    }
                }
            }
        }

        #endregion 加载数据

        /// <summary>
        /// The new, empty category is added both to the root's children (the tree) and to
        /// CategoryItems (the list the page shows and that OnRefresh walks), with checking disabled
        /// until data arrives.
        /// </summary>
        private void CreateCategory(DataCategory dataCategory)
        {
            DataCategoryBase category = new DataCategoryBase(dataCategory, false, false);
            category.IsCheckEnabled = false;
            category.Parent = CategoryRoot;
            CategoryRoot.Child.Add(category);
            CategoryItems.Add(category);
        }

        /// <summary>
        /// 创建文件夹
        /// </summary>
        private void OnAddAlbum()
        {
            // Records the tracking event, opens the album dialog and, on confirmation, reads the
            // entered name from the Result parameter.
            ModuleParameter.SubmitAction(Core.Tracing.Enum.EventAction.CLICK_PHOTO_NEW_ALBUM, "By:Click");
            DialogWindowResult result = OpenDialogWindowNew(DialogWindowName.CreateAlbumWindow);
            if (result != null && result.Result)
            {
                bool isexits = false;
                string name = result.Parameters.GetValue<string>(DialogWindowParameter.Result.ToString());
                // Album names are compared exactly, case included, and only against the albums
                // of the photo category.
                CategoryRoot.Child.FirstOrDefault(j => j.ItemType is DataCategory.LocalPhoto or DataCategory.Photo).Child.ToList().ForEach(j =>
                {
                    // Once a duplicate is found the remaining albums are skipped. The return only
                    // leaves this lambda, which is why the flag is tested again after the loop.
                    if (isexits)
                    {
                        return;
                    }
                    // Only children whose ItemType is IOS_Album are compared by AlbumName; a match
                    // shows the "exists" alert with the name filled in.
                    if (j.ItemType == DataCategory.IOS_Album && (j as DataDisplayed.Data.DataAlbum).AlbumName == name)
                    {
                        isexits = true;
                        OpenConfirmationWindow(string.Format(GetResourceValue("DM_Photo_CreatAlbum_Alert_Exist"), (name)));
                        return;
                    }
                });
                if (isexits)
                {
                    return;
                }
                // The album is created on the device, and the list is reloaded only when
                // CreatePhotoAlbum returns true. OnRefresh() with its default argument reloads
                // just the selected category.
                AndroidDataService data = new AndroidDataService(_parameter.DeviceNumber);
                if (data.CreatePhotoAlbum(name))
                {
                    OnRefresh();
                }
            }
        }

        /// <summary>
        /// 导出
        /// </summary>
        private void OnExport()
        {
            // Export delegates to OnCommandToPC, which checks the selection and prepares the
            // transfer.
            OnCommandToPC();
        }

        /// <summary>
        /// 新建联系人或日程，其余分类导入数据到设备
        /// </summary>
        private void OnImport()
        {
            // For Contacts it adds a blank new contact to edit, for Calendar a new event in the
            // selected calendar, and for any other category it imports files from the PC through
            // OnCommandToDevice.
            if (_parameter.SelectedDataCategory == DataCategory.Contacts)
            {
                DataDisplayed.DataItemBase data = CategoryRoot.Child.First(J => J.ItemType == DataCategory.Contacts);

                CategoryItems.First(j => j.ItemType == DataCategory.Contacts).Child.ToList().ForEach(i =>
                {
                    // Every existing contact is unchecked and deselected, so the new contact is
                    // the only selected and checked one.
                    i.IsChecked = false;
                    i.IsSelected = false;
                });
                dc = new DataDisplayed.Data.DataContact()
                {
                    IsSelected = true,
                    IsChecked = true,
                    IsNewAdd = true
                };
                SelectedItem = dc;
                IsEditVisibility = true;
                // A new contact counts as one item in the tracking label.
                TarckingCount = 1;
                CategoryItems.FirstOrDefault(j => j.CategoryType == DataCategory.Contacts).Child.Add(dc);
                IsHasData = true;
            }
            else if (_parameter.SelectedDataCategory == DataCategory.Calendar)
            {
                // While an event is already being created or edited, no second one is started; the
                // user must save or cancel first.
                if (editcalendar != null)
                {
                    return;
                }
                SelectedCategory.SetChecked(false);
                SelectedCategory.SetSelected(false);
                editcalendar = new DataDisplayed.Data.DataCalendar()
                {
                    IsNewAdd = true,
                    IsSelected = true,
                    Parent = SelectedItem,
                    EndDateTime = DateTime.Now.AddHours(1),
                    StartDateTime = DateTime.Now
                };
                // A new event needs a selected calendar to live in. Without one a tip is shown and
                // the event object, built above with a null Parent, is discarded.
                if (SelectedItem == null)
                {
                    OpenConfirmationWindow(GetResourceValue("Calendar_New_Item_Tip"));
                    editcalendar = null;
                    return;
                }
                // The new event takes the CalendarId of the first event already in the selected
                // calendar. An empty calendar leaves CalendarId at its default.
                if (SelectedItem.Child.Any())
                {
                    editcalendar.CalendarId = (SelectedItem.Child[0] as DataDisplayed.Data.DataCalendar).CalendarId;
                }
                SelectedItem.IsSelected = true;
                // Inserting at index 0 shows the event first, and OnCancel removes it from the
                // same SelectedItem.
                SelectedItem.Child.Insert(0, editcalendar);
                IsEditVisibility = true;
                IsHasData = true;
            }
            else
            {
                OnCommandToDevice();
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        private void OnDelete()
        {
            // Deleting needs at least one selected item; otherwise the loading flag is cleared and
            // a warning is shown.
            if (!GetSelectData().Any())
            {
                IsLoadingData = false;
                OpenConfirmationWindow(GetResourceValue("Extract_Transfer_SelectWaring"));
                return;
            }
            AndroidDataService andData = new AndroidDataService(_parameter.DeviceNumber);
            // The prompt text depends on the count: exactly 1 uses PromptText_DeleteItem and any
            // other count uses PromptText_DeleteItems, both formatted with the count.
            if (OpenConfirmationWindow(GetSelectData().Count == 1 ? (GetResourceValue("PromptText_DeleteItem")).Format(GetSelectData().Count) : (GetResourceValue("PromptText_DeleteItems")).Format(GetSelectData().Count), ConfirmWindowButtonType.OkCancel))
            {
                // For messages, a device whose lowercased brand equals the fixed string gets a
                // not-supported message naming the device. Otherwise the permission dialog with
                // check type 1 must succeed before deleting.
                if (SelectedCategory.CategoryType is DataCategory.SMS or DataCategory.Messages)
                {
                    var device = AndroidConnect.Instance.GetDeviceBySerialNumber(_parameter.DeviceNumber);
                    if (device.Brand.ToLower() == "xiaomi")
                    {
                        OpenConfirmationWindow(string.Format(GetResourceValue("NotSupport_MIMessage"), (device.DeviceInfo.deviceName)));
                        return;
                    }
                    AddDialogWindowParameter(DialogWindowParameter.apiLevelRef, new AndroidPermissionParameter
                    {
                        deviceNumber = _parameter.DeviceNumber,
                        checkPermissionType = 1
                    });
                    if (!OpenDialogWindow(DialogWindowName.AndroidPermission))
                    {
                        return;
                    }
                }

                bool isConfirmed = true;
                // For apps, devices that BrandTool maps to either of the two brand values must
                // also pass an extra confirmation dialog.
                if (SelectedCategory.CategoryType == DataCategory.App) {
                    BrandEnum brand = BrandTool.GetBrand(AndroidDeviceTool.Instance.GetDeviceFromSerialNumber(_parameter.DeviceNumber).Brand);
                    if (brand == BrandEnum.Oppo || brand == BrandEnum.Realme)
                    {
                        isConfirmed = OpenDialogWindow(DialogWindowName.AppTipConfirmationView);
                    }
                }
                if (!isConfirmed)
                {
                    return;
                }
                List<DataDisplayed.DataItemBase> list = GetSelectData();
                TarckingCount = list.Count;

                // For Books and Document the checked group types are collected into format for the
                // tracking label.
                switch (SelectedCategory.CategoryType)
                {
                    case DataCategory.Books:
                        format = format + "Format:";
                        (SelectedCategory as DataItemBase).Child.ToList().ForEach(j =>
                        {
                            if (j.IsChecked != false)
                            {
                                format = format + (j as DataDisplayed.Data.DataBooks).BookType.ToString() + "/";
                            }
                        });
                        break;
                    case DataCategory.Document:
                        format = format + "Format:";
                        (SelectedCategory as DataItemBase).Child.ToList().ForEach(j =>
                        {
                            if (j.IsChecked != false)
                            {
                                format = format + (j as DataDisplayed.Data.DataDocument).DocumentType.ToString() + "/";
                            }
                        });
                        break;
                }

                // The deletion itself runs inside DeviceCacheDialog, which receives the callback,
                // the Delete button type and the selected list. These parameters must be added
                // before that dialog opens.
                var deletedata = new Func<object, object, bool>(DeleteDataCallBack);
                AddDialogWindowParameter(DialogWindowParameter.Operation, deletedata);
                AddDialogWindowParameter(DialogWindowParameter.Operation_Par1, ToolButtonType.Delete);
                AddDialogWindowParameter(DialogWindowParameter.Operation_Par2, list);
                OpenDialogWindow(DialogWindowName.DeviceCacheDialog);
                // After the dialog, the permission dialog with check type 2 is shown and the list
                // is reloaded, whatever either dialog returned.
                AddDialogWindowParameter(DialogWindowParameter.apiLevelRef, new AndroidPermissionParameter
                {
                    deviceNumber = _parameter.DeviceNumber,
                    checkPermissionType = 2
                });
                OpenDialogWindow(DialogWindowName.AndroidPermission);
                OnRefresh();
            }
            else
            {
                IsLoadingData = false;
                return;
            }
        }

        /// <summary>
        /// Called by DeviceCacheDialog with the list that was passed as Operation_Par2. It deletes
        /// those items on the device as the selected category's type and returns the service
        /// result. The cast throws if args1 is not a List&lt;DataItemBase&gt;.
        /// </summary>
        private bool DeleteDataCallBack(object args, object args1)
        {
            List<DataItemBase> li = (List<DataItemBase>)args1;
            AndroidDataService andData = new AndroidDataService(_parameter.DeviceNumber);
            return andData.DeleteData(li, SelectedCategory.CategoryType);
        }

        /// <summary>
        /// The flag is ignored; only the selected items of the current category are returned.
        /// </summary>
        protected override List<DataItemBase> GetSelectData(bool IsAttact = false)
        {
            return GetSignleSelectData(SelectedCategory);
        }

        /// <summary>
        /// The transfer view works on the data the caller has already stored in _parameter
        /// (SelectedData, flags, TransmissionType), so this call must come last.
        /// </summary>
        private void StartTransfer()
        {
            RequestNavigate("DataManager_SwitchFunction", NavigationName.Transfer_V2);
        }

        /// <summary>
        /// 修改头像
        /// </summary>
        private void OnModifyHeader(object agrs)
        {
            // Only a DataContact argument is handled. The first file chosen in the single-select
            // image dialog becomes the pending upload path for OnSave, and its thumbnail is shown
            // at once on both SelectedItem and the contact.
            DataDisplayed.Data.DataContact contact = agrs as DataDisplayed.Data.DataContact;
            if (contact != null)
            {
                List<string> filepath = ChooseDialogTool.OpenSelectFileDialog("image file(*.bmp,*.jpg,*.png,*gif,*tiff,*icon)|*.png;*.jpg;*.bmp;*.gif;*.icon;*.tiff", false);
                if (filepath.Count > 0)
                {
                    chooseContactHead = ImageHelper.GetSMSAttaThumbnailData(filepath.FirstOrDefault());
                    contactHeadImgPath = filepath.FirstOrDefault();
                    (SelectedItem as DataDisplayed.Data.DataContact).Header = chooseContactHead;
                    contact.Header = chooseContactHead;
                }
            }
        }

        /// <summary>
        /// 点击工具按钮
        /// </summary>
        public override void OnToolButtonClick(ToolButton button)
        {
            // The tracking event name is taken before the action runs, and the label is built
            // afterwards because the action sets TarckingCount and format.
            string eventAction = TrackingHelper.GetInstance.SetTrackingContent(_parameter.SelectedDataCategory, button.ButtonType);
            lable = "";
            format = "";
            _parameter.toolButtonType = button.ButtonType;
            // This stays true for every button except a SelectDevice click that cannot build a
            // device list; in that case no tracking event is sent.
            bool isCreateSelect = true;
            switch (button.ButtonType)
            {
                case ToolButtonType.Transfer:
                    OnExport();
                    // For example, exporting 3 checked items gives "By:Click;Amount:3". For Books
                    // or Document, ";Format:" plus the checked group types, each ending in "/", is
                    // appended.
                    lable = string.Format("By:Click;Amount:{0}", TarckingCount);
                    if (_parameter.SelectedDataCategory == DataCategory.Books || _parameter.SelectedDataCategory == DataCategory.Document)
                    {
                        lable = lable + ";" + format;
                    }
                    break;

                case ToolButtonType.TransferToDevice:
                    OnCommandToDevice();
                    lable = string.Format("By:Click;Amount:{0}", TarckingCount);
                    break;

                case ToolButtonType.CatchData:
                case ToolButtonType.ToDevice:
                    OnImport();
                    if (_parameter.SelectedDataCategory == DataCategory.Calendar)
                    {
                        lable = "By:Click";
                    }
                    else
                    {
                        lable = string.Format("By:Click;Amount:{0}", TarckingCount);
                    }
                    break;

                case ToolButtonType.Delete:
                    OnDelete();
                    lable = string.Format("By:Click;Amount:{0}", TarckingCount);
                    if (_parameter.SelectedDataCategory == DataCategory.Books || _parameter.SelectedDataCategory == DataCategory.Document)
                    {
                        lable = lable + ";" + format;
                    }
                    break;

                case ToolButtonType.Refresh:
                    lable = "By:Click";
                    if (SelectedCategory == null)
                    {
                        break;
                    }
                    // Refresh marks only the selected category invalid in the cache and reloads it
                    // without awaiting; it also closes the editor and drops any pending event.
                    AndroidDataCacheService.Instance.SetDataInvalid(_parameter.DeviceNumber, SelectedCategory.CategoryType);
                    RefreshSignleCategory(SelectedCategory);
                    IsEditVisibility = false;
                    editcalendar = null;
                    break;

                case ToolButtonType.SelectDevice:
                    // When no device list can be built, a tip is shown and the switch ends without
                    // a label.
                    isCreateSelect = CreateSelectDeviceList();
                    if (!isCreateSelect)
                    {
                        OpenConfirmationWindow(GetResourceValue("DoubleConnect_Android_Tip"));
                        break;
                    }
                    // The label holds the number of checked items and the number of other
                    // connected devices.
                    lable = string.Format("Amount:{0}; Quality: {1}", SelectedCategory.GetCheckedCount(), OtherDeviceList.Count);
                    break;
            }
            if (isCreateSelect)
            {
                ModuleParameter.SubmitAction(eventAction, lable);
            }
        }

        /// <summary>
        /// Picking a device in the select panel starts a transfer of the selected items to that
        /// device's serial number.
        /// </summary>
        protected override void OnClickDevice(DeviceModel device)
        {
            OnCommandDeviceToDevice(device.SerialNumber);
        }

        /// <summary>
        /// Compares with the module parameter's device number using a case-sensitive Equals.
        /// </summary>
        protected override bool IsCurrectDevice(string deviceNumber)
        {
            return ((DeviceManagerModuleParameter)base.ModuleParameter).DeviceNumber.Equals(deviceNumber);
        }

        protected override void OnChildItemSelectionChanged()
        {
            base.OnChildItemSelectionChanged();
        }

        protected override void OnSearchTextChanged()
        {
            base.OnSearchTextChanged();
            TrackingHelper.GetInstance.SetTrackingContent(_parameter.SelectedDataCategory, ToolButtonType.Search);
        }

        /// <summary>
        /// Book and document categories that arrive as flat lists (first child marked IsAsChildren)
        /// are regrouped by type before the base class handles the selection. The toolbar, filter,
        /// editor and selection tip are then reset for the new category.
        /// </summary>
        protected override void OnSelectCategoryChanged(DataDisplayed.DataCategoryBase category)
        {
            // The start time is only used for the timings written to the console.
            var t = DateTime.Now;
            if (category.Child != null)
            {
                if (category.Child.Any() && category.Child[0].IsAsChildren)
                {
                    if (category.CategoryType == DataCategory.Document)
                    {
                        CreateDocumentModel(category);
                        Console.WriteLine("Document" + (DateTime.Now - t).ToString());
                    }
                    else if (category.CategoryType == DataCategory.Books)
                    {
                        CreateBookModel(category);
                        Console.WriteLine("Books" + (DateTime.Now - t).ToString());
                    }
                }
            }

            base.OnSelectCategoryChanged(category);
            // Refresh is always offered, and SetButtonState adds the buttons that fit the
            // category.
            ToolButtonType temp = ToolButtonType.Refresh;
            temp = SetButtonState(category, temp);
            SetToolButtonVisibile(temp);
            // The ItemType is stored so that OnRefresh and ResetProperty can select this category
            // again after a reload.
            _parameter.SelectedDataCategory = category.ItemType;
            IsShowFilterData = false;
            IsEditVisibility = false;
            editcalendar = null;
            SetSelectionTip();
        }

        /// <summary>
        /// Regroups book items into one parent node per BookType, each parent holding its books
        /// with ItemCount set. For example, 3 books of type A and 2 of type B give two parents with
        /// counts 3 and 2. The check-changed event is unregistered during the rebuild and
        /// registered again at the end.
        /// </summary>
        private void CreateBookModel(DataDisplayed.DataCategoryBase categoryBase)
        {
            categoryBase.UnregistCheckChangedEvent();
            categoryBase.ChangeNavigationName(NavigationName.DisplayedDataBooksView);
            categoryBase.IsAsChildren = false;

            List<DataBooks> books = new List<DataBooks>();
            foreach (var i in categoryBase.Child)
            {
                // A child that has children is an existing group, so its members are taken out;
                // this lets data that is already grouped be regrouped.
                if (i.Child.Any())
                {
                    foreach (var j in i.Child)
                    {
                        books.Add(j as DataBooks);
                    }
                }
                else
                {
                    var book = i as DataBooks;
                    books.Add(book);
                }
            }
            var books2 = books.GroupBy(o => o.BookType).ToList();
            categoryBase.Child.Clear();

            foreach (var i in books2)
            {
                DataBooks parent = new DataBooks();
                parent.BookType = i.Key;
                parent.ItemCount = i.Count();
                parent.Parent = categoryBase;
                foreach (DataBooks item in i)
                {
                    item.Parent = parent;
                    item.IsAsChildren = true;
                    parent.Child.Add(item);
                    // The parents get IsAsChildren false, so the check in OnSelectCategoryChanged,
                    // which reads Child[0].IsAsChildren, does not regroup the same category again.
                    parent.IsAsChildren = false;
                }
                categoryBase.Child.Add(parent);
            }
            categoryBase.RegistCheckChangedEvent();
        }

        /// <summary>
        /// Same regrouping as CreateBookModel, keyed on DocumentType, with the document navigation
        /// view.
        /// </summary>
        private void CreateDocumentModel(DataDisplayed.DataCategoryBase categoryBase)
        {
            categoryBase.UnregistCheckChangedEvent();
            categoryBase.ChangeNavigationName(NavigationName.DisplayedDataDocumentView);
            categoryBase.IsAsChildren = false;

            List<DataDocument> documents = new List<DataDocument>();
            foreach (var i in categoryBase.Child)
            {
                if (i.Child.Any())
                {
                    foreach (var j in i.Child)
                    {
                        documents.Add(j as DataDocument);
                    }
                }
                else
                {
                    var doc = i as DataDocument;
                    documents.Add(doc);
                }
            }
            var books2 = documents.GroupBy(o => o.DocumentType).ToList();
            categoryBase.Child.Clear();

            foreach (var i in books2)
            {
                DataDocument parent = new DataDocument();
                parent.DocumentType = i.Key;
                parent.ItemCount = i.Count();
                parent.Parent = categoryBase;
                foreach (DataDocument item in i)
                {
                    item.Parent = parent;
                    item.IsAsChildren = true;
                    parent.Child.Add(item);
                    parent.IsAsChildren = false;
                }
                categoryBase.Child.Add(parent);
            }
            categoryBase.RegistCheckChangedEvent();
        }

        /// <summary>
        /// Adds button flags with bitwise OR: SelectDevice always, and the rest by category. For
        /// example, Calendar with Refresh passed in gives Refresh | SelectDevice | Transfer |
        /// ToDevice | Delete. A category not listed keeps only the incoming flags plus
        /// SelectDevice.
        /// </summary>
        private ToolButtonType SetButtonState(DataDisplayed.DataCategoryBase category, ToolButtonType buttonType)
        {
            buttonType = buttonType | ToolButtonType.SelectDevice;
            switch (category.ItemType)
            {
                case DataCategory.LocalPhoto:
                case DataCategory.Photo:
                case DataCategory.Videos:
                case DataCategory.Music:
                case DataCategory.Audio:
                case DataCategory.Document:
                case DataCategory.Books:
                    buttonType = buttonType | ToolButtonType.Transfer | ToolButtonType.Delete | ToolButtonType.TransferToDevice;
                    break;

                case DataCategory.SMS:
                case DataCategory.Messages:
                    buttonType = buttonType | ToolButtonType.Transfer | ToolButtonType.Delete;
                    break;

                case DataCategory.Contacts:
                    buttonType = buttonType | ToolButtonType.Transfer | ToolButtonType.CatchData | ToolButtonType.TransferToDevice | ToolButtonType.Delete;
                    break;

                case DataCategory.Calendar:
                    buttonType = buttonType | ToolButtonType.Transfer | ToolButtonType.ToDevice | ToolButtonType.Delete;
                    break;

                case DataCategory.Call_Log:
                case DataCategory.CallLog:
                    buttonType = buttonType | ToolButtonType.Transfer | ToolButtonType.Delete;
                    break;

                case DataCategory.App:
                    buttonType = buttonType | ToolButtonType.Transfer | ToolButtonType.Delete | ToolButtonType.TransferToDevice;
                    break;

                case DataCategory.WhatsApp:
                case DataCategory.Whatsapp:
                case DataCategory.WhatsAppBusiness:
                    buttonType = buttonType | ToolButtonType.Transfer | ToolButtonType.Delete | ToolButtonType.TransferToDevice;
                    break;

                case DataCategory.FoundCategory:
                    buttonType = buttonType | ToolButtonType.Transfer;
                    break;

                default:

                    break;
            }
            return buttonType;
        }

        #region 导航

        /// <summary>
        /// Setting the flag stops the background loading loop of OnRefresh. Unsubscribing keeps the
        /// disconnect handler from being added twice when the page is entered again.
        /// </summary>
        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            _isExistedView = true;
            AndroidConnect.Instance.DeviceDisconnectedEvent -= Instance_DeviceDisconnectedEvent;
            base.OnNavigatedFrom(navigationContext);
        }

        /// <summary>
        /// Resets the leave flag and the transfer result records, shows the toolbar options, takes
        /// the module parameter and its SelectedCategory as the tree root, and starts a first load
        /// with isViewLoaded false.
        /// </summary>
        public override void OnNavigatedToNew(NavigationContext navigationContext)
        {
            _isExistedView = false;
            ModuleParameter.TrackingEventCategory = Core.Tracing.Enum.EventCategory.DeviceMain_DataManager;
            ResultDataManager.ClearRecord();

            IsShowBottomSelectionTip = true;
            IsShowFilterData = false;
            // Subscribed here and removed in OnNavigatedFrom and OnGoBackEvent.
            AndroidConnect.Instance.DeviceDisconnectedEvent += Instance_DeviceDisconnectedEvent;
            IsShowToPC = true;
            IsToPCEnabled = true;
            IsShowImportFromDevice = true;
            IsImportFromDeviceEnabled = true;
            IsShowAddAlbumButton = true;
            // This must precede OnRefresh, which reads the device number, the category tree and
            // the stored category from _parameter.
            _parameter = (DeviceManagerModuleParameter)ModuleParameter;
            CategoryRoot = _parameter.SelectedCategory;
            _parameter.NavigationBarVM.IsShowBackButton = true;
            OnRefresh(false);
            WriteInfo("display data of <" + _parameter.DeviceNumber + ">");
        }

        /// <summary>
        /// 刷新当前分类
        /// </summary>
        private void OnRefresh(bool isViewLoaded = true)
        {
            // With isViewLoaded true, the selected category is marked loading and invalid, so the
            // loop below reloads it while still-valid categories are reused from the cache. With
            // false, CategoryItems is rebuilt from _parameter, and after a short delay the
            // selection change runs again if the selected category differs from the one before.
            contactHeadImgPath = "";
            SelectionTip = null;
            if (isViewLoaded && SelectedCategory != null)
            {
                SelectedCategory.IsLoadingData = true;
                AndroidDataCacheService.Instance.SetDataInvalid(_parameter.DeviceNumber, SelectedCategory.CategoryType);
            }
            if (!isViewLoaded)
            {
                // The previous category type is taken before ResetProperty replaces
                // SelectedCategory, so the two can be compared after the rebuild.
                DataCategory lastCategory = DataCategory.None;
                if (SelectedCategory != null)
                {
                    lastCategory = SelectedCategory.CategoryType;
                }
                ResetProperty();
                FunctionInvoke.InvokeByMainThread(() =>
                {
                    RegistCategorySelectionChangeEvent();
                    foreach (var i in CategoryItems)
                    {
                        i.IsChecked = false;
                    }
                    Task.Run(async () =>
                    {
                        // The 50 ms delay gives the selection made by ResetProperty on the main
                        // thread time to apply before the comparison.
                        await Task.Delay(50);
                        if (lastCategory != SelectedCategory.CategoryType)
                        {
                            OnSelectCategoryChanged(SelectedCategory);
                        }
                    });
                });
            }
            // The page loading indicator follows the selected category; with none selected it
            // stays on until the loop finishes.
            if (SelectedCategory == null)
            {
                IsLoadingData = true;
            }
            else
            {
                IsLoadingData = SelectedCategory.IsLoadingData;
            }
            // Goes through CategoryItems in order. On a first load it polls every 100 ms while a
            // category is still loading, and it stops once the page has been left. Cached
            // categories get their children reparented and are marked loaded, while invalid ones
            // are queried and awaited, so categories load one after another.
            FunctionInvoke.InvokeByTaskFactory(async () =>
            {
                for (int index = 0; index < CategoryItems.Count; index++)
                {
                    var dataCategory = CategoryItems[index];
                    while (!isViewLoaded && dataCategory.IsLoadingData)
                    {
                        Thread.Sleep(100);
                    }

                    if (_isExistedView)
                    {
                        break;
                    }
                    if (!AndroidDataCacheService.Instance.IsCategoryInvalided(_parameter.DeviceNumber, dataCategory.CategoryType))
                    {
                        foreach (var i in dataCategory.Child)
                        {
                            i.Parent = dataCategory;
                        }
                        dataCategory.IsLoadingData = false;
                        if (SelectedCategory != null && SelectedCategory.CategoryType == dataCategory.CategoryType)
                        {
                            OnSelectCategoryChanged(dataCategory);
                            IsLoadingData = dataCategory.IsLoadingData;
                        }
                        continue;
                    }
                    await RefreshSignleCategory(dataCategory);
                }
                // After the loop, the category whose ItemType matches the stored
                // SelectedDataCategory is marked selected again.
                for (int i = 0; i < CategoryItems.Count; i++)
                {
                    if (CategoryItems[i].ItemType == _parameter.SelectedDataCategory)
                    {
                        CategoryItems[i].IsSelected = true;
                    }
                }
                LoadDataFinished();
                _parameter.IsNeedReadData = false;
            }, 400);
        }

        /// <summary>
        /// 刷新某一项
        /// </summary>
        private async Task RefreshSignleCategory(DataDisplayed.DataCategoryBase dataCategory)
        {
            // The page shows loading only when the refreshed category is the selected one. The
            // query then runs on a worker task with checking disabled, and afterwards the category
            // is marked loaded and checkable and its check-changed event is unregistered and
            // registered again.
            if (SelectedCategory != null && SelectedCategory.CategoryType == dataCategory.CategoryType)
            {
                IsLoadingData = true;
            }
            await Task.Run(async () =>
            {
                dataCategory.IsLoadingData = true;
                dataCategory.IsChecked = false;
                dataCategory.IsCheckEnabled = false;
                await AndroidDataCacheService.Instance.QueryData(_parameter.DeviceNumber, dataCategory, false);
                dataCategory.IsDataLoaded = true;
                dataCategory.IsLoadingData = false;
                dataCategory.IsCheckEnabled = true;
                dataCategory.UnregistCheckChangedEvent();
                dataCategory.RegistCheckChangedEvent();
                // If the category is still selected after the query, the selection change runs
                // again to rebuild the view, toolbar and tip with the new data.
                if (SelectedCategory != null && SelectedCategory.CategoryType == dataCategory.CategoryType)
                {
                    OnSelectCategoryChanged(dataCategory);
                    IsLoadingData = dataCategory.IsLoadingData;
                }
            });
        }

        /// <summary>
        /// 重置相关属性
        /// </summary>
        protected override void ResetProperty()
        {
            // On the main thread, CategoryItems is refilled from the children of
            // _parameter.SelectedCategory with selection and checks cleared. The child matching
            // SelectedDataCategory becomes SelectedCategory; if none matches, SelectedCategory is
            // left as it was.
            FunctionInvoke.InvokeByMainThread(() =>
            {
                CategoryItems.Clear();
                foreach (DataCategoryBase child in _parameter.SelectedCategory.Child)
                {
                    child.IsSelected = false;
                    child.IsChecked = false;

                    CategoryItems.Add(child);
                    if (_parameter.SelectedDataCategory == child.ItemType)
                    {
                        SelectedCategory = child;
                        child.IsSelected = true;
                    }
                }
            });
        }
        #endregion navigation

        #region 界面逻辑
        /// <summary>
        /// Shows the total and checked counts of the selected category in the bottom tip, together
        /// with select-all and unselect-all commands; with no category nothing is shown.
        /// </summary>
        public override void SetSelectionTip()
        {
            if (SelectedCategory == null)
            {
                return;
            }
            int totalcount = SelectedCategory.GetTotalCount();
            int selectedcount = SelectedCategory.GetCheckedCount();

            SetSelectionTipText(totalcount, selectedcount, new DelegateCommand(OnSelectAll), new DelegateCommand(OnUnselectAll));
        }

        /// <summary>
        /// 全不选中选中
        /// </summary>
        private void OnUnselectAll()
        {
            // Unchecks the whole selected category and updates the tip so its counts match.
            SelectedCategory?.SetChecked(false);
            SetSelectionTip();
        }

        /// <summary>
        /// 全选
        /// </summary>
        private void OnSelectAll()
        {
            SelectedCategory?.SetChecked(true);
            SetSelectionTip();
        }

        public override void OnCommandToTrash()
        {
        }

        /// <summary>
        /// Leaving removes the disconnect handler, then goes to the device info view if any device
        /// is still connected, or to the no-driver view otherwise.
        /// </summary>
        public override void OnGoBackEvent()
        {
            base.OnGoBackEvent();
            AndroidConnect.Instance.DeviceDisconnectedEvent -= Instance_DeviceDisconnectedEvent;
            if (AndroidConnect.Instance.IsHasDevice)
            {
                RequestNavigate("DataManager_SwitchFunction", NavigationName.Device_Info);
            }
            else
            {
                RequestNavigate("DataManager_SwitchFunction", NavigationName.NoDriver);
            }
        }

        #endregion 界面逻辑

        #region 重写方法

        /// <summary>
        /// Called to fill an item's thumbnail or attachment view, dispatching on ItemType. Photos,
        /// videos and apps get thumbnails, messages get the attachment box, and any other type gets
        /// nothing.
        /// </summary>
        protected override void OnLoadAttachment(DataDisplayed.DataItemBase data)
        {
            try
            {
                switch (data.ItemType)
                {
                    case DataCategory.LocalPhoto:
                    case DataCategory.Photo:
                    case DataCategory.Photos:
                        LoadPhotoThumbnial(data as DataDisplayed.DataFileBase);

                        break;

                    case DataCategory.Videos:
                        LoadVideoThumbnial(data as DataDisplayed.DataFileBase);

                        break;

                    case DataCategory.SMS:
                    case DataCategory.Messages:
                    case DataCategory.MessageAttachment:
                        CreateMessageAttachment(data);
                        break;

                    case DataCategory.App:
                    case DataCategory.IOS_CacheApp:
                        LoadAppThumbnial(data as DataDisplayed.Data.DataApp);

                        break;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion 重写方法

        /// <summary>
        /// The device-select panel is closed for any disconnect. The page navigates away only when
        /// the disconnected serial equals this page's device number, ignoring case; a null device
        /// or serial does not match.
        /// </summary>
        private void Instance_DeviceDisconnectedEvent(AdbDevice obj)
        {
            IsOpenSelectDevicePanel = false;
            FunctionInvoke.InvokeByMainThread(() =>
            {
                if (obj?.SerialNumber?.EqualsIgnoreCase(_parameter.DeviceNumber) == true)
                {
                    Nodevice();
                }
            });
        }

        /// <summary>
        /// With no adb device left it shows the no-driver view; otherwise it shows the model
        /// selection.
        /// </summary>
        private void Nodevice()
        {
            if (AndroidDeviceTool.Instance.GetAllAdbDevice().Count == 0)
            {
                RequestNavigate("DataManager_SwitchFunction", NavigationName.NoDriver);
            }
            else
            {
                RequestNavigate("DataManager_SwitchFunction", NavigationName.Model_Select);
            }
        }

        /// <summary>
        /// Imports files from the PC to the device. It opens a multi-select file dialog filtered
        /// for the category, checks brand confirmation and registration limits, groups accepted
        /// files by type into SelectedData, and starts the transfer with both IsToPc and
        /// IsPCToDevice set.
        /// </summary>
        public override void OnCommandToDevice()
        {
            _parameter.IsToPc = true;
            _parameter.IsPCToDevice = true;

            _parameter.TransmissionType = TransmissionType.CategoryExport;
            DataCategory category = SelectedCategory.CategoryType;

            var result = ChooseDialogTool.OpenSelectFileDialog(ExportToDeviceService.GetSelectFileFilter(category), true);
            // Reset before the dialog, so a cancelled dialog reports 0. It then counts every file
            // walked, Unknown ones included.
            TarckingCount = 0;
            if (result.Count == 0)
            {
                return;
            }

            bool isConfirmed = true;
            // Installing apps on devices that BrandTool maps to either of the two brand values
            // needs a confirmation dialog, which receives the lowercased device brand.
            if (SelectedCategory.CategoryType == DataCategory.App){
                var device = AndroidDeviceTool.Instance.GetDeviceFromSerialNumber(_parameter.DeviceNumber);
                BrandEnum brand = BrandTool.GetBrand(device.Brand);
                if (brand == BrandEnum.Oppo || brand == BrandEnum.Realme)
                {
                    var paramswhatapp = new DialogParameters();
                    paramswhatapp.Add("Brand", device.DeviceInfo.deviceBrand.ToLower());
                    isConfirmed = OpenDialogWindow(DialogWindowName.AppTipConfirmationView,paramswhatapp);
                }
            }
            if (!isConfirmed)
            {
                return;
            }

            _parameter.SelectedData.Clear();
            int Limitcount = result.Count;

            // Unregistered use caps the count through GetLimitItemCount with the phone-to-phone
            // limit, and a result of 0 cancels the import. Registered use keeps the full number of
            // files.
            if (!(new Func<bool>(() =>
            {
                return CheckIsRegisted(MatchPageType(SelectedCategory.CategoryType), _parameter.DeviceNumber);
            }))())
            {
                Limitcount = GetLimitItemCount(MatchPageType(SelectedCategory.CategoryType), LimitType.Phone2PhoneLimit, result.Count, _parameter.DeviceNumber, true, IsOverLimitCount(LimitType.Phone2PhoneLimit, Limitcount));
            }

            if (Limitcount == 0)
            {
                return;
            }
            // Files are classified by ExportToDeviceService.GetFileType, and in the App category
            // every file counts as an app. Unknown files are skipped and use none of the limit.
            // For example, with a limit of 2 and three files where the second is Unknown, the
            // first and third are added and the loop ends there.
            foreach (var i in result)
            {
                TarckingCount++;
                var type = ExportToDeviceService.GetFileType(i);
                if (category == DataCategory.App)
                {
                    type = DataCategory.App;
                }
                if (type != DataCategory.Unknown)
                {
                    // The total count of the transfer results grows by one for each accepted file.
                    ResultDataManager.Instance.AddTotalCount(1);
                    var detail = new List<object>() { i };
                    if (_parameter.SelectedData.ContainsKey(type))
                    {
                        _parameter.SelectedData[type].AddRange(detail);
                    }
                    else
                    {
                        _parameter.SelectedData.Add(type, detail);
                    }
                    if (--Limitcount <= 0)
                        break;
                }
            }
            // When no file had a usable type, nothing is transferred.
            if (_parameter.SelectedData.Count == 0)
            {
                return;
            }
            if (SelectedCategory.CategoryType is DataCategory.LocalPhoto or DataCategory.Photo && SelectedItem != null)
            {
                // Imported photos go to the folder of the album selected at the moment, the one
                // its photos lie in (none for an empty album: then the default folder).
                _parameter.SelectedAlbumPath = ((IMBAlbum)(SelectedItem.OriginalData)).Photo.Select(p => p.PUrl.Substring(0, p.PUrl.LastIndexOf('/'))).FirstOrDefault();
            }
            // The category is marked invalid so that it is read from the device again after the
            // transfer.
            StartTransfer();
            AndroidDataCacheService.Instance.SetDataInvalid(_parameter.DeviceNumber, SelectedCategory.CategoryType);
        }

        /// <summary>
        /// Exports the checked items of the selected category to the PC. It counts the selection,
        /// shows the contact reminder if needed, applies the phone-to-PC limit for unregistered
        /// use, stores the items in SelectedData and starts the transfer.
        /// </summary>
        public override void OnCommandToPC()
        {
            if (SelectedCategory == null)
            {
                WriteWarning("select category is null while export");
                return;
            }
            _parameter.SelectedData.Clear();
            _parameter.IsToPc = true;
            _parameter.IsPCToDevice = false;
            _parameter.TransmissionType = TransmissionType.CategoryExport;
            int count = 0;
            bool isContact = false;
            switch (SelectedCategory.CategoryType)
            {
                case DataCategory.SMS:
                case DataCategory.Messages:
                case DataCategory.Contacts:
                case DataCategory.Call_Log:
                case DataCategory.CallLog:
                    // These categories count checked direct children. IsChecked != false also
                    // counts null, the partly checked state, so a conversation with only some
                    // messages checked counts as one.
                    count = SelectedCategory.Child.ToList().FindAll(p => p.IsChecked != false).Count;
                    isContact = true;
                    break;

                case DataCategory.Calendar:
                    isContact = true;
                    count = SelectedCategory.GetCheckedCount();
                    break;

                case DataCategory.LocalPhoto:
                case DataCategory.Photo:
                    count = SelectedCategory.GetCheckedCount();
                    break;

                case DataCategory.Books:
                    count = SelectedCategory.GetCheckedCount();
                    format = format + "Format:";
                    (SelectedCategory as DataItemBase).Child.ToList().ForEach(j =>
                    {
                        if (j.IsChecked != false)
                        {
                            format = format + (j as DataDisplayed.Data.DataBooks).BookType.ToString() + "/";
                        }
                    }
                    );
                    break;

                case DataCategory.Document:
                    count = SelectedCategory.GetCheckedCount();
                    format = format + "Format:";
                    (SelectedCategory as DataItemBase).Child.ToList().ForEach(j =>
                    {
                        if (j.IsChecked != false)
                        {
                            format = format + (j as DataDisplayed.Data.DataDocument).DocumentType.ToString() + "/";
                        }
                    }
                    );
                    break;

                default:
                    count = (SelectedCategory as DataDisplayed.DataItemBase).Child.ToList().FindAll(p => p.IsChecked != false).Count;
                    break;
            }

            if (count < 1)
            {
                OpenConfirmationWindow(GetResourceValue("PromptWindow_Tip_NoSelectedItem"));
                return;
            }
            // Contact-like categories show the ContactTransTip dialog unless the config says not
            // to remind. The non-short-circuit & on two bools gives the same result as &&.
            bool isNoReminder = ConfigTool.Instance.GetValueOfSecondNode<bool>(CRootKey.Main, CSecondNodeKey.IsContactExprtNoReminder);
            bool isConfirmed = true;

            if (!isNoReminder & isContact)
            {
                isConfirmed = OpenDialogWindow(DialogWindowName.ContactTransTip);
            }
            if (!isConfirmed)
            {
                return;
            }

            // Tracking reports the full checked count even when the limit below lowers what is
            // exported.
            TarckingCount = count;
            int Limitcount = count;

            if (!(new Func<bool>(() =>
            {
                return CheckIsRegisted(MatchPageType(SelectedCategory.CategoryType), _parameter.DeviceNumber);
            }))())
            {
                Limitcount = GetLimitItemCount(MatchPageType(SelectedCategory.CategoryType), LimitType.Phone2PCLimit, count, _parameter.DeviceNumber, true, IsOverLimitCount(LimitType.Phone2PCLimit, Limitcount));
            }
            if (Limitcount == 0)
            {
                return;
            }
            // The selected items are taken with Limitcount passed as the limit, and the result
            // total grows by Limitcount.
            var items = (SelectedCategory as DataItemBase).GetSelectedItem(false, Limitcount);

            _parameter.SelectedData.Add(SelectedCategory.CategoryType, items);
            ResultDataManager.Instance.AddTotalCount(Limitcount);
            StartTransfer();
        }

        /// <summary>
        /// Maps a category to the page type used by the registration and limit checks. Categories
        /// not listed fall back to DM_DataClean.
        /// </summary>
        private Module.Base.Utilities.PageType MatchPageType(DataCategory category)
        {
            PageType type = PageType.DM_DataClean;
            switch (category)
            {
                case DataCategory.LocalPhoto:
                case DataCategory.Photo:
                    type = PageType.DM_AllData_Photo;
                    break;
                case DataCategory.Music:
                case DataCategory.Audio:
                    type = PageType.DM_AllData_Music;
                    break;
                case DataCategory.Videos:
                    type = PageType.DM_AllData_Videos;
                    break;
                case DataCategory.Document:
                    type = PageType.DM_AllData_Document;
                    break;
                case DataCategory.SMS:
                case DataCategory.Messages:
                    type = PageType.DM_AllData_Message;
                    break;
                case DataCategory.Contacts:
                    type = PageType.DM_AllData_Contact;
                    break;
                case DataCategory.Calendar:
                    type = PageType.DM_AllData_Calendar;
                    break;
                case DataCategory.Books:
                    type = PageType.DM_AllData_Books;
                    break;
                case DataCategory.App:
                    type = PageType.DM_AllData_App;
                    break;
                case DataCategory.Call_Log:
                case DataCategory.CallLog:
                    type = PageType.DM_AllData_CallLog;
                    break;
                case DataCategory.WhatsApp:
                case DataCategory.Whatsapp:
                    type = PageType.DM_AllData_WhatsApp;
                    break;
                case DataCategory.WhatsAppBusiness:
                    type = PageType.DM_AllData_WhatsAppBusiness;
                    break;
                case DataCategory.FoundCategory:
                    type = PageType.DM_AllData_Found;
                    break;

            }
            return type;
        }

        /// <summary>
        /// Sends the checked items of the selected category to another connected device. It uses
        /// the same counting as the PC export, a brand check and a permission dialog with check
        /// type 3 on the target for messages, and the phone-to-phone limit, then starts a
        /// DeviceToDevice transfer with both direction flags false.
        /// </summary>
        private void OnCommandDeviceToDevice(string targetNumber)
        {
            if (SelectedCategory == null)
            {
                WriteWarning("select category is null while to other device");
                return;
            }
            if (!GetSelectData().Any())
            {
                OpenConfirmationWindow(GetResourceValue("Extract_Transfer_SelectWaring"));
                return;
            }
            if (SelectedCategory.CategoryType is DataCategory.SMS or DataCategory.Messages)
            {
                // The brand check is made on the target device, not on the source.
                var device = AndroidConnect.Instance.GetDeviceBySerialNumber(targetNumber);
                if (device.Brand.ToLower() == "xiaomi")
                {
                    OpenConfirmationWindow(string.Format(GetResourceValue("NotSupport_MIMessage"), (device.DeviceInfo.deviceName)));
                    return;
                }
            }
            _parameter.SelectedData.Clear();
            _parameter.IsToPc = false;
            _parameter.IsPCToDevice = false;
            _parameter.TargetNumber = targetNumber;
            _parameter.TransmissionType = TransmissionType.DeviceToDevice;
            int count = 0;
            switch (SelectedCategory.CategoryType)
            {
                case DataCategory.SMS:
                case DataCategory.Messages:
                case DataCategory.Contacts:
                case DataCategory.Call_Log:
                case DataCategory.CallLog:
                    count = (SelectedCategory as DataItemBase).Child.ToList().FindAll(p => p.IsChecked != false).Count;

                    break;

                case DataCategory.Calendar:
                    count = SelectedCategory.GetCheckedCount();
                    break;

                case DataCategory.LocalPhoto:
                case DataCategory.Photo:
                    count = SelectedCategory.GetCheckedCount();
                    break;

                case DataCategory.Books:
                    count = SelectedCategory.GetCheckedCount();
                    format = format + "Format:";
                    (SelectedCategory as DataItemBase).Child.ToList().ForEach(j =>
                    {
                        if (j.IsChecked != false)
                        {
                            format = format + (j as DataDisplayed.Data.DataBooks).BookType.ToString() + "/";
                        }
                    }
                    );
                    break;

                case DataCategory.Document:
                    count = SelectedCategory.GetCheckedCount();
                    format = format + "Format:";
                    (SelectedCategory as DataItemBase).Child.ToList().ForEach(j =>
                    {
                        if (j.IsChecked != false)
                        {
                            format = format + (j as DataDisplayed.Data.DataDocument).DocumentType.ToString() + "/";
                        }
                    }
                    );
                    break;

                default:
                    count = (SelectedCategory as DataDisplayed.DataItemBase).Child.ToList().FindAll(p => p.IsChecked != false).Count;
                    break;
            }

            if (count < 1)
            {
                OpenConfirmationWindow(GetResourceValue("PromptWindow_Tip_NoSelectedItem"));
                return;
            }
            TarckingCount = count;
            int Limitcount = count;
            // Registration and the limit are checked against the source device number, while the
            // permission below is checked against the target.
            if (!(new Func<bool>(() =>
            {
                return CheckIsRegisted(MatchPageType(SelectedCategory.CategoryType), _parameter.DeviceNumber);
            }))())
            {
                Limitcount = GetLimitItemCount(MatchPageType(SelectedCategory.CategoryType), LimitType.Phone2PhoneLimit, count, _parameter.DeviceNumber, true, IsOverLimitCount(LimitType.Phone2PhoneLimit, Limitcount));
            }
            if (Limitcount == 0)
            {
                return;
            }
            // The permission dialog comes after the limit check. Declining it aborts before
            // anything is added to SelectedData.
            if (SelectedCategory.CategoryType is DataCategory.SMS or DataCategory.Messages)
            {
                AddDialogWindowParameter(DialogWindowParameter.apiLevelRef, new AndroidPermissionParameter
                {
                    deviceNumber = targetNumber,
                    checkPermissionType = 3
                });
                if (!OpenDialogWindow(DialogWindowName.AndroidPermission))
                {
                    return;
                }
            }
            var items = (SelectedCategory as DataItemBase).GetSelectedItem(false, Limitcount);
            _parameter.SelectedData.Add(SelectedCategory.CategoryType, items);
            ResultDataManager.Instance.AddTotalCount(Limitcount);
            StartTransfer();
        }
    }
}
