/*
 * Check results combined by OR; Error's value 3 contains Warning's bit.
 */
namespace EldeLio
{
    [System.Flags]
    public enum ConfigurationState
    {
        Ok = 0,
        Warning = 1,
        Error = 3
    };
}
