// Stand-in for Xamarin.Forms.Platform.Android.ViewRenderer<TView, TNativeView> (with what it takes
// from VisualElementRenderer): a native Android view that shows a Forms view and follows its changes.
using System;
using System.ComponentModel;
using Android.Content;
using Android.Views;

namespace Xamarin.Forms.Platform.Android
{
    public abstract class ViewRenderer<TView, TNativeView> : ViewGroup, IRenderer
        where TView : Xamarin.Forms.View
        where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer(Context context) : base(context)
        {
        }

        public TView Element { get; private set; }

        public TNativeView Control { get; private set; }

        public event EventHandler<ElementChangedEventArgs<TView>> ElementChanged;

        public void SetElement(VisualElement element)
        {
            var oldElement = Element;
            if (oldElement != null) oldElement.PropertyChanged -= ElementPropertyChanged;
            Element = (TView)element;
            if (Element != null) Element.PropertyChanged += ElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TView>(oldElement, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
            ElementChanged?.Invoke(this, e);
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsEnabled reaches the control here; Forms' renderers also follow other element
            // properties.
            if (Control != null && e.PropertyName == VisualElement.IsEnabledProperty.PropertyName)
            {
                Control.Enabled = Element.IsEnabled;
            }
        }

        private void ElementPropertyChanged(object sender, PropertyChangedEventArgs e) => OnElementPropertyChanged(sender, e);

        protected void SetNativeControl(TNativeView control)
        {
            if (Control != null) RemoveView(Control);
            Control = control;
            Control.Enabled = Element?.IsEnabled ?? true;
            AddView(control);
        }

        bool IRenderer.Click() => Click(Control);

        string IRenderer.State => Control?.ScreenState;

        private static bool Click(global::Android.Views.View view)
        {
            if (view == null || view.Visibility != ViewStates.Visible) return false;
            if (view.PerformClick()) return true;
            var group = view as ViewGroup;
            for (int i = 0; group != null && i < group.ChildCount; i++)
            {
                if (Click(group.GetChildAt(i))) return true;
            }
            return false;
        }

        protected override void Dispose(bool disposing)
        {
            // Only the handler is removed here; Forms' ViewRenderer also removes and disposes the
            // control when it manages its lifetime.
            if (Element != null) Element.PropertyChanged -= ElementPropertyChanged;
            base.Dispose(disposing);
        }
    }
}
