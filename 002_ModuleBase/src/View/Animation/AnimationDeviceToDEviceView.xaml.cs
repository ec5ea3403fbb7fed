/*
 * Chooses the images for a transfer animation from one device to another, once, at construction.
 * The first flag picks the source device picture: the iPhone image when true, the Android image
 * otherwise. The second flag picks one of two sets of three images, used for the source data, the
 * moving image and the target. Nothing changes these images later, so showing another kind of
 * transfer needs a new instance.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using Module.Base.View.Animation.AnimationControl;
using Resource.Utilities;

namespace Module.Base.View.Animation
{
    /// <summary>Logica di interazione per AnimationDeviceToDeviceView.xaml</summary>
    public partial class AnimationDeviceToDeviceView : UserControl
    {
        public AnimationDeviceToDeviceView(bool SourceIsiOS,bool IsAndroidMover = false)
        {
            InitializeComponent();
            if (SourceIsiOS)
            {
                SourceDevice.Source = ResourceManager.GetImageSourceValue("IMG_Animation_iPhone");
            }
            else
            {
                SourceDevice.Source = ResourceManager.GetImageSourceValue("IMG_Animation_Android");
            }
            // True selects the folder and transmission images; false selects the three WhatsApp
            // folder images (gray, green and empty).
            if (IsAndroidMover)
            {
                SourceData.Source = ResourceManager.GetImageSourceValue("SVG_Animation_Data_Folder_Gray");
                AniIMGData.Source = ResourceManager.GetImageSourceValue("SVG_Transmssion_AIMG");
                TargetData.Source = ResourceManager.GetImageSourceValue("SVG_Transmission_BG");
            }
            else
            {
                SourceData.Source = ResourceManager.GetImageSourceValue("SVG_Animation_WhatsApp_Folder_Gray");
                AniIMGData.Source = ResourceManager.GetImageSourceValue("SVG_Animation_WhatsApp_Folder_Green");
                TargetData.Source = ResourceManager.GetImageSourceValue("SVG_Animation_WhatsApp_Folder_Null");
            }
        }
    }
}
