/*
 * Decodes image bytes into a frozen WPF bitmap scaled to a given width, and gives null for bytes
 * that can't be decoded.
 */
using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace Shared.Helpers
{
    public static class ImageHelper
    {
        public static BitmapImage GetImage(byte[] bytes, int decodePixelWidth)
        {
            try
            {
                using (var stream = new MemoryStream(bytes))
                {
                    var image = new BitmapImage();
                    image.BeginInit();
                    // OnLoad reads the whole stream during EndInit, so the image keeps working
                    // after the stream is disposed; Freeze makes it usable from other threads.
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.DecodePixelWidth = decodePixelWidth;
                    image.StreamSource = stream;
                    image.EndInit();
                    image.Freeze();
                    return image;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
