/*
 * Maps a gallery type ID to the localized name of that gallery type. It uses the same text
 * comparison as the icon converter, so both converters treat the same values as images or videos.
 */
using MiviLio.Resx;
using MiviLio.Utilities;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace MiviLio.Converters
{
    public class TextGalleryTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null and any text other than "1" or "2" fall through to the unknown label; for
            // example, 1L gives "1", which is the image gallery.
            string typeID = (value ?? "").ToString();

            if (typeID.Equals(Constants.GalleryType.ID.Images.ToString()))
            {
                return AppResources.ImageGallery;
            }
            else
            if (typeID.Equals(Constants.GalleryType.ID.Videos.ToString()))
            {
                return AppResources.VideoGallery;
            }
            else
            {
                // The fallback is a label rather than null, so the bound text is never empty.
                return AppResources.Unknown;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("TextGalleryTypeConverter cannot be used on two-way bindings.");
        }
    }
}
