using System;
using System.IO;
using System.Linq;
using System.Threading;
using Module.Recover.ViewModel.Analysis.SDCard;
using Module.Recover.ViewModel.Analysis.SDCard.Guid;
using PartitionScan.Utilities;
using Prism.Regions;
using Project.Enums.Control;
using Xunit;

namespace Recover.Tests
{
    /// <summary>
    /// The SD card job on a folder that the setting names as a card: its pages list the card, scan
    /// it and copy what the user picks.
    /// </summary>
    [Collection("Recover pages")]
    public class SDCardFolderTests
    {
        /// <summary>
        /// The region the pages are shown in, as the page that is left reads it.
        /// </summary>
        private sealed class Shown : IRegionNavigationService, IRegion
        {
            public IRegion Region => this;

            public IRegionNavigationJournal Journal => null;

            public string Name => "Recover_SwitchFunction";
        }

        private static NavigationContext Next()
        {
            return new NavigationContext(new Shown(), null, RecoverPagesTests.LastNavigation().Parameters);
        }

        [Fact]
        public void AFolderNamedAsACardIsListedAndItsFilesCopied()
        {
            RecoverPagesTests.Init();
            string folder = Path.Combine(Path.GetTempPath(), "recover-card-" + Guid.NewGuid().ToString("N"));
            string card = Path.Combine(folder, "Holiday card");
            string save = Path.Combine(folder, "pc");
            Directory.CreateDirectory(Path.Combine(card, "DCIM"));
            File.WriteAllText(Path.Combine(card, "DCIM", "beach.jpg"), "photo");
            File.WriteAllText(Path.Combine(card, "song.mp3"), "music");
            File.WriteAllText(Path.Combine(card, "index.tmp"), "the file system's own");
            PartitionTool.CardFolders = card;
            try
            {
                var main = new SRMainViewModel();
                var parameter = RecoverPagesTests.Open(main);
                main.CommandNext.Execute(null);
                Assert.Equal(nameof(NavigationName.SD_Card_RecoverView_NotConnectedHelp), RecoverPagesTests.LastNavigation().Source);
                var help = new SRNotConnectedHelpViewModel();
                help.OnNavigatedTo(Next());
                help.CommandNext.Execute(null);

                var cards = new SRConnectedViewModel();
                cards.OnNavigatedTo(Next());
                Assert.Equal(new[] { "Holiday card" }, cards.DataItems.Select(p => p._removableDisk.DiskName));
                cards.CommandNext.Execute(null);
                cards.OnNavigatedFrom(Next());
                Assert.Equal(nameof(NavigationName.cSDCardSelectData), RecoverPagesTests.LastNavigation().Source);

                var data = new SRDataDisplayedViewModel();
                data.OnNavigatedTo(Next());
                for (int i = 0; i < 100 && data.IsLoadingData; i++)
                {
                    Thread.Sleep(100);
                }
                Assert.Equal(new[] { "DCIM", "song.mp3" }, data.DataItems.Select(p => Path.GetFileName(p._file.Path)).OrderBy(p => p));

                parameter.SDCardParameter.SelectedItems = data.DataItems.ToList();
                parameter.SDCardParameter.saveFolderPath = save;
                RecoverPagesTests.Transfer(parameter);
                Assert.Equal("photo", File.ReadAllText(Path.Combine(save, "DCIM", "beach.jpg")));
                Assert.Equal("music", File.ReadAllText(Path.Combine(save, "song.mp3")));
                Assert.True(parameter.IsTransferSuccess);
            }
            finally
            {
                PartitionTool.CardFolders = null;
                Directory.Delete(folder, true);
            }
        }
    }
}
