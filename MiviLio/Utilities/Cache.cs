/*
 * Keeps one process-wide in-memory cache. Callers fetch by key and supply an async factory for
 * misses, and the factory's flag decides whether its result is stored for the default lifetime.
 */
using Microsoft.Extensions.Caching.Memory;
using System;
using System.Threading.Tasks;

namespace MiviLio.Utilities
{
    public static class Cache
    {
        private static readonly MemoryCacheOptions _memoryCacheOptions = new MemoryCacheOptions();
        private static readonly IMemoryCache _cache = new MemoryCache(_memoryCacheOptions);

        static void AddToCache<T>(string key, T element, int seconds)
        {
            // Absolute expiry: with 60 seconds the entry drops out one minute after being set,
            // however often it is read.
            _cache.Set(key, element, DateTime.UtcNow.AddSeconds(seconds));
        }

        public static async Task<T> GetFromCache<T>(string key, Func<Task<(T, bool)>> defaultWhenInexisting)
        {
            if (_cache.TryGetValue(key, out T element))
                return element;

            (T result, bool addToCache) = await defaultWhenInexisting();

            // A result flagged as not cacheable is returned but fetched again on the next call.
            if (addToCache)
                AddToCache(key, result, Constants.Cache.DefaultCacheTimeInSeconds);

            return result;
        }
    }
}
