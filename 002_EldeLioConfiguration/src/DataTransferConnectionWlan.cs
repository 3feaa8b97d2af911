/*
 * WLAN connection, sold as the licensed feature "DT_WLAN". After loading older projects it patches
 * scan and country settings. It validates the country code against a fixed list and stores it
 * upper-cased. It warns when no child is active. Export writes a "wlan" block with limits, scan
 * settings, country and checksum settings, followed by each AccessPoint child.
 */
using System.Linq;
using EldeLio.Configuration.Properties;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    public class DataTransferConnectionWlan : DataTransferConnection, ILicensedFeature, IPatchAfterLoad
    {
        public string LicenceIdentifier => "DT_WLAN";

        /// <summary>
        /// The base class adds the TransferEvent targets first; the children are initialised
        /// afterwards.
        /// </summary>
        public override void InitAfterUserCreate()
        {
            base.InitAfterUserCreate();
            InitAfterUserCreateForChildren();
        }

        public bool PatchingDone { get; private set; }
        /// <summary>
        /// Patches when major is below 17, or when the version is exactly 17.10 with revision below
        /// 3. Examples: 16.4.0 and 17.10.2 are patched; 17.10.3, 17.9.0 and 17.11.0 are not.
        /// PatchingDone is set in every case.
        /// </summary>
        public void PatchAfterLoad(int major, int minor, int revision)
        {
            if (major < 17 || (major == 17 && minor == 10 && revision < 3))
            {
                MalNode.SetParameter("active_scan", true);
                MalNode.SetParameter("country", "00");
            }

            PatchingDone = true;
        }

        /// <summary>
        /// Default is an alias with value 0, the same as OnceByDriver. The export writes ap_scan
        /// only for values 0 to 2, so 255 never reaches the file.
        /// </summary>
        public enum AccessPointScanModes
        {
            OnceByDriver = 0,
            OnceBySoftware = 1,
            MultipleByDriver = 2,
            HiddenSsid = 255,
            Default = OnceByDriver,
        }

        /// <summary>
        /// A missing country parameter reads as "00".
        /// </summary>
        private string CountryCode => MalNode.ReadParameterValue("country", "00").ToString();

        /**
         * see http://w1.fi/cgit/hostap/plain/wpa_supplicant/wpa_supplicant.conf
         */
        // http://www.iso.org/iso/home/standards/country_codes/country_names_and_code_elements.htm
        // grep ':' /lib/crda/db.txt | cut -d: -f1 | tr '\n' '|'
        public static string[] ValidCountryCodes = new[]{"00", "AD", "AE", "AF", "AI", "AL", "AM", "AN", "AR", "AS", "AT", "AU", "AW", "AZ", "BA", "BB", "BD", "BE", "BF", "BG", "BH", "BL", "BM", "BN", "BO", "BR", "BS", "BT", "BY", "BZ", "CA", "CF", "CH", "CI", "CL", "CN", "CO", "CR", "CU", "CX", "CY", "CZ", "DE", "DK", "DM", "DO", "DZ", "EC", "EE", "EG", "ES", "ET", "FI", "FM", "FR", "GB", "GD", "GE", "GF", "GH", "GL", "GP", "GR", "GT", "GU", "GY", "HK", "HN", "HR", "HT", "HU", "ID", "IE", "IL", "IN", "IR", "IS", "IT", "JM", "JO", "JP", "KE", "KH", "KN", "KP", "KR", "KW", "KY", "KZ", "LB", "LC", "LI", "LK", "LS", "LT", "LU", "LV", "MA", "MC", "MD", "ME", "MF", "MH", "MK", "MN", "MO", "MP", "MQ", "MR", "MT", "MU", "MV", "MW", "MX", "MY", "NG", "NI", "NL", "NO", "NP", "NZ", "OM", "PA", "PE", "PF", "PG", "PH", "PK", "PL", "PM", "PR", "PT", "PW", "PY", "QA", "RE", "RO", "RS", "RU", "RW", "SA", "SE", "SG", "SI", "SK", "SN", "SR", "SV", "SY", "TC", "TD", "TG", "TH", "TN", "TR", "TT", "TW", "TZ", "UA", "UG", "US", "UY", "UZ", "VC", "VE", "VI", "VN", "VU", "WF", "WS", "YE", "YT", "ZA", "ZW"};
        /// <summary>
        /// Null or empty input is rejected. The comparison upper-cases the input, so "de" passes as
        /// "DE". An empty return string means valid.
        /// </summary>
        public string ValidationParameterCountry(string newValue)
        {
            if (!string.IsNullOrEmpty(newValue)
                 && ValidCountryCodes.Contains(newValue.ToUpper()))
                return string.Empty;
            return Resources.ErrorInvalidCountryCode;
        }
        /// <summary>
        /// Stores the upper-cased form, so "de" is saved as "DE".
        /// </summary>
        public void NotificationParameterCountry(string newValue)
        {
            MalNode.SetParameter("country", newValue.ToUpper());
        }

        public override string Type => "wlan";

        public ConfigurationState CheckAccessPointActive()
        {
            const ConfigurationState warningState = ConfigurationState.Ok;

            // Any active direct child counts, not only AccessPoint children.
            var noActiveAccessPoints = !MalNode.ChildMalNodeList.Any(x => x.Active);

            return warningState | ManageWarningStatus(
                UniqueStatusId.WarningAtLeastOneAccessPointMustBeActive,
                Resources.WarningAtLeastOneAccessPointMustBeActive,
                noActiveAccessPoints);
        }

        /// <summary>
        /// The validation message itself becomes the status text; it is empty when the code is
        /// valid.
        /// </summary>
        public ConfigurationState CheckCountryCode()
        {
            const ConfigurationState errorState = ConfigurationState.Ok;

            var validationError = ValidationParameterCountry(CountryCode);
            var invalidCountryCode = !string.IsNullOrEmpty(validationError);
           
            return errorState | ManageErrorStatus(
                UniqueStatusId.ErrorInvalidCountryCode,
                validationError,
                invalidCountryCode);
        }

        public override ConfigurationState CheckConfiguration()
        {
            return ConfigurationState.Ok
                 | CheckAccessPointActive()
                 | CheckCountryCode();
        }


        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if (!CanExport())
                return string.Empty;

            MalNode.SetCurrentOperation(Resources.CurrentOperationExportingDataTransferTargetWlan);

            iw.WriteOpenTag("wlan");

            iw.WriteParameter("max_occurrence", ((MaxOccurrenceTypes)(byte)MalNode.GetParameter("max_occurrence")).ToString(), DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("max_occurrence_interval", MalNode, DatalogParameterType.Minutes);
            iw.WriteParameter("max_datatransfer", ((MaxDataTransferTypes)(byte)MalNode.GetParameter("max_datatransfer")).ToString(), DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("max_datatransfer_interval", MalNode, DatalogParameterType.Minutes);

            {
                // The value comes from a hidden option. Anything outside 0 to 2, for example 255
                // or a negative value, leaves ap_scan out of the file.
                var ap_scan = HiddenOption_ExportWifiApScanParameterValue;
                if (ap_scan >= 0 && ap_scan <= 2)
                    iw.WriteParameter("ap_scan", ap_scan, DatalogParameterType.Integer);
            }
            iw.WriteParameter("active_scan", MalNode, DatalogParameterType.Bool);
            // Exported through CountryCode, so a missing parameter is written as "00".
            iw.WriteParameter("country", CountryCode, DatalogParameterType.StringWithoutInvComma);

            iw.WriteParameter("md5sum_recheckiterations", MalNode, DatalogParameterType.Integer);
            iw.WriteParameter("md5sum_recheckdelay", MalNode, DatalogParameterType.Milliseconds);
            iw.WriteParameter("md5sum_maxfailedchecks", MalNode, DatalogParameterType.Integer);


            // Only direct AccessPoint children are exported, each writing its own block after the
            // scalar parameters.
            var accessPointGroup = MalNode.GetChildListOfType("AccessPoint", false);
            foreach (var accessPoint in accessPointGroup)
                ((AccessPoint)accessPoint.Extension).DoExport(iw);

            iw.WriteCloseTag("wlan");
            
            return string.Empty;
        }
    }
}
