using System.Collections.Generic;
using Newtonsoft.Json;

namespace EldeLio.Configuration.WebInterface
{
    // GET unified_access/licenses: the licences installed on the logger, [{"name": "...", "key": "..."}, ...]
    public class Licences
    {
        public Licences(List<LicenceValues> values)
        {
            Values = values;
        }

        public List<LicenceValues> Values { get; private set; }
    }

    public class LicenceValues
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("key")]
        public string Key { get; set; }
    }
}
