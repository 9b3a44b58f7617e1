// Stand-in for FFImageLoading.ImageService: downloads through the configured HttpClient and
// keeps the downloaded bytes in a memory cache by URL until InvalidateCacheAsync.
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Android.StandIn;
using FFImageLoading.Cache;
using FFImageLoading.Config;
using FFImageLoading.Work;

namespace FFImageLoading
{
    public class ImageService
    {
        private readonly Dictionary<string, byte[]> cache = new Dictionary<string, byte[]>();
        private HttpClient defaultClient;

        public static ImageService Instance { get; } = new ImageService();

        private ImageService()
        {
            Phone.Booted += (sender, e) =>
            {
                lock (cache) cache.Clear();
                Config = new Configuration();
            };
        }

        public Configuration Config { get; private set; } = new Configuration();

        public void Initialize(Configuration configuration)
        {
            Config = configuration ?? new Configuration();
        }

        public TaskParameter LoadUrl(string url) => new TaskParameter(url);

        public Task InvalidateCacheAsync(CacheType cacheType)
        {
            // Only a memory cache is kept, so Memory and All both empty it.
            if (cacheType != CacheType.Disk)
            {
                lock (cache) cache.Clear();
            }
            return Task.FromResult(0);
        }

        /// <summary>The bytes at the URL: from the cache, else downloaded and cached.</summary>
        public async Task<byte[]> GetBytesAsync(string url)
        {
            lock (cache)
            {
                if (cache.TryGetValue(url, out var cached)) return cached;
            }
            var client = Config.HttpClient ?? (defaultClient ?? (defaultClient = new HttpClient()));
            using (var response = await client.GetAsync(url).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                var bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                lock (cache) cache[url] = bytes;
                return bytes;
            }
        }
    }
}
