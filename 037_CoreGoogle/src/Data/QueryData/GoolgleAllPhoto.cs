using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using Core.Google.Data.DriveApi.model;
using Core.Google.Data.Tool.BaseTool;

namespace Core.Google.Data.QueryData
{
    /// <summary>
    /// Loads the photos and videos of the signed-in account (all, or one album's) and its albums.
    /// </summary>
    public class GoolgleAllPhoto
    {
        private readonly string _googleId;

        public GoolgleAllPhoto(string googleId)
        {
            _googleId = googleId;
        }

        public PhotoList PhotoData { get; private set; }

        public List<AlbumData> Albums { get; private set; }

        public bool IsLoadComplete { get; private set; }

        public void InitData(string albumId = "")
        {
            try
            {
                string root = GoogleHosts.PhotosUrl.TrimEnd('/');
                string url = string.IsNullOrEmpty(albumId) ? root + "/mediaItems" : root + "/albums/" + Uri.EscapeDataString(albumId) + "/mediaItems";
                PhotoData = GoogleHttp.GetJson<PhotoList>(url, _googleId) ?? new PhotoList();
                IsLoadComplete = true;
            }
            catch (Exception e)
            {
                Trace.TraceWarning("load google photos failed: " + e.Message);
            }
        }

        public Task LoadGooglePhotoAlbunm()
        {
            return Task.Run(() =>
            {
                try
                {
                    Albums = GoogleHttp.GetJson<AlbumList>(GoogleHosts.PhotosUrl.TrimEnd('/') + "/albums", _googleId)?.albums ?? new List<AlbumData>();
                }
                catch (Exception e)
                {
                    Trace.TraceWarning("load google albums failed: " + e.Message);
                }
            });
        }
    }
}
