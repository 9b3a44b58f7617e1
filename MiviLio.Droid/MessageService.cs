/*
 * Shows Android toasts for IMessageService, long or short, always from the main thread: a call
 * already on the main looper shows at once, and any other is posted to it.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using MiviLio.Services;

[assembly: Xamarin.Forms.Dependency(typeof(MiviLio.Droid.MessageService))]

namespace MiviLio.Droid
{
    public class MessageService : IMessageService
    {
        public void LongAlert(string message)
            => Show(message, ToastLength.Long);

        public void ShortAlert(string message)
            => Show(message, ToastLength.Short);

        // A toast needs the main looper; calls from other threads are posted to it.
        private static void Show(string message, ToastLength length)
        {
            void show() => Toast.MakeText(Application.Context, message, length).Show();

            // MyLooper gives null on a thread without a looper, so such threads also take the
            // posting branch.
            if (Looper.MyLooper() == Looper.MainLooper)
            {
                show();
            }
            else
            {
                new Handler(Looper.MainLooper).Post(show);
            }
        }
    }
}
