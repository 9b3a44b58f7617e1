using System;
using System.Globalization;
using Xamarin.Forms;

namespace MiviLio.Converters
{
    /// <summary>
    /// Turns true into false and back; serves both the BooleanConverter and the
    /// NegateBooleanConverter keys of App.xaml.
    /// </summary>
    public class NegateBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool boolean && boolean);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(value, targetType, parameter, culture);
        }
    }
}
