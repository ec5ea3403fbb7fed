/*
 * Extends a radio button base with four dependency properties, a title, a tip, a ManagerSelectType
 * value and a background image, for a style or bindings to read; the class adds no logic of its
 * own and none of the properties has a change callback.
 */
using System.Windows;
using System.Windows.Media;
using Project.Enums.Data;

namespace Resource.Controls
{
    /// <summary>
    /// 菜单单选按钮特定控件
    /// </summary>
    public class MenuRdaionButton : CustomControls.Controls.IElement.IRadioButtonBase
    {
        /// <summary>
        /// Title and Tip default to an empty string rather than null, so a bound text shows nothing
        /// until one is set.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            "Title", typeof(string), typeof(MenuRdaionButton), new PropertyMetadata(string.Empty));
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public static readonly DependencyProperty TipProperty = DependencyProperty.Register(
           "Tip", typeof(string), typeof(MenuRdaionButton), new PropertyMetadata(string.Empty));
        public string Tip
        {
            get { return (string)GetValue(TipProperty); }
            set { SetValue(TipProperty, value); }
        }

        /// <summary>
        /// Starts as ManagerSelectType.Normal until a value is assigned.
        /// </summary>
        public static readonly DependencyProperty DeviceManagerTypeProperty = DependencyProperty.Register(
          "DeviceManagerType", typeof(ManagerSelectType), typeof(MenuRdaionButton), new PropertyMetadata(ManagerSelectType.Normal));
       public  ManagerSelectType DeviceManagerType
        {
            get { return (ManagerSelectType)GetValue(DeviceManagerTypeProperty); }
            set { SetValue(DeviceManagerTypeProperty, value); }
        }


       /// <summary>
       /// Registered without metadata, so the default is null and changes carry no render or layout
       /// flags.
       /// </summary>
       public static readonly DependencyProperty DeviceManagerBKimgProperty = DependencyProperty.Register(
       "DeviceManagerBKimg", typeof(ImageSource), typeof(MenuRdaionButton));

       public ImageSource DeviceManagerBKimg
       {
           get { return (ImageSource)GetValue(DeviceManagerBKimgProperty); }
           set { SetValue(DeviceManagerBKimgProperty, value); }
       }
    }
}
