/*
 * Exports one chat's messages to HTML by handing the SocialData of the first message to a
 * ChatHistoryToHtml instance and running it. Its progress callbacks are relayed as name and
 * progress events. Skip and pause requests are passed to it before the base handling runs.
 */
using Project.Events;
using Service.Export.Model;
using Service.Export.Tool;
using System.Collections.Generic;
using System.Linq;
using Utilities.ThreadOperation;

namespace Service.Export.ExportFormat.ExportHtml
{
    internal class EHtmlChat : EFormatBase
    {
        /// <summary>
        /// The converter is kept so skip and pause requests can reach it while it runs; it is null
        /// before the first export, hence the ?. calls.
        /// </summary>
        private ChatHistoryToHtml toHtml;

        public override void StartExport<T>(List<T> data, string savePath)
        {
            var model = data?.OfType<EMessageModel>().ToList();

            if (model == null || !model.Any())
            {
                return;
            }

            toHtml = new ChatHistoryToHtml();
            // Only the first message's SocialData is read, so every item is taken to belong to
            // that same chat.
            toHtml.socialDetailModel = model.First().SocialData;
            toHtml._savePath = savePath;
            toHtml._progressValueEvent += ToHtml__progressValueEvent;
            toHtml.HistoryToExport();

            // Set after HistoryToExport returns, counting the messages, as the pages count a
            // chat's checked messages.
            SuccessCount = model.First().SocialData.ChatCollection.Sum(p => p.MsgList.Count);
        }

        private void ToHtml__progressValueEvent(string msg, double progress)
        {
            OnExportNameEvent(msg);
            OnExportProgressEvent(progress);
        }

        public override void OnCurretnThreadSkiped(ThreadHandle handle)
        {
            toHtml?.SkipThread(handle);
            base.OnCurretnThreadSkiped(handle);
        }

        public override void OnThreadPaused()
        {
            toHtml?.PauseThread();
            base.OnThreadPaused();
        }
    }
}
