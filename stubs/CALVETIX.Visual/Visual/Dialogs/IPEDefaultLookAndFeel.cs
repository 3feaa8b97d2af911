// Stand-in for the host's look-and-feel settings (CALVETIX.Visual.Dialogs.IPEDefaultLookAndFeel): the members the plug-in uses.
using DevExpress.LookAndFeel;

namespace CALVETIX.Visual.Dialogs
{
    public class IPEDefaultLookAndFeel
    {
        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel { SkinName = "CALVETIX2" };

        /// <summary>The head-up-display counterpart of a CALVETIX skin (the HUD skins of the CALVETIX skin assembly).</summary>
        public static string HudSkin(string skinName)
        {
            switch (skinName)
            {
                case "CALVETIX-Black-Skin":
                    return "HUD-Black";
                case "CALVETIX-DarkBlue-Skin":
                    return "HUD-DarkBlue";
                default:
                    return "HUD-Blue";
            }
        }
    }
}
