using LazyCache;

namespace Plugin.Sdk.Services;

/// <summary>
/// The plugin's in-memory cache, one for the whole plugin.
/// </summary>
public class SdkAppCache : CachingService
{
}
