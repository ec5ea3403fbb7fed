/*
 * Displays a text in which each occurrence of a placeholder is replaced by another string drawn in
 * its own brush. A change to any of the four properties calls OnUpdateText, which rebuilds the
 * block's Inlines from scratch through UpdateText. Because every rebuild starts clean, the order
 * in which the properties are set does not matter, and states with some properties still unset
 * fall back to plain text or nothing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Resource.Controls
{
    public  class ReplaceableTextBlock:TextBlock
    {
        /// <summary>
        /// Source text containing the placeholder; while it is empty the block stays blank.
        /// </summary>
        public static readonly DependencyProperty ReplaceableTextProperty =
            DependencyProperty.Register("ReplaceableText", typeof(string), typeof(ReplaceableTextBlock), new PropertyMetadata(string.Empty, new PropertyChangedCallback(OnUpdateText)));
        public string ReplaceableText
        {
            get { return (string)this.GetValue(ReplaceableTextProperty); }
            set { this.SetValue(ReplaceableTextProperty, value); }
        }

        public static readonly DependencyProperty PlaceHolderProperty =
            DependencyProperty.Register("PlaceHolder", typeof(string), typeof(ReplaceableTextBlock), new PropertyMetadata(string.Empty, new PropertyChangedCallback(OnUpdateText)));
        public string PlaceHolder
        {
            get { return (string)this.GetValue(PlaceHolderProperty); }
            set { this.SetValue(PlaceHolderProperty, value); }
        }

        /// <summary>
        /// Text inserted at each placeholder; while it is empty the source text is shown unchanged.
        /// </summary>
        public static readonly DependencyProperty ReplacedTextProperty =
            DependencyProperty.Register("ReplacedText", typeof(string), typeof(ReplaceableTextBlock), new PropertyMetadata(string.Empty, new PropertyChangedCallback(OnUpdateText)));
        public string ReplacedText
        {
            get { return (string)this.GetValue(ReplacedTextProperty); }
            set { this.SetValue(ReplacedTextProperty, value); }
        }

        /// <summary>
        /// Brush for the inserted runs only; the other runs keep the block's own Foreground. It
        /// also triggers a rebuild, so a new brush recolours runs already shown.
        /// </summary>
        public static readonly DependencyProperty ReplacedTextForegroundProperty =
            DependencyProperty.Register("ReplacedTextForeground", typeof(Brush), typeof(ReplaceableTextBlock), new PropertyMetadata(Brushes.Black, new PropertyChangedCallback(OnUpdateText)));
        public Brush ReplacedTextForeground
        {
            get { return (Brush)this.GetValue(ReplacedTextForegroundProperty); }
            set { this.SetValue(ReplacedTextForegroundProperty, value); }
        }

        private static void OnUpdateText(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ReplaceableTextBlock tb = (ReplaceableTextBlock)d;
            tb.UpdateText();
        }

        private void UpdateText()
        {
            // Text and Inlines are two views of one content, so both are reset to drop every run
            // from the previous build.
            this.Inlines.Clear();
            this.Text = null;
            if (string.IsNullOrEmpty(this.ReplaceableText))
            {
                return;
            }
            // With no placeholder or nothing to insert there is nothing to split, so the raw text
            // is shown through Text as one piece.
            if (string.IsNullOrEmpty(this.PlaceHolder) || string.IsNullOrEmpty(this.ReplacedText))
            {
                this.Text = this.ReplaceableText;
                return;
            }
            // Backslashes are removed from the placeholder first, so a placeholder written as
            // \{0\} matches {0}. Example: Hi {0}, bye {0} with placeholder {0} and replacement Bob
            // splits into "Hi ", ", bye " and "", giving runs Hi, Bob, bye, Bob and an empty run.
            // StringSplitOptions.None keeps that empty last part, so inserted runs always equal
            // placeholder count.
            string[] temps = this.ReplaceableText.Split(new string[] { this.PlaceHolder.Replace("\\", "") }, StringSplitOptions.None);
            for (int i = 0; i < temps.Length; i++)
            {
                // Each part except the last is followed by a coloured replacement run. The last part
                // is added as plain text.
                if (i < temps.Length - 1)
                {
                    Run run = new Run();
                    run.Text = temps[i];
                    this.Inlines.Add(run);
                    run = new Run();
                    run.Text = this.ReplacedText;
                    run.Foreground = this.ReplacedTextForeground;
                    this.Inlines.Add(run);
                }
                else
                {
                    Run run = new Run();
                    run.Text = temps[i];
                    this.Inlines.Add(run);
                }
            }
        }
    }
}
