/*
 * A dataset file format for trigger configuration that reports the Vector format class and the
 * VectorAsciiCompressed format type.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace EldeLio
{
  // Vector ascii compressed
  public class DatasetFileFormatVectorAsciiCompressed : DatasetFileFormatBase, ITriggerConfiguration
  {
    [ExcludeFromCodeCoverage]
    public override FileFormatClass Class
    {
      get { return FileFormatClass.Vector; }
    }

    [ExcludeFromCodeCoverage]
    public override FileFormatType Type
    {
      get { return FileFormatType.VectorAsciiCompressed; }
    }
  }
}
