/*
 * Lists the ways change tracking can be settled; CreateEmpty is zero and so is the default value.
 */
namespace PeldaRen.Entities.Shared
{
    public enum ChangeTrackingComparison
    {
        CreateEmpty = 0,
        TakeLocal = 1,
        TakeOnline = 2
    }
}
