using Resource.Utilities;
using System.Windows.Controls;

namespace Module.Base.View.Animation
{
    /// <summary>
    /// Picture shown while data is moved to the computer.
    /// </summary>
    public partial class AnimationTransmissionExportView : UserControl
    {
        /// <param name="isWhatsApp">WhatsApp data (else phone data) is moved</param>
        public AnimationTransmissionExportView(bool isWhatsApp)
        {
            InitializeComponent();
            DataImage.Source = ResourceManager.GetImageSourceValue(isWhatsApp ? "SVG_Animation_WhatsApp_Folder_Green" : "SVG_Animation_Data_Folder_Gray");
        }
    }
}
