using Newtonsoft.Json;

namespace EldeLio.Configuration.WebInterface
{
    // GET extended_access/{version}/platform: the logger's platform, {"name": "...", "version": "..."}
    public class Platform
    {
        public Platform(PlatformValues values)
        {
            Values = values;
        }

        public PlatformValues Values { get; private set; }
    }

    public class PlatformValues
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("version")]
        public string Version { get; set; }
    }
}
