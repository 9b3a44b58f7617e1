/*
 * Names the pages and actions that the INavigationService methods take as their targets.
 */
namespace MiviLio.Models
{
    public enum MenuItemType
    {
        Activities,
        Browse,
        Galleries,
        Timeline,
        Guestbook,
        GuestbookEditor,
        TextNotification,
        ShareFiles,
        Settings,
        SignInRequired,
        Notifications,
        Video,
        Image,
        LogOut,
        Licenses,
        About
    }
}
