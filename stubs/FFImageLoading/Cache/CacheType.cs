// Stand-in for FFImageLoading.Cache.CacheType.
namespace FFImageLoading.Cache
{
    public enum CacheType
    {
        Memory,
        Disk,
        All
    }
}
