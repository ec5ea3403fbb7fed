using System.IO;
using System.Linq;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using Project.Enums.Data;
using Service.Export.ExportService;
using Service.Export.Model.SocailModel;
using Utilities.AppTool;

namespace Service.Export.Tool.ChatHistoryExport
{
    /// <summary>
    /// Draws each chat into its own PDF: the chat title in a rounded box, then one row per checked
    /// message (time, Sent/Read and the text, or the attachment's file name).
    /// </summary>
    public class ChatHistoryToPDF : HistoryExport
    {
        private const int RowHeight = 40;

        private DataCategory _dataCategory;
        private PdfDocument _pdfDoc;
        private PdfPage _pdfPage;
        private XGraphics _pdfGfx;
        private double _offset;

        public ChatHistoryToPDF()
        {
        }

        public ChatHistoryToPDF(DataCategory dataCategory)
        {
            _dataCategory = dataCategory;
        }

        public override void HistoryToExport()
        {
            base.HistoryToExport();
            if (_savePath == null)
            {
                _savePath = ExportBase.GetExportPath(_dataCategory);
            }
            Directory.CreateDirectory(_savePath);
            _count = socialDetailModel.ChatCollection.Count;
            foreach (SocialChatModel chat in socialDetailModel.ChatCollection)
            {
                CheckThread();
                if (IsSkip)
                {
                    ResultDataManager.Instance.Record(TransmissionType.Export, EnumTransferResult.Skip, chat);
                    continue;
                }
                if (stopFlag)
                {
                    break;
                }
                CreateChatPdfDocument(chat.ChatTitle);
                foreach (var msg in chat.MsgList)
                {
                    // Bubbles that group several messages are drawn as their messages.
                    var rows = msg.MesChild != null && msg.MesChild.Any() ? msg.MesChild : new[] { msg }.ToList();
                    rows.Where(p => p.IsChecked == true).ToList().ForEach(AddMessageRow);
                }
                _pdfDoc.Save(GetNewSavePath(Path.Combine(_savePath, chat.ChatTitle), ".pdf"));
                _index++;
                ProgressValueEvent();
            }
            if (stopFlag)
            {
                CleanExportPath();
            }
        }

        private void CreateChatPdfDocument(string title)
        {
            _pdfDoc = new PdfDocument();
            _pdfDoc.Info.Title = title;
            _pdfPage = _pdfDoc.AddPage();
            _pdfGfx = XGraphics.FromPdfPage(_pdfPage);
            int titleWidth = 300, titleHeight = 30, roundWidth = 20;
            _pdfGfx.DrawRoundedRectangle(XBrushes.LightGray, ((double)_pdfPage.Width - titleWidth) / 2, roundWidth, titleWidth, titleHeight,
                roundWidth, roundWidth);
            DrawString(_pdfGfx, title, XBrushes.Black,
                new XRect(((double)_pdfPage.Width - titleWidth) / 2, roundWidth, titleWidth, titleHeight), XStringFormats.Center);
            _offset = 2 * roundWidth + titleHeight;
        }

        private void AddMessageRow(SocialMsgModel msg)
        {
            if (_offset + RowHeight > (double)_pdfPage.Height - RowHeight)
            {
                _pdfPage = _pdfDoc.AddPage();
                _pdfGfx = XGraphics.FromPdfPage(_pdfPage);
                _offset = RowHeight;
            }
            var text = msg.MsgType == MsgTypeEnum.Text || string.IsNullOrEmpty(msg.AttachUri) ? msg.MsgText : Path.GetFileName(msg.AttachUri);
            DrawString(_pdfGfx, msg.MsgDateStr + "   " + (msg.IsSend ? "Sent" : "Read"), XBrushes.Gray, new XRect(48, _offset, 500, 16), XStringFormats.CenterLeft);
            DrawString(_pdfGfx, text, XBrushes.Black, new XRect(48, _offset + 16, 500, 20), XStringFormats.CenterLeft);
            _pdfGfx.DrawLine(XPens.LightGray, new XPoint(48, _offset + RowHeight - 2), new XPoint(550, _offset + RowHeight - 2));
            _offset += RowHeight;
        }
    }
}
