// Stand-in for Android.Gms.Common: whether Google Play services are usable on the device
// (Phone.PlayServicesStatus, a ConnectionResult code).
using Android.Content;
using Android.StandIn;

namespace Android.Gms.Common
{
    public class ConnectionResult
    {
        public const int Success = 0;
        public const int ServiceMissing = 1;
        public const int ServiceVersionUpdateRequired = 2;
        public const int ServiceDisabled = 3;
        public const int ServiceInvalid = 9;
    }

    public class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        public int IsGooglePlayServicesAvailable(Context context) => Phone.PlayServicesStatus;

        public bool IsUserResolvableError(int errorCode)
            => errorCode == ConnectionResult.ServiceMissing || errorCode == ConnectionResult.ServiceVersionUpdateRequired
            || errorCode == ConnectionResult.ServiceDisabled || errorCode == ConnectionResult.ServiceInvalid;

        public string GetErrorString(int errorCode)
        {
            switch (errorCode)
            {
                case ConnectionResult.Success: return "SUCCESS";
                case ConnectionResult.ServiceMissing: return "SERVICE_MISSING";
                case ConnectionResult.ServiceVersionUpdateRequired: return "SERVICE_VERSION_UPDATE_REQUIRED";
                case ConnectionResult.ServiceDisabled: return "SERVICE_DISABLED";
                case ConnectionResult.ServiceInvalid: return "SERVICE_INVALID";
                // Codes not listed above give UNKNOWN_ERROR_CODE(n) here, whereas the Play
                // services library names its other codes too, such as SIGN_IN_REQUIRED.
                default: return "UNKNOWN_ERROR_CODE(" + errorCode + ")";
            }
        }
    }
}
