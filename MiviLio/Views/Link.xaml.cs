using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiviLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Link : ContentView
    {
        public static readonly BindableProperty UrlProperty = BindableProperty.Create(
            "Url",
            typeof(string),
            typeof(Link),
            "",
            BindingMode.TwoWay,
            propertyChanged:UrlPropertyChanged);

        public string Url
        {
            get { return (string)GetValue(UrlProperty); }
            set { SetValue(UrlProperty, value); }
        }

        private static void UrlPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (Link)bindable;
            // Url may be set to null, so the text is taken with a null check.
            control.Label.Text = newValue?.ToString();
            // The frame stays hidden while the address is null, empty or whitespace, so a blank
            // link takes no space and cannot be tapped.
            control.Frame.IsVisible = !string.IsNullOrWhiteSpace(newValue?.ToString());
        }

        public Link()
        {
            InitializeComponent();

            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (sender, events) =>
            {
                UrlClick();
            };
            Frame.GestureRecognizers.Add(tapGestureRecognizer);
        }

        private void UrlClick()
        {
            // The tap handler is attached to the frame, which shows only when Url has text, but
            // Url is checked again before it is opened; only an absolute address is opened.
            if (string.IsNullOrWhiteSpace(Url) || !Uri.TryCreate(Url, UriKind.Absolute, out var uri))
                return;

            Device.OpenUri(uri);
        }
    }
}
