/*
 * Registers with Xamarin.Forms DependencyService an Android picker that opens a system chooser for
 * image or video content and hands the picked files back through a TaskCompletionSource stored on
 * the shared MainActivity instance. Each method puts a fresh source on MainActivity and returns
 * its task, so a newer call replaces any source an earlier call left pending.
 */
[assembly: Xamarin.Forms.Dependency(typeof(MiviLio.Droid.PicturePickerImplementation))]

namespace MiviLio.Droid
{
    #region Using Directives
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Android;
    using Android.App;
    using Android.Content;
    using MiviLio.Services;
    using MiviLio.Resx;
    using Plugin.Permissions;
    using Plugin.Permissions.Abstractions;
    using PeldaRen.Entities.Shared;
    #endregion
    public class PicturePickerImplementation : IPicturePicker
    {
        public Task<List<FileSharing>> GetImageStreamAsync(string displayText, ContentType contentType)
        {
            Intent imageIntent = new Intent();
            SetIntentType(contentType, imageIntent);
            imageIntent.SetAction(Intent.ActionGetContent);
            MainActivity.Instance.StartActivityForResult(
                Intent.CreateChooser(imageIntent, displayText), MainActivity.PickImageId);

            // Overwrites any earlier pending source, so a previous caller's task is no longer the
            // one stored on MainActivity.
            MainActivity.Instance.PickFileTaskCompletionSource = new TaskCompletionSource<List<FileSharing>>();
            return MainActivity.Instance.PickFileTaskCompletionSource.Task;
        }

        /// <summary>
        /// Content types other than Image or Video leave the intent's MIME type unset.
        /// </summary>
        private static void SetIntentType(ContentType contentType, Intent intent)
        {
            switch (contentType)
            {
                case ContentType.Image:
                    intent.SetType("image/*");
                    break;
                case ContentType.Video:
                    intent.SetType("video/*");
                    break;
            }
        }

        public async Task<List<FileSharing>> OpenGallery(string displayText, ContentType contentType)
        {
            // Created before any await, so the denied-permission and exception branches below can
            // complete it.
            MainActivity.Instance.PickFileTaskCompletionSource = new TaskCompletionSource<List<FileSharing>>();
            try
            {
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);

                if (status != PermissionStatus.Granted)
                {
                    // A toast explains why storage access is needed before the request is made
                    // again.
                    if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Storage))
                    {
                        Android.Widget.Toast.MakeText(MainActivity.Instance, AppResources.PermissionRequiredReason, Android.Widget.ToastLength.Long).Show();
                    }
              
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);
                    // The request result is keyed by permission; its status replaces the earlier
                    // one, so a grant given here falls through to the picker.
                    status = results[Permission.Storage];
                }


                if (status == PermissionStatus.Granted)
                {
                    Android.Widget.Toast.MakeText(MainActivity.Instance, displayText, Android.Widget.ToastLength.Long).Show();
                    
                    Intent intent = new Intent(Intent.ActionPick);
                    SetIntentType(contentType, intent);
                    // Lets the chooser return several items, which fits the List result.
                    intent.PutExtra(Intent.ExtraAllowMultiple, true);
                    // Replaces the ActionPick given to the constructor, so the intent is sent as
                    // ActionGetContent.
                    intent.SetAction(Intent.ActionGetContent);
                    MainActivity.Instance.StartActivityForResult(
                        Intent.CreateChooser(intent, displayText), MainActivity.OpenGalleryID);
                }
                else
                {
                    // Denied access completes the task with null rather than faulting it, so
                    // callers must handle null.
                    MainActivity.Instance.PickFileTaskCompletionSource.SetResult(null);
                }
            }
            catch (Exception)
            {
                // Any exception also yields null instead of being rethrown.
                MainActivity.Instance.PickFileTaskCompletionSource.SetResult(null);
            }
            // Completes when the activity result handler or a permission branch sets the result.
            return await MainActivity.Instance.PickFileTaskCompletionSource.Task;
        }
    }
}
