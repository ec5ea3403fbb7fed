namespace GarviVo.Parsers.Backup.Decryption
{
    /// <summary>
    /// Decrypts the file index of an encrypted backup (ManifestTool.DecryptManifestDB).
    /// </summary>
    public abstract class AbstractDecription
    {
        /// <summary>
        /// Writes the decrypted copy of the Manifest.db at sourcePath to targetPath.
        /// </summary>
        public abstract void DecryptManifestDB(string sourcePath, string targetPath);
    }
}
