/*
 * Exports Android device data to folders on the PC. OnStartExport sorts each category into one of
 * two groups. Media, documents, apps and files become DownloadModel trees that ExportFile fetches
 * over HTTP from the device's IP address. Chats, contacts, calendars, call logs and social
 * attachments are converted to PC models that ExportOther writes with format writers or pulls over
 * ADB. Files go first: when other data exists they take the first 80% of progress and the
 * remaining categories fill the last 20%. The counters below are shared across recursive
 * ExportFile calls and the progress handlers. Every outcome is reported to ResultDataManager as a
 * success count or as a per-item record.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Core.AndroidSupport.Communicate;
using Core.Downloader.Business;
using Google.Protobuf;
using GarviVo.Parsers.Information;
using GarviVo.Parsers.Information.Model;
using Project.Enums.Data;
using Service.Android.Device;
using Service.Export.ExportFormat;
using Service.Export.ExportService.Android.DataConvert;
using Service.Export.Model;
using Service.Export.Model.SocailModel;
using Service.Export.Enums;
using Service.Export.Tool.CallHistoryExport;
using Project.DB.WhatsApp.Model;
using Utilities.TimeStamp;
using Utilities;
using Utilities.AppTool;
using Utilities.Config;
using Utilities.Converts;
using Utilities.CorrectString;
using Utilities.Extensions;
using Utilities.FileOperation;
using Utilities.ThreadOperation;

namespace Service.Export.ExportService.Android
{
  public class ExportToPCService : ExportBase
  {
    private EFormatBase exportService;
    /// <summary>
    /// Sizes are in the same units as DownloadModel.FileSize. Counts include albums as well as the
    /// files in them.
    /// </summary>
    private double totalSize;
    private double downloadedSize;
    private double totalCount;
    private double downloadedCount;
    /// <summary>
    /// This is the share of total progress reserved for ExportOther: 0.2 when there are non-file
    /// categories, otherwise 0.
    /// </summary>
    private double otherDataProgressProportion;
    private double totalOtherCategroyCount;
    private double exportedOtherCategroyCount;

    /// <summary>
    /// The serial number is later used both to look up the device's IP address and to pull files
    /// over ADB.
    /// </summary>
    public ExportToPCService(string deviceNumber, Dictionary<DataCategory, List<object>> data)
    {
      this._deviceNumber = deviceNumber;
      this._exportData = data;
    }

    protected override void OnStartExport()
    {
      try
      {
        BeginTransmission();
        List<DownloadModel> source = new List<DownloadModel>();
        // Collects converted PC models per category for ExportOther; categories that are downloads
        // go into source instead.
        Dictionary<DataCategory, List<object>> exportClass = new Dictionary<DataCategory, List<object>>();
        foreach (KeyValuePair<DataCategory, List<object>> keyValuePair in this._exportData)
        {
          if (keyValuePair.Value != null)
          {
            switch (keyValuePair.Key)
            {
              case DataCategory.LocalPhoto:
              case DataCategory.Photo:
              case DataCategory.Photos:
              case DataCategory.Videos:
              case DataCategory.Books:
              case DataCategory.Documents:
              case DataCategory.SOCIAL_WhatsAppDocument:
              case DataCategory.SOCIAL_LineDocument:
              case DataCategory.SOCIAL_KakaoTalkDocument:
              case DataCategory.SOCIAL_WhatsAppPhotoVideo:
              case DataCategory.SOCIAL_WhatsAppMessagePicture:
              case DataCategory.Audio:
              case DataCategory.Music:
              case DataCategory.OtherFiles:
              case DataCategory.Files:
              case DataCategory.App:
              case DataCategory.Apps:
                // Categories routed here must hold the exact item types that CreateExportFiles
                // casts to.
                source.AddRange((IEnumerable<DownloadModel>) this.CreateExportFiles(keyValuePair));
                break;
              case DataCategory.Messages:
              case DataCategory.Message:
              case DataCategory.BlockedMessage:
              case DataCategory.SOCIAL_WhatsAppMessage:
              case DataCategory.WhatsApp:
              case DataCategory.Line:
                ConvertChat convertChat = new ConvertChat();
                exportClass.Add(keyValuePair.Key, convertChat.ConvertToExportToPCModel(keyValuePair.Value));
                // Chat attachments join the HTTP downloads, while the converted chats themselves
                // are written later by ExportOther.
                source.AddRange((IEnumerable<DownloadModel>) convertChat.Attachments);
                break;
              case DataCategory.Calendar:
                ConvertCalendar convertCalendar = new ConvertCalendar();
                exportClass.Add(keyValuePair.Key, convertCalendar.ConvertToExportToPCModel(keyValuePair.Value));
                break;
              case DataCategory.Contact:
              case DataCategory.SIMContact:
                ConvertContact convertContact1 = new ConvertContact();
                exportClass.Add(keyValuePair.Key, convertContact1.ConvertToExportToPCModel(keyValuePair.Value));
                break;
              case DataCategory.BlockedContact:
                ConvertContact convertContact2 = new ConvertContact();
                exportClass.Add(keyValuePair.Key, convertContact2.ConvertToExportToPCModel(keyValuePair.Value));
                break;
              case DataCategory.Call_Log:
              case DataCategory.CallLog:
                ConvertCallLog convertCallLog = new ConvertCallLog();
                exportClass.Add(keyValuePair.Key, convertCallLog.ConvertToExportToPCModel(keyValuePair.Value));
                break;
              case DataCategory.Attachment:
              case DataCategory.SOCIAL_WhatsAppAttachment:
              case DataCategory.LineAttachment:
              case DataCategory.WhatsAppAttachment:
                ConvertSocialAttachment socialAttachment = new ConvertSocialAttachment();
                exportClass.Add(keyValuePair.Key, socialAttachment.ConvertToExportToPCModel(keyValuePair.Value));
                break;
            }
          }
        }
        // For example, at 0.2, downloading half of the files reports 50 × 0.8 = 40%, and the
        // writers then move progress from 80% to 100%.
        this.otherDataProgressProportion = exportClass.Count == 0 ? 0.0 : 0.2;
        // Files go first because ExportService_ExportProgressEvent assumes the file share of
        // progress is already complete.
        this.ExportFile(source);
        this.ExportOther(exportClass);
      }
      catch (Exception)
      {
        // Any exception escaping either phase, including a failed cast in CreateExportFiles, ends
        // the whole export as failed.
        this.OnExportFinishEvent(false);
      }
    }

    /// <summary>
    /// Builds the download list for one file-like category. Each item is cast directly to the type
    /// its category implies, so an item of another type throws.
    /// </summary>
    private List<DownloadModel> CreateExportFiles(KeyValuePair<DataCategory, List<object>> data)
    {
      List<DownloadModel> downloadModelList = new List<DownloadModel>();
      switch (data.Key)
      {
        case DataCategory.Photos:
        case DataCategory.Videos:
        case DataCategory.Audio:
        case DataCategory.Music:
          data.Value.ForEach(p =>
          {
            IMBMedia imbMedia = (IMBMedia) p;
            downloadModelList.Add(new DownloadModel()
            {
              Category = data.Key,
              FileName = imbMedia.MName,
              DownloadUrl = imbMedia.MDownloadUrl,
              FileSize = (long) imbMedia.MSize,
              Data = p
            });
          });
          break;
        case DataCategory.Books:
        case DataCategory.Documents:
        case DataCategory.SOCIAL_WhatsAppDocument:
        case DataCategory.SOCIAL_LineDocument:
        case DataCategory.SOCIAL_KakaoTalkDocument:
          data.Value.ForEach(p =>
          {
            IMBDocument imbDocument = (IMBDocument) p;
            downloadModelList.Add(new DownloadModel()
            {
              Category = data.Key,
              FileName = imbDocument.DName,
              DownloadUrl = imbDocument.DDownloadUrl,
              FileSize = (long) imbDocument.DFileSize,
              Data = p
            });
          });
          break;
        case DataCategory.App:
        case DataCategory.Apps:
          data.Value.ForEach(p =>
          {
            IMBApp imbApp = (IMBApp) p;
            downloadModelList.Add(new DownloadModel()
            {
              Category = data.Key,
              FileName = imbApp.AName,
              DownloadUrl = imbApp.ADownloadUrl,
              FileSize = imbApp.ASize,
              Data = p,
              IsApp = true
            });
          });
          break;
        case DataCategory.LocalPhoto:
        case DataCategory.Photo:
        case DataCategory.SOCIAL_WhatsAppPhotoVideo:
          // Each album becomes one album model whose children are its photos. Each child keeps the
          // photo itself in Data.
          data.Value.ForEach(p =>
          {
            IMBAlbum imbAlbum = (IMBAlbum) p;
            DownloadModel downloadModel = new DownloadModel()
            {
              Category = data.Key,
              AlbumName = imbAlbum.AName,
              IsAlbum = true
            };
            downloadModelList.Add(downloadModel);
            foreach (IMBAlbum.Types.Photo photo in imbAlbum.Photo)
              downloadModel.Child.Add(new DownloadModel()
              {
                Category = data.Key,
                FileName = photo.PName,
                DownloadUrl = photo.PDownloadUrl,
                FileSize = (long) photo.PSize,
                Data = photo
              });
          });
          break;
        case DataCategory.SOCIAL_WhatsAppMessagePicture:
          data.Value.ForEach(p =>
          {
            IMBSMSChat.Types.Message message = (IMBSMSChat.Types.Message) p;
            // Every attachment of every message becomes its own download.
            foreach (IMBSMSChat.Types.Message.Types.Attachment attachment in message.Attachment)
            {
              string fileName = attachment.APartName;
              string extension = fileName.GetExtension();
              // When the part name has no extension, one is chosen from the content type; for
              // example, "IMG" with "image/jpeg" becomes "IMG.jpg". If no type matches, the name
              // is left as it was.
              if (extension.IsNullOrEmpty())
              {
                if (attachment.ACt.Contains("jpeg"))
                  extension = ".jpg";
                else if (attachment.ACt.Contains("bmp"))
                  extension = ".bmp";
                else if (attachment.ACt.Contains("gif"))
                  extension = ".gif";
                else if (attachment.ACt.Contains("png"))
                  extension = ".png";
                fileName += extension;
              }
              DownloadModel downloadModel = new DownloadModel()
              {
                Category = data.Key,
                FileName = fileName,
                DownloadUrl = attachment.AUrl,
                FileSize = (long) attachment.ASize,
                Data = attachment
              };
              downloadModelList.Add(downloadModel);
            }
          });
          break;
        case DataCategory.OtherFiles:
        case DataCategory.Files:
          data.Value.ForEach(p =>
          {
            // Once skipping starts, each remaining item returns at once, so no further folder
            // listings are requested.
            if (this.IsSkip)
              return;
            IMBFiles im = (IMBFiles) p;
            downloadModelList.Add(this.CreateFileDownloadModel(im));
          });
          break;
      }
      return downloadModelList;
    }

    /// <summary>
    /// Builds a file entry when FFormat equals 1. Any other value is treated as a folder: its
    /// contents are listed from the device and built recursively, depth first, as album children.
    /// </summary>
    private DownloadModel CreateFileDownloadModel(IMBFiles im)
    {
      DownloadModel downloadModel = im.FFormat != 1 ? new DownloadModel()
      {
        Category = DataCategory.OtherFiles,
        AlbumName = im.FName,
        IsAlbum = true
      } : new DownloadModel()
      {
        FileName = im.FName,
        DownloadUrl = im.FDownloadUrl,
        Category = DataCategory.OtherFiles,
        FileSize = (long) im.FSize,
        Data = im
      };
      if (im.FFormat == 1)
        return downloadModel;
      // Without a device IP address the folder cannot be listed, so it is recorded as a source
      // failure and returned with no children.
      string addressBySerialNumber = AndroidDeviceTool.Instance.GetDeviceIpAddressBySerialNumber(this._deviceNumber);
      if (!string.IsNullOrEmpty(addressBySerialNumber))
      {
        foreach (IMBFiles file in new HttpFiles(addressBySerialNumber).Query(im.FPath).Files)
        {
          this.CheckThread();
          if (this.IsSkip)
            break;
          downloadModel.Child.Add(this.CreateFileDownloadModel(file));
        }
      }
      else
        ResultDataManager.Instance.Record(TransmissionType.Export, EnumTransferResult.Source, im);
      return downloadModel;
    }

    /// <summary>
    /// An empty sf marks the top-level call, which sets the totals and picks each category's
    /// folder. Recursive calls for album children pass the album folder and reuse those totals,
    /// which count every album and child at any depth, as the counters do.
    /// </summary>
    private void ExportFile(List<DownloadModel> files, string sf = "")
    {
      if (files.Count == 0)
        return;
      if (string.IsNullOrEmpty(sf))
      {
        // For a top-level list of one file plus an album holding two files, CountAll gives 2 + 0 +
        // 2 = 4. totalSize still covers every file, because the album's FileSize sums its
        // children.
        int CountAll(List<DownloadModel> list) => list.Count + list.Sum(p => CountAll(p.Child));
        this.totalCount = (double) CountAll(files);
        this.totalSize = (double) files.Sum<DownloadModel>((Func<DownloadModel, long>) (p => p.FileSize));
      }
      // Each call, including each recursive one, creates its own downloader.
      Downloader downloader = new Downloader();
      // With no known total size, size-based progress would divide by zero, so progress is
      // reported by count at the end of each item instead.
      if (this.totalSize > 0.0)
        downloader.DownloadingCallback += new EventHandler<DownloadingInfoEventArgs>(this.Downloader_DownloadingCallback);
      string addressBySerialNumber = AndroidDeviceTool.Instance.GetDeviceIpAddressBySerialNumber(this._deviceNumber);
      // Without the device address nothing can be fetched, so each top-level file, or each direct
      // child of an album, is recorded as a source failure.
      if (addressBySerialNumber.IsNullOrEmpty())
      {
        foreach (DownloadModel file in files)
        {
          if (file.IsAlbum)
            file.Child.ForEach(p => ResultDataManager.Instance.Record(TransmissionType.Export, EnumTransferResult.Source, p.Data));
          else
            ResultDataManager.Instance.Record(TransmissionType.Export, EnumTransferResult.Source, file.Data);
        }
      }
      else
      {
        string path1 = sf;
        for (int index = 0; index < files.Count; ++index)
        {
          DownloadModel downloadModel = files[index];
          this.CheckThread();
          // After skipping starts, the loop keeps running only to record every remaining item as
          // skipped.
          if (this.IsSkip)
          {
            downloader?.Stop();
            if (downloadModel.IsAlbum)
              downloadModel.Child.ForEach(p => ResultDataManager.Instance.Record(TransmissionType.Export, EnumTransferResult.Skip, p.Data));
            else
              ResultDataManager.Instance.Record(TransmissionType.Export, EnumTransferResult.Skip, downloadModel.Data);
          }
          else
          {
            this.OnExportCategoryEvent(downloadModel.Category);
            // At the top level each item goes into its own category folder; inside an album every
            // child shares the album folder.
            if (string.IsNullOrEmpty(sf))
              path1 = GetExportPath(downloadModel.Category);
            try
            {
              Directory.CreateDirectory(path1);
            }
            catch (Exception ex)
            {
              // When the folder cannot be created, this item and every later one are recorded with
              // the error, and the loop stops.
              for (int index1 = index; index1 < files.Count; ++index1)
                ResultDataManager.Instance.Record(TransmissionType.Export, EnumTransferResult.EnsureDirectory, files[index1].Data, ex.Message);
              break;
            }
            if (downloadModel.IsAlbum)
            {
              // The album subfolder is used only if it resolves inside the parent, so a name
              // containing ".." or a rooted path cannot redirect output. path1 stays the parent for
              // the following siblings in this call.
              string albumFolder = path1;
              if (!string.IsNullOrEmpty(downloadModel.AlbumName))
              {
                string albumPath = System.IO.Path.Combine(path1, downloadModel.AlbumName);
                if (IsInFolder(path1, albumPath))
                  albumFolder = albumPath;
              }
              this.ExportFile(downloadModel.Child, albumFolder);
            }
            else
            {
              this.OnExportItemNameEvent(downloadModel.FileName);
              string originalFileName = downloadModel.FileName;
              // Long names are trimmed so that the path plus the name stays within 250 characters.
              // For example, a 200-character path and a 56-character stem with a 4-character
              // extension give a stem of 250 − 200 − 4 = 46. If the path alone is that long, the
              // stem becomes empty.
              if (path1.Length + originalFileName.Length >= 240)
              {
                string withoutExtension = originalFileName.TryGetFileNameWithoutExtension();
                string extension = originalFileName.TryGetExtension();
                int length1 = path1.Length;
                int length2 = withoutExtension.Length;
                int length3 = extension.Length;
                originalFileName = originalFileName.Substring(0, Math.Max(0, Math.Min(length2, 250 - length1 - length3))) + extension;
              }
              string path2 = path1.Combine(originalFileName.GetAvailableFileName()).GetAvailableFilePath();
              if (downloadModel.IsApp)
                path2 += ".apk";
              bool insideFolder = true;
              // A preset SavePath replaces the generated path and is written back with its final
              // value. The containment check applies only to generated paths.
              if (!string.IsNullOrEmpty(downloadModel.SavePath))
              {
                path2 = downloadModel.SavePath.GetAvailableFilePath();
                downloadModel.SavePath = path2;
              }
              else
                insideFolder = IsInFolder(path1, path2);
              try
              {
                // Throwing here sends a rejected name to the same catch, so it is recorded like a
                // failed download.
                if (!insideFolder)
                  throw new IOException("Invalid file name: " + downloadModel.FileName);
                this.WriteDebugInfo("export: " + path2);
                // The URL is the device address followed by the item's DownloadUrl. Success is
                // counted only when Download returns true, and never for message pictures.
                if (downloader.Download("http://" + addressBySerialNumber + downloadModel.DownloadUrl, path2, downloadModel.FileSize) && files[index].Category != DataCategory.SOCIAL_WhatsAppMessagePicture)
                  ResultDataManager.Instance.AddSuccessCount(1.0);
              }
              catch (Exception ex)
              {
                System.Diagnostics.Trace.TraceWarning(string.Format("export <{0}({1})> failed: {2}", downloadModel.Category, downloadModel.FileName, ex.Message));
                ResultDataManager.Instance.Record(TransmissionType.Export, EnumTransferResult.EnsureDirectory, downloadModel.Data, ex);
              }
              // The size is added even when the download failed, so progress still moves forward
              // past the item.
              this.downloadedSize += (double) downloadModel.FileSize;
            }
            ++this.downloadedCount;
            // Progress by count is scaled into the file share. For example, 3 of 4 items with a
            // 0.2 share gives 60%.
            if (this.totalSize == 0.0)
              this.OnExportProgressChangedEvent(this.downloadedCount / this.totalCount * 100.0 * (1.0 - this.otherDataProgressProportion));
          }
        }
        // A category folder left with no file, in it or in its subfolders, after the export is removed.
        if (!Directory.Exists(path1) || Directory.GetFiles(path1, "*", SearchOption.AllDirectories).Length != 0)
          return;
        // path1 holds the folder of the last item handled: in the top-level call that is the last
        // category's folder, and in a recursive call it is the album folder.
        DirectoryTool.DeleteFolder(path1);
      }
    }

    /// <summary>
    /// For example, with a total of 1000, 400 already done, 100 of the current file received and a
    /// 0.2 share, progress is 0.5 × 100 × 0.8 = 40%.
    /// </summary>
    private void Downloader_DownloadingCallback(object sender, DownloadingInfoEventArgs e)
    {
      double progress = (this.downloadedSize + e.CurrentSize) / this.totalSize * 100.0 * (1.0 - this.otherDataProgressProportion);
      this.OnExportProgressChangedEvent(progress);
    }

    /// <summary>
    /// Writes each converted category in turn. exportService holds the writer in use, so skip and
    /// pause requests reach it and its success count can be added once that category finishes.
    /// </summary>
    public void ExportOther(
      Dictionary<DataCategory, List<object>> data)
    {
      if (data.Count == 0)
        return;
      // The number of categories is the denominator for the 20% share in
      // ExportService_ExportProgressEvent.
      this.totalOtherCategroyCount = (double) data.Count;
      foreach (KeyValuePair<DataCategory, List<object>> keyValuePair in data)
      {
        this.OnExportCategoryEvent(keyValuePair.Key);
        this.CheckThread();
        if (this.IsSkip)
        {
          // Skipped chat models are recorded per chat in their SocialData; a model without
          // SocialData records nothing.
          keyValuePair.Value.ForEach(p =>
          {
            EMessageModel emessageModel = p as EMessageModel;
            if (emessageModel != null)
            {
              emessageModel.SocialData?.ChatCollection.ForEach(q => ResultDataManager.Instance.Record(TransmissionType.Export, EnumTransferResult.Skip, q));
              return;
            }
            ResultDataManager.Instance.Record(TransmissionType.Export, EnumTransferResult.Skip, p);
          });
        }
        else
        {
          switch (keyValuePair.Key)
          {
            case DataCategory.Calendar:
              // The writer is chosen from the category and the format saved for it. If no writer
              // is returned, the category is not written and adds no successes.
              this.exportService = EFormatService.CreateExportService(this.MatchExportCategory(keyValuePair.Key), this.MatchExportFormat(keyValuePair.Key));
              if (this.exportService != null)
              {
                this.exportService.ExportNameEvent += new Action<string>(this.ExportService_ExportNameEvent);
                this.exportService.ExportProgressEvent += new Action<double>(this.ExportService_ExportProgressEvent);
                this.exportService.StartExport<ECalendarModel>(keyValuePair.Value.OfType<ECalendarModel>().ToList<ECalendarModel>(), GetExportPath(keyValuePair.Key));
                break;
              }
              break;
            case DataCategory.Contact:
            case DataCategory.BlockedContact:
            case DataCategory.SIMContact:
              this.exportService = EFormatService.CreateExportService(this.MatchExportCategory(keyValuePair.Key), this.MatchExportFormat(keyValuePair.Key));
              if (this.exportService != null)
              {
                this.exportService.ExportNameEvent += new Action<string>(this.ExportService_ExportNameEvent);
                this.exportService.ExportProgressEvent += new Action<double>(this.ExportService_ExportProgressEvent);
                this.exportService.StartExport<EContactModel>(keyValuePair.Value.OfType<EContactModel>().ToList<EContactModel>(), GetExportPath(keyValuePair.Key));
                break;
              }
              break;
            case DataCategory.Call_Log:
            case DataCategory.CallLog:
              this.exportService = null;
              // Clearing the field keeps the previous category's writer from having its success
              // count added a second time below.
              this.ExportCallHistory(keyValuePair.Value.OfType<ECallLogModel>().ToList<ECallLogModel>());
              break;
            case DataCategory.Messages:
            case DataCategory.Message:
            case DataCategory.BlockedMessage:
            case DataCategory.SOCIAL_WhatsAppMessage:
            case DataCategory.WhatsApp:
            case DataCategory.Line:
              this.exportService = EFormatService.CreateExportService(this.MatchExportCategory(keyValuePair.Key), this.MatchExportFormat(keyValuePair.Key));
              if (this.exportService != null)
              {
                this.exportService.ExportNameEvent += new Action<string>(this.ExportService_ExportNameEvent);
                this.exportService.ExportProgressEvent += new Action<double>(this.ExportService_ExportProgressEvent);
                this.exportService.StartExport<EMessageModel>(keyValuePair.Value.OfType<EMessageModel>().ToList<EMessageModel>(), GetExportPath(keyValuePair.Key));
                break;
              }
              break;
            case DataCategory.Attachment:
            case DataCategory.SOCIAL_WhatsAppAttachment:
            case DataCategory.LineAttachment:
            case DataCategory.WhatsAppAttachment:
              this.exportService = null;
              // Only DownloadModel items are pulled; converted items of any other type are left
              // out.
              this.ExportByAdb(keyValuePair.Key, keyValuePair.Value.OfType<DownloadModel>().ToList<DownloadModel>());
              break;
          }
          // Progress from the next writer starts after the categories counted here.
          ++this.exportedOtherCategroyCount;
          // Attachments and call logs count their own successes, so no writer is left to add here.
          if (this.exportService != null)
            ResultDataManager.Instance.AddSuccessCount(this.exportService.SuccessCount);
        }
      }
    }

    /// <summary>
    /// Writes the call logs through the call-history writer, one page a contact. HTML is the only
    /// call-log format with a writer, so every format chosen gives it.
    /// </summary>
    private void ExportCallHistory(List<ECallLogModel> logs)
    {
      var writer = new CallHistoryToHTML();
      // CallDate is 0 when a record has no creation time. Incoming covers the normal, missed and
      // refused incoming types, while only the missed incoming type sets IsMissed.
      writer.socialDetailModel = new SocialDetailModel()
      {
        CallCollection = logs.Select(p => new SocialCallGroupModel()
        {
          CallTitle = p.Name,
          CallList = p.Records.Select(r => new SocialCallModel(new WACall()
          {
            PhoneNumber = r.PhoneNumber,
            Duration = r.Duration,
            CallDate = r.CreateDateTime.HasValue ? TimeStampConverter.GetTimeStamp1970(r.CreateDateTime.Value) : 0,
            IsIncoming = r.Type == ECallLogType.InComing || r.Type == ECallLogType.InComing_Missed || r.Type == ECallLogType.InComing_Refused,
            IsMissed = r.Type == ECallLogType.InComing_Missed
          })).ToList()
        }).ToList()
      };
      // The writer's progress goes through the same 20% scaling as the format writers; the name it
      // reports is ignored.
      writer._progressValueEvent += (name, progress) => this.ExportService_ExportProgressEvent(progress);
      writer.HistoryToExport();
      // Every record is counted as a success once HistoryToExport returns.
      ResultDataManager.Instance.AddSuccessCount(logs.Sum(p => p.Records.Count));
    }

    private void ExportService_ExportNameEvent(string obj)
    {
      this.OnExportItemNameEvent(obj);
    }

    /// <summary>
    /// Maps writer progress into the last share. For example, with a 0.2 share, 4 categories, 1
    /// finished and the writer at 50, this gives 80 + (1 + 0.5) / 4 × 100 × 0.2 = 87.5.
    /// </summary>
    private void ExportService_ExportProgressEvent(double obj)
    {
      double exportProgress = (1.0 - this.otherDataProgressProportion) * 100.0 + (this.exportedOtherCategroyCount + obj / 100.0) / this.totalOtherCategroyCount * 100.0 *
                             this.otherDataProgressProportion;
      this.OnExportProgressChangedEvent(exportProgress);
    }

    /// <summary>
    /// Pulls attachments over ADB into the category folder one at a time. A file counts as a
    /// success only if it exists at the target path afterwards.
    /// </summary>
    private void ExportByAdb(DataCategory category, List<DownloadModel> data)
    {
      this.OnExportCategoryEvent(category);
      string exportPath = GetExportPath(category);
      double total = data.Count;
      double done = 0.0;
      foreach (DownloadModel downloadModel in data)
      {
        this.CheckThread();
        if (!this.IsSkip)
        {
          this.OnExportItemNameEvent(downloadModel.FileName);
          string targetPath = exportPath.Combine(downloadModel.FileName.GetAvailableFileName()).GetAvailableFilePath();
          bool insideFolder = IsInFolder(exportPath, targetPath);
          if (insideFolder)
            AndroidDeviceTool.Instance.DownloadFileByADB(this._deviceNumber, downloadModel.DownloadUrl, targetPath, false);
          ++done;
          // This progress is the share of this category alone, from 0 to 100, and is not scaled
          // into the overall share.
          this.OnExportProgressChangedEvent(done / total * 100.0);
          // A name that resolved outside the folder was never pulled, so it is recorded as a
          // source failure.
          if (insideFolder && targetPath.IsExistsFile())
            ResultDataManager.Instance.AddSuccessCount(1.0);
          else
            ResultDataManager.Instance.Record(TransmissionType.Export, EnumTransferResult.Source, downloadModel.Data);
        }
        else
          break;
      }
    }

    /// <summary>
    /// Returns true only when path resolves inside folder, compared without regard to case. An
    /// empty folder means the current directory. Any error in resolving a path returns false.
    /// </summary>
    private static bool IsInFolder(string folder, string path)
    {
      try
      {
        string root = System.IO.Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
        // The trailing separator keeps a sibling such as "Out2" from passing as inside "Out".
        if (!root.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
          root += System.IO.Path.DirectorySeparatorChar;
        string full = System.IO.Path.GetFullPath(path);
        return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
      }
      catch (Exception)
      {
        return false;
      }
    }

    /// <summary>
    /// Categories not listed, such as SIMContact, fall back to Contact.
    /// </summary>
    private ExportCategoryType MatchExportCategory(DataCategory category)
    {
      ExportCategoryType exportCategoryType = ExportCategoryType.Contact;
      switch (category)
      {
        case DataCategory.Calendar:
          exportCategoryType = ExportCategoryType.Calendar;
          break;
        case DataCategory.Contact:
        case DataCategory.BlockedContact:
          exportCategoryType = ExportCategoryType.Contact;
          break;
        case DataCategory.CallLog:
          exportCategoryType = ExportCategoryType.CallLog;
          break;
        case DataCategory.Messages:
        case DataCategory.Message:
        case DataCategory.BlockedMessage:
        case DataCategory.SOCIAL_WhatsAppMessage:
        case DataCategory.WhatsApp:
        case DataCategory.Line:
          exportCategoryType = ExportCategoryType.Chat;
          break;
      }
      return exportCategoryType;
    }

    private ExportFormatType MatchExportFormat(DataCategory category)
    {
      // Categories not listed here default to CSV_PC. The other keys are those the format dialog
      // saves the user's choice under.
      CSecondNodeKey key = CSecondNodeKey.CSV_PC;
      switch (category)
      {
        case DataCategory.Messages:
        case DataCategory.Message:
        case DataCategory.BlockedMessage:
          key = CSecondNodeKey.MsgFileFormat;
          break;
        case DataCategory.Calendar:
          key = CSecondNodeKey.CalFileFormat;
          break;
        case DataCategory.Contact:
        case DataCategory.BlockedContact:
        case DataCategory.SIMContact:
          key = CSecondNodeKey.ContactForamt;
          break;
        case DataCategory.CallLog:
          key = CSecondNodeKey.LST_PC;
          break;
        case DataCategory.SOCIAL_WhatsAppMessage:
        case DataCategory.WhatsApp:
          key = CSecondNodeKey.whatsappFileFormat;
          break;
        case DataCategory.Line:
          key = CSecondNodeKey.lineFileFormat;
          break;
      }
      return ConfigTool.Instance.GetExportFormat(key);
    }

    /// <summary>
    /// The current writer is told first, so it stops along with this service.
    /// </summary>
    public override void OnCurretnThreadSkiped(ThreadHandle handle)
    {
      this.exportService?.SkipThread(handle);
      base.OnCurretnThreadSkiped(handle);
    }

    /// <summary>
    /// Only the writer held in exportService at this moment is paused.
    /// </summary>
    public override void OnThreadPaused()
    {
      this.exportService?.PauseThread();
      base.OnThreadPaused();
    }
  }
}
