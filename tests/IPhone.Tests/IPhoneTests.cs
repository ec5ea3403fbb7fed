using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using IPhoneConnector;
using Xunit;

namespace IPhone.Tests
{
    [Collection("EmulatedIPhone")]
    public class IPhoneTests
    {
        [Fact]
        public void DeviceFilesAreListedAndCopiedAsWritten()
        {
            using (TempFolder device = new TempFolder())
            using (TempFolder pc = new TempFolder())
            {
                device.File("Books/a.epub", "book one");
                device.File("Books/Sub/b.pdf", "book two");
                IPhoneConnector.IPhone phone = device.Attach("12.4");

                Assert.True(phone.IsConnected);
                Assert.Equal("TESTSERIAL01", phone.SerialNumber);
                List<string> paths = new List<string>();
                phone.GetItemPaths("/Books", ref paths);
                Assert.Equal(new[] { "/Books/Sub/b.pdf", "/Books/a.epub" }, paths.OrderBy(p => p, System.StringComparer.Ordinal));
                Assert.Equal(FileType.Folder, phone.GetFileInfo("/Books/Sub").Type);

                string local = Path.Combine(pc.Path, "a.epub");
                Assert.True(phone.CopyFileFromDevice("/Books/a.epub", local));
                Assert.Equal("book one", File.ReadAllText(local));

                Assert.False(phone.CopyFileFromDevice("/Books/missing.epub", Path.Combine(pc.Path, "x")));
                Assert.Null(phone.GetFileInfo("/Books/missing.epub"));
            }
        }

        [Fact]
        public void AnEncoderThatCannotStartReportsItsJobFinishedAndFailed()
        {
            GarviVo.Converter.FFMPEGEncoderAsync.ConvertEncoder encoder = new GarviVo.Converter.FFMPEGEncoderAsync.ConvertEncoder { FFmpegPath = Path.Combine(Path.GetTempPath(), "no-such-encoder.exe") };
            GarviVo.Converter.FFMPEGEncoderAsync.EncodedMedia finished = null;
            encoder.OnEncodeFinished += (sender, e) => finished = e.EncodedMediaInfo;

            encoder.ConvertVideoToGif("clip.mp4", "clip.gif", 0, 2);

            Assert.NotNull(finished);
            Assert.False(finished.Success);
            Assert.Equal("clip.gif", finished.EncodedMediaPath);
        }

        [Fact]
        public void AnInsertSessionEndsWhenTheIPhoneIsUnplugged()
        {
            MobileSyncService sync = new MobileSyncService();
            using (TempFolder device = new TempFolder())
            {
                sync.InitSyncService(device.Attach("12.4"));
                sync.StartMobileSyncService();
                Assert.True(sync.MobileSyncStatus);
            }

            Task<List<object>> insert = Task.Run(() => sync.StartInsertSessionWithDomain("com.apple.Contacts", "anchor"));
            Assert.True(insert.Wait(10000));
            Assert.Null(insert.Result);
        }
    }
}
