namespace EldeLio.Configuration.WebInterface
{
    // A file downloaded from the logger (configuration or include): its name on the logger and where it was saved.
    public class ConfigValues
    {
        public string OrigFileName { get; set; }

        public string TempFileName { get; set; }
    }
}
