using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Support.V4.Content;
using MiviLio.Services;
using Xamarin.Forms;

[assembly: Dependency(typeof(MiviLio.Droid.ShareImplementation))]

namespace MiviLio.Droid
{
    public class ShareImplementation : IShare
    {
        /// <summary>
        /// Writes the image to the app's cache under the given name, exposes it through the file
        /// provider of the authority and offers it in the system chooser.
        /// </summary>
        public async Task ShareImage(string subject, string message, string title, string contentType, string authority, string fileName, ImageSource imageSource)
        {
            var context = Android.App.Application.Context;
            var file = new Java.IO.File(context.CacheDir, fileName);

            using (var stream = await ((StreamImageSource)imageSource).Stream(CancellationToken.None))
            using (var fileStream = File.Create(file.AbsolutePath))
            {
                await stream.CopyToAsync(fileStream);
            }

            var uri = FileProvider.GetUriForFile(context, authority, file);

            var intent = new Intent(Intent.ActionSend);
            intent.SetType(contentType);
            intent.PutExtra(Intent.ExtraSubject, subject);
            intent.PutExtra(Intent.ExtraText, message);
            intent.PutExtra(Intent.ExtraStream, uri);
            intent.AddFlags(ActivityFlags.GrantReadUriPermission);

            // Started from the application context, so the chooser needs its own task.
            var chooser = Intent.CreateChooser(intent, title);
            chooser.AddFlags(ActivityFlags.NewTask);
            context.StartActivity(chooser);
        }
    }
}
