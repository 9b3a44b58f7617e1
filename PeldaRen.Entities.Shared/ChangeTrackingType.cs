/*
 * Numbers the tracked data areas starting at 1, so a default ChangeTrackingType (0) matches no
 * named member.
 */
namespace PeldaRen.Entities.Shared
{
    public enum ChangeTrackingType
    {
        Languages = 1,
        Birthdaydata = 2,
        Guestbook = 3,
        GalleryTypes = 4,
        Galleries = 5,
        Timeline = 6,
        Files = 7,
        TextMessage = 8,
        Notifications = 9
    }
}
