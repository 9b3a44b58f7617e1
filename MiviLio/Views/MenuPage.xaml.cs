/*
 * Fills the side menu with the navigation service's items, highlights the entry for the root
 * page's start-up screen, and navigates to an item's Id when it is selected. The first non-null
 * selection is taken to be that programmatic highlight, so it only sets a flag and does not
 * navigate.
 */
using MiviLio.Models;
using MiviLio.Services;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiviLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuPage : ContentPage
    {
        private IKeyboardService _keyboardService = DependencyService.Get<IKeyboardService>();
        /// <summary>
        /// Stays false until the first non-null selection arrives; after that, every selection
        /// navigates.
        /// </summary>
        private bool _navigationItemSet;
        private List<HomeMenuItem> _menuItems;
        public MenuPage()
        {
            InitializeComponent();

            ListViewMenu.ItemSelected += async (sender, e) =>
            {
                if (e.SelectedItem == null)
                {
                    return; 
                }

                if (_navigationItemSet == false)
                {
                    _navigationItemSet = true;
                    return;
                }

                var nav = DependencyService.Get<INavigationService>();
                await nav.NavigateTo(((HomeMenuItem)e.SelectedItem).Id);

            };

            SetupNavigation();
        }
        public HomeMenuItem SelectedItem { get; set; }
        MainPage RootPage { get => Application.Current.MainPage as MainPage; }
        public static MenuPage Instance
        {
            get => ((Application.Current.MainPage as MainPage).Master as MenuPage);
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Highlighting is retried here because RootPage may still be null while the
            // constructor runs, leaving nothing selected.
            if (_navigationItemSet == false)
            {
                UpdateSelectedItem();
            }

            _keyboardService?.SetPan();
        }
        public int GetIndexForMenuItem(MenuItemType menuItemType)
        {
            // Stays -1 when no item has that Id; with duplicate Ids the first match wins.
            int startIndex = -1;
            for (int i = 0; i < _menuItems.Count; i++)
            {
                if (_menuItems[i].Id == menuItemType)
                {
                    startIndex = i;
                    break;
                }
            }

            return startIndex;
        }

        public void UpdateSelectedItem()
        {
            if (RootPage != null)
            {
                var startIndex = GetIndexForMenuItem(RootPage.StartUpScreen);
                UpdateSelectedItem(startIndex);
            }
        }

        public void UpdateSelectedItem(int startIndex)
        {
            // An index of -1 leaves the current selection unchanged, so no ItemSelected event
            // fires.
            if (startIndex != -1)
            {
                ListViewMenu.SelectedItem = _menuItems[startIndex];
            }
        }

        internal void SetupNavigation()
        {
            var nav = DependencyService.Get<INavigationService>();
            // One list backs both the rows and the index lookups, so an index from
            // GetIndexForMenuItem points at the matching row.
            ListViewMenu.ItemsSource = _menuItems = nav.GetHomeMenuItems();

            UpdateSelectedItem();
        }
    }
}
