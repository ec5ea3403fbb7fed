/*
 * Writes the device's track index file in a single pass: Generate creates or truncates the file at
 * ITunesSDPath and hands the writer to Header, while Backup copies any existing file beside it
 * first.
 */
using System.IO;

namespace GarviVo.Parsers.iTunesSD
{
    internal class ITunesSD
    {
        private ZenteVan _zenteVan;
        private Header _header;

        public ITunesSD(ZenteVan zenteVan)
        {
            this._zenteVan = zenteVan;
            _header = new Header(zenteVan);
        }

        public void Backup()
        {
            string path = _zenteVan.FileSystem.ITunesSDPath;
            if (_zenteVan.FileSystem.FileExists(path))
                File.Copy(path, path + ".spbackup", true);
        }

        public void Generate()
        {
            BinaryWriter writer = new BinaryWriter(new FileStream(_zenteVan.FileSystem.ITunesSDPath, FileMode.Create, FileAccess.Write));

            _header.Write(writer);

            writer.Flush();
            writer.Close();
        }
    }
}
