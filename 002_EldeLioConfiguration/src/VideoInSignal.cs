/*
 * One video stream of a video device, with its settings kept as node parameters and exported as a
 * video entry. Its NotificationParameter methods each rebuild Url from Camera, Resolution,
 * Compression, Rotation, Mirror and Framerate. The resolution and framerate handlers also keep
 * 1920x1080 at 12.5 fps or below. For custom Ethernet devices only, the configuration checks
 * require a non-empty URL that no sibling signal shares, and DoExport writes parameters chosen by
 * the parent device's type.
 */
using System;
using System.Linq;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Import.Interfaces;

namespace EldeLio
{
    public class VideoInSignal : TriggerConfigForSignal, ITriggerConfiguration, ISignalCheckConfiguration, ISupportSubConfig
    {
        /// <summary>
        /// _checkFramerate and _checkResolution mark which fixup is running, so the other fixup
        /// skips while it is.
        /// </summary>
        private bool _checkFramerate;
        private bool _checkResolution;

        public VideoInSignal()
            : base(null, null, null, null, TriggerSelectionOptions.Selectable)
        {
        }

        public override void InitAfterUserCreate()
        {
            base.InitAfterUserCreate();
            // The parent is cast to VideoInDevice; while its InitVideoSignalName is false, the
            // signal keeps its name for the device to number.
            if (((VideoInDevice)this.DeviceNode.Extension).InitVideoSignalName)
            {
                this.ModifyName(LoggerObject.NodeSearchMode.Signals);
            }
        }

        public override bool SupportsTimeout()
        {
            return false;
        }

        public override string NamespacePath
        {
            get
            {
                // The namespace is the quoted text 'VIDEO' when namespaces are enabled, otherwise
                // empty.
                return this.Option_UseNamespace ? "'VIDEO'" : string.Empty;
            }
        }

        public string DeviceTypeName
        {
            get
            {
                return this.DeviceNode.TypeName;
            }
        }

        public string Url
        {
            get
            {
                return ((object) this.MalNode.ReadParameterValue("url", (object) string.Empty)).ToString();
            }

            set
            {
                this.MalNode.SetParameter("url", value);
            }
        }

        public string Camera
        {
            get
            {
                // Value 5 is written as quad; any other value is written as its decimal number.
                byte num = (byte) this.MalNode.GetParameter("camera");
                return num != (byte) 5 ? num.ToString() : "quad";
            }
        }

        public double Framerate
        {
            get
            {
                // urlFramerateMax defaults to true, and while it is set the getter returns 0
                // whatever urlFramerateValue holds, so 0 stands for maximum framerate.
                return !(bool) this.MalNode.ReadParameterValue("urlFramerateMax", (object) true) ? (double) this.MalNode.ReadParameterValue("urlFramerateValue", (object) 0.0) : 0.0;
            }

            set
            {
                // Any value within 0.001 of zero, such as 0 or 0.0005, sets the maximum flag; a
                // value of 12 clears the flag, and 12 is stored as the value.
                this.MalNode.SetParameter("urlFramerateMax", (uint) ((double) Math.Abs(value) < 1.0 / 1000.0 ? 1 : 0) != 0);
                this.MalNode.SetParameter("urlFramerateValue", value);
            }
        }

        public ushort Compression
        {
            get
            {
                return (ushort) this.MalNode.ReadParameterValue("urlCompression", (object) (ushort) 30);
            }

            set
            {
                this.MalNode.SetParameter("urlCompression", value);
            }
        }

        public bool Mirror
        {
            get
            {
                return (bool) this.MalNode.ReadParameterValue("urlMirror", (object) false);
            }

            set
            {
                this.MalNode.SetParameter("urlMirror", value);
            }
        }

        public string Resolution
        {
            get
            {
                // Stored as the enum's int; the first 10 characters, the prefix Resolution, are
                // cut off, so Resolution1280x720 reads as 1280x720, and an unset value reads as
                // 1024x768.
                return ((VideoInSignal.ResolutionTypes) this.MalNode.ReadParameterValue("urlResolution", (object) VideoInSignal.ResolutionTypes.Resolution1024x768)).ToString().Substring(10);
            }
            set
            {
                VideoInSignal.ResolutionTypes resolutionTypes;
                // Accepts text without the prefix, such as 4CIF; text that matches no member
                // leaves resolutionTypes at its default, the first member 1920x1080, which is then
                // stored.
                Enum.TryParse<VideoInSignal.ResolutionTypes>("Resolution" + value, out resolutionTypes);
                this.MalNode.SetParameter("urlResolution", (int) resolutionTypes);
            }
        }

        public ushort Rotation
        {
            get
            {
                return (ushort) this.MalNode.ReadParameterValue("urlRotation", (object) (ushort) 0);
            }
            set
            {
                this.MalNode.SetParameter("urlRotation", value);
            }
        }

        public void UpdateUrl()
        {
            // With camera 1, 1280x720, compression 30, rotation 0, no mirror and maximum
            // framerate, this gives
            // /mjpg/video.mjpg?camera=1&resolution=1280x720&compression=30&rotation=0&mirror=0&fps=0.
            this.Url = string.Format("/mjpg/video.mjpg?camera={0}&resolution={1}&compression={2}&rotation={3}&mirror={4}&fps={5}", (object) this.Camera, (object) this.Resolution, (object) this.Compression, (object) this.Rotation, (object) (this.Mirror ? 1 : 0), (object) this.Framerate);
        }

        public void NotificationPropertyName(string newName)
        {
            // Passes the name held before the change along with the new one, for the whole system.
            Signal.VideoSignalNameChanged(this.MalNode.MalSystem, this.PreviousName, newName);
        }

        public string UrlFramerateText
        {
            get
            {
                // Shows the Maximum resource text while the max flag is set; otherwise it shows
                // the value as formatted by the node.
                return !(bool) this.MalNode.ReadParameterValue("urlFramerateMax", (object) true) ? this.MalNode.FormatParameterValue("urlFramerateValue", (object) this.Framerate) : EldeLio.Configuration.Properties.Resources.Maximum;
            }
            set
            {
                string parseError = string.Empty;
                // Text the node cannot parse is ignored and the framerate stays unchanged;
                // ValidateUrlFramerateText reports the same parse error text, which is empty when
                // the text is valid.
                object obj = this.MalNode.ScanParameterValue("urlFramerateValue", (object) value, ref parseError);
                if (!string.IsNullOrEmpty(parseError))
                    return;
                this.Framerate = (double) obj;
            }
        }

        public string ValidateUrlFramerateText(object newValue)
        {
            string parseError = string.Empty;
            this.MalNode.ScanParameterValue("urlFramerateValue", newValue, ref parseError);
            return parseError;
        }

        public void NotificationParameterFramerateMax(bool newValue)
        {
            // Turning max on zeroes the framerate; turning it off keeps the current value.
            if (newValue)
                this.Framerate = 0.0;
            this.UpdateUrl();
        }

        public void NotificationParameterFramerateValue(double newValue)
        {
            // The resolution is fixed up before Url is rebuilt, so the URL carries the adjusted
            // resolution.
            this.TryFixupResolutionForFramerate(newValue);
            this.UpdateUrl();
        }

        public void NotificationParameterCompression(ushort newValue)
        {
            this.UpdateUrl();
        }

        public void NotificationParameterMirror(bool newValue)
        {
            this.UpdateUrl();
        }

        public void NotificationParameterResolution(int newValue)
        {
            // The framerate is fixed up before Url is rebuilt, so the URL carries the adjusted
            // framerate.
            this.TryFixupFramerateForResolution((VideoInSignal.ResolutionTypes) newValue);
            this.UpdateUrl();
        }

        public void NotificationParameterRotation(ushort newValue)
        {
            this.UpdateUrl();
        }

        private IMalNode DeviceNode
        {
            get
            {
                // The device is the signal's parent node; ModuleNode is the device's parent, or
                // null when there is no device.
                return this.MalNode.ParentMalNode;
            }
        }

        private IMalNode ModuleNode
        {
            get
            {
                return this.DeviceNode == null ? (IMalNode) null : this.DeviceNode.ParentMalNode;
            }
        }

        public string CamType
        {
            get
            {
                // A VideoboxDevice parent gives videobox; any other parent that is not a
                // VideoInDevice gives an empty string.
                if (this.DeviceNode.Extension is VideoboxDevice)
                    return "videobox";
                VideoInDevice extension = this.DeviceNode.Extension as VideoInDevice;
                return extension != null ? extension.CamType : string.Empty;
            }
        }

        private void TryFixupFramerateForResolution(VideoInSignal.ResolutionTypes resolution)
        {
            this._checkResolution = true;
            // Skipped while a framerate fixup is running. For example, choosing 1920x1080 at 25
            // fps lowers the framerate to 12 and adds an information status, while 12.5 fps is
            // left as it is.
            if (!this._checkFramerate && resolution == VideoInSignal.ResolutionTypes.Resolution1920x1080 && this.Framerate > 12.5)
            {
                this.Framerate = 12.0;
                this.MalNode.AddStatusInformation(EldeLio.Configuration.Properties.Resources.InformationVideoInSignalIncompatibleFramerateChange);
            }
            this._checkResolution = false;
        }

        private void TryFixupResolutionForFramerate(double fr)
        {
            this._checkFramerate = true;
            // The mirror rule: at 15 fps with 1920x1080 the resolution drops to 1280x720; it is
            // skipped while a resolution fixup runs.
            if (!this._checkResolution && fr > 12.5 && this.Resolution == "1920x1080")
            {
                this.Resolution = "1280x720";
                this.MalNode.AddStatusInformation(EldeLio.Configuration.Properties.Resources.InformationVideoInSignalIncompatibleResolutionChange);
            }
            this._checkFramerate = false;
        }

        public ConfigurationState CheckUrlEmpty()
        {
            // Only signals on a VideoInDeviceEthCustom need a URL; for others the result is Ok and
            // no warning is managed.
            return !(this.DeviceNode.Extension is VideoInDeviceEthCustom) ? ConfigurationState.Ok : this.ManageWarningStatus(LoggerObject.UniqueStatusId.WarningUrlMustNotBeEmpty, EldeLio.Configuration.Properties.Resources.WarningUrlMustNotBeEmpty, string.IsNullOrEmpty(this.Url));
        }

        public ConfigurationState CheckUrlUnique()
        {
            if (!(this.DeviceNode.Extension is VideoInDeviceEthCustom))
                return ConfigurationState.Ok;
            // Compares against every other child of the same device, each cast to VideoInSignal;
            // an empty URL never counts as a duplicate, which leaves that case to CheckUrlEmpty.
            bool flag = !string.IsNullOrEmpty(this.Url) && this.MalNode.ParentMalNode.ChildExtensionList.Any<IMalNodeExtension>((Func<IMalNodeExtension, bool>) (x =>
            {
                if (x != this)
                    return ((VideoInSignal) x).Url == this.Url;
                return false;
            }));
            // ManageWarningStatus is passed true when a duplicate exists and false otherwise.
            return this.ManageWarningStatus(LoggerObject.UniqueStatusId.WarningUrlMustBeUnique, EldeLio.Configuration.Properties.Resources.WarningUrlMustBeUnique, flag);
        }

        public override ConfigurationState CheckConfiguration()
        {
            // States are combined with bitwise or, so a warning from the base check or either URL
            // check shows in the result.
            return ConfigurationState.Ok | base.CheckConfiguration() | this.CheckUrlEmpty() | this.CheckUrlUnique();
        }

        public override bool CanExport()
        {
            // A signal is exported only under a device that sits under a module and can itself
            // export.
            if (this.DeviceNode == null || this.ModuleNode == null || !((LoggerObject) this.DeviceNode.Extension).CanExport())
                return false;
            IMalNode ancestorOfType = this.MalNode.GetAncestorOfType(typeof (IMalConnectorEth));
            // A signal with no Ethernet connector above it passes the connector test; otherwise
            // that connector must also be able to export.
            return (ancestorOfType == null || ((LoggerObject) ancestorOfType.Extension).CanExport()) && base.CanExport();
        }

        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if (!this.CanExport())
                return string.Empty;
            // Several casts can succeed at once: a VideoInDeviceEthAxisF44 is also a
            // VideoInDeviceEth and a VideoInDevice, so each block below adds to the entry instead
            // of choosing one.
            VideoboxDevice videoboxDevice = this.DeviceNode.Extension as VideoboxDevice;
            VideoInDeviceUsb usbDevice = this.DeviceNode.Extension as VideoInDeviceUsb;
            VideoInDevice videoInDevice = this.DeviceNode.Extension as VideoInDevice;
            VideoInDeviceEth ethDevice = this.DeviceNode.Extension as VideoInDeviceEth;
            VideoInDeviceEthCustom ethCustomDevice = this.DeviceNode.Extension as VideoInDeviceEthCustom;
            VideoInDeviceEthAxisF44 axisF44Device = this.DeviceNode.Extension as VideoInDeviceEthAxisF44;
            this.MalNode.SetCurrentOperation(EldeLio.Configuration.Properties.Resources.CurrentOperationExportingVideo);
            iw.WriteOpenTag("video");
            iw.WriteParameter("name", (object) this.MalNode.Name, DatalogParameterType.String);
            iw.WriteParameter("namespace", (object) this.NamespacePath, DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("desc", (object) this.MalNode.Comment, DatalogParameterType.String);
            iw.WriteParameter("camtype", (object) this.CamType, DatalogParameterType.StringWithoutInvComma);
            if (ethDevice != null)
            {
                // ip and port are read from the device node's parameters, not from the signal's.
                iw.WriteParameter("ip", this.DeviceNode, DatalogParameterType.IpV4Addr);
                iw.WriteParameter("port", this.DeviceNode, DatalogParameterType.Integer);
                // url is written only for custom and VideoInDeviceEthAxisF44 devices, and it is
                // taken from this signal.
                if (ethCustomDevice != null || axisF44Device != null)
                    iw.WriteParameter("url", this.MalNode, DatalogParameterType.StringWithoutInvComma);
            }
            if (videoInDevice != null)
            {
                iw.WriteParameter("width", this.DeviceNode, DatalogParameterType.Integer);
                iw.WriteParameter("height", this.DeviceNode, DatalogParameterType.Integer);
            }
            // signalnumber is written for every device type, from the signal node.
            iw.WriteParameter("signalnumber", this.MalNode, DatalogParameterType.StringWithoutInvComma);
            if (videoboxDevice != null)
            {
                iw.WriteParameter("num", (object) videoboxDevice.ChannelNumber, DatalogParameterType.Integer);
                iw.WriteParameter("channel", (object) videoboxDevice.Channel, DatalogParameterType.StringWithoutInvComma);
                iw.WriteParameter("resolution", (object) videoboxDevice.Resolution, DatalogParameterType.StringWithoutInvComma);
                iw.WriteParameter("compression", this.DeviceNode, DatalogParameterType.Integer);
                iw.WriteParameter("rotation", this.DeviceNode, DatalogParameterType.Integer);
                iw.WriteParameter("mirror", this.DeviceNode, DatalogParameterType.Bool);
            }
            if (usbDevice != null)
            {
                // The USB channel number comes from the module above the device, cast to
                // VideoModuleUsb.
                iw.WriteParameter("usb_num", (object) ((VideoModuleUsb) this.ModuleNode.Extension).ChannelNumber, DatalogParameterType.Integer);
                bool flag = (bool) this.DeviceNode.GetParameter("autofocus");
                iw.WriteParameter("autofocus", (object) flag, DatalogParameterType.Bool);
                // focus is written only when autofocus is off.
                if (!flag)
                    iw.WriteParameter("focus", this.DeviceNode, DatalogParameterType.Integer);
            }
            iw.WriteParameter("timecompensation", this.DeviceNode, DatalogParameterType.Milliseconds);
            this.DoExportSignalCheckSettings(iw);
            iw.WriteCloseTag("video");
            // Output goes through the writer; the return value is always empty.
            return string.Empty;
        }

        /// <summary>
        /// Values are stored as ints in urlResolution, so member order defines the stored numbers;
        /// Resolution relies on each name starting with the 10-character prefix Resolution.
        /// </summary>
        public enum ResolutionTypes
        {
            Resolution1920x1080,
            Resolution1280x720,
            Resolution1024x768,
            Resolution1024x640,
            Resolution854x480,
            Resolution800x600,
            Resolution800x500,
            Resolution800x450,
            Resolution640x480,
            Resolution640x400,
            Resolution640x360,
            Resolution480x360,
            Resolution480x300,
            Resolution480x270,
            Resolution4CIF,
        }
    }
}
