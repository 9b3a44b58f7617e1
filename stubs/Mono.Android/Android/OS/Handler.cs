// Stand-in for Android.OS.Handler and Looper: the main looper is the device's main loop.
using System;
using Android.StandIn;

namespace Android.OS
{
    public class Looper : Java.Lang.Object
    {
        private static readonly Looper Main = new Looper();

        public static Looper MainLooper => Main;

        /// <summary>The main looper on the main thread; null elsewhere (no other thread loops).</summary>
        public static Looper MyLooper() => Phone.Main != null && Phone.Main.IsMainThread ? Main : null;
    }

    public class Handler : Java.Lang.Object
    {
        public Handler(Looper looper)
        {
            Looper = looper;
        }

        public Looper Looper { get; }

        public bool Post(Java.Lang.IRunnable r)
        {
            Phone.Main.Post(r.Run);
            return true;
        }

        public bool Post(Action action)
        {
            Phone.Main.Post(action);
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            Phone.Main.PostDelayed(action, TimeSpan.FromMilliseconds(delayMillis));
            return true;
        }
    }
}
