namespace EldeLio.Configuration.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class FormulaErrors {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal FormulaErrors() {
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("EldeLio.Configuration.Properties.FormulaErrors", typeof(FormulaErrors).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        internal static string ecBUILTIN_OVERLOAD {
            get {
                return ResourceManager.GetString("ecBUILTIN_OVERLOAD", resourceCulture);
            }
        }
        internal static string ecDIV_BY_ZERO {
            get {
                return ResourceManager.GetString("ecDIV_BY_ZERO", resourceCulture);
            }
        }
        internal static string ecDOMAIN_ERROR {
            get {
                return ResourceManager.GetString("ecDOMAIN_ERROR", resourceCulture);
            }
        }
        internal static string ecEMPTY_EXPRESSION {
            get {
                return ResourceManager.GetString("ecEMPTY_EXPRESSION", resourceCulture);
            }
        }
        internal static string ecGENERIC {
            get {
                return ResourceManager.GetString("ecGENERIC", resourceCulture);
            }
        }
        internal static string ecINTERNAL_ERROR {
            get {
                return ResourceManager.GetString("ecINTERNAL_ERROR", resourceCulture);
            }
        }
        internal static string ecINVALID_FUN_PTR {
            get {
                return ResourceManager.GetString("ecINVALID_FUN_PTR", resourceCulture);
            }
        }
        internal static string ecINVALID_NAME {
            get {
                return ResourceManager.GetString("ecINVALID_NAME", resourceCulture);
            }
        }
        internal static string ecINVALID_VAR_PTR {
            get {
                return ResourceManager.GetString("ecINVALID_VAR_PTR", resourceCulture);
            }
        }
        internal static string ecMISSING_PARENS {
            get {
                return ResourceManager.GetString("ecMISSING_PARENS", resourceCulture);
            }
        }
        internal static string ecNAME_CONFLICT {
            get {
                return ResourceManager.GetString("ecNAME_CONFLICT", resourceCulture);
            }
        }
        internal static string ecOPRT_TYPE_CONFLICT {
            get {
                return ResourceManager.GetString("ecOPRT_TYPE_CONFLICT", resourceCulture);
            }
        }
        internal static string ecOPT_PRI {
            get {
                return ResourceManager.GetString("ecOPT_PRI", resourceCulture);
            }
        }
        internal static string ecSTR_RESULT {
            get {
                return ResourceManager.GetString("ecSTR_RESULT", resourceCulture);
            }
        }
        internal static string ecSTRING_EXPECTED {
            get {
                return ResourceManager.GetString("ecSTRING_EXPECTED", resourceCulture);
            }
        }
        internal static string ecTOO_FEW_PARAMS {
            get {
                return ResourceManager.GetString("ecTOO_FEW_PARAMS", resourceCulture);
            }
        }
        internal static string ecTOO_MANY_PARAMS {
            get {
                return ResourceManager.GetString("ecTOO_MANY_PARAMS", resourceCulture);
            }
        }
        internal static string ecUNASSIGNABLE_TOKEN {
            get {
                return ResourceManager.GetString("ecUNASSIGNABLE_TOKEN", resourceCulture);
            }
        }
        internal static string ecUNDEFINED {
            get {
                return ResourceManager.GetString("ecUNDEFINED", resourceCulture);
            }
        }
        internal static string ecUNEXPECTED_ARG {
            get {
                return ResourceManager.GetString("ecUNEXPECTED_ARG", resourceCulture);
            }
        }
        internal static string ecUNEXPECTED_COMMA {
            get {
                return ResourceManager.GetString("ecUNEXPECTED_COMMA", resourceCulture);
            }
        }
        internal static string ecUNEXPECTED_EOF {
            get {
                return ResourceManager.GetString("ecUNEXPECTED_EOF", resourceCulture);
            }
        }
        internal static string ecUNEXPECTED_FUN {
            get {
                return ResourceManager.GetString("ecUNEXPECTED_FUN", resourceCulture);
            }
        }
        internal static string ecUNEXPECTED_OPERATOR {
            get {
                return ResourceManager.GetString("ecUNEXPECTED_OPERATOR", resourceCulture);
            }
        }
        internal static string ecUNEXPECTED_PARENS {
            get {
                return ResourceManager.GetString("ecUNEXPECTED_PARENS", resourceCulture);
            }
        }
        internal static string ecUNEXPECTED_STR {
            get {
                return ResourceManager.GetString("ecUNEXPECTED_STR", resourceCulture);
            }
        }
        internal static string ecUNEXPECTED_VAL {
            get {
                return ResourceManager.GetString("ecUNEXPECTED_VAL", resourceCulture);
            }
        }
        internal static string ecUNEXPECTED_VAR {
            get {
                return ResourceManager.GetString("ecUNEXPECTED_VAR", resourceCulture);
            }
        }
        internal static string ecUNTERMINATED_STRING {
            get {
                return ResourceManager.GetString("ecUNTERMINATED_STRING", resourceCulture);
            }
        }
        internal static string ecVAL_EXPECTED {
            get {
                return ResourceManager.GetString("ecVAL_EXPECTED", resourceCulture);
            }
        }
        internal static string foundAtPosition {
            get {
                return ResourceManager.GetString("foundAtPosition", resourceCulture);
            }
        }
    }
}
