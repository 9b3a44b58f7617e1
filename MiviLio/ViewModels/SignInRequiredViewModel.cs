/*
 * Runs the sign-in page. It checks that an application password was entered and passes it to the
 * authentication service together with success and error callbacks. The sign-in button stays
 * enabled only while the device is online and no sign-in is running. A static connectivity event
 * is subscribed in the constructor and again on each page load, and dropped after a successful
 * sign-in. On success the user's email becomes the App Center user ID and the caller's handler
 * runs; on failure an error prompt and an alert are shown and the button is turned back on.
 */
using System;
using System.Windows.Input;
using MiviLio.Entities;
using MiviLio.Resx;
using MiviLio.Services;
using MiviLio.Utilities;
using PeldaRen.Entities.Shared.Endpoint;
using Xamarin.Essentials;
using Xamarin.Forms;
using AnalyticsCommon = Microsoft.AppCenter.Analytics.Analytics;

namespace MiviLio.ViewModels
{

    public class SignInRequiredViewModel : BaseViewModel
    {
        public string LoginWithGoogle { get; set; }
        public string ApplicationPassword { get; set; }
        public string SignInRequiredDescription { get; set; }
        public string ApplicationName { get; set; }
        public string ApplicationVersion { get; set; }

        private bool _signInEnabled;
        public bool SignInEnabled
        {
            get { return _signInEnabled; }
            set { SetProperty(ref _signInEnabled, value); }
        }

        private string _password;
        public string Password
        {
            get { return _password; }
            set { SetProperty(ref _password, value); }
        }

        public ICommand LoginCommand { get; set; }
        public ICommand LoadCommand { get; set; }

        /// <summary>
        /// Invoked after a successful login so the caller can move past this page.
        /// </summary>
        public Action SignedInHandler { get; set; }

        public SignInRequiredViewModel(IExceptionService exceptionService, Action signedInHandler) : base(exceptionService)
        {
            IAppVersion _appVersion = DependencyService.Get<IAppVersion>();
            Title = AppResources.SignInRequired;
            LoginWithGoogle = AppResources.LoginWithGoogle;
            ApplicationPassword = AppResources.ApplicationPassword;
            SignInRequiredDescription = AppResources.SignInRequiredDescription;
            ApplicationName = AppResources.ApplicationName;
            ApplicationVersion = _appVersion.GetVersion();
            // Sign-in is only possible online; the connectivity handler updates this until a
            // sign-in succeeds, and again from the next load of the page.
            SignInEnabled = WebServiceBase.IsConnected;
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
            SignedInHandler = signedInHandler;
            LoginCommand = new Command(ExecuteLoginCommand);
            LoadCommand = new Command(ExecuteLoadCommand);
        }

        private void ExecuteLoginCommand()
        {
            try
            {
                // A blank password shows an alert without changing IsBusy or the button.
                if (string.IsNullOrWhiteSpace(Password))
                {
                    DependencyService.Get<IMessageService>().ShortAlert(AppResources.ApplicationPasswordMissing);
                    return;
                }

                IsBusy = true;
                SignInEnabled = false;
                // The success and error callbacks both clear IsBusy and reset SignInEnabled. An
                // exception thrown by this call itself goes to HandleException instead.
                DependencyService.Get<IAuthenticationService>().Login(Password, SuccessLogin, ErrorLogin);
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }

        private void ExecuteLoadCommand()
        {
            // Removing the handler before adding it keeps a single subscription when the page
            // loads again. It also restores the subscription after a successful sign-in removed
            // it.
            Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
            SignInEnabled = WebServiceBase.IsConnected && !IsBusy;
            ConnectionMessage();
        }

        private static void ConnectionMessage()
        {
            if (!WebServiceBase.IsConnected)
            {
                DependencyService.Get<IMessageService>().ShortAlert(AppResources.ConnectionLost);
            }
        }

        /// <summary>
        /// Each connectivity change re-evaluates the button, and the alert is shown only when
        /// offline.
        /// </summary>
        private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            SignInEnabled = WebServiceBase.IsConnected && !IsBusy;
            ConnectionMessage();
        }

        private void SuccessLogin(User user)
        {
            // The page is left, so the static event no longer keeps this view model.
            Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;

            Microsoft.AppCenter.AppCenter.SetUserId(user.Email);
            AnalyticsCommon.TrackEvent("Login Success",
                new System.Collections.Generic.Dictionary<string, string>
                {
                    { "User", user.Email },
                    { "Success", "true" }
                });

            // The handler runs before IsBusy is cleared, so the button stays disabled while it
            // runs.
            SignedInHandler?.Invoke();
            IsBusy = false;
            SignInEnabled = WebServiceBase.IsConnected;
        }

        private void ErrorLogin(string message, Exception exception)
        {
            PageUtility.SendPrompt<SignInRequiredViewModel>(
                this,
                new PromptData
                {
                    Title = AppResources.Error,
                    Message = message,
                    CancelText = AppResources.Okay
                },
                nameof(PromptData));

            // Busy is cleared right after the prompt is sent, so the user can retry as soon as the
            // device is online.
            IsBusy = false;
            SignInEnabled = WebServiceBase.IsConnected;

            DependencyService.Get<IMessageService>().ShortAlert(AppResources.SignInNotSignedIn);
            // Logs the failure message exactly as the authentication service gave it.
            AnalyticsCommon.TrackEvent("Login Failure",
                new System.Collections.Generic.Dictionary<string, string>
                {
                    { "Message", message }
                });
        }
    }
}
