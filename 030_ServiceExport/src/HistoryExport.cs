/*
 * Serves as the base for exporting and printing chat and call history as PDF documents drawn with
 * PDFsharp. Subclasses override HistoryToExport and HistoryToPrint. The shared helpers count
 * checked items, copy attachments and image resources next to the output, find fonts that can
 * render each string, choose a free output file name and send a finished PDF to a printer. _index
 * and _count drive ProgressValueEvent, and StopExportDoc turns whatever remains into _errorCount.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.Drawing.Text;
using System.IO;
using System.Windows.Forms;
using PdfSharp.Drawing;
using PdfSharp.Extensions;
using PdfSharp.Pdf;
using Service.Export.Model.SocailModel;
using Service.Export.Tool;
using Utilities.ThreadOperation;

namespace Service.Export
{
    public class HistoryExport : ThreadControl
    {
        /// <summary>
        /// Holds the total of checked messages and calls, accumulated by CheckItemCount.
        /// </summary>
        private int _itemCount;
        /// <summary>
        /// Counts conversations or call groups with at least one checked entry, and serves as the
        /// denominator for progress.
        /// </summary>
        public double _count;
        public double _index;
        public double _errorCount;
        public bool isShowTips;
        public bool stopFlag;
        private XFont _font;

        public event Project.Events.TransferProgressEvent.TransferProgressValueHandle _progressValueEvent;
        public event Project.Events.TransferProgressEvent.TransferCompleteHandle __ExportComleteEvent;
        public event Project.Events.TransferProgressEvent.TransferSignleFile _signleFileExported;

        public SocialDetailModel socialDetailModel { get; set; }

        /// <summary>
        /// Runs once per process and keeps any resolver that is already installed.
        /// </summary>
        static HistoryExport()
        {
            // The fonts BulidFont looks through, for PDFsharp to draw with.
            if (PdfSharp.Fonts.GlobalFontSettings.FontResolver == null)
            {
                PdfSharp.Fonts.GlobalFontSettings.FontResolver = new FontFileResolver(Application.StartupPath, Environment.GetFolderPath(Environment.SpecialFolder.Fonts));
            }
        }

        public string _savePath { get; set; }

        public virtual void HistoryToExport()
        {
        }

        public virtual void ProgressValueEvent()
        {
            if (_progressValueEvent != null)
            {
                // Reports percent done. With _index 3 and _count 12 this reports 25. _count must
                // be set first, as CheckItemCount does, or the division has no meaningful
                // denominator.
                _progressValueEvent("", _index * 100 / _count);
            }
        }

        public virtual void ExportComleteEvent(bool msg)
        {
            if (__ExportComleteEvent != null)
            {
                __ExportComleteEvent(msg);
            }
        }

        protected bool? OnSignleFileExported(int pageIndex, bool lastPage, string file)
        {
            var handler = _signleFileExported;
            if (handler != null)
            {
                return handler(pageIndex, lastPage, file);
            }
            // Returning null tells the caller that no handler is attached, which is distinct from
            // a handler returning true or false.
            return null;
        }

        public void StopExportDoc()
        {
            stopFlag = true;
            // Everything not yet exported counts as failed. With _count 10 and _index 4,
            // _errorCount becomes 6.
            _errorCount = _count - _index;
        }

        public XFont BulidFont(XFont xFont, string text, double size)
        {
            // The current font is reused as long as it can render the text, so a search only
            // happens when a string needs other glyphs.
            if (xFont != null && xFont.IsSupport(text))
            {
                return xFont;
            }

            // The first pass looks only at .ttf files in the application folder, with no exception
            // handling.
            PrivateFontCollection fontCollection = new PrivateFontCollection();
            XPdfFontOptions options = new XPdfFontOptions(PdfFontEncoding.Unicode);

            foreach (string fontFile in Directory.GetFiles(Application.StartupPath))
            {
                if (fontFile.ToLower().EndsWith(".ttf"))
                {
                    fontCollection.AddFontFile(fontFile);
                }
            }

            XFont font = null;
            foreach (FontFamily family in fontCollection.Families)
            {
                font = new XFont(family.Name, size, XFontStyleEx.Regular, options);
                if (font.IsSupport(text))
                {
                    return font;
                }
            }

            // The second pass adds the system font folder to the same collection. The loop below
            // therefore retests the application fonts as well, this time with skip checks and
            // exception handling.
            foreach (string fontFile in Directory.GetFiles("C:\\Windows\\Fonts"))
            {
                if (fontFile.ToLower().EndsWith(".ttf"))
                {
                    fontCollection.AddFontFile(fontFile);
                }
            }

            foreach (FontFamily family in fontCollection.Families)
            {
                if (family.Name.Equals("Cambria"))
                {
                    continue;
                }

                // The search stops as soon as the inherited IsSkip flag is set.
                if (IsSkip)
                {
                    break;
                }

                // A family that throws while building an XFont is ignored, and the search moves
                // on.
                try
                {
                    font = new XFont(family.Name, size, XFontStyleEx.Regular, options);
                    if (font.IsSupport(text))
                    {
                        return font;
                    }
                }
                catch (Exception)
                {
                }
            }

            // When no family supports the text, the last font tried is returned, or null if no
            // family was found. The caller gets no signal of the mismatch.
            return font;
        }

        public void DrawString(XGraphics XGfx, string Text, XBrush brush, XRect layoutRectangle, XStringFormat format)
        {
            if (string.IsNullOrEmpty(Text))
            {
                // Null becomes an empty string so that BulidFont and DrawString both receive a
                // string.
                Text = "";
            }
            // The chosen font is kept in _font and tried first for the next string. Size 12 only
            // applies when a new font is built; a reused font keeps its own size.
            _font = BulidFont(_font, Text, 12);
            XGfx.DrawString(Text, _font, brush, layoutRectangle, format);
        }

        public virtual void HistoryToPrint()
        {
        }

        public void PrintPdf(string pdfPath)
        {
            try
            {
                PrintDocument printDocument = new PrintDocument();
                foreach (PaperSize paperSize in printDocument.PrinterSettings.PaperSizes)
                {
                    // PaperSize values are in hundredths of an inch, so 827 by 1169 means 8.27 by
                    // 11.69 inches, the A4 size.
                    if (paperSize.PaperName.Equals("A4"))
                    {
                        printDocument.DefaultPageSettings.PaperSize = new PaperSize(paperSize.PaperName, 827, 1169);
                    }
                }
                printDocument.DefaultPageSettings.Margins = new Margins(5, 5, 5, 5);

                Process process = new Process();
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.CreateNoWindow = true;
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                // The print verb requires UseShellExecute, so the application registered for PDF
                // files does the printing.
                startInfo.UseShellExecute = true;
                startInfo.FileName = pdfPath;
                startInfo.Verb = "print";
                // Double quotes are stripped from the path and the printer name so that they
                // cannot end the quoted arguments early.
                startInfo.Arguments = "/p /h \"" + pdfPath.Replace("\"", "") + "\" \"" + printDocument.PrinterSettings.PrinterName.Replace("\"", "") + "\"";
                process.StartInfo = startInfo;
                process.Start();
                // Blocks the calling thread until the launched process exits.
                process.WaitForExit();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void CleanExportPath()
        {
        }

        public void ExportAttachment(string savePath, List<ChatModel> chats)
        {
            for (int i = 0; i < chats.Count; i++)
            {
                // Entries with a non-empty SameChatList are left untouched here.
                if (chats[i].SameChatList.Count > 0)
                {
                    continue;
                }

                ChatModel chat = chats[i];
                if (!string.IsNullOrEmpty(chat._attachmentRealPath) && File.Exists(chat._attachmentRealPath))
                {
                    string extension = "";
                    if (!string.IsNullOrEmpty(chat._attachmentFileName))
                    {
                        extension = Path.GetExtension(chat._attachmentFileName);
                    }
                    // A GUID file name keeps copies from colliding; only the original extension is
                    // kept.
                    chat.AttachmentPath = Path.Combine(savePath, Guid.NewGuid().ToString("N") + extension);
                    try
                    {
                        if (!Directory.Exists(savePath))
                        {
                            Directory.CreateDirectory(savePath);
                        }
                        File.Copy(chat._attachmentRealPath, chat.AttachmentPath);
                        if (string.IsNullOrEmpty(chat.ThumbnailPath))
                        {
                            chat.ThumbnailPath = chat.AttachmentPath;
                        }
                    }
                    catch (Exception)
                    {
                        // A failed copy drops the chat. i is stepped back so that the item which
                        // moved into slot i is not skipped.
                        chats.RemoveAt(i);
                        i--;
                    }
                }
                else if (string.IsNullOrEmpty(chat.ChatMessage) || chat.ChatType == ChatType.CENTER)
                {
                    // Without an attachment file, chats that have no text or are of type CENTER
                    // are dropped.
                    chats.RemoveAt(i);
                    i--;
                }

                if (chat.ThumbnailPath != null)
                {
                    // This step also runs for dropped chats, because chat still refers to the
                    // removed object. The literal saveFolder is replaced with the current folder
                    // marker.
                    chat.ThumbnailPath = chat.ThumbnailPath.Replace("saveFolder", ".");
                }
            }
        }

        public void ExportResource(string savePath)
        {
            // Any failure, such as a missing img folder, is swallowed, and the export goes on
            // without these files.
            try
            {
                Directory.CreateDirectory(savePath);
                DirectoryInfo imageDir = new DirectoryInfo(Path.Combine(Application.StartupPath, "img"));
                foreach (FileInfo file in imageDir.GetFiles())
                {
                    string targetPath = Path.Combine(savePath, file.Name);
                    // Files already present in savePath are kept, so repeated exports do not fail
                    // on the copy.
                    if (!File.Exists(targetPath))
                    {
                        File.Copy(file.FullName, Path.Combine(savePath, targetPath));
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public bool CheckItemCount()
        {
            // Requires socialDetailModel to be set. The counters are not reset, so each call adds
            // to the totals of earlier calls.
            if (socialDetailModel.ChatCollection != null)
            {
                socialDetailModel.ChatCollection.ForEach(chat =>
                {
                    int before = _itemCount;
                    chat.MsgList.ForEach(msg =>
                    {
                        if (msg.IsChecked == true)
                        {
                            _itemCount++;
                        }
                    });
                    // A conversation adds one to _count only if at least one of its messages is
                    // checked. For example, 5 chats of which 2 have checked messages add 2.
                    if (_itemCount > before)
                    {
                        _count++;
                    }
                });
            }

            if (socialDetailModel.CallCollection != null)
            {
                socialDetailModel.CallCollection.ForEach(group =>
                {
                    int before = _itemCount;
                    group.CallList.ForEach(call =>
                    {
                        if (call.IsChecked == true)
                        {
                            _itemCount++;
                        }
                    });
                    if (_itemCount > before)
                    {
                        _count++;
                    }
                });
            }

            // Returns true when nothing is checked, meaning there is nothing to export.
            return _itemCount <= 0;
        }

        public string GetNewSavePath(string path, string sufix)
        {
            // Example: with path out\chat and sufix .pdf, if chat.pdf exists then chat(1).pdf,
            // chat(2).pdf and so on are tried until one is free. The suffix is appended only once,
            // at the end.
            string newPath = path;
            if (File.Exists(path + sufix))
            {
                int index = 1;
                while (File.Exists(newPath + sufix))
                {
                    newPath = path + "(" + index.ToString() + ")";
                    index++;
                }
            }
            return newPath + sufix;
        }
    }
}
