/*
 * Extends Button with dependency properties for a theme template to bind to. The images and
 * background brushes come in sets named normal, hover, pressed and disabled, alongside image size
 * and opacity, button text, two visibility values, a highlight flag and a corner radius. The class
 * itself only stores these values. The static constructor redirects the default style key, so WPF
 * looks up a style keyed by this type instead of Button's, and that style is where the properties
 * can take effect.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Resource.Controls
{
    public class ImageBtnControl : Button
    {

        /// <summary>
        /// The default of 1.0 is fully opaque, and AffectsRender makes every change invalidate this
        /// control's rendering.
        /// </summary>
        public static readonly DependencyProperty ImageOpacityProperty =
            DependencyProperty.Register("ImageOpacity", typeof(double), typeof(ImageBtnControl), new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Each wrapper only calls GetValue or SetValue. Bindings, styles and animations write
        /// through the registered property and skip these accessors, so logic placed in them would
        /// not run in those cases.
        /// </summary>
        public double ImageOpacity
        {
            get { return (double)GetValue(ImageOpacityProperty); }
            set { SetValue(ImageOpacityProperty, value); }
        }

        /// <summary>
        /// The default is 0.0 rather than double.NaN, WPF's automatic size, so an element whose
        /// Width is bound to it gets zero width unless a value is set.
        /// </summary>
        public static readonly DependencyProperty ImageWidthProperty =
            DependencyProperty.Register("ImageWidth", typeof(double), typeof(ImageBtnControl), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public double ImageWidth
        {
            get { return (double)GetValue(ImageWidthProperty); }
            set { SetValue(ImageWidthProperty, value); }
        }

        /// <summary>
        /// This has the same 0.0 default and render flag as ImageWidth.
        /// </summary>
        public static readonly DependencyProperty ImageHeightProperty =
            DependencyProperty.Register("ImageHeight", typeof(double), typeof(ImageBtnControl), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public double ImageHeight
        {
            get { return (double)GetValue(ImageHeightProperty); }
            set { SetValue(ImageHeightProperty, value); }
        }

        /// <summary>
        /// It is registered without metadata, so the default is null. The same holds for the other
        /// three images and for ButtonText.
        /// </summary>
        public static readonly DependencyProperty NormalImageProperty =
            DependencyProperty.Register("NormalImage", typeof(ImageSource), typeof(ImageBtnControl));

        public ImageSource NormalImage
        {
            get { return (ImageSource)GetValue(NormalImageProperty); }
            set { SetValue(NormalImageProperty, value); }
        }

        public static readonly DependencyProperty HoverImageProperty =
            DependencyProperty.Register("HoverImage", typeof(ImageSource), typeof(ImageBtnControl));

        public ImageSource HoverImage
        {
            get { return (ImageSource)GetValue(HoverImageProperty); }
            set { SetValue(HoverImageProperty, value); }
        }

        public static readonly DependencyProperty PressedImageProperty =
            DependencyProperty.Register("PressedImage", typeof(ImageSource), typeof(ImageBtnControl));

        public ImageSource PressedImage
        {
            get { return (ImageSource)GetValue(PressedImageProperty); }
            set { SetValue(PressedImageProperty, value); }
        }

        public static readonly DependencyProperty DisabledImageProperty =
            DependencyProperty.Register("DisabledImage", typeof(ImageSource), typeof(ImageBtnControl));

        public ImageSource DisabledImage
        {
            get { return (ImageSource)GetValue(DisabledImageProperty); }
            set { SetValue(DisabledImageProperty, value); }
        }

        public static readonly DependencyProperty ButtonTextProperty =
            DependencyProperty.Register("ButtonText", typeof(String), typeof(ImageBtnControl));

        public string ButtonText
        {
            get { return (string)GetValue(ButtonTextProperty); }
            set { SetValue(ButtonTextProperty, value); }
        }

        /// <summary>
        /// This starts as Collapsed, which, unlike Hidden, takes no layout space wherever it is
        /// bound to an element's Visibility.
        /// </summary>
        public static readonly DependencyProperty DownLoadCountVisibilityProperty =
            DependencyProperty.Register("DownLoadCountVisibility", typeof(Visibility), typeof(ImageBtnControl), new FrameworkPropertyMetadata(Visibility.Collapsed, FrameworkPropertyMetadataOptions.AffectsRender));

        public Visibility DownLoadCountVisibility
        {
            get { return (Visibility)GetValue(DownLoadCountVisibilityProperty); }
            set { SetValue(DownLoadCountVisibilityProperty, value); }
        }

        /// <summary>
        /// This has the same Collapsed default and render flag as DownLoadCountVisibility.
        /// </summary>
        public static readonly DependencyProperty DownLoadProgressVisibilityProperty =
            DependencyProperty.Register("DownLoadProgressVisibility", typeof(Visibility), typeof(ImageBtnControl), new FrameworkPropertyMetadata(Visibility.Collapsed, FrameworkPropertyMetadataOptions.AffectsRender));

        public Visibility DownLoadProgressVisibility
        {
            get { return (Visibility)GetValue(DownLoadProgressVisibilityProperty); }
            set { SetValue(DownLoadProgressVisibilityProperty, value); }
        }

        /// <summary>
        /// Plain PropertyMetadata carries no AffectsRender flag, so a change reaches the screen
        /// only through bindings or triggers that read it.
        /// </summary>
        public static readonly DependencyProperty IsHightLightProperty =
            DependencyProperty.Register("IsHightLight", typeof(bool), typeof(ImageBtnControl), new PropertyMetadata(false));

        public bool IsHightLight
        {
            get { return (bool)GetValue(IsHightLightProperty); }
            set { SetValue(IsHightLightProperty, value); }
        }

        /// <summary>
        /// Brushes.Transparent is a frozen brush, and through this default it is shared by every
        /// instance.
        /// </summary>
        public static readonly DependencyProperty NormalBackgroundProperty =
            DependencyProperty.Register("NormalBackground", typeof(Brush), typeof(ImageBtnControl), new PropertyMetadata(Brushes.Transparent));

        public Brush NormalBackground
        {
            get { return (Brush)GetValue(NormalBackgroundProperty); }
            set { SetValue(NormalBackgroundProperty, value); }
        }

        public static readonly DependencyProperty HoverBackgroundProperty =
            DependencyProperty.Register("HoverBackground", typeof(Brush), typeof(ImageBtnControl), new PropertyMetadata(Brushes.Transparent));

        public Brush HoverBackground
        {
            get { return (Brush)GetValue(HoverBackgroundProperty); }
            set { SetValue(HoverBackgroundProperty, value); }
        }

        public static readonly DependencyProperty PressedBackgroundProperty =
            DependencyProperty.Register("PressedBackground", typeof(Brush), typeof(ImageBtnControl), new PropertyMetadata(Brushes.Transparent));

        public Brush PressedBackground
        {
            get { return (Brush)GetValue(PressedBackgroundProperty); }
            set { SetValue(PressedBackgroundProperty, value); }
        }

        /// <summary>
        /// The four background properties share the same Transparent default.
        /// </summary>
        public static readonly DependencyProperty DisabledBackgroundProperty =
            DependencyProperty.Register("DisabledBackground", typeof(Brush), typeof(ImageBtnControl), new PropertyMetadata(Brushes.Transparent));

        public Brush DisabledBackground
        {
            get { return (Brush)GetValue(DisabledBackgroundProperty); }
            set { SetValue(DisabledBackgroundProperty, value); }
        }

        /// <summary>
        /// CornerRadius is a struct, so each read of the zero default unboxes a separate copy.
        /// </summary>
        public static readonly DependencyProperty BorderCornerRadiusProperty =
            DependencyProperty.Register("BorderCornerRadius", typeof(CornerRadius), typeof(ImageBtnControl), new PropertyMetadata(new CornerRadius(0d)));

        public CornerRadius BorderCornerRadius
        {
            get { return (CornerRadius)GetValue(BorderCornerRadiusProperty); }
            set { SetValue(BorderCornerRadiusProperty, value); }
        }

        /// <summary>
        /// Without this override the control would keep Button's default style and template, which
        /// use none of the properties above.
        /// </summary>
        static ImageBtnControl()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageBtnControl), new FrameworkPropertyMetadata(typeof(ImageBtnControl)));
        }
    }
}
