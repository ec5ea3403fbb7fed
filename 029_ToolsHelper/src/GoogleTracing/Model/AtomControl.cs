/*
 * Guards one integer with a lock on every read and write; the lock object is static, so all
 * instances share and contend for it.
 */
namespace ToolsHelper.GoogleTracing.Model
{
    public class AtomControl
    {
        private static readonly object lockControl = new object();
        private int _control;
        public int Control
        {
            get
            {
                lock (lockControl)
                {
                    return _control;
                }
            }
            set
            {
                lock (lockControl)
                {
                    _control = value;
                }
            }
        }


    }
}
