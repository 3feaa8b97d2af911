// EldeLio.Configuration.VideoboxDevice.cs

using CALVETIX.Acquisition.Model;

namespace EldeLio
{
	/// <summary>
	/// Represents a Videobox device.
	/// </summary>
	public class VideoboxDevice : LoggerObject, ILicensedFeature, ISupportSubConfig
	{
		#region ILicensedFeature implementation

		/// <summary>
		/// Gets the licence identifier.
		/// </summary>
		public string LicenceIdentifier { get { return "VIDEO"; } }

		#endregion

		/// <summary>
		/// Gets the channel.
		/// </summary>
		public string Channel
		{
			get
			{
				int channel = (int)this.MalNode.GetParameter("channel");
				// Channel 5 is the value InitAfterUserCreate stores for quad devices, so it is
				// shown as "quad".
				return channel == 5 ? "quad" : channel.ToString();
			}
		}

		/// <summary>
		/// Gets the channel number of the module the device belongs to.
		/// </summary>
		public int ChannelNumber { get { return (ushort)this.MalNode.ParentMalNode.ParentMalNode.ReadParameterValue("num", (ushort)0); } }

		/// <summary>
		/// Gets the resolution.
		/// </summary>
		public string Resolution { get { return ((ResolutionType)(int)this.MalNode.GetParameter("resolution")).ToString(); } }

		/// <summary>
		/// Performs initialization tasks after a user has created the object.
		/// </summary>
		public override void InitAfterUserCreate()
		{
			// Yes, we set the channel ourselves, because the user has no option to do this. And we do it
			// only here, at user creation time, to not disturb already loaded configurations.
			if (this.MalNode.TypeName == "VideoboxDeviceQuad")
			{
				this.MalNode.SetParameter("channel", 5);
			}
			else
			{
				// Takes trailing digits of the name, e.g. "Videobox3" gives channel 3. Without
				// trailing digits the channel is left as it was.
				System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(this.MalNode.Name, @"(\d+)$");
				if (match.Success)
					this.MalNode.SetParameter("channel", int.Parse(match.ToString()));
			}
		}

		#region Types

		/// <summary>
		/// Stored resolution ints map by position: 0 is full, 1 is quarter. Reordering changes how
		/// saved values read.
		/// </summary>
		private enum ResolutionType
		{
			full,
			quarter
		}

		#endregion
	}
}
