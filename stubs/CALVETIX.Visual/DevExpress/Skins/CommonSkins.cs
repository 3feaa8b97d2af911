// Stand-in for DevExpress.Skins.CommonSkins: hands out the skin a look-and-feel names.
using DevExpress.LookAndFeel;

namespace DevExpress.Skins
{
    public static class CommonSkins
    {
        /// <summary>The skin named by the look-and-feel if it was registered, else DevExpress' default skin.</summary>
        public static Skin GetSkin(UserLookAndFeel lookAndFeel)
        {
            return new Skin(SkinManager.Default.Skins.Contains(lookAndFeel.SkinName) ? lookAndFeel.SkinName : SkinManager.DefaultSkinName);
        }
    }
}
