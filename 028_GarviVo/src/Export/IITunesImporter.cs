using GarviVo.Parsers.iTunesDB;
using GarviVo;

namespace GarviVo.Export
{
    /// <summary>
    /// ImportFile takes a file path together with its zenteVanTrack; CanImport is read-only.
    /// </summary>
    public interface IITunesImporter
    {
        bool CanImport { get; }

        void SetActivePlaylist(string playlistName);

        void ImportFile(string filePath, Track zenteVanTrack);

        void FinishImport();
    }

}
