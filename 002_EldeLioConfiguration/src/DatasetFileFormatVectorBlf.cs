/*
 * A dataset file format for trigger configuration that reports the Vector format class and the
 * VectorBlf format type.
 */
using System.Diagnostics.CodeAnalysis;

namespace EldeLio
{
  // Vector BLF file format
  public class DatasetFileFormatVectorBlf : DatasetFileFormatBase, ITriggerConfiguration
  {
    #region DatasetFileFormatBase

    [ExcludeFromCodeCoverage]
    public override FileFormatClass Class
    {
      get { return FileFormatClass.Vector; }
    }

    [ExcludeFromCodeCoverage]
    public override FileFormatType Type
    {
      get { return FileFormatType.VectorBlf; }
    }

    #endregion
  }
}
