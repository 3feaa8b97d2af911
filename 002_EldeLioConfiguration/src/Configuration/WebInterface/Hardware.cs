using System.Collections.Generic;
using Newtonsoft.Json;

namespace EldeLio.Configuration.WebInterface
{
    // GET .../hardware: the logger's hardware modules, [{"type": "...", "serial_number": "..."}, ...]
    public class Hardware
    {
        public Hardware(List<HardwareValues> values)
        {
            Values = values;
        }

        public List<HardwareValues> Values { get; private set; }
    }

    public class HardwareValues
    {
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("serial_number")]
        public string SerialNumber { get; set; }
    }
}
