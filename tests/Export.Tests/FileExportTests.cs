using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Service.Export;
using Service.Export.Model;
using Utilities.AppTool;
using Tests.Shared;
using Xunit;

namespace Export.Tests
{
    /// <summary>
    /// FileExportService copying recovered files from the phone's file service into a folder.
    /// </summary>
    [Collection("ResultDataManager")]
    public class FileExportTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "file-export-" + Guid.NewGuid().ToString("N"));

        static FileExportTests()
        {
            WpfTypesForMono.Install();
        }

        public void Dispose()
        {
            if (Directory.Exists(_folder))
            {
                Directory.Delete(_folder, true);
            }
        }

        [Fact]
        public void FilesAreDownloadedAndAMissingOneIsRecordedFailed()
        {
            Directory.CreateDirectory(_folder);
            File.WriteAllText(Path.Combine(_folder, "a.txt"), "older");
            using (var server = new LocalFileServer(new Dictionary<string, string> { { "/a", "first" }, { "/b", "second" } }))
            {
                var files = new List<EFileModel>
                {
                    new EFileModel { FileName = "a.txt", DownloadUrl = server.Url("/a") },
                    new EFileModel { FileName = "b.txt", DownloadUrl = server.Url("/b") },
                    new EFileModel { FileName = "gone.txt", DownloadUrl = server.Url("/gone") },
                };
                var successBefore = ResultDataManager.Instance.SuccessCount;

                Assert.True(new FileExportService().Export(files, _folder));

                var watch = Stopwatch.StartNew();
                Func<bool> failedRecorded = () => ResultDataManager.Instance.ResultList.ToList()
                    .Any(p => p.FailedType == EnumTransferResult.EXPORT_FILE_FAILED && (string)p.TransferItem == "gone.txt");
                while (!(failedRecorded() && File.Exists(Path.Combine(_folder, "b.txt")) && File.Exists(Path.Combine(_folder, "a(1).txt"))) && watch.ElapsedMilliseconds < 10000)
                {
                    Thread.Sleep(50);
                }
                Thread.Sleep(200);

                Assert.True(failedRecorded());
                Assert.Equal("older", File.ReadAllText(Path.Combine(_folder, "a.txt")));
                Assert.Equal("first", File.ReadAllText(Path.Combine(_folder, "a(1).txt")));
                Assert.Equal("second", File.ReadAllText(Path.Combine(_folder, "b.txt")));
                Assert.False(File.Exists(Path.Combine(_folder, "gone.txt")));
                Assert.True(ResultDataManager.Instance.SuccessCount - successBefore >= 2);
            }
        }
    }
}
