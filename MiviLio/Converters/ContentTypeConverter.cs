/*
 * Turns a ContentType value into a localized display label for one-way Xamarin.Forms bindings.
 * Image and Video get their own resource strings, and every other value gets the generic unknown
 * label.
 */
using MiviLio.Resx;
using PeldaRen.Entities.Shared;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace MiviLio.Converters
{
    public class ContentTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed ContentType; a null value fails the unboxing cast and
            // throws instead of reaching the default label.
            switch ((ContentType)value)
            {
                case ContentType.Image:
                    {
                        return AppResources.Image;
                    }

                case ContentType.Video:
                    {
                        return AppResources.Video;
                    }

                // Any other ContentType member, or a numeric value with no named member, ends
                // here.
                default:
                    {
                        return AppResources.Unknown;
                    }
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Reverse conversion is not offered, so bindings that use this converter must be
            // one-way.
            throw new NotSupportedException("TextGalleryTypeConverter cannot be used on two-way bindings.");
        }
    }
}
