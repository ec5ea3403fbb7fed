using System.Windows.Controls;

namespace Module.Base.View.Animation
{
    /// <summary>
    /// Result picture of a finished firmware download.
    /// </summary>
    public partial class AnimationDownloadFirmwareCompleteView : UserControl
    {
        public AnimationDownloadFirmwareCompleteView()
        {
            InitializeComponent();
        }
    }
}
