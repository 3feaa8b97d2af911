// Stand-in for DevExpress' look-and-feel settings (DevExpress.LookAndFeel): the members the plug-in uses.
namespace DevExpress.LookAndFeel
{
    public class UserLookAndFeel
    {
        public string SkinName { get; set; }

        public bool UseDefaultLookAndFeel { get; set; } = true;
    }
}
