/*
 * Maps a gallery type ID to its icon as an ImageSource, or to null when the ID is not known. The
 * bound value is turned into text and compared with the text of each ID constant.
 */
using MiviLio.Utilities;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace MiviLio.Converters
{
    public class ImageGalleryTypeConverter : IValueConverter
    {
        public Type ResolvingAssemblyType { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null becomes an empty string, which matches neither ID. For example, a value of 2L
            // gives "2", which matches Videos and yields the videocam icon; an int 2 or the string
            // "2" match the same way.
            string typeID = (value ?? "").ToString();

            if (typeID.Equals(Constants.GalleryType.ID.Images.ToString()))
            {
                return ImageSource.FromFile(Constants.GalleryType.Icon.Images);
            }
            else
            if (typeID.Equals(Constants.GalleryType.ID.Videos.ToString()))
            {
                return ImageSource.FromFile(Constants.GalleryType.Icon.Videos);
            }
            else
            {
                // A null source leaves the bound image empty.
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("ImageGalleryTypeConverter cannot be used on two-way bindings.");
        }
    }
}
