/*
 * Loads a filter's "after" sample JPEG from this assembly's WPF resources under Resources/Samples/
 * as a frozen bitmap. It returns null when no stream can be obtained.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Luminar.FiltersPanel.Models
{
    internal static class FilterSampleLoader
    {
        public static BitmapSource GetResourceImage(string infoImageName)
        {
            BitmapImage image = null;
            using (Stream sr = GetStreamReader(infoImageName + "_after.jpg"))
            {
                if (sr != null)
                {
                    image = new BitmapImage();
                    image.BeginInit();
                    image.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
                    image.StreamSource = sr;
                    // OnLoad decodes the whole image during EndInit, so the stream can be disposed
                    // when the using block ends; Freeze lets the bitmap be used from other
                    // threads.
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.EndInit();
                    image.Freeze();
                }
            }
            return image;
        }

        private static Stream GetStreamReader(string fileName, string folder = "Resources/Samples/")
        {
            try
            {
                return Application.GetResourceStream(
                    new Uri(
                        Assembly.GetExecutingAssembly().GetName().Name +
                        ";component/" + folder + fileName,
                        UriKind.Relative))?.Stream;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
