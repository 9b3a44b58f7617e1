// Stand-in for Android.App.Activity: a screen of the app whose lifecycle the device drives
// (create, resume, pause, new intent, results, permission answers, back, finish).
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.StandIn;

namespace Android.App
{
    public class Activity : Context
    {
        /// <summary>The intent that started this activity.</summary>
        public Intent Intent { get; set; }

        public Application Application => (Application)Application.Context;

        public bool IsFinishing { get; internal set; }

        internal bool Resumed;
        internal Activity ResultTo;
        internal int RequestCode = -1;
        internal Result ResultCode = Result.Canceled;
        internal Intent ResultData;

        /// <summary>
        /// Lifecycle methods have empty bodies in this stub, so an override that skips the base
        /// call goes on running; Android throws SuperNotCalledException then.
        /// </summary>
        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        /// <summary>Back finishes the activity unless a subclass handles it.</summary>
        public virtual void OnBackPressed() => Finish();

        public virtual void StartActivityForResult(Intent intent, int requestCode) => Phone.StartActivity(this, intent, requestCode);

        /// <summary>The device asks the user and answers through OnRequestPermissionsResult.</summary>
        public void RequestPermissions(string[] permissions, int requestCode) => Phone.RequestPermissions(this, permissions, requestCode);

        public virtual bool ShouldShowRequestPermissionRationale(string permission) => Phone.ShouldShowRationale(permission);

        public void SetResult(Result resultCode) => SetResult(resultCode, null);

        public void SetResult(Result resultCode, Intent data)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        public virtual void Finish() => Phone.Finish(this);

        public void RunOnUiThread(Action action)
        {
            if (Phone.Main.IsMainThread) action();
            else Phone.Main.Post(action);
        }

        internal void PerformCreate(Bundle state) { OnCreate(state); OnStart(); }
        internal void PerformResume() { Resumed = true; OnResume(); }
        /// <summary>
        /// Pausing calls only OnPause and resuming only OnResume here, while Android also calls
        /// OnStop once the activity is hidden and OnRestart and OnStart before it resumes.
        /// </summary>
        internal void PerformPause() { Resumed = false; OnPause(); }
        internal void PerformDestroy() { OnStop(); OnDestroy(); }
        internal void PerformNewIntent(Intent intent) => OnNewIntent(intent);
        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
    }

    public enum Result
    {
        Canceled = 0,
        Ok = -1,
        FirstUser = 1,
    }
}
