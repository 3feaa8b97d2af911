// Stand-in for DevExpress.Utils.DefaultBoolean: the values the plug-in uses.
namespace DevExpress.Utils
{
    public enum DefaultBoolean
    {
        True = 0
    }
}
