/*
 * Wraps Plugin.Permissions in two ways of asking for a runtime permission. Challenge checks the
 * permission, requests it if needed, and reports the outcome through one of three callbacks.
 * CheckPermissions returns the final status. When access stays refused, it asks through an alert
 * on the main page whether to open the app settings. The alert text comes from resource format
 * strings filled with the permission name.
 */
using MiviLio.Resx;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace MiviLio.Utilities
{
    public static class PermissionUtility
    {
        public static async Task Challenge(Permission permission, Action permissionGranted, Action permissionRequired, Action permissionDenied)
        {
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync(permission);
            if (status != PermissionStatus.Granted)
            {
                // The rationale callback runs before the request, not instead of it, and the
                // request still follows.
                if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(permission))
                {
                    permissionRequired.Invoke();

                }
                var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { permission });
                status = results[permission];
            }

            // An Unknown status invokes neither the granted nor the denied callback.
            if (status == PermissionStatus.Granted)
            {
                permissionGranted.Invoke();
            }
            else if (status != PermissionStatus.Unknown)
            {
                permissionDenied.Invoke();
            }

        }

        public static async Task<PermissionStatus> CheckPermissions(Permission permission)
        {
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync(permission);
            bool requestPermission = false;
            if (status == PermissionStatus.Denied)
            {
                // On iOS a denied permission is not requested again. The user is only offered the
                // settings page, and Denied is returned.
                if (Device.RuntimePlatform == "iOS")
                {
                    var answer = PermissionPrompt(permission);
                    if (answer != null && await answer)
                    {
                        CrossPermissions.Current.OpenAppSettings();
                    }
                    return status;
                }
                else
                {
                    requestPermission = true;
                }
            }
            // This is reached after Denied on other platforms, or for any status other than
            // Granted, such as Unknown.
            if (requestPermission || status != PermissionStatus.Granted)
            {
                var permissions = await CrossPermissions.Current.RequestPermissionsAsync(permission);
                // If the result lacks the permission, the status from the first check is returned
                // unchanged.
                if (!permissions.ContainsKey(permission)) return status;
                status = permissions[permission];
                if (permissions[permission] != PermissionStatus.Granted)
                {
                    status = permissions[permission];
                    var answer = PermissionPrompt(permission);
                    // The prompt task is null when there is no current application or main page,
                    // so no alert is awaited and settings stay closed.
                    if (answer != null && await answer)
                    {
                        CrossPermissions.Current.OpenAppSettings();
                    }
                    return status;
                }
            }

            return status;
        }

        private static Task<bool> PermissionPrompt(Permission permission)
        {
            var title = string.Format(AppResources.PermissionTitleFormat, permission);
            var text = string.Format(AppResources.PermissionQuestionFormat, permission);
            var okButtonText = AppResources.PermissionSettingsButton;
            var cancelButtonText = AppResources.PermissionLaterButton;
            // The task yields true when the settings button is chosen.
            return Application.Current?.MainPage?.DisplayAlert(title, text, okButtonText, cancelButtonText);
        }
    }
}
