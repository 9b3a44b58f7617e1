// Stand-in for Android's runtime permissions: dangerous permissions are granted when the user
// answers a request, unless the device is told the user denies them (Phone.DeniedPermissions
// holds the Android name or the permission group's name, such as "Storage").
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.PM;

namespace Android.StandIn
{
    public static partial class Phone
    {
        private const string Prefix = "android.permission.";

        private static readonly Dictionary<string, string[]> Groups = new Dictionary<string, string[]>
        {
            ["Calendar"] = new[] { "READ_CALENDAR", "WRITE_CALENDAR" },
            ["Camera"] = new[] { "CAMERA" },
            ["Contacts"] = new[] { "READ_CONTACTS", "WRITE_CONTACTS", "GET_ACCOUNTS" },
            ["Location"] = new[] { "ACCESS_FINE_LOCATION", "ACCESS_COARSE_LOCATION" },
            ["LocationAlways"] = new[] { "ACCESS_FINE_LOCATION", "ACCESS_COARSE_LOCATION" },
            ["LocationWhenInUse"] = new[] { "ACCESS_FINE_LOCATION", "ACCESS_COARSE_LOCATION" },
            ["Microphone"] = new[] { "RECORD_AUDIO" },
            ["Phone"] = new[] { "READ_PHONE_STATE", "CALL_PHONE" },
            ["Sensors"] = new[] { "BODY_SENSORS" },
            ["Sms"] = new[] { "SEND_SMS", "RECEIVE_SMS", "READ_SMS" },
            ["Storage"] = new[] { "READ_EXTERNAL_STORAGE", "WRITE_EXTERNAL_STORAGE" },
        };

        /// <summary>Dangerous permissions the user granted (this run).</summary>
        public static HashSet<string> GrantedPermissions { get; } = new HashSet<string>();

        private static readonly HashSet<string> RefusedPermissions = new HashSet<string>();

        private static string ShortName(string permission)
            => permission.StartsWith(Prefix) ? permission.Substring(Prefix.Length) : permission;

        private static bool IsDangerous(string permission)
            => Groups.Values.Any(names => names.Contains(ShortName(permission)));

        /// <summary>Whether the user denies the permission when asked.</summary>
        public static bool Denies(string permission)
        {
            var name = ShortName(permission);
            lock (DeniedPermissions)
            {
                return DeniedPermissions.Contains(permission) || DeniedPermissions.Contains(name) || DeniedPermissions.Contains(Prefix + name)
                    || Groups.Any(group => group.Value.Contains(name) && DeniedPermissions.Contains(group.Key));
            }
        }

        public static Permission CheckPermission(string permission)
        {
            // Every permission outside the table counts as granted, even one the manifest does not
            // declare, unlike Android, which denies undeclared permissions.
            if (!IsDangerous(permission)) return Permission.Granted;
            lock (GrantedPermissions)
            {
                return GrantedPermissions.Contains(Prefix + ShortName(permission)) && !Denies(permission) ? Permission.Granted : Permission.Denied;
            }
        }

        internal static bool ShouldShowRationale(string permission)
        {
            lock (RefusedPermissions) return RefusedPermissions.Contains(Prefix + ShortName(permission)) && CheckPermission(permission) != Permission.Granted;
        }

        /// <summary>The permission dialog: the user's answers reach OnRequestPermissionsResult on the main looper.</summary>
        internal static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            // No dialog appears: each answer comes at once from DeniedPermissions, and a
            // permission the manifest does not declare is granted too, where Android denies it
            // without asking.
            Main.Post(() =>
            {
                var results = new Permission[permissions.Length];
                for (int i = 0; i < permissions.Length; i++)
                {
                    var name = Prefix + ShortName(permissions[i]);
                    results[i] = Denies(permissions[i]) ? Permission.Denied : Permission.Granted;
                    Record("permission: " + name + (results[i] == Permission.Granted ? " granted" : " denied"));
                    lock (GrantedPermissions)
                    {
                        if (results[i] == Permission.Granted) GrantedPermissions.Add(name);
                        else GrantedPermissions.Remove(name);
                    }
                    lock (RefusedPermissions)
                    {
                        if (results[i] == Permission.Denied) RefusedPermissions.Add(name);
                    }
                }
                activity.OnRequestPermissionsResult(requestCode, permissions, results);
            });
        }
    }
}
