// Stand-in for Xamarin.Forms.Platform.Android.FormsAppCompatActivity: the activity that shows a
// Forms application on the device.
using Android.Support.V7.App;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : AppCompatActivity
    {
        private Application _application;
        private bool _paused;

        /// <summary>Layout ids of the tab bar and toolbar (set before OnCreate).</summary>
        public static int TabLayoutResource { get; set; }

        public static int ToolbarResource { get; set; }

        protected void LoadApplication(Application application)
        {
            _application = application;
            Presenter.Show(this, application);
            application.SendStart();
        }

        protected override void OnResume()
        {
            base.OnResume();
            // The first resume follows the start; only a return from a pause resumes the app.
            if (_paused) _application?.SendResume();
            _paused = false;
        }

        protected override void OnPause()
        {
            _paused = true;
            _application?.SendSleep();
            base.OnPause();
        }

        /// <summary>Forms gets the back key first; the activity handles it only when Forms does not.</summary>
        public override void OnBackPressed()
        {
            if (!Presenter.BackPressed())
            {
                base.OnBackPressed();
            }
        }
    }
}
