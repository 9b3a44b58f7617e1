using Xamarin.Forms;

namespace MiviLio.Views.Video
{
    /// <summary>
    /// A video source that names a web address.
    /// </summary>
    public class UriVideoSource : VideoSource
    {
        public static readonly BindableProperty UriProperty =
            BindableProperty.Create(nameof(Uri), typeof(string), typeof(UriVideoSource));

        public string Uri
        {
            get { return (string)GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        }
    }
}
