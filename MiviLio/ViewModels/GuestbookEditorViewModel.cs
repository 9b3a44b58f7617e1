/*
 * Backs a modal form for writing a guestbook entry. It prefills the name, checks the name and
 * message, sends the entry tagged with the current language to the data service, and closes the
 * modal when the insert succeeds. Whether saving is allowed follows network connectivity through a
 * static connectivity event: the constructor subscribes to it, and only CloseWindow unsubscribes.
 * IsBusy and SaveEnabled are kept together so that a connectivity change during a save does not
 * turn the button back on. Cancel closes at once when the message is blank, and otherwise only
 * after the user confirms a prompt.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using MiviLio.Entities;
using MiviLio.Resx;
using MiviLio.Services;
using MiviLio.Utilities;
using MiviLio.Views;
using PeldaRen.Entities.Shared.Endpoint;
using Xamarin.Essentials;
using Xamarin.Forms;
using AnalyticsCommon = Microsoft.AppCenter.Analytics.Analytics;

namespace MiviLio.ViewModels
{
    public class GuestbookEditorViewModel : BaseViewModel
    {
        public string SaveText { get; set; }
        public string CancelText { get; set; }
        public string MessageText { get; set; }
        public string NameText { get; set; }
        public ICommand SaveCommand { get; set; }
        public ICommand CancelCommand { get; set; }

        private string _name;
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        private string _message;
        public string Message
        {
            get { return _message; }
            set { SetProperty(ref _message, value); }
        }

        private bool _saveEnabled;
        public bool SaveEnabled
        {
            get { return _saveEnabled; }
            set { SetProperty(ref _saveEnabled, value); }
        }

        public GuestbookEditorViewModel() : base()
        {
            Title = AppResources.WriteBratador;
            SaveText = AppResources.SaveText;
            CancelText = AppResources.CancelText;
            MessageText = AppResources.MessageText;
            NameText = AppResources.NameText;

            // A blank stored name falls back to the signed-in user's given name. That name is also
            // written back to settings, so later opens skip the authentication lookup.
            var prefredName = _settings.PrefredName;
            if (string.IsNullOrWhiteSpace(prefredName))
            {
                var authenticationService = DependencyService.Get<IAuthenticationService>();
                var user = authenticationService.GetUser();
                _settings.PrefredName = prefredName = user.GivenName;
            }

            Name = prefredName;
            SaveCommand = new Command(async () => await ExecuteSaveCommand());
            CancelCommand = new Command(async () => await ExecuteCancelCommand());
            // Save starts disabled when offline; the connectivity handler keeps it in step from
            // then on.
            SaveEnabled = WebServiceBase.IsConnected;
            if (!WebServiceBase.IsConnected)
            {
                _messageService.LongAlert(AppResources.InternetRequired);
            }
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
        }

        /// <summary>
        /// Field initialisers run before the constructor body, so both services are ready when the
        /// constructor reads settings and shows the offline alert.
        /// </summary>
        IMessageService _messageService = DependencyService.Get<IMessageService>();
        ISettings _settings = DependencyService.Get<ISettings>();

        private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // If the connection returns while a save is running, the button stays disabled; the
            // save's finally block turns it back on when the save ends.
            SaveEnabled = WebServiceBase.IsConnected && !IsBusy;
            if (!WebServiceBase.IsConnected)
            {
                _messageService.LongAlert(AppResources.InternetRequired);
            }
        }

        private async Task ExecuteSaveCommand()
        {
            // Ignores a second tap while an insert is still pending.
            if (IsBusy)
            {
                return;
            }

            SaveEnabled = false;
            IsBusy = true;

            try
            {
                if(string.IsNullOrWhiteSpace(Name))
                {
                    _messageService.LongAlert(AppResources.ProvideUsername);
                    return;
                }

                // Messages shorter than three characters are rejected: "ok" fails and "okay"
                // passes.
                if (string.IsNullOrWhiteSpace(Message) || Message.Length < 3)
                {
                    _messageService.LongAlert(AppResources.ProvideMessage);
                    return;
                }

                var entry = new GuestbookEntry { Message = Message, Name = Name };
                // The name is stored before sending, so it becomes the prefill for the next entry
                // even if the insert fails.
                _settings.PrefredName = Name;
                var contentEntry = new LanguageContent<GuestbookEntry>(_settings.Language, entry);
                AnalyticsCommon.TrackEvent("Guestbook Write", new System.Collections.Generic.Dictionary<string, string> { { "Name", Name } });

                var result = await DataService.InsertGuestbookEntry(contentEntry);
                // Only a positive result closes the form. Zero or less leaves it open with the
                // text kept and shows no alert.
                if (result > 0)
                {
                    _messageService.LongAlert(AppResources.EntrySavedWaitABit);
                    await CloseWindow();
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            finally
            {
                // Re-enabled on every exit, including the validation returns, so the user can
                // retry, unless the connection is lost.
                SaveEnabled = WebServiceBase.IsConnected;
                IsBusy = false;
            }
        }

        private async Task ExecuteCancelCommand()
        {
            if (string.IsNullOrWhiteSpace(Message))
            {
                await CloseWindow();
                return;
            }

            PageUtility.SendPrompt<GuestbookEditorViewModel>(
                this,
                new PromptData
                {
                    AcceptText = AppResources.Yes,
                    CancelText = AppResources.No,
                    Title = AppResources.AreYouSure,
                    Message = AppResources.CancelConfirm,
                    Callback = (bool confirm) => {
                        // Closing runs on a background task. If the user declines the prompt, the
                        // editor stays open with its text.
                        Task.Run(async () =>
                        {
                            if (confirm)
                            {
                                await CloseWindow();
                            }
                        });
                    }
                },
                nameof(PromptData));
        }

        private async Task CloseWindow()
        {
            // Unsubscribing here stops the static event from holding this view model. CloseWindow
            // is the only place that does this.
            Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
            await DependencyService.Get<INavigationService>().ModalPop();
        }
    }
}
