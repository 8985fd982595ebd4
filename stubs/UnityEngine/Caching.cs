// Stand-in for UnityEngine.Caching, the cache of downloaded AssetBundles (headless engine stand-in).
// The stand-in keeps no such cache (AssetBundles are opened from their files), so clearing it has nothing to remove.
namespace UnityEngine
{
    public static class Caching
    {
        /// <summary>Removes the cached AssetBundles; true when the cache was cleared (always here: it is empty).</summary>
        public static bool ClearCache() => true;
    }
}
