/*
 * Exposes nine fixed skin entries as read-only properties, each returning a two-string array: a
 * mixed-case name and that same name lowercased with a trailing period.
 */
namespace DevExpress.UserSkins {
    public class CALVETIXSkins_18_1_4 {
        public CALVETIXSkins_18_1_4() { }
        /// <summary>
        /// Each getter builds a new array on every call, so a caller can change the returned array
        /// without affecting later reads.
        /// </summary>
        public string[] SkinInfo1 {
            get {
                // Worked pair: "CALVETIX2" lowercased is "calvetix2", and appending the period
                // gives "calvetix2.".
                return new string[] { "CALVETIX2" , "calvetix2." };
            }
        }
        public string[] SkinInfo2 {
            get {
                return new string[] { "CALVETIX-Black-Skin" , "calvetix-black-skin." };
            }
        }
        public string[] SkinInfo3 {
            get {
                return new string[] { "CALVETIX-Bright-Skin" , "calvetix-bright-skin." };
            }
        }
        public string[] SkinInfo4 {
            get {
                return new string[] { "CALVETIX-DarkBlue-Skin" , "calvetix-darkblue-skin." };
            }
        }
        public string[] SkinInfo5 {
            get {
                return new string[] { "CALVETIX-Grey-Skin" , "calvetix-grey-skin." };
            }
        }
        public string[] SkinInfo6 {
            get {
                return new string[] { "CALVETIX-LightBlue-Skin" , "calvetix-lightblue-skin." };
            }
        }
        public string[] SkinInfo7 {
            get {
                // The HUD entries follow the same pairing rule as the CALVETIX ones, so index 1 is
                // always index 0 lowercased plus a period.
                return new string[] { "HUD-Blue" , "hud-blue." };
            }
        }
        public string[] SkinInfo8 {
            get {
                return new string[] { "HUD-Black" , "hud-black." };
            }
        }
        /// <summary>
        /// The last entry; the SkinInfo properties are numbered 1 to 9 with no gaps.
        /// </summary>
        public string[] SkinInfo9 {
            get {
                return new string[] { "HUD-DarkBlue" , "hud-darkblue." };
            }
        }
    }
}
