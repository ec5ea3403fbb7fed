/*
 * Process-wide holder for product version, program name, user name and a KeyID character table,
 * reached through the lazily created GetInstence singleton; the first call creates the instance
 * and later calls return it.
 */
namespace Service.DllResSvrLibrary.Resister
{
    public class RVerifyInfo
    {
        private static RVerifyInfo _instence;

        public static RVerifyInfo GetInstence()
        {
            if (_instence == null)
            {
                _instence = new RVerifyInfo();
            }
            else
            {
                return _instence;
            }

            return _instence;
        }

        /// <summary>
        /// Jagged array that starts with a single two-character row; callers may replace it through
        /// the setter.
        /// </summary>
        public char[][] KeyID { get; set; } = new char[][] { new char[] { 'P', 'C' } };

        public string ProductVersion { get; set; }

        public string ProgramAppName { get; set; }

        public string PCUserName { get; set; }
    }
}
