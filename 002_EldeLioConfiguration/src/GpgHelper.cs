/*
 * Builds a Gpg wrapper rooted at the Tools folder next to the running executable and returns it
 * only when its installation check gives null or empty text; otherwise callers get null.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows.Forms;
using CALVETIX.Shared.GpgWrapper;


namespace EldeLio {

    [ExcludeFromCodeCoverage]
    public class GpgHelper : IGpgHelper {
        public Gpg CreateGpg() {
            var folder = Path.GetDirectoryName(Application.ExecutablePath);
            if (folder != null) {
                var gpg = new Gpg(Path.Combine(folder, "Tools"));
                if (string.IsNullOrEmpty(gpg.CheckInstallation())) {
                    return gpg;
                }
            }
            return null;
        }
    }
}
