/*
 * Navigation contract keyed by MenuItemType. NavigateTo, PushTo and PushModalTo each have an
 * overload that also takes the view model for the target page. Pop and ModalPop close pages that
 * were pushed or pushed as modals. Initialize builds the root page from the login state, and
 * NavigateToPage opens a URL, optionally through the app authentication context.
 */
using MiviLio.Models;
using MiviLio.ViewModels;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace MiviLio.Services
{
    public interface INavigationService
    {
        Task NavigateTo(MenuItemType homeMenuItem);

        Task NavigateTo(MenuItemType homeMenuItem, BaseViewModel baseViewModel);

        Task NavigateToStart();

        Task PushModalTo(MenuItemType homeMenuItem);

        Task PushModalTo(MenuItemType homeMenuItem, BaseViewModel baseViewModel);

        Task PushTo(MenuItemType homeMenuItem);

        Task PushTo(MenuItemType homeMenuItem, BaseViewModel baseViewModel);

        Task Pop();

        Task ModalPop();

        /// <summary>
        /// Returns the first page to show, chosen by whether a user is logged in, with extra items
        /// passed along.
        /// </summary>
        Page Initialize(bool isLoggedIn, params object[] items);

        List<HomeMenuItem> GetHomeMenuItems();

        Task NavigateToPage(string pageUrl);

        Task NavigateToPage(string pageUrl, bool appAuthenticationContext);
    }
}
