/*
 * Numbers the notification kinds; Unknown is zero, which is the default value.
 */
namespace PeldaRen.Entities.Shared.Endpoint
{
    public enum NotificationTypes
    {
        Unknown = 0,
        File = 1,
        Timeline = 2,
        Guestbook = 3,
        TextMessage = 4
    }
}
