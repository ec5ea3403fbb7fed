using System;
using Utilities.Converts;
using Utilities.CorrectString;
using Utilities.EncryptAndDecrypt;
using Utilities.TimeStamp;
using Utilities.UnitConversion;
using Xunit;

namespace Foundations.Tests
{
    public class ConversionTests
    {
        [Fact]
        public void SizesAreShownInTheLargestUnit()
        {
            Assert.Equal("1.5 KB", UnitTool.GetFileSizeString(1536));
            Assert.Equal("0 B", UnitTool.GetFileSizeString(-5));
            Assert.Equal("1 GB", UnitTool.GetFileSizeString(1 * 1024 * 1024 * 1024L));

            // A 500 MB phone asked for in GB stays in GB; 128 GB asked for in MB moves up to GB.
            UnitType unit = UnitType.GB;
            Assert.Equal(0.49, UnitTool.GetStorageStandard(500 * 1024 * 1024L, ref unit));
            Assert.Equal(UnitType.GB, unit);
            unit = UnitType.MB;
            Assert.Equal(128, UnitTool.GetStorageStandard(128L * 1024 * 1024 * 1024, ref unit));
            Assert.Equal(UnitType.GB, unit);
        }

        [Fact]
        public void TimeStampsOfBothEpochsAndUnitsGiveTheSameTime()
        {
            var utc = new DateTime(2024, 5, 1, 12, 0, 0, DateTimeKind.Utc);
            long milliseconds = TimeStampConverter.GetTimeStamp1970(utc);

            Assert.Equal(1714564800000L, milliseconds);
            Assert.Equal(utc.ToLocalTime(), TimeStampConverter.GetDateTimeFromTimeStamp1970(milliseconds));
            Assert.Equal(utc.ToLocalTime(), TimeStampConverter.GetDateTimeFromTimeStamp1970(milliseconds / 1000));
            Assert.Equal(utc.ToLocalTime(), TimeStampConverter.GetDateTimeFromTimeStamp2001(736257600));
            Assert.Equal(utc.ToLocalTime(), milliseconds.ConvertDateTimeAuto());
            Assert.Equal(utc.ToLocalTime(), "736257600".ConvertDateTimeAuto(2001));
            Assert.Equal(milliseconds, TimeStampConverter.ConvertLowToHightTimeSeconds(milliseconds / 1000));
        }

        [Fact]
        public void NamesFromThePhoneBecomeSafeFileNames()
        {
            Assert.Equal("a_b_c_.txt", CorrectStringTool.CorrectFileName("a:b/c?.txt"));
            Assert.Equal(".jpg", CorrectStringTool.TryGetExtension("/sdcard/DCIM/IMG:1.jpg"));
            Assert.Equal("IMG:1", CorrectStringTool.TryGetFileNameWithoutExtension("/sdcard/DCIM/IMG:1.jpg"));
            Assert.Equal("", CorrectStringTool.TryGetExtension("README"));
        }

        [Fact]
        public void AccountValuesDecryptToWhatWasEncrypted()
        {
            string cipher = "user@example.com".AESEncrypt();

            Assert.Equal(cipher, AESManage.AESEncrypt("user@example.com", false));
            Assert.Equal("user@example.com", cipher.AESDecrypt());
            Assert.Equal("", "not encrypted".AESDecrypt());
        }
    }
}
