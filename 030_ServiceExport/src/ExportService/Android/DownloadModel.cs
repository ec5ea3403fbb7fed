/*
 * Describes one file to download, or an album that groups child items. The source object is kept
 * in Data so that results can be recorded against it.
 */
using System.Collections.Generic;
using System.Linq;
using Project.Enums.Data;
using Service.Export.Model;

namespace Service.Export.ExportService.Android
{
  class DownloadModel:EFileModel
  {
    private long fileSize;

    public object Data { get; set; }

    public bool IsAlbum { get; set; }

    public bool IsApp { get; set; }

    public string AlbumName { get; set; }

    public DataCategory Category { get; set; }

    public List<DownloadModel> Child { get; set; }

    /// <summary>
    /// This hides the base FileSize, so a read through an EFileModel reference does not see album
    /// sums. For an album, the getter sums the children recursively and overwrites any value that
    /// was set; children of 10 and 20 give 30.
    /// </summary>
    public new long FileSize
    {
      get
      {
        if (this.IsAlbum)
        {
          fileSize = this.Child.Sum(p => p.FileSize);
        }
        return fileSize;
      }
      set
      {
        this.fileSize = value;
      }
    }

    /// <summary>
    /// For an album this counts only direct children, not deeper levels.
    /// </summary>
    public double Count
    {
      get
      {
        return this.IsAlbum ? this.Child.Count : 1;
      }
    }

    public DownloadModel()
    {
      this.Child = new List<DownloadModel>();
    }
  }
}
