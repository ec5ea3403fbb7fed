/*
 * Renders the string in IText as a TextBlock whose Inlines are rebuilt on every IText change. The
 * first entry of a fixed three-string list that occurs in IText is found, and each occurrence of
 * it is drawn with HighlightColor. The list is filled in the constructor, and the static
 * constructor points the default style key at this type.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Resource.Controls
{
    public class HighLighTextblock : TextBlock
    {
        /// <summary>
        /// With a default of string.Empty, setting IText to an empty string does not raise the
        /// callback, since the value does not change.
        /// </summary>
        public static readonly DependencyProperty ITextProperty = DependencyProperty.Register("IText", typeof(System.String), typeof(HighLighTextblock), new PropertyMetadata(string.Empty, new PropertyChangedCallback(TextChanged)));
        private List<string> urls;
        private string highlightText;

        public string IText
        {
            get { return (System.String)GetValue(ITextProperty); }
            set { SetValue(ITextProperty, value); }
        }

        public static readonly DependencyProperty HighlightColorProperty = DependencyProperty.Register("HighlightColor", typeof(System.Windows.Media.Brush), typeof(HighLighTextblock));

        public Brush HighlightColor
        {
            get { return (Brush)GetValue(HighlightColorProperty); }
            set { SetValue(HighlightColorProperty, value); }
        }

        private static void TextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HighLighTextblock textblock = (HighLighTextblock)d;

            textblock.UpdateHighlightedText();
        }


        static HighLighTextblock()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(HighLighTextblock), new FrameworkPropertyMetadata(typeof(HighLighTextblock)));
        }

        public HighLighTextblock()
        {
            urls = new List<string>() { "shortlink.example/droidkit-frp3", "https://www.youtube.com", "shortlink.example/droidkit-fmd" };
        }

        void UpdateHighlightedText()
        {
            // The old runs are cleared first, so each change replaces the content instead of
            // appending to it. An empty or null IText leaves the block blank.
            Inlines.Clear();

            if (string.IsNullOrEmpty(IText))
            {
                return;
            }

            int start = 0;

            // Entries are tried in list order and the first one found inside IText wins, so only
            // that one is highlighted.
            foreach (var item in urls)
            {
                if (IText.Contains(item))
                {
                    highlightText = item;
                    break;
                }
            }
            if (!string.IsNullOrEmpty(highlightText))
            {


                // For example, with a match M and IText "a M b M", the runs are "a ", M colored, "
                // b ", and M colored. The loop then ends because start equals the length, so no
                // empty trailing run is added.
                while (start < IText.Length)
                {
                    int index = IText.IndexOf(highlightText, start);
                    if (index >= 0)
                    {
                        if (index > start)
                        {
                            Inlines.Add(new Run(IText.Substring(start, index - start)));
                        }
                        start = index + highlightText.Length;
                        Run run = new Run(IText.Substring(index, highlightText.Length))
                        {
                            Foreground = HighlightColor
                        };
                        Inlines.Add(run);
                    }
                    else
                    {
                        Inlines.Add(new Run(IText.Substring(start)));
                        return;
                    }
                }
            }
            else
            {
                Inlines.Add(new Run(IText.Substring(start)));
            }
        }
    }
}
