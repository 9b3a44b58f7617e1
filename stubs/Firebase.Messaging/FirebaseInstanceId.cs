// Stand-in for Firebase.Iid (FirebaseInstanceId, FirebaseInstanceIdService): the device's token.
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.StandIn;

namespace Firebase.Iid
{
    public class FirebaseInstanceId
    {
        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();

        /// <summary>Null until Firebase has issued the install's token.</summary>
        public string Token => Phone.FirebaseToken;
    }

    /// <summary>Hears of a new or refreshed token (the INSTANCE_ID_EVENT intent) off the main thread.</summary>
    public class FirebaseInstanceIdService : Service
    {
        public virtual void OnTokenRefresh()
        {
        }

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            if (intent?.Action == Phone.InstanceIdEvent)
            {
                Task.Run(() =>
                {
                    try { OnTokenRefresh(); }
                    catch (Exception exception) { Phone.ReportCrash(exception); }
                });
            }
            return StartCommandResult.NotSticky;
        }
    }
}
