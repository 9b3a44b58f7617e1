/*
 * Fills a list of notification objects from one of two sources: IDs delivered with a push, read
 * from key "n" of the custom data, or all notifications since a date. Push IDs take precedence
 * when present; with neither source the list stays empty. Fetched contents are converted to local
 * objects, any that convert to null are dropped, and the header text is updated with the resulting
 * count. Both public constructors chain to the private one, which sets the default header.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MiviLio.Entities;
using MiviLio.Resx;
using MiviLio.Services;
using MiviLio.Utilities;
using PeldaRen.Entities.Shared.Endpoint;
using Xamarin.Forms;
using AnalyticsCommon = Microsoft.AppCenter.Analytics.Analytics;

namespace MiviLio.ViewModels
{
    public class NotificationViewModel : BaseListViewModel<object>
    {
        public IDictionary<string, string> CustomData { get; set; }
        public DateTime? SinceDate { get; set; }

        private string _headerText;
        public string HeaderText
        {
            get { return _headerText; }
            set { SetProperty(ref _headerText, value); }
        }

        private NotificationViewModel() : base()
        {
            HeaderText = AppResources.Notifications;
        }

        /// <summary>
        /// Used when the page is opened from a push; LoadItems reads the notification IDs from this
        /// data.
        /// </summary>
        public NotificationViewModel(IDictionary<string, string> customData) : this()
        {
            Title = AppResources.Notifications;
            CustomData = customData;
        }

        /// <summary>
        /// Used for the activities view. SinceDate is only read when no push IDs are present.
        /// </summary>
        public NotificationViewModel(DateTime sinceDate) : this()
        {
            Title = AppResources.Activities;
            SinceDate = sinceDate;
        }

        public override async Task LoadItems()
        {
            // The list is cleared first, so an offline push or an empty result leaves it empty
            // rather than showing stale items.
            Items.Clear();

            string notificaitonIDsByPush = GetNotificaitonIDsFromPushContext();
            if (!string.IsNullOrEmpty(notificaitonIDsByPush))
            {
                await HandleNotificationsByPush(notificaitonIDsByPush);
            }
            else if (SinceDate != null)
            {
                await HandleActivities(SinceDate.Value);
            }

            AnalyticsCommon.TrackEvent("Activities View");
        }

        private async Task HandleActivities(DateTime sinceDate)
        {
            var _settings = DependencyService.Get<ISettings>();
            var notificationContents = await DataService.GetNotificationContentsByDate(sinceDate, _settings.Language);
            HandleNotifications(notificationContents);
        }

        private async Task HandleNotificationsByPush(string notificaitonIDsByPush)
        {
            // When offline, the IDs are not fetched and an error prompt is shown instead, so the
            // list stays empty.
            if (WebServiceBase.IsConnected)
            {
                var _settings = DependencyService.Get<ISettings>();
                var notificationContents = await DataService.GetNotificationContentsByIDs(notificaitonIDsByPush, _settings.Language);
                HandleNotifications(notificationContents);
            }
            else
            {
                PageUtility.SendPrompt<NotificationViewModel>(
                    this,
                    new PromptData
                    {
                        Title = AppResources.Error,
                        Message = AppResources.ConnectionLost,
                        CancelText = AppResources.Okay
                    },
                    nameof(PromptData));
            }
        }
        private void HandleNotifications(List<NotificationContent> notificationContents)
        {
            // An empty result, or one whose first element is null, returns early and leaves the
            // header unchanged.
            if (notificationContents == null
                || notificationContents.Count == 0
                || (notificationContents.Count > 0 && notificationContents[0] == null)
                )
            {
                return;
            }

            ConvertNotifications(notificationContents);

            // The count is taken after conversion, so dropped contents are not counted. For
            // example, three contents with one null conversion give a header formatted with 2.
            if (Items.Count == 1)
            {
                HeaderText = AppResources.OneNotificationsHeader;
            }
            else
            {
                HeaderText = string.Format(AppResources.NotificationsHeaderFormat, Items.Count);
            }
        }

        private void ConvertNotifications(List<NotificationContent> notificationContents)
        {
            Items.Clear();

            foreach (var content in notificationContents)
            {
                var localObject = content.ToLocalObject();
                if (localObject != null)
                {
                    Items.Add(localObject);
                }
            }
        }

        private string GetNotificaitonIDsFromPushContext()
        {
            // If the data, its keys or the "n" key is missing, this returns an empty string, which
            // LoadItems treats as having no push source.
            if (CustomData != null &&
                CustomData.Keys != null &&
                CustomData.Keys.Contains("n")
                )
            {
                return CustomData["n"];
            }

            return string.Empty;
        }
    }
}
