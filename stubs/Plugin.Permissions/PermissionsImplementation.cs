// Stand-in for Plugin.Permissions.PermissionsImplementation (Android): checks the device's granted
// permissions, requests through the current Activity.RequestPermissions and completes when
// the activity forwards OnRequestPermissionsResult.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.StandIn;
using Plugin.CurrentActivity;
using Plugin.Permissions.Abstractions;
using AndroidPermission = Android.Content.PM.Permission;

namespace Plugin.Permissions
{
    public class PermissionsImplementation : IPermissions
    {
        private const int PermissionCode = 25;
        private readonly object gate = new object();
        private TaskCompletionSource<Dictionary<Permission, PermissionStatus>> pending;
        private Permission[] pendingPermissions;

        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        /// <summary>The Android permissions behind each of the plugin's permissions.</summary>
        private static readonly Dictionary<Permission, string[]> AndroidNames = new Dictionary<Permission, string[]>
        {
            { Permission.Calendar, new[] { "android.permission.READ_CALENDAR", "android.permission.WRITE_CALENDAR" } },
            { Permission.Camera, new[] { "android.permission.CAMERA" } },
            { Permission.Contacts, new[] { "android.permission.READ_CONTACTS", "android.permission.WRITE_CONTACTS", "android.permission.GET_ACCOUNTS" } },
            { Permission.Location, new[] { "android.permission.ACCESS_COARSE_LOCATION", "android.permission.ACCESS_FINE_LOCATION" } },
            { Permission.LocationAlways, new[] { "android.permission.ACCESS_COARSE_LOCATION", "android.permission.ACCESS_FINE_LOCATION" } },
            { Permission.LocationWhenInUse, new[] { "android.permission.ACCESS_COARSE_LOCATION", "android.permission.ACCESS_FINE_LOCATION" } },
            { Permission.Microphone, new[] { "android.permission.RECORD_AUDIO" } },
            { Permission.Speech, new[] { "android.permission.RECORD_AUDIO" } },
            { Permission.Phone, new[] { "android.permission.READ_PHONE_STATE", "android.permission.CALL_PHONE" } },
            { Permission.Sensors, new[] { "android.permission.BODY_SENSORS" } },
            { Permission.Sms, new[] { "android.permission.SEND_SMS", "android.permission.RECEIVE_SMS", "android.permission.READ_SMS" } },
            { Permission.Storage, new[] { "android.permission.READ_EXTERNAL_STORAGE", "android.permission.WRITE_EXTERNAL_STORAGE" } },
        };

        private static string[] NamesOf(Permission permission) =>
            AndroidNames.TryGetValue(permission, out var names) ? names : new string[0];

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
        {
            // As on Android: granted when the device holds every Android permission behind it, so a
            // permission the user has not been asked for yet reads as denied.
            bool granted = NamesOf(permission).All(name => Phone.CheckPermission(name) == AndroidPermission.Granted);
            return Task.FromResult(granted ? PermissionStatus.Granted : PermissionStatus.Denied);
        }

        /// <summary>
        /// Always false in this stub, whereas the plugin asks Android through
        /// ActivityCompat.ShouldShowRequestPermissionRationale on the current activity.
        /// </summary>
        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission) => Task.FromResult(false);

        public async Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            var results = new Dictionary<Permission, PermissionStatus>();
            var names = permissions.SelectMany(NamesOf).Distinct().ToArray();
            var activity = CrossCurrentActivity.Current.Activity;
            if (names.Length == 0 || activity == null)
            {
                // Nothing Android asks for is granted; without an activity nothing can be asked.
                foreach (var permission in permissions)
                {
                    results[permission] = NamesOf(permission).Length == 0 ? PermissionStatus.Granted : PermissionStatus.Unknown;
                }
                return results;
            }
            TaskCompletionSource<Dictionary<Permission, PermissionStatus>> request;
            lock (gate)
            {
                // Android answers one request at a time; a second one shares the pending answer.
                if (pending != null)
                {
                    request = pending;
                    names = null;
                }
                else
                {
                    request = pending = new TaskCompletionSource<Dictionary<Permission, PermissionStatus>>(TaskCreationOptions.RunContinuationsAsynchronously);
                    pendingPermissions = permissions;
                }
            }
            if (names != null)
            {
                activity.RequestPermissions(names, PermissionCode);
            }
            return await request.Task;
        }

        /// <summary>Called by the app's activity with Android's answer to RequestPermissions.</summary>
        public void OnRequestPermissionsResult(int requestCode, string[] permissions, AndroidPermission[] grantResults)
        {
            TaskCompletionSource<Dictionary<Permission, PermissionStatus>> request;
            Permission[] asked;
            lock (gate)
            {
                if (requestCode != PermissionCode || pending == null) return;
                request = pending;
                asked = pendingPermissions;
                pending = null;
            }
            var granted = new HashSet<string>();
            var answered = new HashSet<string>();
            for (int i = 0; i < permissions.Length && i < grantResults.Length; i++)
            {
                answered.Add(permissions[i]);
                if (grantResults[i] == AndroidPermission.Granted) granted.Add(permissions[i]);
            }
            var results = new Dictionary<Permission, PermissionStatus>();
            foreach (var permission in asked)
            {
                var names = NamesOf(permission);
                results[permission] = names.All(granted.Contains) ? PermissionStatus.Granted
                    : names.All(answered.Contains) ? PermissionStatus.Denied : PermissionStatus.Unknown;
            }
            request.TrySetResult(results);
        }

        /// <summary>Opens the app's page in the device's settings.</summary>
        public bool OpenAppSettings()
        {
            var context = Android.App.Application.Context;
            var intent = new Android.Content.Intent("android.settings.APPLICATION_DETAILS_SETTINGS",
                Android.Net.Uri.Parse("package:" + context.PackageName));
            intent.AddFlags(Android.Content.ActivityFlags.NewTask);
            context.StartActivity(intent);
            return true;
        }
    }
}
