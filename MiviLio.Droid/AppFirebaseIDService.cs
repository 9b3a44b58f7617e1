/*
 * Keeps the device's Firebase instance token registered with an Azure notification hub under a set
 * of tags. Android calls OnTokenRefresh when the token changes, and that registers it under the
 * single tag General. Shared code reaches ChangeTags through the Xamarin.Forms dependency service
 * to register the current token under other tags, and both paths end in the same background
 * registration.
 */
using System.Threading.Tasks;
using Android.App;
using Firebase.Iid;
using MiviLio.Services;
using WindowsAzure.Messaging;

[assembly: Xamarin.Forms.Dependency(typeof(MiviLio.Droid.AppFirebaseIDService))]

namespace MiviLio.Droid
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class AppFirebaseIDService : FirebaseInstanceIdService, ITagRegistrationService
    {
        private string GetToken()
            => FirebaseInstanceId.Instance.Token;

        public void ChangeTags(string[] tags)
            => SendRegistrationToServer(GetToken(), tags);

        public override void OnTokenRefresh()
            => SendRegistrationToServer(GetToken(), new[] { "General" });

        private void SendRegistrationToServer(string token, string[] tags)
        {
            // The hub call runs on a thread-pool task, so neither the token callback nor the
            // caller waits for the network.
            Task.Run(() =>
            {
                var hubName = "MiviLio";
                var connectionString = "Endpoint=sb://notifications.example/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=YOUR_SHARED_ACCESS_KEY";
                var hub = new NotificationHub(hubName, connectionString, Application.Context);

                hub.Register(token, tags);
            }).ConfigureAwait(true);
        }
    }
}
