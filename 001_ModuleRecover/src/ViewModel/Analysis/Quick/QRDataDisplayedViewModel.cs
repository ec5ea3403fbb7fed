/*
 * Drives a recovery results page for one connected Android device. On navigation it takes the
 * device recover parameter from the module parameter, rebuilds one category node per selected
 * category (plus attachment companions), then queries every node from the device on a worker
 * thread and fills in counts as each finishes. Thumbnails and message attachment views load per
 * item through OnLoadAttachment, with WPF assignments posted to the main thread. The back and home
 * handlers unsubscribe the disconnect handler and navigate away. The to-device and to-PC commands
 * gather checked items through CheckCanContinue, pass tracking, registration and permission
 * checks, then navigate to the transfer page.
 */
using static IMBAlbum.Types;
using SELLEVEXMedia = IMBMedia;
using static IMBSMSChat.Types;
using Module.Base.Model.DataDisplayed;
using Module.Base.Model.DataDisplayed.Data;
using Module.Base.Model.Parameter.Dialog.Permission;
using Module.Base.Tool;
using Module.Base.Utilities;
using Module.Recover.Enums;
using Module.Recover.Model;
using Module.Recover.Model.Device;
using Project.AndroidData.Connect;
using Project.Enums;
using Project.Enums.Control;
using Project.Enums.Control.ConfirmWindow;
using Project.Enums.Data;
using Project.Events;
using Project.Events.FunctionButton;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Utilities;
using Utilities.AppTool;
using Utilities.Extensions;
using Utilities.ThreadInvoke;
using Utilities.WPF.Photo;

namespace Module.Recover.ViewModel.Analysis.Quick
{
   internal class QRDataDisplayedViewModel : Base.ViewModel.CommonControl.DataDisplayed.DataDisplayedViewModel
   {
      /// <summary>
      /// Assigned in OnNavigatedToNew and read by every other method here, so none of them may run
      /// before navigation has set it.
      /// </summary>
      private DeviceRecoverParameter _deviceRecoverParameter;

      public QRDataDisplayedViewModel()
      {
         // Region name the base class uses for this page's data display area.
         DataDisplayedRegionName = "Recover_DataDisplayed_Quick";
      }

      public override void OnNavigatedToNew(NavigationContext navigationContext)
      {
         // Marks the shared cache as in use outside the device manager module before any data is
         // loaded.
         AndroidDataCacheService.Instance.IsDeviceManagerModule = false;

         GetEvent<FunctionButtonEnabledChanged<bool>>().Publish(false);

         // Added on every navigation to this page and removed in OnGoBackEvent and
         // OnRequestCanGoHomeEvent, so leaving through either path drops the handler.
         Service.Android.Connection.AndroidConnect.Instance.DeviceDisconnectedEvent += Instance_DeviceDisconnectedEvent;

         ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = true;
         ModuleParameter.NavigationBarVM.IsBackButtonEnabled = true;
         // Must be assigned before LoadDeviceData, which reads it immediately.
         _deviceRecoverParameter = ((RecoverModuleParameter)ModuleParameter).DeviceRecoverParameter;
         LoadDeviceData();

         // Deep recovery tags tracking with TrackingFrom; quick recovery always uses the fixed tag
         // "QR".
         string tagKey = "";
         if (_deviceRecoverParameter.IsDeepRecover)
         {
            tagKey = _deviceRecoverParameter.TrackingFrom;
         }
         else
         {
            tagKey = "QR";
         }
         IsShowToDevice = true;
         // Enabled only when at least one deleted item is selected; SetSelectionTip recomputes
         // this after each selection change.
         IsToDeviceEnabled = SelectedDeletedCount > 0;
         // When opened from the extract module, the extract parameter's back event is pointed at
         // this module's, and the load is tracked under the Extract category.
         if (((RecoverModuleParameter)ModuleParameter).IsFromExtractModule)
         {
            ((RecoverModuleParameter)ModuleParameter).ExtractModuleParamwter.GoBackEvent = ModuleParameter.GoBackEvent;
            ModuleParameter.SubmitAction(Core.Tracing.Enum.EventCategory.Extract, Core.Tracing.Enum.EventAction.Load, Base.Model.Parameter.TrackingLableType.CurrentPageLoadInfo
               , tagKey, ((RecoverModuleParameter)ModuleParameter).TrackingSelectedCategoryString);
         }
         else
         {
            ModuleParameter.SubmitAction(Core.Tracing.Enum.EventAction.Load, Base.Model.Parameter.TrackingLableType.CurrentPageLoadInfo
               , tagKey, ((RecoverModuleParameter)ModuleParameter).TrackingSelectedCategoryString);
         }
      }

      /// <summary>
      /// Reacts only when the disconnected serial number matches this page's device, compared
      /// case-insensitively; a null parameter or device number makes the comparison false.
      /// IsLoadingData is cleared first so OnGoBackEvent skips its confirmation prompt and leaves
      /// directly.
      /// </summary>
      private void Instance_DeviceDisconnectedEvent(AdbDevice obj)
      {
         if (((RecoverModuleParameter)ModuleParameter).DeviceRecoverParameter?.DeviceNumber?.Equals(obj.SerialNumber, StringComparison.InvariantCultureIgnoreCase) == true)
         {
            IsLoadingData = false;
            OnGoBackEvent();
         }
      }


      /// <summary>
      /// Load device data
      /// </summary>
      private void LoadDeviceData()
      {
         // The flag is reset below, so navigating back to this page keeps the earlier results
         // until something sets IsNeedReadData to true again.
         if (!_deviceRecoverParameter.IsNeedReadData)
         {
            return;
         }

         // Cached data for this serial number is invalidated so the queries below read fresh data.
         AndroidDataCacheService.Instance.SetAllDataInvalid(_deviceRecoverParameter.DeviceNumber);
         SelectionTip = null;
         _deviceRecoverParameter.IsNeedReadData = false;
         // Rebuilds the category nodes that the worker loop below iterates, so it must run before
         // the thread starts.
         ResetProperty();
         this.CategoryRoot.CategoryName = Service.Android.Device.AndroidDeviceTool.Instance.GetDeviceFromSerialNumber(_deviceRecoverParameter.DeviceNumber).DeviceInfo.deviceName;

         // Runs on a worker thread named "QueryDeviceData"; the success path and the error
         // callback both call LoadDataFinished, so loading ends even if a query throws.
         FunctionInvoke.InvokeByThread(
         () =>
         {
            var phone = Service.Android.Device.AndroidDeviceTool.Instance.GetDeviceFromSerialNumber(_deviceRecoverParameter.DeviceNumber);
            AndroidDataService dataService = new AndroidDataService(_deviceRecoverParameter.DeviceNumber);
            AndroidPermissionParameter androidPermissionParameter = new AndroidPermissionParameter();
            androidPermissionParameter.deviceNumber = _deviceRecoverParameter.DeviceNumber;
            // The permission dialog is opened with type 0 before any query; the to-device command
            // opens it with type 1.
            androidPermissionParameter.checkPermissionType = 0;
            AddDialogWindowParameter(DialogWindowParameter.apiLevelRef, androidPermissionParameter);
            OpenDialogWindow(DialogWindowName.Permission, "", true);

            foreach (DataCategoryBase category in CategoryRoot.Child)
            {
               // Message_Attachment nodes are never queried; LoadMessageAttachment fills them from
               // SMS results instead.
               if (category.CategoryType == DataCategory.Message_Attachment)
               {
                  continue;
               }

               // The second argument is true only for a deep recovery on a rooted device.
               dataService.QueryData(category, _deviceRecoverParameter.IsDeepRecover && _deviceRecoverParameter.IsRooted, true);
               if (category.CategoryType == DataCategory.Message)
               {
                  // MMS attachments are queried into a temporary category that is never added to
                  // the tree. Its items are moved under the Message category and reparented, so
                  // selection and counts treat them as that category's children.
                  DataCategoryBase messageAttachement = new DataCategoryBase(DataCategory.Message_MMSAttachment, false, false);
                  dataService.QueryData(messageAttachement, _deviceRecoverParameter.IsDeepRecover && _deviceRecoverParameter.IsRooted, true);
                  foreach (DataItemBase messageChild in messageAttachement.Child)
                  {
                     messageChild.Parent = category;
                     category.Child.Add(messageChild);
                  }
               }

               // ResetProperty always adds a Message_Attachment node whenever Message_SMS is
               // selected, so the lookup in LoadMessageAttachment finds it here.
               if (category.CategoryType == DataCategory.Message_SMS)
               {
                  LoadMessageAttachment(category);
               }
               // Counts are set as each category finishes, so the view updates category by
               // category rather than once at the end.
               CategoryLoadCompleted(category);
            }
           
            
            LoadDataFinished();
         }, "QueryDeviceData",
         (error) => 
         {
            LoadDataFinished();
         });
      }

      private void LoadMessageAttachment(DataCategoryBase categoryBase)
      {
         // Takes the first Message_Attachment node under the root; ResetProperty guarantees it
         // exists whenever an SMS category is selected.
         DataItemBase attachmentCategroy = ((DataItemBase)CategoryRoot).Child.FirstOrDefault(p => ((DataCategoryBase)p).CategoryType == DataCategory.Message_Attachment);

         // Walks two levels: conversations under the SMS category, then the DataChat messages in
         // each conversation.
         foreach (DataItemBase messageCategory in categoryBase.Child)
         {
            foreach (DataChat message in messageCategory.Child)
            {
               if (message.IsAttachment)
               {
                  // Each attachment message gets a new entry under the attachment node carrying
                  // the message's thumbnail and original data. Example: two conversations with 3
                  // and 1 attachment messages give the node 4 children.
                  DataChat messageAttachment = new DataChat(DataCategory.Message_Attachment)
                  {
                     Parent = attachmentCategroy,
                     ThumbnailImage = message.ThumbnailImage,
                     OriginalData = message.OriginalData
                  };
                  attachmentCategroy.Child.Add(messageAttachment);
               }
            }
         }

         CategoryLoadCompleted((DataCategoryBase)attachmentCategroy);
      }

      private void CategoryLoadCompleted(DataCategoryBase categoryBase)
      {
         categoryBase.IsLoadingData = false;
         // Sums GetTotalCount over the children. Example: children totalling 5 and 0 give 5, and
         // the checkbox becomes enabled; a category with no children gets 0 and its checkbox stays
         // disabled.
         categoryBase.ItemCount = categoryBase.Child.Sum(p => p.GetTotalCount());
         categoryBase.IsCheckEnabled = categoryBase.ItemCount > 0;

         // Called again after every completed category, including the attachment node.
         RegistCategorySelectionChangeEvent();
      }

      protected override void ResetProperty()
      {
         base.ResetProperty();
         // Creates a node for each selected category, plus an attachment companion for SMS,
         // WhatsApp and Line types. Example: selecting Message_SMS and Line yields nodes in the
         // order SMS, Message_Attachment, Line, LineAttachment.
         foreach (DataCategoryBase category in _deviceRecoverParameter.SelectedCategorys)
         {
            CreateCategory(category.CategoryType);

            switch (category.CategoryType)
            {
               case DataCategory.Message_SMS:
                  CreateCategory(DataCategory.Message_Attachment);
                  break;
               case DataCategory.WhatsApp:
               case DataCategory.WhatsAppMessage:
                  CreateCategory(DataCategory.WhatsAppAttachment);
                  break;
               case DataCategory.Line:
               case DataCategory.LineMessage:
                  CreateCategory(DataCategory.LineAttachment);
                  break;
            }
         }
      }

      private void CreateCategory(DataCategory dataCategory)
      {
         // Nodes start with their checkbox disabled; CategoryLoadCompleted enables it once the
         // count is above zero.
         DataCategoryBase categoryCopy = new DataCategoryBase(dataCategory, false, false);
         categoryCopy.IsCheckEnabled = false;
         categoryCopy.Parent = CategoryRoot;
         // Added to the tree that the query loop walks, and to CategoryItems, which
         // CheckCanContinue reads when collecting the selection.
         CategoryRoot.Child.Add(categoryCopy);

         CategoryItems.Add(categoryCopy);
      }


      /// <summary>
      /// Dispatches on item type, and the cast picks between the DataChat and DataFileBase
      /// overloads for Line and WhatsApp items; other types get nothing beyond the base behaviour.
      /// </summary>
      protected override void OnLoadAttachment(DataItemBase data)
      {
         base.OnLoadAttachment(data);
         switch (data.ItemType)
         {
            case DataCategory.Photo:
            case DataCategory.Photos:
               LoadPhotoThumbnial((DataFileBase)data);
               break;
            case DataCategory.Video_Videos:
            case DataCategory.Video:
               LoadVideoThumbnial((DataFileBase)data);
               break;
            case DataCategory.Message_SMS:
            case DataCategory.Message_Attachment:
               LoadMessageThumbnial((DataChat)data);
               break;
            case DataCategory.LineMessage:
               LoadLineThumbnial((DataChat)data);
               break;
            case DataCategory.LineAttachment:
               LoadLineThumbnial((DataFileBase)data);
               break;
            case DataCategory.WhatsAppMessage:
               LoadWhatsAppThumbnial((DataChat)data);
               break;
            case DataCategory.WhatsAppAttachment:
               LoadWhatsAppThumbnial((DataFileBase)data);
               break;
            default:
               break;

         }
      }

      private void LoadPhotoThumbnial(DataFileBase fileBase)
      {
         // The as-cast yields null for any other payload, which is skipped. The thumbnail file is
         // fetched and decoded on the calling thread; only the property assignment is posted to
         // the main thread.
         Photo photo = fileBase.OriginalData as Photo;
         if (photo != null)
         {
            string fileName = Service.Android.Device.AndroidDeviceTool.Instance.GetThumbnial(_deviceRecoverParameter.DeviceNumber, photo);
            BitmapSource bitmapSource = ImageHelper.GetBitmapSource(fileName);
            if (bitmapSource != null)
            {
               FunctionInvoke.InvokeByMainThread(
                  () =>
                  {
                     fileBase.ThumbnailImage = bitmapSource;
                  });
            }
         }
      }

      private void LoadVideoThumbnial(DataFileBase fileBase)
      {
         // Same pattern as photos, for the media payload type.
         SELLEVEXMedia video = fileBase.OriginalData as SELLEVEXMedia;
         if (video != null)
         {
            string fileName = Service.Android.Device.AndroidDeviceTool.Instance.GetThumbnial(_deviceRecoverParameter.DeviceNumber, video);
            BitmapSource bitmapSource = ImageHelper.GetBitmapSource(fileName);
            if (bitmapSource != null)
            {
               FunctionInvoke.InvokeByMainThread(
                  () =>
                  {
                     fileBase.ThumbnailImage = bitmapSource;
                  });
            }
         }
      }

      private void LoadMessageThumbnial(DataChat fileBase)
      {
         // The rich attachment view is built even when the message has no attachments.
         Message sms = fileBase.OriginalData as Message;
         if (sms != null)
         {
            CreateMessageAttachment(fileBase);
            if (sms.Attachment.Count == 0)
            {
               return;
            }
            // Each attachment that decodes overwrites Img and ThumbnailImage, so the last
            // decodable one is what shows. Example: with three attachments where only the first
            // two decode, the second one's image remains.
            foreach (Message.Types.Attachment attachmentData in sms.Attachment)
            {
               string fileName = Service.Android.Device.AndroidDeviceTool.Instance.GetThumbnial(_deviceRecoverParameter.DeviceNumber, attachmentData);
               BitmapSource bitmapSource = ImageHelper.GetBitmapSource(fileName);
               if (bitmapSource != null)
               {
                  FunctionInvoke.InvokeByMainThread(
                     () =>
                   {
                      fileBase.Img = bitmapSource;
                      fileBase.ThumbnailImage = bitmapSource;
                   });
               }
            }
         }
      }

      private void CreateMessageAttachment(DataItemBase data)
      {
         Message sms = (Message)data.OriginalData;
         
         sms.MSubName.Contains("3.15");

         // The RichTextBox is created on the main thread because WPF controls belong to the thread
         // that creates them, and every later change to its document is made there too.
         FunctionInvoke.InvokeByMainThread(() => 
         {
            (data as DataChat).MutAttachment = new RichTextBox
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
               HorizontalContentAlignment = HorizontalAlignment.Center,
            };
         });
         
         // Each attachment is matched by substring on its content type: "image/" adds a picture
         // paragraph and "text/" adds a text paragraph.
         sms.Attachment.ToList().ForEach(i =>
         {
            if (i.ACt.Contains("image/"))
            {
               string fileName = Service.Android.Device.AndroidDeviceTool.Instance.GetThumbnial(_deviceRecoverParameter.DeviceNumber, i);
               // An empty thumbnail path adds no picture for that attachment.
               if (!string.IsNullOrEmpty(fileName))
               {
                  FunctionInvoke.InvokeByMainThread(
                     () =>
                     {
                        // Unlike the other loaders, decoding here happens on the main thread.
                        BitmapSource bitmapSource = ImageHelper.GetBitmapSource(fileName);
                        Image picBody = new Image();
                        picBody.HorizontalAlignment = HorizontalAlignment.Center;
                        // The picture is capped at 190 wide, offset 25 from the left, and rotated
                        // -90 degrees around its centre.
                        picBody.MaxWidth = 190;
                        picBody.Margin = new Thickness(25, 0, 0, 0);
                        picBody.Stretch = Stretch.UniformToFill;

                        picBody.Source = bitmapSource;
                        picBody.RenderTransformOrigin = new Point(0.5, 0.5);
                        RotateTransform rotateTransform = new RotateTransform(-90);
                        picBody.RenderTransform = rotateTransform;
                        var body = new Paragraph();
                        body.Inlines.Add(picBody);

                        ((DataChat)data).MutAttachment.Document.Blocks.Add(body);
                     });
               }
            }

            FunctionInvoke.InvokeByMainThread(
               () =>
               {
                  // An attachment that matches neither content type adds nothing to the document.
                  if (i.ACt.Contains("text/"))
                  {
                     var pText = new Paragraph();
                     pText.Inlines.Add(i.AText);

                     ((DataChat)data).MutAttachment.Document.Blocks.Add(pText);
                  }
               });

         });
      }

      private void LoadLineThumbnial(DataChat fileBase)
      {

      }

      private void LoadLineThumbnial(DataFileBase fileBase)
      {
         // The thumbnail path is fetched on the calling thread, then decoded to 110 by 110 on the
         // main thread; a null result leaves the existing thumbnail in place.
         string fileName = Service.Android.Device.AndroidDeviceTool.Instance.GetThumbnial(_deviceRecoverParameter.DeviceNumber, fileBase);

         FunctionInvoke.InvokeByMainThread(
               () =>
               {
                  BitmapSource bitmapSource = ImageHelper.GetThumbnailFromFile(fileName,110, 110);
                  if (bitmapSource != null)
                  {
                     fileBase.ThumbnailImage = bitmapSource;
                  }
               });
      }

      private void LoadWhatsAppThumbnial(DataChat fileBase)
      {
      }

      private void LoadWhatsAppThumbnial(DataFileBase fileBase)
      {
         // Same steps as the Line attachment loader, for WhatsApp attachments.
         string fileName = Service.Android.Device.AndroidDeviceTool.Instance.GetThumbnial(_deviceRecoverParameter.DeviceNumber, fileBase);
         FunctionInvoke.InvokeByMainThread(
               () =>
               {
                  BitmapSource bitmapSource = ImageHelper.GetThumbnailFromFile(fileName, 110, 110);
                  if (bitmapSource != null)
                  {
                     fileBase.ThumbnailImage = bitmapSource;
                  }
               });
      }
      #region Action
      public override void OnGoBackEvent()
      {
         // if loadingData 
         if (IsLoadingData)
         {
            // Declining the prompt cancels going back; accepting continues even though loading is
            // still in progress.
            bool result = OpenConfirmationWindow(GetResourceValue("PromptWindow_GoBack_OnScaning"), ConfirmWindowButtonType.GoBack);
            if (!result)
            {
               return;
            }
         }

         // The handler is removed before navigating so a later disconnect cannot trigger another
         // go-back on this page.
         Service.Android.Connection.AndroidConnect.Instance.DeviceDisconnectedEvent -= Instance_DeviceDisconnectedEvent;
         base.OnGoBackEvent();

         // The extract flow returns to Phone_SwitchFunction with the extract parameter; otherwise
         // deep recovery goes to DR_Option and quick recovery to QR_Option.
         if (((RecoverModuleParameter)ModuleParameter).IsFromExtractModule)
         {
            AddNavigateParameter(NavigationParameter.Param, ((RecoverModuleParameter)ModuleParameter).ExtractModuleParamwter);
            RequestNavigate("Extract_SwitchFunction", NavigationName.Phone_SwitchFunction);
         }
         else
         {
            if (_deviceRecoverParameter.IsDeepRecover)
            {
               RequestNavigate("Recover_SwitchFunction", NavigationName.DR_Option);
            }
            else
            {
               RequestNavigate("Recover_SwitchFunction", NavigationName.QR_Option);
            }
         }
      }

      /// <summary>
      /// Shows the same prompt as going back and returns false to block going home if it is
      /// declined; the handler is removed only when leaving is allowed.
      /// </summary>
      public override bool OnRequestCanGoHomeEvent()
      {
         if (IsLoadingData)
         {
            bool result = OpenConfirmationWindow(GetResourceValue("PromptWindow_GoBack_OnScaning"), ConfirmWindowButtonType.GoBack);
            if (!result)
            {
               return false;
            }
         }
         Service.Android.Connection.AndroidConnect.Instance.DeviceDisconnectedEvent -= Instance_DeviceDisconnectedEvent;

         return base.OnRequestCanGoHomeEvent();
      }
      public override void SetSelectionTip()
      {
         base.SetSelectionTip();
         // The base call updates the selection tip first, then the to-device button is refreshed
         // from the new deleted count.
         IsToDeviceEnabled = SelectedDeletedCount > 0;
      }
      public override void OnCommandToDevice()
      {
         ((RecoverModuleParameter)ModuleParameter).IsToDevice = true;
         string trackingLable;
         // With isDeleteData true, only deleted items are collected; an empty selection returns
         // silently.
         if (!CheckCanContinue(out trackingLable, true))
         {
            return;
         }

         if (((RecoverModuleParameter)ModuleParameter).IsFromExtractModule)
         {
            ModuleParameter.SubmitAction(Core.Tracing.Enum.EventCategory.Extract, Core.Tracing.Enum.EventAction.Click, Base.Model.Parameter.TrackingLableType.AllButtonClick,
               ((RecoverModuleParameter)ModuleParameter).TrackingSelectedCategoryString);
         }
         else
         {
            ModuleParameter.SubmitAction(Core.Tracing.Enum.EventAction.Click, Base.Model.Parameter.TrackingLableType.AllButtonClick,
               ((RecoverModuleParameter)ModuleParameter).TrackingSelectedCategoryString);
         }
         // When normal items are selected, one of two notices is shown depending on whether any
         // deleted items are selected too. Its result is not checked, so the flow continues either
         // way.
         if (SelectedNormalCount > 0)
         {
            string deviceName = Service.Android.Device.AndroidDeviceTool.Instance.GetDeviceFromSerialNumber(_deviceRecoverParameter.DeviceNumber).DeviceInfo.deviceName;
            if(SelectedDeletedCount == 0)
            {
               OpenConfirmationWindow(string.Format(GetResourceValue("PromptWindow_Deep_SelectedNormalData_NotSupport"), deviceName));
            }
            else
            {
               OpenConfirmationWindow(string.Format(GetResourceValue("PromptWindow_Deep_SelectedNormalData_NotTransfer"), deviceName));
            }
         }
         if (!((RecoverModuleParameter)ModuleParameter).IsFromExtractModule)
         {
            // Outside the extract flow, the registration check uses the transfer page type for
            // quick or deep recovery.
            if (!CheckIsRegisted(((RecoverModuleParameter)ModuleParameter).FuntionType == Enums.FunctionType.Quick ? PageType.TransferQRDeviceType : PageType.TransferDRDeviceType, _deviceRecoverParameter.DeviceNumber, true, false))
            {
               return;
            }

         }
         // Selected SMS data requires the permission dialog with type 1; closing it with a false
         // result stops the transfer.
         if (_deviceRecoverParameter.SelectedData.ContainsKey(DataCategory.Message_SMS))
         {
            AndroidPermissionParameter androidPermissionParameter = new AndroidPermissionParameter();
            androidPermissionParameter.deviceNumber = _deviceRecoverParameter.DeviceNumber;
            androidPermissionParameter.checkPermissionType = 1;
            AddDialogWindowParameter(DialogWindowParameter.apiLevelRef, androidPermissionParameter);
            if (!OpenDialogWindow(DialogWindowName.Permission))
            {
               return;
            }
         }

         if (((RecoverModuleParameter)ModuleParameter).IsFromExtractModule)
         {
            RequestNavigate("Extract_SwitchFunction", NavigationName.QP_DataTransfer);
         }
         else
         {
            if (!((RecoverModuleParameter)ModuleParameter).IsFromExtractModule)
            {
               // The analysis page type is checked as well before navigating to the transfer page.
               if (!CheckIsRegisted(((RecoverModuleParameter)ModuleParameter).FuntionType == Enums.FunctionType.Quick ? PageType.AnalysisQRDeviceType : PageType.AnalysisDRDeviceType, _deviceRecoverParameter.DeviceNumber, true, false))
               {
                  return;
               }
            }
            RequestNavigate("Recover_SwitchFunction", NavigationName.QP_DataTransfer);
         }

      }

      /// <summary>
      /// Collects checked items of every kind, not only deleted ones, by passing isDeleteData as
      /// false.
      /// </summary>
      public override void OnCommandToPC()
      {
         ((RecoverModuleParameter)ModuleParameter).IsToDevice = false;

         string trackingLable;
         if (!CheckCanContinue(out trackingLable, false))
         {
            return;
         }
         if (((RecoverModuleParameter)ModuleParameter).IsFromExtractModule)
         {
            // The extract flow opens the settings window, tracks the click and navigates, skipping
            // the registration check.
            if (!OpenSettingWindow())
            {
               return;
            }
            ModuleParameter.SubmitAction(Core.Tracing.Enum.EventCategory.Extract, Core.Tracing.Enum.EventAction.Click, Base.Model.Parameter.TrackingLableType.AllButtonClick,
               ((RecoverModuleParameter)ModuleParameter).TrackingSelectedCategoryString);
            RequestNavigate("Extract_SwitchFunction", NavigationName.QP_DataTransfer);
            return;
         }
         else
         {
            ModuleParameter.SubmitAction(Core.Tracing.Enum.EventAction.Click, Base.Model.Parameter.TrackingLableType.AllButtonClick,
               ((RecoverModuleParameter)ModuleParameter).TrackingSelectedCategoryString);
         }
         
         if (!((RecoverModuleParameter)ModuleParameter).IsFromExtractModule)
         {
            // Outside the extract flow, the click is tracked before the registration check, and
            // the settings window opens only after that check passes.
            if (!CheckIsRegisted(((RecoverModuleParameter)ModuleParameter).FuntionType == Enums.FunctionType.Quick ? PageType.AnalysisQRDeviceType : PageType.AnalysisDRDeviceType, _deviceRecoverParameter.DeviceNumber, true, false))
            {
               return;
            }
         }
         if (!OpenSettingWindow())
         {
            return;
         }
         RequestNavigate("Recover_SwitchFunction", NavigationName.QP_DataTransfer);
      }

      // Check selected at lease 1 category
      private bool CheckCanContinue(out string trackingLable, bool isDeleteData = false)
      {
         // SelectedData is cleared and rebuilt on every call. IsChecked != false admits both fully
         // checked (true) and partly checked (null) categories.
         _deviceRecoverParameter.SelectedData.Clear();
         StringBuilder trackingLabelStrBuild = new StringBuilder();
         foreach (DataCategoryBase category in CategoryItems)
         {
            if (category.IsChecked != false)
            {
               // Categories whose selection comes back empty are not added, so they never appear
               // in SelectedData or the tracking label.
               List<object> categoryData = category.GetSelectedItem(isDeleteData,-1);
               if (categoryData.Count > 0)
               {
                  _deviceRecoverParameter.SelectedData.Add(category.CategoryType, categoryData);
                  trackingLabelStrBuild.Append(string.Format("{0},", category.CategoryType));
               }
            }
         };
         // Drops the trailing comma. Example: Photo and Video build "Photo,Video," and give
         // "Photo,Video"; no categories give an empty string.
         trackingLable = trackingLabelStrBuild.Length > 0 ? trackingLabelStrBuild.ToString().Remove(trackingLabelStrBuild.Length - 1, 1) : "";
         // The result record is cleared before the new total is set: the selected deleted count
         // for a device transfer, or otherwise the sum of each category's checked count.
         ResultDataManager.ClearRecord();
         if (isDeleteData)
         {
            ResultDataManager.Instance.AddTotalCount(SelectedDeletedCount);
         }
         else
         {
            ResultDataManager.Instance.AddTotalCount(CategoryItems.Sum(p => p.GetCheckedCount(isDeleteData)));
         }
         // True when at least one category contributed items.
         return _deviceRecoverParameter.SelectedData.Count > 0;
      }

      public override void OnCommandToTrash()
      {
      }
      #endregion
   }
}
