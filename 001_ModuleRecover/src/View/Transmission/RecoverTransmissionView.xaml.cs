using System.Windows.Controls;

namespace Module.Recover.View.Transmission
{
    /// <summary>
    /// The transfer page: the running transfer chosen for the job.
    /// </summary>
    public partial class RecoverTransmissionView : UserControl
    {
        public RecoverTransmissionView()
        {
            InitializeComponent();
        }
    }
}
