/*
 * Classifies content kinds; Unknown is the zero default, and Other sits apart at 99.
 */
namespace PeldaRen.Entities.Shared
{
    public enum ContentType
    {
        Unknown = 0,
        Image = 1,
        Video = 2,
        Other = 99
    }
}
