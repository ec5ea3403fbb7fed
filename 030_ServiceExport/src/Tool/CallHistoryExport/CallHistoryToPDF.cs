/*
 * Exports each selected call group as a PDF and can print the result. HistoryToExport walks the
 * groups. For each group, CreateGroupPdfDocument starts a new document with a title banner,
 * AddSocialCallList lays out each checked call as a row and adds pages as rows run out, and
 * SavePdfDocument writes the file. These three share the _pdfDoc, _pdfPage and _pdfGfx fields, so
 * for one group they must run in that order before the next group replaces the fields.
 * HistoryToPrint runs the export into a fresh timestamped folder and sends every file there to the
 * printer.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Resources;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using Project.Enums.SocialApp;
using Service.Export.Model.SocailModel;
using System.Windows.Forms;
using System.Drawing.Printing;
using Resource.Utilities;

namespace Service.Export.Tool.CallHistoryExport
{
    public class CallHistoryToPDF : HistoryExport
    {
        /// <summary>
        /// PdfDocument
        /// </summary>
        private PdfDocument _pdfDoc;

        /// <summary>
        /// PdfGraphics
        /// </summary>
        private XGraphics _pdfGfx;

        /// <summary>
        /// PdfPage
        /// </summary>
        private PdfPage _pdfPage;
        /// <summary>
        /// Presets the output folder; HistoryToExport fills in the default only when _savePath is
        /// still null.
        /// </summary>
        public CallHistoryToPDF(string savePath)
            : base()
        {
            _savePath = savePath;
        }

        public CallHistoryToPDF()
            : base()
        {

        }
        public override void HistoryToExport()
        {
            base.HistoryToExport();
            // A null collection returns before any folder is chosen or progress is set.
            if (socialDetailModel.CallCollection == null)
            {
                return;
            }
            if (_savePath == null)
            {
                //创建导出文件夹
                _savePath = Service.Export.ExportService.ExportBase.GetExportPath(Project.Enums.Data.DataCategory.CallLog);
            }
            // Counts only checked groups, like the text and HTML exporters, and unchecked calls
            // inside a group are skipped.
            _count = socialDetailModel.CallCollection.Count(g => g.IsChecked != false);
            foreach (SocialCallGroupModel socialCallGroupModel in socialDetailModel.CallCollection)
            {
                // Groups with IsChecked null are exported; only an explicit false is skipped.
                if (socialCallGroupModel.IsChecked == false)
                {
                    continue;
                }
                // The document is built even when the group's CallList is null, so that group is
                // saved as a title-only page.
                CreateGroupPdfDocument(socialCallGroupModel);

                if (socialCallGroupModel.CallList != null)
                {
                    if (stopFlag)   //停止信号
                    {
                        // On a stop request every file under the save path is deleted; this
                        // group's calls are still laid out, but the break below keeps the group
                        // from being saved.
                        DirectoryInfo dirInfo = new DirectoryInfo(_savePath);
                        var fileInfos = dirInfo.GetFiles("*.*", SearchOption.AllDirectories);
                        foreach (var info in fileInfos)
                        {
                            File.Delete(info.FullName);
                        }
                    }
                    // Row counter for this group's layout, passed by reference so
                    // AddSocialCallList can reset it when it starts a new page.
                    int index = 0;
                    foreach (SocialCallModel socialCallModel in socialCallGroupModel.CallList)
                    {
                        if (socialCallModel.IsChecked == false)
                        {
                            continue;
                        }
                        // Progress is reported after every call, while _index advances once per
                        // group.
                        AddSocialCallList(socialCallModel, ref index);

                        //当前进度计算
                        ProgressValueEvent();
                    }
                }

                // _index advances even for a stopped group that is not saved.
                _index++;
                if (stopFlag)   //停止信号
                {
                    break;
                }
                // Saved only when not stopped, under a name built from the group title.
                SavePdfDocument(_savePath, socialCallGroupModel.CallTitle);
            }
            if (stopFlag)
            {
                CleanExportPath();
            }

        }
        /// <summary>
        /// 创建报表某个组页面
        /// </summary>
        /// <param name="CallGroup"></param>
        private void CreateGroupPdfDocument(SocialCallGroupModel CallGroup)
        {
            // Replaces the previous group's document, page and graphics, so the earlier document
            // must already have been saved.
            _pdfDoc = new PdfDocument();
            _pdfDoc.Info.Title = "Call History";
            _pdfPage = _pdfDoc.AddPage();
            _pdfGfx = XGraphics.FromPdfPage(_pdfPage);
            XPdfFontOptions options = new XPdfFontOptions(PdfFontEncoding.Unicode);

            //add Title
            int titleWidth = 300, titleHeight = 30, roundWidth = 20;
            // The 300x30 banner is centered. For a 595-point-wide page, x is (595 - 300) / 2 =
            // 147.5, y is 20 because roundWidth doubles as the top margin, and the corners are
            // 20x20 ellipses.
            _pdfGfx.DrawRoundedRectangle(XBrushes.LightGray, ((double)_pdfPage.Width - titleWidth) / 2, roundWidth, titleWidth, titleHeight,
                roundWidth, roundWidth);
            DrawString(_pdfGfx, CallGroup.CallTitle, XBrushes.Black,
                new XRect(((double)_pdfPage.Width - titleWidth) / 2, roundWidth, titleWidth, titleHeight), XStringFormats.Center);
        }

        private void SavePdfDocument(string savePath, string title)
        {
            try
            {
                if (!String.IsNullOrEmpty(savePath))
                {
                    // The title is joined with a backslash, the Windows path separator, and
                    // GetNewSavePath receives the .pdf extension separately; an empty savePath
                    // saves nothing.
                    savePath = GetNewSavePath(savePath + "\\" + title, ".pdf");
                    _pdfDoc.Save(savePath);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// 添加社会化计数
        /// </summary>
        /// <param name="socialCall"></param>
        private void AddSocialCallList(SocialCallModel socialCall, ref int index)
        {
            index++;
            // Rows are 50 points apart. For a page 842 points high the limit is (842 - 50) / 50 =
            // 15.84, so index 16 starts a new page and resets index to 0. The first page holds
            // rows 1 to 15 at y 100 to 800 below the banner, and later pages hold rows 0 to 15 at
            // y 50 to 800.
            if (index > ((double)_pdfPage.Height - 50) / 50)
            {
                _pdfPage = _pdfDoc.AddPage();
                _pdfGfx = XGraphics.FromPdfPage(_pdfPage);
                index = 0;
            }
            var offset = index * 50 + 50;
            AddPhoneImg(offset, socialCall.CallType);
            AddPhoneNumber(offset, socialCall.PhoneNumber, socialCall.CallType);
            AddCallDate(offset, socialCall.DatetimeStr);
            // The separator sits 25 points below the row top, midway to the next row 50 points
            // down.
            AddBottomLine(offset + 25);
        }

        private void AddPhoneNumber(int offset, string text, CallEnum callEnum)
        {
            XBrush brushColor = XBrushes.Black;
            // Calls of type No_phone or Voice_Mail get a red number; all others are black.
            if (callEnum == CallEnum.No_phone || callEnum == CallEnum.Voice_Mail)
            {
                brushColor = XBrushes.Red;
            }
            DrawString(_pdfGfx, text, brushColor, new XRect(80, offset, 450, 20), XStringFormats.CenterLeft);
        }

        private void AddCallDate(int offset, string text)
        {
            // The date box starts at x 48 and is 450 wide, so right-aligned dates end at x 498,
            // while the number is left-aligned from x 80 in the same row.
            DrawString(_pdfGfx, text, XBrushes.Black, new XRect(48, offset, 450, 20), XStringFormats.CenterRight);
        }

        private void AddBottomLine(int offset)
        {
            // The line spans x 48 to 550.
            _pdfGfx.DrawLine(XPens.LightGray, new XPoint(48, offset), new XPoint(550, offset));
        }

        private void AddPhoneImg(int offset, CallEnum callEnum)
        {
            string imgPath = string.Empty;

            // Missed, Incoming_call_declined and any unlisted type reuse the incoming icon, and
            // iTunes_Alert reuses the outgoing one.
            switch (callEnum)
            {
                case CallEnum.Incoming:
                    imgPath = ResourceManager.GetStringFromImageSource("IMG_CallLogType_InComing");
                    break;
                case CallEnum.Outgoing:
                case CallEnum.iTunes_Alert:
                    imgPath = ResourceManager.GetStringFromImageSource("IMG_CallLogType_OutGoing");
                    break;
                case CallEnum.Outgoing_call_declined:

                    imgPath = ResourceManager.GetStringFromImageSource("IMG_mediaCallOut");
                    break;
                case CallEnum.Missed:
                    imgPath = ResourceManager.GetStringFromImageSource("IMG_CallLogType_InComing");
                    break;
                case CallEnum.Incoming_call_declined:
                    imgPath = ResourceManager.GetStringFromImageSource("IMG_CallLogType_InComing");
                    break;
                case CallEnum.No_phone:
                    imgPath = ResourceManager.GetStringFromImageSource("IMG_noPhone");
                    break;
                case CallEnum.Voice_Mail:
                    imgPath = ResourceManager.GetStringFromImageSource("IMG_mediaCallNo");
                    break;
                default:
                    imgPath = ResourceManager.GetStringFromImageSource("IMG_CallLogType_InComing");
                    break;
            }
            System.Windows.Resources.StreamResourceInfo stream = System.Windows.Application.GetResourceStream(new Uri(imgPath));
          
            // Any failure while decoding or drawing is swallowed, so the row is drawn without an
            // icon and the export goes on.
            try
            {
                XImage xImage = XImage.FromStream(stream.Stream);
                // The 12x12 icon sits at x 60, left of the number column.
                _pdfGfx.DrawImage(xImage, new XRect(60, offset, 12, 12));
            }
            catch (Exception e)
            {
            }
        }

        public override void HistoryToPrint()
        {
            // Prints go to a fresh folder under the configured print path, named Call plus a
            // timestamp to the second, so only files from this export are printed below.
            _savePath =
              Path.Combine(Utilities.Config.ConfigTool.Instance.GetValueOfSecondNode<string>(Utilities.Config.CRootKey.SYSTEM_MODULE, Utilities.Config.CSecondNodeKey.PRINT_EXPORTPATH), "Call", DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss"));
            HistoryToExport();
            // Completion is reported before the print dialog opens, whether or not the user then
            // prints.
            ExportComleteEvent(true);
            using (PrintDialog printDialog = new PrintDialog())
            {
                printDialog.PrinterSettings = new PrinterSettings();
                printDialog.AllowSelection = true;
                printDialog.AllowSomePages = true;
                // Cancelling the dialog leaves the exported PDFs in the folder unprinted.
                if (printDialog.ShowDialog() == DialogResult.OK)
                {

                    DirectoryInfo dirInfo = new DirectoryInfo(_savePath);

                    // Every file in the folder and its subfolders is printed, with one PrintPdf
                    // call each.
                    var fileInfos = dirInfo.GetFiles("*.*", SearchOption.AllDirectories);
                    foreach (var info in fileInfos)
                    {
                        PrintPdf(info.FullName);
                    }
                }
            }

        }

    }
}
