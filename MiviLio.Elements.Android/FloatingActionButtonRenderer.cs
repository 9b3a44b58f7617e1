/*
 * Shows the shared FloatingActionButton element on Android as a floating action button inside a
 * padded FrameLayout. The native view is built on the first element change, clicks are passed back
 * to the element, and later changes to the element's Color re-tint the button.
 */
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Content;
using Android.Widget;
using Android.Views;
using Android.Content.Res;
using MiviLio.Views;

[assembly: ExportRenderer(typeof(FloatingActionButton), typeof(MiviLio.Elements.Android.FloatingActionButtonRenderer))]

namespace MiviLio.Elements.Android
{
    class FloatingActionButtonRenderer : ViewRenderer<FloatingActionButton, FrameLayout>
    {
        Context context;
        public FloatingActionButtonRenderer(Context context) : base(context)
        {
            this.context = context;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<FloatingActionButton> e)
        {
            base.OnElementChanged(e);

            // The native view is built only once, so a later element swap keeps it and its single
            // Click subscription.
            if (Control == null)
            {
                global::Android.Support.Design.Widget.FloatingActionButton btn = new global::Android.Support.Design.Widget.FloatingActionButton(context);
                btn.SetImageResource(Resource.Drawable.ic_action_new);
                btn.BackgroundTintList = ColorStateList.ValueOf(Element.Color.ToAndroid());

                btn.Click += ActionButton_Click;

                FrameLayout fl = new FrameLayout(context);
                fl.SetClipToPadding(false);
                // Padding is in pixels and moves the button 50 in from the right and bottom edges.
                // With clipping off, the button can still draw into that padding.
                fl.SetPadding(0, 0, 50, 50);
                fl.AddView(btn);

                SetNativeControl(fl);
            }
        }

        void ActionButton_Click(object sender, System.EventArgs e)
        {
            (Element as IFloatingActionButtonController)?.Click(sender, e);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // The button is the frame's only child, added in OnElementChanged, so index 0 reaches
            // it.
            if (e.PropertyName == FloatingActionButton.ColorProperty.PropertyName)
                Control.GetChildAt(0).BackgroundTintList = ColorStateList.ValueOf(Element.Color.ToAndroid());
        }
    }
}
