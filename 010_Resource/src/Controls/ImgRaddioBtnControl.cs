/*
 * Defines a radio button that carries image paths for four visual states, image dimensions, and a
 * colour and visibility for a selection dot, all as dependency properties for a themed template to
 * read. The static constructor points the control at a default style keyed on its own type, so its
 * visuals come from that style. The four image path properties all route changes through one
 * shared callback, which tries to resolve the new path as an application resource and swallows any
 * failure. Every property is flagged AffectsRender, so a change schedules a redraw.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Resource.Controls
{
    /// <summary>
    /// 自定义图片单选框
    /// </summary>
    public class ImgRaddioBtnControl : RadioButton
    {
        /// <summary>
        /// 图片
        /// </summary>
        public static readonly DependencyProperty ImageWidthProperty = DependencyProperty.Register(
            "ImageWidth", typeof(double), typeof(ImgRaddioBtnControl), new FrameworkPropertyMetadata(default(double), FrameworkPropertyMetadataOptions.AffectsRender));
        /// <summary>
        /// Width for the image in the template; registered with default(double), so it is 0 until
        /// set.
        /// </summary>
        public double ImageWidth
        {
            get { return (double)GetValue(ImageWidthProperty); }
            set { SetValue(ImageWidthProperty, value); }
        }

        /// <summary>
        /// 图片
        /// </summary>
        public static readonly DependencyProperty ImageHeightProperty = DependencyProperty.Register(
            "ImageHeight", typeof(double), typeof(ImgRaddioBtnControl), new FrameworkPropertyMetadata(default(double), FrameworkPropertyMetadataOptions.AffectsRender));
        /// <summary>
        /// 图片
        /// </summary>
        public double ImageHeight
        {
            get { return (double)GetValue(ImageHeightProperty); }
            set { SetValue(ImageHeightProperty, value); }
        }

        /// <summary>
        /// Url-默认
        /// </summary>
        public static readonly DependencyProperty NormalImageProperty = DependencyProperty.Register(
            "NormalImage", typeof(string), typeof(ImgRaddioBtnControl), new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.AffectsRender, ImageSourceChanged));
        /// <summary>
        /// Path shown in the normal state, empty by default. Setting it runs ImageSourceChanged,
        /// which builds an absolute Uri from the string, so a relative path throws there and is
        /// silently ignored.
        /// </summary>
        public string NormalImage
        {
            get { return (string)GetValue(NormalImageProperty); }
            set { SetValue(NormalImageProperty, value); }
        }

        /// <summary>
        /// Url-鼠标经过
        /// </summary>
        public static readonly DependencyProperty HoverImageProperty = DependencyProperty.Register(
            "HoverImage", typeof(string), typeof(ImgRaddioBtnControl), new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.AffectsRender, ImageSourceChanged));
        /// <summary>
        /// Hover-state path; same empty default and same callback as NormalImage.
        /// </summary>
        public string HoverImage
        {
            get { return (string)GetValue(HoverImageProperty); }
            set { SetValue(HoverImageProperty, value); }
        }

        /// <summary>
        /// Url-被按下
        /// </summary>
        public static readonly DependencyProperty PressedImageProperty = DependencyProperty.Register(
            "PressedImage", typeof(string), typeof(ImgRaddioBtnControl), new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.AffectsRender, ImageSourceChanged));
        public string PressedImage
        {
            get { return (string)GetValue(PressedImageProperty); }
            set { SetValue(PressedImageProperty, value); }
        }

        /// <summary>
        /// Url-不可用
        /// </summary>
        public static readonly DependencyProperty DisabledImageProperty = DependencyProperty.Register(
            "DisabledImage", typeof(string), typeof(ImgRaddioBtnControl), new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.AffectsRender, ImageSourceChanged));
        public string DisabledImage
        {
            get { return (string)GetValue(DisabledImageProperty); }
            set { SetValue(DisabledImageProperty, value); }
        }

        /// <summary>
        /// 选中点颜色
        /// </summary>
        public static readonly DependencyProperty DotClolorProperty = DependencyProperty.Register(
            "DotClolor", typeof(Brush), typeof(ImgRaddioBtnControl), new FrameworkPropertyMetadata(new BrushConverter().ConvertFromString("#32B1FA") as Brush, FrameworkPropertyMetadataOptions.AffectsRender));
        /// <summary>
        /// Colour of the selection dot. The default is parsed once from the hex string when the
        /// type initializes, and that single brush is the default for every control that does not
        /// set its own.
        /// </summary>
        public Brush DotClolor
        {
            get { return (Brush)GetValue(DotClolorProperty); }
            set { SetValue(DotClolorProperty, value); }
        }

        /// <summary>
        /// 是否显示选中点
        /// </summary>
        public static readonly DependencyProperty IsShowDotProperty = DependencyProperty.Register(
            "IsShowDot", typeof(Visibility), typeof(ImgRaddioBtnControl), new FrameworkPropertyMetadata(Visibility.Collapsed, FrameworkPropertyMetadataOptions.AffectsRender));
        /// <summary>
        /// Typed as Visibility rather than bool, so a template can bind it straight to an element's
        /// Visibility; the Collapsed default hides the dot.
        /// </summary>
        public Visibility IsShowDot
        {
            get { return (Visibility)GetValue(IsShowDotProperty); }
            set { SetValue(IsShowDotProperty, value); }
        }

        static ImgRaddioBtnControl()
        {
            // Without this override the control would pick up the RadioButton default style, which
            // does not use these image properties.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ImgRaddioBtnControl), new FrameworkPropertyMetadata(typeof(ImgRaddioBtnControl)));
        }

        /// <summary>
        /// Static because property metadata callbacks are shared by all instances; sender is the
        /// control whose property changed and e.NewValue is the new path string.
        /// </summary>
        private static void ImageSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Building the Uri and looking up the resource can both throw on a bad path; the catch
            // keeps that exception from escaping the property setter.
            try
            {
                System.Windows.Resources.StreamResourceInfo streamInfo = Application.GetResourceStream(new Uri(e.NewValue as string));
            }
            catch (Exception) { }
        }
    }
}
