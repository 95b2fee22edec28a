using UnityEngine;

namespace EasyMobile
{
    public enum GPGSSavedGameDataSource
    {
        /// <summary>
        /// ReadCacheOrNetwork is 0 and therefore the default.
        /// </summary>
        ReadCacheOrNetwork,     // Attempt to read from cache first, fetch from network if cache entry is missing.
        ReadNetworkOnly         // Skip cache, always read from network (but do update the cache with fresh data).
    }
}
