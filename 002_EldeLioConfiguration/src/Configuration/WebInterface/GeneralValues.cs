using Newtonsoft.Json;

namespace EldeLio.Configuration.WebInterface
{
    // GET unified_access/general: the logger's general information; the client reads the extended access version ("1.2").
    public class GeneralValues
    {
        [JsonProperty("extended_access_version")]
        public string ExtendedAccessVersion { get; set; }
    }
}
