/*
 * A selectable dataset parameter that writes itself through a DatalogConfigurationWriter.
 */
namespace EldeLio
{
    public interface IDatasetSpecialParameter
    {
        bool Selected { set; get; }
        void ExportParameters(DatalogConfigurationWriter iw);
    }
}
