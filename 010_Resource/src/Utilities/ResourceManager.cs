/*
 * Static helpers that look a key up through Application.Current.TryFindResource, so whichever
 * language or theme dictionaries are merged at call time answer the lookup. Lookup exceptions are
 * written as trace warnings and leave the starting value. Two image helpers turn an image resource
 * back into an absolute URI string by reading a decoder's private "_uri" field through reflection.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Reflection;
using System.Windows.Media.Imaging;
using Resource.Properties;
using Microsoft.Win32;
using System.Diagnostics;

namespace Resource.Utilities
{
    public static class ResourceManager
    {
        public static string GetResourceValue(string rescourceKey)
        {
            // An empty key returns "". A key that finds nothing, or no running Application,
            // returns null, because the null-conditional ToString assigns null.
            string content = "";

            if (!string.IsNullOrEmpty(rescourceKey))
            {
                try
                {
                    content = Application.Current?.TryFindResource(rescourceKey)?.ToString();
                }
                catch (Exception e)
                {
                    WriteError(rescourceKey, e.Message);
                }
            }
            return content;
        }

        public static object GetResourceObject(string rescourceKey)
        {
            object content = null;

            if (!string.IsNullOrEmpty(rescourceKey))
            {
                try
                {
                    content = Application.Current?.TryFindResource(rescourceKey);
                }
                catch (Exception e)
                {
                    WriteError(rescourceKey, e.Message);
                }
            }
            return content;
        }

        public static ImageSource GetImageSourceValue(string rescourceKey)
        {
            ImageSource image = null;
            if (!string.IsNullOrEmpty(rescourceKey))
            {
                try
                {
                    image = Application.Current?.TryFindResource(rescourceKey) as ImageSource;
                }
                catch (Exception e)
                {
                    WriteError(rescourceKey, e.Message);
                }
            }
            return image;
        }

        /// <summary>
        /// The theme brush named by the enum (BrushForegroundExplian is the key "Brush_Foreground_Explian").
        /// </summary>
        public static Brush GetBrushValue(global::Utilities.WPF.UI.ResourceBrush brush)
        {
            // Each capital after the first gets an underscore, including capitals in a row, so a
            // name "BrushUI" would become "Brush_U_I".
            StringBuilder key = new StringBuilder();
            foreach (char c in brush.ToString())
            {
                if (char.IsUpper(c) && key.Length > 0)
                {
                    key.Append('_');
                }
                key.Append(c);
            }
            return GetBrushValue(key.ToString());
        }

        public static Brush GetBrushValue(string rescourceKey)
        {
            // Transparent is returned for an empty key or a lookup that throws. A missing or
            // non-Brush resource gives null because of the as cast.
            Brush brush = Brushes.Transparent;
            if (!string.IsNullOrEmpty(rescourceKey))
            {
                try
                {
                    brush = Application.Current?.TryFindResource(rescourceKey) as Brush;
                }
                catch (Exception e)
                {
                    WriteError(rescourceKey, e.Message);
                }
            }
            return brush;
        }

        private static void WriteError(string key, string message)
        {
            Trace.TraceWarning($"resource key <{key}> is not exists, message: {message}.");
        }

        /// <summary>
        /// The decoder's stored URI is resolved against the frame's BaseUri when both exist, giving
        /// an absolute URI; otherwise the stored value is returned as it is.
        /// </summary>
        private static Uri TryGetUri(BitmapFrame bitmapFrame)
        {
            BitmapDecoder bitmapDecoder = bitmapFrame.Decoder;
            Uri uri = (Uri)GetDecoderField(bitmapDecoder, "_uri").GetValue(bitmapDecoder);
            if (uri != null && bitmapFrame.BaseUri != null)
            {
                uri = new Uri(bitmapFrame.BaseUri, uri);
            }
            return uri;
        }

        private static FieldInfo GetDecoderField(BitmapDecoder decoder, string fieldName)
        {
            // When the decoder type has no such field, the exception message names that type, so a
            // changed WPF internal shows up as a readable error.
            FieldInfo field = decoder.GetType().GetField(fieldName, BindingFlags.Instance | BindingFlags.NonPublic);
            if (field == null)
            {
                throw new Exception($"{decoder.GetType().FullName}.{fieldName} ({decoder.GetType().AssemblyQualifiedName})");
            }
            return field;
        }

        public static string GetStringFromImageSource(string key)
        {
            ImageSource imageSource = GetImageSourceValue(key);

            // The cast requires the resource to be a BitmapFrame, and AbsoluteUri requires the
            // resolved URI to be absolute.
            return (TryGetUri((BitmapFrame)imageSource)).AbsoluteUri;
        }

        public static ImageSource GetDefaultIamgeSource(string key)
        {
            return GetImageSourceValue(key) as ImageSource;
        }

    }
}
