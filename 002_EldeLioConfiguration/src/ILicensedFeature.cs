namespace EldeLio
{
    /// <summary>
    /// The member is spelled LicenceIdentifier; implementations must match that spelling.
    /// </summary>
    public interface ILicensedFeature
    {
        /// <summary>
        /// Get the license identifier intended for datalog.
        /// </summary>
        /// <returns>the datalog license identifier</returns>
        string LicenceIdentifier { get; }
    }
}
