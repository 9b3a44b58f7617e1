// Stand-in for the Android platform's animation ticker: frames on the device's main looper.
using System;
using Android.StandIn;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    internal sealed class MainLoopTicker : Ticker
    {
        /// <summary>
        /// Frames come from 16 ms delayed posts, not from Android's display frame callbacks.
        /// </summary>
        private static readonly TimeSpan Frame = TimeSpan.FromMilliseconds(16);
        private int _run;

        protected override void EnableTimer()
        {
            int run = ++_run;
            Action frame = null;
            frame = () =>
            {
                if (run != _run) return;
                SendSignals(-1);
                Phone.Main.PostDelayed(frame, Frame);
            };
            Phone.Main.PostDelayed(frame, Frame);
        }

        protected override void DisableTimer() => _run++;
    }
}
