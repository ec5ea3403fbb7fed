/*
 * Extends DownloadModel with a save path used for uploads.
 */
using Service.Export.Model;

namespace Service.Export.ExportService.Android
{
  class UploadFileModel : DownloadModel
  {
    public string UploadSavePath { get; set; }
  }
}
