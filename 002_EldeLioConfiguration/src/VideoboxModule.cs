// EldeLio.Configuration.VideoboxModule.cs

using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using CALVETIX.Acquisition.Model;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
	/// <summary>
	/// Represents a Videobox module.
	/// </summary>
	public class VideoboxModule : LoggerObject
	{
		/// <summary>
		/// Performs initialization tasks after a user has created the object.
		/// </summary>
		public override void InitAfterUserCreate()
		{
			this.ModifyGrandchildNames();
			this.InitAfterUserCreateForChildren();
		}

		private void ModifyGrandchildNames()
		{
			// Takes the highest trailing number among VideoInSignal nodes not under this module;
			// the appended 0 keeps Max from throwing when there are none. For example, "Video 03"
			// and "Video 07" elsewhere give 7.
			int index = (
				from IMalNode node in ((IMalNode)MalNode.MalSystem).GetChildListOfType("VideoInSignal", true)
				where node.ParentMalNode.ParentMalNode.Extension != this
				select Regex.Match(node.Name, @"(\d+)$")
				into match
				where match.Success
				select int.Parse(match.ToString())
			).Concat(new int[] { 0 }).Max();

			List<IMalNode> videoInNodes = this.MalNode.GetChildListOfType("VideoInSignal", true);
			for (int i = 0; i < videoInNodes.Count; ++i)
			{
				IMalNode videoInNode = videoInNodes[i];
				// Pre-increment continues after that maximum, so with 7 the first node gets " 08",
				// then " 09".
				videoInNode.Name += $" {++index:00}";
				// Camera numbers are 1-based positions within this module only.
				videoInNode.SetParameter("camera", i + 1);
			}
		}
	}
}
