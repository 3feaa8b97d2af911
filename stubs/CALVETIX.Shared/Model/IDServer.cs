// Stand-in for the host's CALVETIX.Shared.Model.IDServer, which hands out node IDs on an import; the plug-in only creates it and passes it on.
namespace CALVETIX.Shared.Model
{
    public class IDServer
    {
    }
}
