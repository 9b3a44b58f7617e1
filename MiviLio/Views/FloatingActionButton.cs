/*
 * A Xamarin.Forms view with a bindable Color, white by default, whose Click method forwards its
 * sender and arguments to Clicked subscribers.
 */
using System;
using Xamarin.Forms;

namespace MiviLio.Views
{
    public class FloatingActionButton : View, IFloatingActionButtonController
    {
        /// <summary>
        /// Bindings to Color default to one-way, from the source to the view.
        /// </summary>
        public static readonly BindableProperty ColorProperty =
        BindableProperty.Create(
        propertyName: "Color",
        returnType: typeof(Color),
        declaringType: typeof(FloatingActionButton),
        defaultValue: Color.White,
        defaultBindingMode: BindingMode.OneWay);

        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        public FloatingActionButton()
        {
        }

        /// <summary>
        /// Forwards the caller's sender unchanged rather than this view; with no subscribers,
        /// nothing happens.
        /// </summary>
        public void Click(object sender, EventArgs eventArgs)
        {
            Clicked?.Invoke(sender, eventArgs);
        }

        public event EventHandler Clicked;
    }
}
