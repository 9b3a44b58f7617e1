/*
 * Startup work is queued as named actions, platform-supplied steps first and then shared ones. The
 * queue runs in order when the splash page calls the callback it is given. The shared steps fill
 * in a missing file-sharing list and hook a first-chance exception alert. They then set the
 * culture, route image loading through an authenticated HTTP client, and replace the splash page
 * with the navigation root. A push-notification launch is then recorded. The splash page is shown
 * first, and HandleStartUp later swaps in the real main page.
 */
using MiviLio.Services;
using MiviLio.Utilities;
using PeldaRen.Entities.Shared;
using PeldaRen.Entities.Shared.Endpoint;
using Microsoft.AppCenter.Analytics;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading;
using FFImageLoading.Config;

namespace MiviLio
{
    public partial class App : Application
    {
        /// <summary>
        /// ProcessWorkload runs these steps in insertion order; workname is carried along but not
        /// read there.
        /// </summary>
        private List<(Action action, string workname)> _bootStrap = new List<(Action, string)>();

        public App(IDictionary<string, string> pushInformation, List<FileSharing> fileSharings, List<(Action action, string workname)> plattformLoads)
        {
            if (plattformLoads.Any()) _bootStrap.AddRange(plattformLoads);

            // The lambda reassigns the captured fileSharings parameter, and the HandleStartUp
            // lambda shares that same variable, so it sees the non-null list.
            _bootStrap.Add((() =>
            {
                if (fileSharings == null)
                {
                    fileSharings = new List<FileSharing>();
                }
            }, "Init Filesharings"));

            _bootStrap.Add((() =>
            {                
                AppDomain.CurrentDomain.FirstChanceException += new EventHandler<System.Runtime.ExceptionServices.FirstChanceExceptionEventArgs>(CurrentDomain_FirstChanceException);
            }, "Exception Handling"));

            _bootStrap.Add((SetLanguage, "SetLanguage"));
            _bootStrap.Add((ApplyImageRequestHeaders, "ApplyImageRequestHeaders"));
            _bootStrap.Add((() => HandleStartUp(fileSharings, pushInformation), "Init Filesharings"));
            _bootStrap.Add((() => HandlePushInformation(pushInformation), "Init PushInfo"));

            InitializeComponent();

            // None of the queued steps run in the constructor; they run only when the splash page
            // invokes ProcessWorkload.
            MainPage = new Views.SplashPage(ProcessWorkload);
        }

        private void HandleStartUp(List<FileSharing> fileSharings, IDictionary<string, string> pushInformation)
        {
            var authService = DependencyService.Get<IAuthenticationService>();
            var navService = DependencyService.Get<INavigationService>();
            bool isLogedIn = authService.IsAuthenticated;
            // The change-tracking fetch runs only for an authenticated user, and any exception is
            // swallowed so startup continues offline.
            if (isLogedIn)
            {
                try
                {
                    DependencyService.Get<IService>().GetChangeTrackingList();
                }
                catch
                {
                    //logon error or not authorized or other error... starting offline
                }
            }
            // The navigation service builds the real root page from the login state, file sharings
            // and push data, replacing the splash page.
            MainPage = navService.Initialize(isLogedIn, fileSharings, pushInformation);
        }

        private void ProcessWorkload()
        {
            // Steps run one after another with no catch, so an exception in one skips every later
            // step.
            foreach (var item in _bootStrap)
            {
                item.action();
            }
        }

        private void SetLanguage()
        {
            var deviceSetting = DependencyService.Get<ISettings>();
            var language = deviceSetting.Language;
            System.Globalization.CultureInfo culture;
            // NotSetLanguage marks that no language was chosen; the thread culture is then used
            // and its two-letter code stored, e.g. de-DE stores "de".
            if (deviceSetting.NotSetLanguage.Equals(language))
            {
                culture = LanguageUtility.GetThreadCultureInfo();
                deviceSetting.Language = culture.TwoLetterISOLanguageName;
            }
            else
            {
                // Otherwise the stored string is taken as a culture name.
                culture = new System.Globalization.CultureInfo(language);
            }
                
            DependencyService.Get<ILocalize>().SetLocale(culture);

            Resx.AppResources.Culture = culture; // use your locale

            var tagRegistrationService = DependencyService.Get<ITagRegistrationService>();
            // Tags become "General" plus the language code, e.g. {"General", "de"}.
            tagRegistrationService.ChangeTags(new string[] { "General", culture.TwoLetterISOLanguageName});
        }

        /// <summary>
        /// First-chance events fire when an exception is thrown, before any catch runs, so
        /// exceptions that are handled also reach this alert. They fire on the throwing thread, so
        /// the alert is shown from the main thread, where a UI call does not throw again.
        /// </summary>
        private void CurrentDomain_FirstChanceException(object sender, System.Runtime.ExceptionServices.FirstChanceExceptionEventArgs e)
        {
            Device.BeginInvokeOnMainThread(() => MainPage.DisplayAlert(Resx.AppResources.Error, e.Exception.ToString(), Resx.AppResources.Okay));
        }

        private static void ApplyImageRequestHeaders()
        {
            // All image downloads by the image service go through an HttpClient built on
            // AuthenticatedHttpImageClientHandler.
            ImageService.Instance.Initialize(new Configuration()
            {
                HttpClient = new System.Net.Http.HttpClient(new Utilities.AuthenticatedHttpImageClientHandler()),
            });
        }

        private void HandlePushInformation(IDictionary<string, string> customData)
        {
            // Only launches that carry push data are tracked; null or empty data returns early.
            if (customData == null || !customData.Any())
                return;

            // TrackEvent
            Analytics.TrackEvent("Push Notification AppStart");
        }
        
        /// <summary>
        /// The lifecycle overrides are empty, so start, sleep and resume add no app-level
        /// behaviour.
        /// </summary>
        protected override void OnStart ()
		{
		}

		protected override void OnSleep ()
		{
		}

		protected override void OnResume ()
		{
		}
	}
}
