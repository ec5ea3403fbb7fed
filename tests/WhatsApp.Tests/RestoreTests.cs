using System.Collections.Generic;
using System.IO;
using calriVio.Service.WhatsApp.Restore;
using Xunit;

namespace WhatsApp.Tests
{
    public class RestoreTests
    {
        /// <summary>
        /// A restore over USB stops before it runs anything on the phone when the phone, the
        /// phone's backup or the merged chat database is missing, and says which.
        /// </summary>
        [Fact]
        public void ARestoreWithoutItsInputsStopsWithAnError()
        {
            using (var dbs = new ChatDatabases())
            {
                Directory.CreateDirectory(dbs.AndroidFolder);
                string ab = Path.Combine(dbs.Root, "whatsapp.ab");
                string chatDb = Path.Combine(dbs.Root, "msgstore.db");

                Assert.Equal("target device serialnumber is null!", Restore(new RestoreToAndroidUSB("", ab, chatDb, dbs.AndroidFolder)));
                Assert.Equal("target ab path is null!", Restore(new RestoreToAndroidUSB("SERIAL1", ab, chatDb, dbs.AndroidFolder)));
                File.WriteAllBytes(ab, new byte[] { 1 });
                Assert.Equal("source chat database is null!", Restore(new RestoreToAndroidUSB("SERIAL1", ab, chatDb, dbs.AndroidFolder)));
            }
        }

        private static string Restore(RestoreToAndroidUSB restore)
        {
            var errors = new List<string>();
            restore.ErrorEvent += errors.Add;
            Assert.False(restore.Restore("whatsapp.apk"));
            return Assert.Single(errors);
        }
    }
}
