// EldeLio.Configuration.VideoboxGroup.cs

using CALVETIX.Acquisition.Model;

namespace EldeLio
{
	/// <summary>
	/// Represents a Videobox group element containing Videobox devices.
	/// </summary>
	public class VideoboxGroup : LoggerObject, IPatchAfterLoad
	{

		#region LoggerObjectInterface

		/// <summary>
		/// Performs initialization tasks after a user has created the object.
		/// </summary>
		public override void InitAfterUserCreate()
		{
			this.InitAfterUserCreateForChildren();
		}

		/// <summary>
		/// Performs cleanup tasks before the user deletes the object.
		/// </summary>
		public override void CleanupBeforeUserDelete()
		{
			this.CleanupBeforeUserDeleteForChildren();
		}

		#endregion

		#region PatchAfterLoad

		/// <summary>
		/// Gets whether all patching has been done.
		/// </summary>
		public bool PatchingDone { get; private set; }

		/// <summary>
		/// Performs patching after load.
		/// </summary>
		public void PatchAfterLoad(int major, int minor, int revision)
		{
			// Every loaded group is forced active, whatever the version arguments say.
			this.MalNode.Active = true;

			// Set last, so the flag reports true only once the patch above has run.
			this.PatchingDone = true;
		}

		#endregion

	}
}
