// Stand-in for Android.Views View and ViewGroup: a tree of views with padding, visibility and
// clicks (PerformClick is how the screen's touch reaches a view).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public ViewStates Visibility { get; set; }

        public bool Enabled { get; set; } = true;

        public ViewGroup Parent { get; internal set; }

        public ColorStateList BackgroundTintList { get; set; }

        public int PaddingLeft { get; private set; }

        public int PaddingTop { get; private set; }

        public int PaddingRight { get; private set; }

        public int PaddingBottom { get; private set; }

        public event EventHandler Click;

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
        }

        /// <summary>What the device's text screen shows of the view's state; null for nothing.</summary>
        public virtual string ScreenState => null;

        /// <summary>Raises Click as a tap would; false when nobody listens or the view is disabled.</summary>
        public virtual bool PerformClick()
        {
            if (Click == null || !Enabled) return false;
            Click(this, EventArgs.Empty);
            return true;
        }
    }

    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8,
    }

    public class ViewGroup : View
    {
        private readonly List<View> _children = new List<View>();

        public ViewGroup(Context context)
            : base(context)
        {
        }

        public bool ClipToPadding { get; private set; } = true;

        public int ChildCount => _children.Count;

        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

        public void SetClipToPadding(bool clipToPadding) => ClipToPadding = clipToPadding;

        public virtual void AddView(View child)
        {
            if (child.Parent != null) throw new InvalidOperationException("The specified child already has a parent.");
            child.Parent = this;
            _children.Add(child);
        }

        public virtual void RemoveView(View child)
        {
            if (_children.Remove(child)) child.Parent = null;
        }
    }
}
