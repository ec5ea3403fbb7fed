using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Utilities.WPF.UI
{
    /// <summary>
    /// Builds the small text blocks the views show (text with a highlighted value or a link
    /// button in place of a placeholder) and other view helpers. Needs WPF.
    /// </summary>
    public static class UITool
    {
        /// <summary>
        /// A text block showing text, the first placeholder in it replaced by a button that shows
        /// buttonText and runs command (style: the application resource buttonStyle).
        /// </summary>
        public static TextBlock CreateClickTextBlock(string text, Brush foreground, string placeholder, string buttonText, ICommand command, string buttonStyle = "StyleFontButton", Thickness buttonMargin = default(Thickness))
        {
            var block = CreateTextBlock(null, foreground, true);
            AddWithPlaceholder(block, text, placeholder, () =>
            {
                Button button = CreateReviewBtn(buttonStyle);
                button.Content = buttonText;
                button.Command = command;
                button.Margin = buttonMargin;
                return new InlineUIContainer(button) { BaselineAlignment = BaselineAlignment.Center };
            });
            return block;
        }

        /// <summary>
        /// A text block showing text in foreground, the first placeholder in it replaced by value
        /// in highlight.
        /// </summary>
        public static TextBlock CreateColorTextBlock(string text, Brush foreground, Brush highlight, string placeholder, string value)
        {
            var block = CreateTextBlock(null, foreground, true);
            AddWithPlaceholder(block, text, placeholder, () => new Run(value) { Foreground = highlight });
            return block;
        }

        public static TextBlock CreateTextBlock(string text, Brush foreground, bool isWrap = false)
        {
            var block = new TextBlock
            {
                Foreground = foreground,
                TextWrapping = isWrap ? TextWrapping.Wrap : TextWrapping.NoWrap
            };
            if (!string.IsNullOrEmpty(text))
            {
                block.Inlines.Add(new Run(text));
            }
            return block;
        }

        /// <summary>
        /// A button in the application style styleKey (no style when the key is not found).
        /// </summary>
        public static Button CreateReviewBtn(string styleKey)
        {
            var button = new Button { Cursor = Cursors.Hand };
            if (Application.Current?.TryFindResource(styleKey) is Style style)
            {
                button.Style = style;
            }
            return button;
        }

        /// <summary>
        /// Clips the element to a rectangle with rounded corners, kept in step with its size.
        /// </summary>
        public static void Clip(FrameworkElement element, CornerRadius radius)
        {
            if (element == null)
            {
                return;
            }
            double corner = Math.Max(Math.Max(radius.TopLeft, radius.TopRight), Math.Max(radius.BottomLeft, radius.BottomRight));
            Action apply = () => element.Clip = new RectangleGeometry(new Rect(0, 0, element.ActualWidth, element.ActualHeight), corner, corner);
            apply();
            element.SizeChanged += (s, e) => apply();
        }

        public static void Clip(FrameworkElement element, double radius)
        {
            Clip(element, new CornerRadius(radius));
        }

        /// <summary>
        /// The first child of type T below parent in the visual tree, or null.
        /// </summary>
        public static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
            {
                return null;
            }
            for (int index = 0; index < VisualTreeHelper.GetChildrenCount(parent); index++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, index);
                if (child is T found)
                {
                    return found;
                }
                T inner = FindVisualChild<T>(child);
                if (inner != null)
                {
                    return inner;
                }
            }
            return null;
        }

        /// <summary>
        /// A brush painting a still image of the control as it is shown now.
        /// </summary>
        public static Brush GetBrushFromControl(Control control)
        {
            if (control == null || control.ActualWidth <= 0 || control.ActualHeight <= 0)
            {
                return Brushes.Transparent;
            }
            var bitmap = new RenderTargetBitmap((int)Math.Ceiling(control.ActualWidth), (int)Math.Ceiling(control.ActualHeight), 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(control);
            bitmap.Freeze();
            return new ImageBrush(bitmap);
        }

        private static void AddWithPlaceholder(TextBlock block, string text, string placeholder, Func<Inline> createInline)
        {
            text = text ?? "";
            int index = string.IsNullOrEmpty(placeholder) ? -1 : text.IndexOf(placeholder, StringComparison.Ordinal);
            if (index < 0)
            {
                block.Inlines.Add(new Run(text));
                block.Inlines.Add(createInline());
                return;
            }
            if (index > 0)
            {
                block.Inlines.Add(new Run(text.Substring(0, index)));
            }
            block.Inlines.Add(createInline());
            string rest = text.Substring(index + placeholder.Length);
            if (rest.Length > 0)
            {
                block.Inlines.Add(new Run(rest));
            }
        }
    }
}
