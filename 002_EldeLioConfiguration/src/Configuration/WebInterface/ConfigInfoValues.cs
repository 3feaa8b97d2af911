/*
 * Holds one JSON entry with a type, include path and local flag; the JSON key "identifier" fills
 * the Data property.
 */
using Newtonsoft.Json;

namespace EldeLio.Configuration.WebInterface
{
  public class ConfigInfoValues
  {
    [JsonProperty("type")]
    public string Type { get; set; }

    [JsonProperty("identifier")]
    public string Data { get; set; }

    [JsonProperty("includepath")]
    public string IncludePath { get; set; }

    [JsonProperty("local")]
    public bool Local { get; set; }
  }
}
