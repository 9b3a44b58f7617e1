// Stand-in for Android.Widget: Toast (shown through the device), FrameLayout, TextView, Button,
// ImageView, ImageButton.
using System;
using Android.Content;
using Android.StandIn;
using Android.Views;

namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0,
        Long = 1,
    }

    public class Toast : Java.Lang.Object
    {
        private Toast(string text, ToastLength duration)
        {
            Text = text;
            Duration = duration;
        }

        public string Text { get; }

        public ToastLength Duration { get; }

        /// <summary>Like Android, only a looper thread (here the main thread) can make a toast.</summary>
        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            // Only the main thread counts as a looper thread here, and the failure is an
            // InvalidOperationException, where Android throws a RuntimeException on any thread
            // that has not prepared a looper.
            if (Looper() == null) throw new InvalidOperationException("Can't toast on a thread that has not called Looper.prepare()");
            return new Toast(text, duration);
        }

        private static Android.OS.Looper Looper() => Android.OS.Looper.MyLooper();

        public void Show() => Phone.ShowToast(Text);
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context)
            : base(context)
        {
        }
    }

    public class TextView : View
    {
        public TextView(Context context)
            : base(context)
        {
        }

        public string Text { get; set; }
    }

    public class Button : TextView
    {
        public Button(Context context)
            : base(context)
        {
        }
    }

    public class ImageView : View
    {
        public ImageView(Context context)
            : base(context)
        {
        }

        /// <summary>The drawable resource id shown; 0 when none.</summary>
        public int ImageResource { get; private set; }

        public void SetImageResource(int resId) => ImageResource = resId;
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context)
            : base(context)
        {
        }
    }
}

namespace Android.Support.Design.Widget
{
    /// <summary>Stand-in for the design library's FloatingActionButton: an image button.</summary>
    public class FloatingActionButton : Android.Widget.ImageButton
    {
        public FloatingActionButton(Context context)
            : base(context)
        {
        }
    }
}
