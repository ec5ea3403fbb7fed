using System;
using System.Collections.Generic;
using System.Drawing.Text;
using System.IO;
using PdfSharp.Fonts;

namespace Service.Export.Tool
{
    /// <summary>
    /// Lets the served PDFsharp (its platform-neutral build, which finds no fonts by itself) draw
    /// with the .ttf files of the given folders, looked up by family name, as HistoryExport picks
    /// them.
    /// </summary>
    internal class FontFileResolver : IFontResolver
    {
        private readonly Dictionary<string, string> _files = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public FontFileResolver(params string[] folders)
        {
            foreach (var folder in folders)
            {
                if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                {
                    continue;
                }
                foreach (var file in Directory.GetFiles(folder, "*.ttf"))
                {
                    try
                    {
                        using (var fonts = new PrivateFontCollection())
                        {
                            fonts.AddFontFile(file);
                            var family = fonts.Families[0].Name;
                            if (!_files.ContainsKey(family))
                            {
                                _files[family] = file;
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
        {
            string file;
            return _files.TryGetValue(familyName, out file) ? new FontResolverInfo(file, bold, italic) : null;
        }

        public byte[] GetFont(string faceName)
        {
            return File.ReadAllBytes(faceName);
        }
    }
}
