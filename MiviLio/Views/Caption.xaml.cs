/*
 * A reusable caption view with a bindable Text property. Each change copies the new value into the
 * Label child and makes the Frame child visible once the text has visible characters.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiviLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Caption : ContentView
    {
        /// <summary>
        /// Defaults to an empty string and binds two-way by default. TextPropertyChanged runs after
        /// each value change.
        /// </summary>
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(
                "Text",
                typeof(string),
                typeof(Caption),
                "",
                BindingMode.TwoWay,
                null,
                TextPropertyChanged,
                null,
                null,
                null);

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public Caption()
        {
            InitializeComponent();
        }

        private static void TextPropertyChanged(BindableObject b, object o, object n)
        {
            var me = (Caption)b;
            me.Label.Text = n != null ? n.ToString() : null;
            // Null, empty or whitespace-only text such as "  " leaves the Frame's visibility
            // unchanged.
            if (!String.IsNullOrWhiteSpace(n != null ? n.ToString() : null))
            {
                me.Frame.IsVisible = true;
            }
        }
    }
}
