// Stand-in for DevExpress.Skins.SkinContainer and SkinContainerCollection: the registered skins by name.
using System.Collections.ObjectModel;
using System.Linq;

namespace DevExpress.Skins
{
    public class SkinContainer
    {
        internal SkinContainer(string skinName)
        {
            SkinName = skinName;
        }

        public string SkinName { get; }
    }

    public class SkinContainerCollection : Collection<SkinContainer>
    {
        internal SkinContainerCollection()
        {
        }

        /// <summary>Whether a skin of the name is registered.</summary>
        internal bool Contains(string skinName)
        {
            return this.Any(x => x.SkinName == skinName);
        }
    }
}
