// Stand-in for DevExpress.Skins.SkinManager: keeps the names of the skins registered from skin assemblies.
using System.Reflection;

namespace DevExpress.Skins
{
    public class SkinManager
    {
        internal const string DefaultSkinName = "DevExpress Style";

        public static SkinManager Default { get; } = new SkinManager();

        /// <summary>The registered skins, as DevExpress lists them.</summary>
        public SkinContainerCollection Skins { get; } = new SkinContainerCollection();

        /// <summary>Skinned form title bars; plain Windows Forms keep the system's, so there is nothing to switch on.</summary>
        public static void EnableFormSkins()
        {
        }

        /// <summary>
        /// Registers the skins of a skin assembly as DevExpress does: each public class carries properties
        /// SkinInfo1, SkinInfo2, ... of type string[] { skinName, resourcePrefix }.
        /// </summary>
        public void RegisterAssembly(Assembly assembly)
        {
            foreach (var type in assembly.GetExportedTypes())
            {
                if (!type.IsClass || type.IsAbstract || type.GetProperty("SkinInfo1") == null)
                {
                    continue;
                }

                var skinInfos = System.Activator.CreateInstance(type);
                for (var n = 1; type.GetProperty("SkinInfo" + n)?.GetValue(skinInfos) is string[] info; n++)
                {
                    if (!Skins.Contains(info[0]))
                    {
                        Skins.Add(new SkinContainer(info[0]));
                    }
                }
            }
        }
    }
}
