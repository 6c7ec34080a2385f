using System.IO;
using LazyCache;
using Newtonsoft.Json;

namespace Plugin.Sdk.Services;

/// <summary>
/// Reads the settings T from the file T.json beside the plugin's assembly, once per cache lifetime.
/// </summary>
public class ConfigurationService<T>
{
    private readonly IAppCache _cache;

    public ConfigurationService(IAppCache cache)
    {
        _cache = cache;
    }

    public T Get()
    {
        return _cache.GetOrAdd(typeof(T).FullName, () =>
        {
            var folder = Path.GetDirectoryName(typeof(ConfigurationService<T>).Assembly.Location)!;
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(Path.Combine(folder, typeof(T).Name + ".json")))!;
        });
    }
}
