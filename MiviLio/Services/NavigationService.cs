/*
 * Builds and switches the app's pages inside a MainPage shell registered with the
 * DependencyService. Initialize must run first: it picks a start page from the login state and
 * launch items, builds its view model and page, and stores the MainPage that every later push,
 * pop, modal and detail call goes through. Detail navigation maps a MenuItemType to a ContentPage
 * and reuses pages from a per-id cache unless a view model is passed, while pushed and modal pages
 * are built fresh each time. It also supplies the home menu items for the current authentication
 * state and opens external URLs, optionally with a sign-on ticket appended.
 */
using MiviLio.Models;
using MiviLio.Resx;
using MiviLio.ViewModels;
using MiviLio.Views;
using PeldaRen.Entities.Shared;
using PeldaRen.Entities.Shared.Endpoint;
using PeldaRen.Utilities.Shared;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(MiviLio.Services.NavigationService))]

namespace MiviLio.Services
{
    public class NavigationService : INavigationService
    {
        /// <summary>
        /// Set only by Initialize; the navigation methods dereference it, so they need Initialize
        /// to have run.
        /// </summary>
        MainPage _mainPage;
        readonly MenuItemType _start;
        //A cache to hold created pages for PageXYZ
        readonly Dictionary<int, ContentPage> _cachedMenuPages = new Dictionary<int, ContentPage>();

        public Page Initialize(bool isLoggedIn, params object[] items)
        {
            var firstPage = GetStartMenuItem(isLoggedIn, items);
            var viewModel = GetViewModel(firstPage, items);
            var page = GetContentPage(firstPage, viewModel);
            _mainPage = new MainPage(firstPage, page);
            return _mainPage;
        }

        /// <summary>
        /// View model for the first page; Activities shows notifications from the last 14 days,
        /// Notifications those that a push's "n" names, and other start pages get null.
        /// </summary>
        private BaseViewModel GetViewModel(MenuItemType startMenuItemType, object[] items)
        {
            switch (startMenuItemType)
            {
                case MenuItemType.Browse:
                case MenuItemType.Galleries:
                case MenuItemType.Guestbook:
                case MenuItemType.ShareFiles:
                    // Needs items[0] to exist; for ShareFiles GetStartMenuItem has already
                    // confirmed it is a non-empty List<FileSharing>, while for the other three
                    // cases whatever sits there is passed through.
                    return new FileSharingViewModel(items[0]);
                case MenuItemType.Activities:
                    return new NotificationViewModel(DateTime.Now.AddDays(-Constants.Activities.SinceDays));
                case MenuItemType.Notifications:
                    // The cast needs items[1] to be an IDictionary<string, string>, which
                    // GetStartMenuItem checks before it chooses Notifications.
                    return new NotificationViewModel((IDictionary<string, string>)items[1]);
                default:
                    return null;
            }
        }

        public async Task NavigateToStart()
        {
            await NavigateTo(_start);
        }

        public async Task NavigateTo(MenuItemType homeMenuItem, BaseViewModel baseViewModel)
        {
            await NavigateTo((int)homeMenuItem, baseViewModel);
        }

        public async Task NavigateTo(MenuItemType homeMenuItem)
        {
            await NavigateTo(homeMenuItem, null);
        }

        public async Task PushModalTo(MenuItemType homeMenuItem)
        {
            await PushModalTo(homeMenuItem, null);
        }

        /// <summary>
        /// Modal and pushed pages bypass the cache, so each call builds a new page.
        /// </summary>
        public async Task PushModalTo(MenuItemType homeMenuItem, BaseViewModel baseViewModel)
        {
            await _mainPage.Navigation.PushModalAsync(GetContentPage(homeMenuItem, baseViewModel));
        }

        public async Task PushTo(MenuItemType homeMenuItem)
        {
            await PushTo(homeMenuItem, null);
        }

        public async Task PushTo(MenuItemType homeMenuItem, BaseViewModel baseViewModel)
        {
            await _mainPage.PushAsync(GetContentPage(homeMenuItem, baseViewModel));
        }
        public async Task Pop()
        {
            await _mainPage.Navigation.PopAsync();
        }

        public async Task ModalPop()
        {
            await _mainPage.Navigation.PopModalAsync();
        }

        /// <summary>
        /// Signed-out users always start on SignInRequired; a non-empty List&lt;FileSharing&gt; as
        /// the first item opens ShareFiles, a push's "n" in the second opens Notifications, otherwise
        /// _start.
        /// </summary>
        internal MenuItemType GetStartMenuItem(bool isLoggedIn, object[] items)
        {
            if (!isLoggedIn)
            {
                return MenuItemType.SignInRequired;
            }

            // Check if the single/multiple Shared file was selected
            if (items != null && items.Length > 0)
            {
                // An empty list falls through to the push check, and when items[0] is not a list
                // at all the push in items[1] can still select Notifications.
                if (items[0] is List<FileSharing> fileShares && fileShares.Count > 0)
                {
                    return MenuItemType.ShareFiles;
                }

                // A push's notification IDs (key "n") open the Notifications page.
                if (items.Length > 1 && items[1] is IDictionary<string, string> push && push.ContainsKey("n"))
                {
                    return MenuItemType.Notifications;
                }
            }
            return _start;
        }

        async Task NavigateTo(int id, BaseViewModel viewModel = null)
        {
            switch ((MenuItemType)id)
            {
                case MenuItemType.Activities:
                    // Supplying a default view model here also makes HandlePageCache skip the
                    // cache for Activities, so the page is rebuilt on each visit with a fresh
                    // window counted back from now by Constants.Activities.SinceDays.
                    if (viewModel == null)
                    {
                        viewModel = new NotificationViewModel(DateTime.Now.AddDays(-Constants.Activities.SinceDays));
                    }
                    break;
                case MenuItemType.LogOut:
                    // Signs out and rebuilds the menu before the page lookup, so the LogOut id
                    // then shows a SignInRequiredPage, which is cached under the LogOut id after
                    // its first use.
                    await DependencyService.Get<IAuthenticationService>().SignOut();
                    MenuPage.Instance.SetupNavigation();
                    break;
            }
            ContentPage newPage = HandlePageCache(id, viewModel);

            // Skips ids that GetContentPage does not map (null) and avoids re-setting the page
            // that is already the detail, which happens when a cached page is selected again.
            if (newPage != null && _mainPage.Detail != newPage)
            {
                await _mainPage.SetDetailPage(newPage);
            }
        }

        bool IsCached(int menuItemTypeID)
        {
            return _cachedMenuPages.ContainsKey(menuItemTypeID);
        }

        ContentPage HandlePageCache(int id, BaseViewModel viewModel)
        {
            // A caller's view model must reach a page built for it, since a cached page would keep
            // its old one; such pages are not stored either.
            if (viewModel != null)
            {
                //Important we don't use cache if passing a BaseViewModel. 
                return GetContentPage((MenuItemType)id, viewModel);
            }

            // Unmapped ids store null, so later calls return null without calling GetContentPage
            // again; cached pages keep their state between visits.
            if (!IsCached(id))
            {
                ContentPage page = GetContentPage((MenuItemType)id, viewModel);
                _cachedMenuPages.Add(id, page);
            }

            return _cachedMenuPages[id];
        }

        /// <summary>
        /// Pages taking a view model receive it through an as-cast, so a model of the wrong type or
        /// none arrives as null; SignInRequired and LogOut share SignInRequiredPage, and unlisted
        /// types give null.
        /// </summary>
        ContentPage GetContentPage(MenuItemType menuItemType, BaseViewModel model)
        {
            switch (menuItemType)
            {
                case MenuItemType.Activities:
                    return new NotificationPage(model as NotificationViewModel);
                case MenuItemType.Browse:
                    return new ItemsPage();
                case MenuItemType.Galleries:
                    return new GalleryBrowsePage();
                case MenuItemType.TextNotification:
                    return new TextNotificationPage();
                case MenuItemType.Guestbook:
                    return new GuestbookPage();
                case MenuItemType.GuestbookEditor:
                    return new GuestbookEditorPage(model as GuestbookEditorViewModel);
                case MenuItemType.Timeline:
                    return new TimelinePage();
                case MenuItemType.ShareFiles:
                    return new FileSharingPage(model as FileSharingViewModel);
                case MenuItemType.Settings:
                    return new SettingsPage();
                case MenuItemType.SignInRequired:
                case MenuItemType.LogOut:
                    return new SignInRequiredPage();
                case MenuItemType.Notifications:
                    return new NotificationPage(model as NotificationViewModel);
                case MenuItemType.About:
                    return new AboutPage();
                case MenuItemType.Image:
                    return new ImagePage(model as ImageViewModel);
                case MenuItemType.Video:
                    return new VideoPage(model as VideoViewModel);
                case MenuItemType.Licenses:
                    return new LicensesPage();
                default:
                    return null;
            }
        }

        public List<HomeMenuItem> GetHomeMenuItems()
        {
            // Signed-in users get eight entries ending in LogOut; everyone else gets only
            // SignInRequired and About.
            if (DependencyService.Get<IAuthenticationService>().IsAuthenticated)
            {
                return new List<HomeMenuItem> {
                    new HomeMenuItem {Id = MenuItemType.Activities, Title = AppResources.Activities },
                    new HomeMenuItem { Id = MenuItemType.Galleries, Title = AppResources.Galleries },
                    new HomeMenuItem { Id = MenuItemType.Timeline, Title = AppResources.Timeline },
                    new HomeMenuItem { Id = MenuItemType.TextNotification, Title = AppResources.Messages },
                    new HomeMenuItem { Id = MenuItemType.Guestbook, Title = AppResources.Guestbook },
                    new HomeMenuItem { Id = MenuItemType.Settings, Title = AppResources.Settings },
                    new HomeMenuItem { Id = MenuItemType.About, Title = AppResources.About },
                    new HomeMenuItem { Id = MenuItemType.LogOut, Title = AppResources.Logout },
                };
            }
            return new List<HomeMenuItem> {
                new HomeMenuItem { Id = MenuItemType.SignInRequired, Title = AppResources.SiginIn},
                new HomeMenuItem { Id = MenuItemType.About, Title = AppResources.About}
            };
        }

        public async Task NavigateToPage(string pageUrl)
        {
            await NavigateToPage(pageUrl, false);
        }

        public async Task NavigateToPage(string pageUrl, bool appAuthenticationContext)
        {
            // The ticket is concatenated as is, so pageUrl must already end exactly where the
            // ticket belongs.
            if (appAuthenticationContext)
            {
                var ticket = await DependencyService.Get<IService>().GetSingleSignOnTicket();
                pageUrl += ticket;
            }

            // new Uri throws UriFormatException for a relative or malformed URL; Device.OpenUri
            // hands the address to the platform to open.
            Device.OpenUri(new Uri(pageUrl));
        }
    }
}
