/*
 * Drives the settings page. It covers image resizing on the device, the app language picked from
 * three fixed languages, a shortcut to the OS app settings, and a reset of all data after
 * confirmation. The property setters write straight through to the settings service. Changing the
 * selected language also switches the resource culture, clears language-related SQL data,
 * re-registers push tags and logs an event. IsBusy is true from construction until the load
 * command finishes, and the language list is empty until that load runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using MiviLio.Entities;
using MiviLio.Resx;
using MiviLio.Services;
using MiviLio.Utilities;
using PeldaRen.Entities.Shared;
using PeldaRen.Entities.Shared.Endpoint;
using Plugin.Permissions;
using Xamarin.Essentials;
using Xamarin.Forms;
using AnalyticsCommon = Microsoft.AppCenter.Analytics.Analytics;

namespace MiviLio.ViewModels
{

    public class SettingsViewModel : BaseViewModel
    {

        public string ResetAllText { get; set; }
        public string ProgramSettings { get; set; }

        public ICommand ResetCommand { get; }
        public ICommand SettingsCommand { get; }

        private List<Language> _languages = new List<Language>();
        public List<Language> Languages
        {
            get
            {
                return _languages;
            }
            set
            {
                SetProperty(ref _languages, value);
            }
        }

        private bool _resizeOnDevice = false;
        public bool ResizeOnDevice
        {
            get
            {
                return _resizeOnDevice;
            }
            set
            {
                SetProperty(ref _resizeOnDevice, value);
                // The null check lets the setter run before Settings is assigned; in that case the
                // value is only kept locally.
                if (Settings != null)
                {
                    Settings.ResizeImagesOnDevice = value;
                }
            }
        }

        private Language _selectedLanguage;
        public Language SelectedLanguage
        {
            get
            {
                return _selectedLanguage;
            }
            set
            {
                // The conditions short-circuit in order. A null value or missing Settings changes
                // nothing. SetProperty returns false when the same language is set again. The
                // language is only switched when it differs from the stored code.
                if (Settings != null && value != null &&
                    SetProperty(ref _selectedLanguage, value) &&
                    Settings.Language != value.Code)
                {
                    ChangeLanguage(value.Code);
                }
            }
        }

        SqlService _sqlService;

        private void ChangeLanguage(string languageCode)
        {
            // Settings and culture are updated before the cache is cleared and the tags changed,
            // so later reads use the new language. The clear is not awaited, so this method can
            // return before it finishes.
            Settings.Language = languageCode;
            AppResources.Culture = new CultureInfo(languageCode);
            _sqlService.ClearLanguageRelatedInformation().ConfigureAwait(true);
            // The push tags become General plus the new code, for example General and de after
            // switching to Deutsch.
            DependencyService.Get<ITagRegistrationService>().ChangeTags(new[] { "General", languageCode });
            AnalyticsCommon.TrackEvent("Language Change", new Dictionary<string, string> { { "New Language", languageCode } });
        }

        public ICommand LoadCommand { get; set; }
        public string ResizeOnDeviceText { get; set; }
        public string LanguageText { get; set; }

        public ISettings Settings { get; set; }

        public SettingsViewModel(IExceptionService exceptionService) : base(exceptionService)
        {
            IsBusy = true;
            Settings = DependencyService.Get<ISettings>();
            _sqlService = new SqlService();

            Title = AppResources.Settings;
            ResizeOnDeviceText = AppResources.ResizeOnDevice;
            LanguageText = AppResources.Language;
            ResetAllText = AppResources.ResetAll;
            ProgramSettings = AppResources.ProgramSettings;

            LoadCommand = new Command(() => ExecuteLoadCommand());
            ResetCommand = new Command(() => ExecuteResetCommand());
            SettingsCommand = new Command(() => ExecuteSettingsCommand());
        }

        private void ExecuteSettingsCommand()
        {
            CrossPermissions.Current.OpenAppSettings();
        }

        private void ExecuteLoadCommand()
        {
            try
            {
                ResizeOnDevice = Settings.ResizeImagesOnDevice;

                var english = new Language { Code = "en", Name = "English" };
                var germen = new Language { Code = "de", Name = "Deutsch" };
                var espanol = new Language { Code = "es", Name = "Español" };

                Languages = new List<Language> { english, germen, espanol };
                // A stored code that is not in the list, or no stored code, falls back to English.
                // Because the stored code then differs from "en", setting it also runs
                // ChangeLanguage and stores "en". A known code selects its entry without
                // triggering a change.
                var selectedLanguage = Languages.FirstOrDefault(lang => lang.Code == Settings.Language);
                if (selectedLanguage != null)
                {
                    SelectedLanguage = selectedLanguage;
                }
                else
                {
                    SelectedLanguage = english;
                }
            }
            catch (Exception e)
            {
                HandleException(e);
            }
            finally
            {
                // Clears the busy flag set in the constructor, even when loading fails.
                IsBusy = false;
            }
        }

        private void ExecuteResetCommand()
        {
            // Everything is reset only if the user accepts the prompt; declining does nothing.
            PageUtility.SendPrompt<SettingsViewModel>(
                this,
                new PromptData
                {
                    Title = AppResources.ResetAll,
                    Message = AppResources.ResetAllConfirmMessage,
                    AcceptText = AppResources.Yes,
                    CancelText = AppResources.No,
                    Callback = (bool confirm) => {
                        if (confirm)
                        {
                            AnalyticsCommon.TrackEvent("Reset All");
                            var maintenanceService = DependencyService.Get<IMaintenanceService>();
                            maintenanceService.ResetAll();
                        }
                    }
                }, "PromptData");

        }
    }

}
