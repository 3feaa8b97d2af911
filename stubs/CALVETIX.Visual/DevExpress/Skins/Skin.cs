// Stand-in for a DevExpress skin (DevExpress.Skins.Skin): plain Windows Forms draw no skins, so it only carries its name.
namespace DevExpress.Skins
{
    public class Skin
    {
        internal Skin(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
