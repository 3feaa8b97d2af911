/*
 * Nested enum whose single member carries a node name and export section.
 */
namespace EldeLio.Configuration.Tests
{
  partial class SubConfigurationTests
  {
    public enum SubExcludeNodes
    {
      [NodeIdentification("Front", ExportSection.Settings)] ETH_Front,
    }
  }
}
