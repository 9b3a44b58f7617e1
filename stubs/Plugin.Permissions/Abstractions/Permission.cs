// Stand-in for Plugin.Permissions.Abstractions.Permission.
namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Unknown,
        Calendar,
        Camera,
        Contacts,
        Location,
        Microphone,
        Phone,
        Photos,
        Reminders,
        Sensors,
        Sms,
        Storage,
        Speech,
        LocationAlways,
        LocationWhenInUse,
        MediaLibrary
    }
}
