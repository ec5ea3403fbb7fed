using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using AndroidPhone;
using Core.Samsung;
using Core.Samsung.Enums;
using Core.Samsung.Model;
using Core.Samsung.Service;
using Core.Tracing.Enum;
using Core.Tracing.GA4;
using ICSharpCode.SharpZipLib.Tar;
using ICSharpCode.SharpZipLib.Zip;
using Service.Android.Rom;
using Tests.Shared;
using Xunit;

namespace Repair.Tests
{
    /// <summary>
    /// The services under the repair and reinstall pages, run as the pages run them, against a
    /// firmware server on this machine and the emulated phone.
    /// </summary>
    public class FirmwareTests : IDisposable
    {
        // Firmware builds of one model as the firmware list gives them; "G960FXXU2BRH1" is the phone's.
        private const string RomList = @"[
            { ""PhoneName"": ""Galaxy S9"", ""Model"": ""SM-G960F"", ""Region"": ""BTU"", ""PDA"": ""G960FXXU1ARCC"", ""CSC"": ""G960FOXM1ARCC"", ""ModemCP"": ""G960FXXU1ARC5"", ""OSVersion"": ""8.0"", ""BuildTime"": ""2018-03-01"" },
            { ""PhoneName"": ""Galaxy S9"", ""Model"": ""SM-G960F"", ""Region"": ""BTU"", ""PDA"": ""G960FXXU2BRH1"", ""CSC"": ""G960FOXM2BRH1"", ""ModemCP"": ""G960FXXU2BRH1"", ""OSVersion"": ""8.0"", ""BuildTime"": ""2018-08-01"" },
            { ""PhoneName"": ""Galaxy S9"", ""Model"": ""SM-G960F"", ""Region"": ""BTU"", ""PDA"": ""G960FXXU9FVA1"", ""CSC"": ""G960FOXM9FVA1"", ""ModemCP"": ""G960FXXU9FVA1"", ""OSVersion"": ""10"", ""BuildTime"": ""2022-01-01"" },
            { ""PhoneName"": ""Galaxy S9"", ""Model"": ""SM-G960F"", ""Region"": ""DBT"", ""PDA"": ""G960FXXU9FVB2"", ""CSC"": ""G960FOXM9FVB2"", ""ModemCP"": ""G960FXXU9FVB2"", ""OSVersion"": ""10"", ""BuildTime"": ""2022-02-01"" }
        ]";

        private readonly string _folder = Path.Combine(Path.GetTempPath(), "repair_" + Guid.NewGuid().ToString("N"));
        private readonly FirmwareServer _server = new FirmwareServer();

        public FirmwareTests()
        {
            Directory.CreateDirectory(_folder);
            _server.Put("/roms/SM-G960F.json", RomList);
            SamsungHosts.RomListUrl = _server.Url + "/roms";
            SamsungHosts.FirmwareSiteUrl = _server.Url + "/firmware";
            GA4Service.CollectUrl = _server.Url + "/collect";
        }

        public void Dispose()
        {
            _server.Dispose();
            Directory.Delete(_folder, true);
        }

        private static byte[] Zip(params (string name, byte[] data)[] entries)
        {
            using (var memory = new MemoryStream())
            {
                using (var zip = new ZipOutputStream(memory))
                {
                    foreach (var entry in entries)
                    {
                        zip.PutNextEntry(new ZipEntry(entry.name));
                        zip.Write(entry.data, 0, entry.data.Length);
                    }
                }
                return memory.ToArray();
            }
        }

        private static byte[] Tar(params (string name, byte[] data)[] entries)
        {
            using (var memory = new MemoryStream())
            {
                using (var tar = new TarOutputStream(memory, null))
                {
                    foreach (var entry in entries)
                    {
                        var header = TarEntry.CreateTarEntry(entry.name);
                        header.Size = entry.data.Length;
                        tar.PutNextEntry(header);
                        tar.Write(entry.data, 0, entry.data.Length);
                        tar.CloseEntry();
                    }
                }
                return memory.ToArray();
            }
        }

        private static byte[] Bytes(int count, byte value) => Enumerable.Repeat(value, count).ToArray();

        /// <summary>
        /// The phone's build is found in its model's ROM list (device code page), then its package is fetched through
        /// the firmware site's page and checked (download page), at the shipped settings' addresses served by
        /// LocalServers.exe from a folder holding the list and the package.
        /// </summary>
        [Fact]
        public void RepairDownload_FindsThePhonesBuildAndFetchesItsPackage()
        {
            byte[] package = Zip(("AP_G960FXXU2BRH1.tar", Bytes(3000, 1)), ("BL_G960FXXU2BRH1.tar", Bytes(100, 2)));
            string servers = Path.Combine(_folder, "servers");
            string build = Path.Combine(servers, "samsung", "firmware", "SM-G960F", "BTU", "G960FXXU2BRH1");
            Directory.CreateDirectory(build);
            File.WriteAllBytes(Path.Combine(build, "SM-G960F_BTU.zip"), package);
            Directory.CreateDirectory(Path.Combine(servers, "samsung", "api", "roms"));
            File.WriteAllText(Path.Combine(servers, "samsung", "api", "roms", "SM-G960F.json"), RomList);
            SamsungHosts.RomListUrl = ShippedServers.Setting("Samsung.RomListUrl");
            SamsungHosts.FirmwareSiteUrl = ShippedServers.Setting("Samsung.FirmwareSiteUrl");
            var service = new SamsungService();
            var progress = new List<long>();
            service.ProgressEvent += (step, current, total) => progress.Add(current);

            using (new ShippedServers(servers))
            {
                var info = new RomInfo { PDA = "G960FXXU2BRH1" };
                var webExistRomInfo = new RomInfo();
                Assert.True(service.CheckVersionAvailable(null, ref info, ref webExistRomInfo));
                Assert.Equal(("SM-G960F", "BTU", "G960FOXM2BRH1", "G960FXXU2BRH1"), (info.Model, info.Region, info.CSC, info.ModemCP));

                string romFile = service.StartDownload(EventCategory.Work, info, _folder);

                Assert.NotNull(romFile);
                Assert.Equal(package, File.ReadAllBytes(romFile));
                Assert.StartsWith(_folder, romFile);
                Assert.NotEmpty(progress);
            }
        }

        /// <summary>
        /// A build the server doesn't list is not available; the model's newest build is offered
        /// for the manual download page, and the page is told no build matched.
        /// </summary>
        [Fact]
        public void CheckVersion_UnlistedBuild_OffersNewestOfTheModel()
        {
            var service = new SamsungService();
            var errors = new List<RomGetError>();
            service.ErrorEvent += errors.Add;
            var info = new RomInfo { PDA = "G960FXXU3CSA1" };
            var webExistRomInfo = new RomInfo();

            Assert.False(service.CheckVersionAvailable(null, ref info, ref webExistRomInfo));
            Assert.Equal(("G960FXXU9FVB2", "DBT"), (webExistRomInfo.PDA, webExistRomInfo.Region));
            Assert.Equal(RomGetError.NoFound, Assert.Single(errors));
        }

        /// <summary>
        /// A package that fails the archive check is thrown away and never handed on: one left by
        /// an earlier run is fetched again, and a fetched one that fails too ends the download.
        /// </summary>
        [Fact]
        public void RepairDownload_BrokenPackage_IsFetchedAgainNotUsed()
        {
            _server.Put("/firmware/SM-G960F/BTU/G960FXXU2BRH1", "<a href=\"/files/broken.zip\">Download</a>");
            _server.Put("/files/broken.zip", new byte[] { 0x50, 0x4B, 3, 4, 1, 2, 3 });
            string earlier = Path.Combine(_folder, ("SM-G960F" + "BTU" + "G960FXXU2BRH1").GetHashCode().ToString());
            Directory.CreateDirectory(earlier);
            File.WriteAllBytes(Path.Combine(earlier, "SAMFW.COM_SM-G960F_BTU_G960FXXU2BRH1_fac.zip"), new byte[] { 0x50, 0x4B, 3, 4 });
            var service = new SamsungService();
            service.ProgressEvent += (step, current, total) =>
            {
                // The user stops a second download.
                lock (_server.Hits)
                {
                    if (_server.Hits["/files/broken.zip"] > 1) { service.Stop(); }
                }
            };
            var info = new RomInfo { PDA = "G960FXXU2BRH1", Model = "SM-G960F", Region = "BTU" };

            Assert.Null(service.StartDownload(EventCategory.Work, info, _folder));
            Assert.Equal(1, _server.Hits["/files/broken.zip"]);
            Assert.Empty(Directory.GetFiles(earlier));
        }

        /// <summary>
        /// The reinstall ROM list of a phone: its region's builds, newest first, its own one marked.
        /// </summary>
        [Fact]
        public void RomList_ForPhone_RegionBuildsNewestFirst()
        {
            var current = new RomInfo();
            var roms = new DowngradeService().GetRomInfos("BTU", "G960FXXU2BRH1", ref current);

            Assert.Equal(new[] { "G960FXXU9FVA1", "G960FXXU2BRH1", "G960FXXU1ARCC" }, roms.Select(p => p.PDA));
            Assert.Equal("G960FXXU2BRH1", roms.Single(p => p.CurrentRom).PDA);
            Assert.Equal(new Version(10, 0), roms[0].OSVersion);
        }

        /// <summary>
        /// The phone's firmware is read over adb from its system properties.
        /// </summary>
        [Fact]
        public void GetRomInfo_ReadsThePhonesFirmware()
        {
            File.WriteAllLines(Path.Combine(_folder, "getprop.txt"), new[]
            {
                "ro.product.model=SM-G960F", "ro.csc.sales_code=BTU", "ro.build.PDA=G960FXXU2BRH1",
                "ril.official_cscver=G960FOXM2BRH1", "gsm.version.baseband=G960FXXU2BRH1,G960FXXU2BRH1",
            });
            using (var phone = new EmulatedPhone(_folder, "R58M1234"))
            {
                phone.Start();
                var rom = new GetRomInfo("R58M1234").GetSamsungRomModel();

                Assert.Equal(("SM-G960F", "BTU", "G960FXXU2BRH1", "G960FOXM2BRH1", "G960FXXU2BRH1"),
                    (rom.Model, rom.Region, rom.PDAVersion, rom.CSCVersion, rom.MODEMVersion));
                Assert.Null(new GetRomInfo("OTHER").GetSamsungRomModel());
            }
        }

        private string LayPackage(bool withUserdata, string folder)
        {
            var ap = new List<(string, byte[])> { ("boot.img", Bytes(500, 3)), ("system.img", Bytes(1500, 4)) };
            if (withUserdata)
            {
                ap.Add(("userdata.img", Bytes(700, 5)));
            }
            // Each part as firmware holds it: a tar with its MD5 line after it, named *.tar.md5.
            (string, byte[]) Part(string name, params (string, byte[])[] files)
            {
                byte[] tar = Tar(files);
                string md5 = BitConverter.ToString(MD5.Create().ComputeHash(tar)).Replace("-", "").ToLower();
                return (name + ".tar.md5", tar.Concat(Encoding.ASCII.GetBytes(md5 + "  " + name + ".tar\n")).ToArray());
            }
            Directory.CreateDirectory(folder);
            string zip = Path.Combine(folder, "SAMFW.COM_G960F_fac.zip");
            File.WriteAllBytes(zip, Zip(Part("AP_G960FXXU2BRH1", ap.ToArray()), Part("BL_G960FXXU2BRH1", ("sboot.bin", Bytes(10, 6))),
                Part("CP_G960FXXU2BRH1", ("modem.bin", Bytes(20, 7))), Part("CSC_G960FOXM2BRH1", ("cache.img", Bytes(30, 8))),
                Part("HOME_CSC_G960FOXM2BRH1", ("cache.img", Bytes(30, 9)))));
            return zip;
        }

        /// <summary>
        /// Repair flashes the system again and keeps the user's data: the firmware, downloaded into the
        /// program's firmware folder under a user folder named with a dot, is unpacked, its AP unpacked
        /// beside it and rebuilt without userdata, then written to the phone in download mode; the
        /// other user's folder that the path's first dot cuts to is left as it was.
        /// </summary>
        [Fact]
        public void RepairFlash_WritesSystemWithoutUserdata()
        {
            string users = Path.Combine(_folder, "Users");
            Directory.CreateDirectory(Path.Combine(users, "john"));
            File.WriteAllText(Path.Combine(users, "john", "cv.pdf"), "cv");
            // Mono reads the application data folder from XDG_CONFIG_HOME.
            string savedAppData = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(users, "john.doe", "AppData", "Roaming"));
            string zip = LayPackage(true, Path.Combine(Utilities.AppTool.ApplicationTool.GetFirmwarePath(), "Repair", "SamsungROM"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", savedAppData);
            using (var phone = new EmulatedPhone(_folder, "R58M1234") { InDownloadMode = true })
            {
                phone.Start();
                var flash = new FlashService();
                var results = new List<bool>();
                double flashed = 0, total = -1;
                flash.CompleteEvent += results.Add;
                flash.ProgressEvent += (step, all, done) =>
                {
                    if (step == FlashStep.FlashTomato) { total = all; flashed = done; }
                };
                flash.Init();

                flash.StartFlash(flash.ExtractRom(zip), true);

                Assert.Equal(new[] { true }, results);
                Assert.Equal(new[] { "AP.tar" }, phone.FlashedFiles.Select(p => p.Split(' ')[0]));
                Assert.Equal(total, flashed);
                string apTar = Path.Combine(Utilities.AppTool.ApplicationTool.GetApplicationCachePath(), "TempAP", "AP.tar");
                using (var tar = new TarInputStream(File.OpenRead(apTar), null))
                {
                    var names = new List<string>();
                    for (var entry = tar.GetNextEntry(); entry != null; entry = tar.GetNextEntry()) { names.Add(entry.Name); }
                    Assert.Equal(new[] { "boot.img", "system.img" }, names.OrderBy(p => p));
                }
                string apFolder = Path.Combine(Path.ChangeExtension(zip, null), "AP_G960FXXU2BRH1");
                Assert.Equal(new[] { "boot.img", "system.img", "userdata.img" }, Directory.GetFiles(apFolder).Select(Path.GetFileName).OrderBy(p => p));
                Assert.Equal(new[] { "cv.pdf" }, Directory.GetFileSystemEntries(Path.Combine(users, "john")).Select(Path.GetFileName));
            }
        }

        /// <summary>
        /// A package without user data can't be told apart from a broken one: repair refuses it and
        /// writes nothing.
        /// </summary>
        [Fact]
        public void RepairFlash_PackageWithoutUserdata_Fails()
        {
            string zip = LayPackage(false, _folder);
            using (var phone = new EmulatedPhone(_folder, "R58M1234") { InDownloadMode = true })
            {
                phone.Start();
                var flash = new FlashService();
                var results = new List<bool>();
                flash.CompleteEvent += results.Add;

                flash.StartFlash(flash.ExtractRom(zip), true);

                Assert.Equal(new[] { false }, results);
                Assert.Empty(phone.FlashedFiles);
            }
        }

        /// <summary>
        /// Reinstall writes the whole firmware (AP, BL, modem, CSC), each part once, to the phone in download mode.
        /// </summary>
        [Fact]
        public void ReinstallFlash_WritesEveryPart()
        {
            string zip = LayPackage(true, _folder);
            using (var phone = new EmulatedPhone(_folder, "R58M1234") { InDownloadMode = true })
            {
                phone.Start();
                var flash = new FlashService();
                var results = new List<bool>();
                flash.CompleteEvent += results.Add;

                flash.StartFlash(flash.ExtractRom(zip), false);

                Assert.Equal(new[] { true }, results);
                Assert.Equal(new[] { "AP_G960FXXU2BRH1.tar.md5", "BL_G960FXXU2BRH1.tar.md5", "CP_G960FXXU2BRH1.tar.md5", "CSC_G960FOXM2BRH1.tar.md5" },
                    phone.FlashedFiles.Select(p => p.Split(' ')[0]));

                // Once more through a shell whose flash tool writes much to their error output: the flash still ends.
                string shell = Path.Combine(_folder, "shell");
                Directory.CreateDirectory(shell);
                File.WriteAllText(Path.Combine(shell, "cmd.exe"), "#!/bin/sh\nwhile read line && [ \"$line\" != exit ]; do yes \"Flash error\" | head -c 1000000 >&2; done\n");
                System.Diagnostics.Process.Start("chmod", "+x \"" + Path.Combine(shell, "cmd.exe") + "\"").WaitForExit();
                string path = Environment.GetEnvironmentVariable("PATH");
                Environment.SetEnvironmentVariable("PATH", shell + Path.PathSeparator + path);
                try
                {
                    Assert.True(Task.Run(() => flash.StartFlash(flash.ExtractRom(zip), false)).Wait(TimeSpan.FromSeconds(30)));
                }
                finally
                {
                    Environment.SetEnvironmentVariable("PATH", path);
                }
                Assert.Equal(new[] { true, true }, results);
            }
        }
    }
}
