/*
 * Lets shared code choose how the window reacts to the soft keyboard. SetResize shrinks the layout
 * above the keyboard, while SetPan keeps its size and shifts the content so the focused field
 * stays visible. Each call replaces the previous mode.
 */
using MiviLio.Services;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using XApplication = Xamarin.Forms.Application;

[assembly: Xamarin.Forms.Dependency(typeof(MiviLio.Droid.KeyboardService))]

namespace MiviLio.Droid
{
    public class KeyboardService : IKeyboardService
    {
        public void SetResize()
        {
            XApplication.Current.On<Xamarin.Forms.PlatformConfiguration.Android>().UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Resize);
        }

        public void SetPan()
        {
            XApplication.Current.On<Xamarin.Forms.PlatformConfiguration.Android>().UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Pan);
        }
    }
}
