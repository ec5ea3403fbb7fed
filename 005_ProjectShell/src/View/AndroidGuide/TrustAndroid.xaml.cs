namespace Project.Shell.View.AndroidGuide
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for TrustAndroid.xaml
    /// </summary>
    public partial class TrustAndroid : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TrustAndroid" /> class.
        /// </summary>
        public TrustAndroid()
        {
            // Shows the trust-this-computer step; there is no logic beyond the image.
            this.InitializeComponent();
        }
    }
}
