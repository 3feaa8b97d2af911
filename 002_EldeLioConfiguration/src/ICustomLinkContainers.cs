namespace EldeLio
{
    // Kinds of custom link containers, told apart by the kind of node their links point to (see CustomLinkManager).

    public interface IConnectorBusLinkContainer : ICustomLinkContainer
    {
    }

    /// <summary>
    /// These interfaces have no members; a container is told apart only by which of them it
    /// implements.
    /// </summary>
    public interface IConnectorEthLinkContainer : ICustomLinkContainer
    {
    }

    public interface ITriggerLinkContainer : ICustomLinkContainer
    {
    }

    public interface ITriggerLinkStorageContainer : ICustomLinkContainer
    {
    }

    public interface IDatasetLinkContainer : ICustomLinkContainer
    {
    }

    public interface IDatasetFileFormatLinkContainer : ICustomLinkContainer
    {
    }

    public interface IFileServerLinkContainer : ICustomLinkContainer
    {
    }

    public interface IDltStationLinkContainer : ICustomLinkContainer
    {
    }

    public interface IJ1939StationLinkContainer : ICustomLinkContainer
    {
    }

    public interface IXcpStationLinkContainer : ICustomLinkContainer
    {
    }
}
