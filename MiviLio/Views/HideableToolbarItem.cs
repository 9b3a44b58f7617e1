using Xamarin.Forms;

namespace MiviLio.Views
{
    /// <summary>
    /// A toolbar item that leaves its page's toolbar while IsVisible is false and returns to its
    /// place when it turns true.
    /// </summary>
    public class HideableToolbarItem : ToolbarItem
    {
        public static readonly BindableProperty IsVisibleProperty =
            BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(HideableToolbarItem), true,
                propertyChanged: (bindable, oldValue, newValue) => Device.BeginInvokeOnMainThread(((HideableToolbarItem)bindable).UpdateToolbar));

        private Page _page;
        private int _index;

        public bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // Deferred: the page may be walking its toolbar items right now.
            Device.BeginInvokeOnMainThread(UpdateToolbar);
        }

        private void UpdateToolbar()
        {
            // The page is kept, because a removed item may no longer name it as its parent.
            _page = Parent as Page ?? _page;
            if (_page == null)
                return;

            var items = _page.ToolbarItems;
            if (!IsVisible && items.Contains(this))
            {
                _index = items.IndexOf(this);
                items.Remove(this);
            }
            else if (IsVisible && !items.Contains(this))
            {
                items.Insert(System.Math.Min(_index, items.Count), this);
            }
        }
    }
}
