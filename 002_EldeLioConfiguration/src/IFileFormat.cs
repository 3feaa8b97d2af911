/*
 * Exposes the class and type of a dataset file format.
 */
namespace EldeLio
{
    public interface IFileFormat
    {
        DatasetFileFormatBase.FileFormatClass Class { get; }
        DatasetFileFormatBase.FileFormatType Type { get; }
    }
}
