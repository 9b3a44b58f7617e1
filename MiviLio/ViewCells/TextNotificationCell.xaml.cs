/*
 * Shows a text notification's title, body, timestamp and link in a list row, and gives admin users
 * an Edit context action that opens the notification's edit page by its ID. Both the display and
 * the action read the BindingContext and do nothing unless it is a TextNotification.
 */
using PeldaRen.Entities.Shared.Endpoint;
using PeldaRen.Utilities.Shared;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MiviLio.Utilities;
using MiviLio.Resx;
using MiviLio.Services;

namespace MiviLio.ViewCells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TextNotificationCell : ViewCell
    {
        public TextNotificationCell()
        {
            InitializeComponent();

            // The role is checked only at construction, so the Edit action is added once per cell.
            if (AuthenticationUtility.IsInAdminRole())
            {
                ContextActions.Add(new MenuItem { Text = AppResources.Edit, CommandParameter = this, Command = new Command(ExecuteEdit) });
            }
        }

        void ExecuteEdit()
        {
            if (!(BindingContext is TextNotification tableItem))
                return;

            DependencyService.Get<INavigationService>().NavigateToPage(string.Format(Utilities.Constants.Website.TextMessageEditFormatSsoLink, tableItem.ID), true);
        }

        protected override void OnBindingContextChanged()
        {
            if (!(BindingContext is TextNotification tableItem))
                return;

            Name.Text = tableItem.Title;
            Message.Text = tableItem.Body;
            Date.Text = tableItem.Timestamp.ToLongString();
            Link.Url = tableItem.Url;

            // Row height is recomputed after the text is set, since bodies vary in length.
            ForceUpdateSize();

            base.OnBindingContextChanged();
        }
    }
}
