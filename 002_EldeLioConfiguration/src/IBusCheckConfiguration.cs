namespace EldeLio
{
    public interface IBusCheckConfiguration : ITriggerConfiguration
    {
        bool BusCheckActive { get; set; }
        TriggerConfigMode BusCheckMode { get; set; }

        /// <summary>
        /// Start and stop triggers are formula text held as strings;
        /// CheckBusCheckTriggerConfiguration reports problems in them.
        /// </summary>
        string BusCheckStarttrigger { get; set; }
        string BusCheckStoptrigger { get; set; }

        double BusCheckTimeout { get; set; }

        /// <summary>
        /// Check for topological errors in bus check trigger formula.
        /// </summary>
        ConfigurationState CheckBusCheckTriggerConfiguration();

        string DoExportBusCheckSettings(DatalogConfigurationWriter iw);
    }

}
