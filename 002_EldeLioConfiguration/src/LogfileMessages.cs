/*
 * Acts as a container node for logfile messages with no export logic of its own; user creation
 * only forwards initialisation to its child nodes.
 */
using EldeLio.Configuration.HelperClasses;
using EldeLio.Configuration.Properties;
using DevExpress.XtraEditors;
using CALVETIX.Import.Interfaces.Constants;
using CALVETIX.Import.Interfaces.Constants.Datalog;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared.Base;
using CALVETIX.Shared.Base.Helper;
using CALVETIX.Shared.Types;

namespace EldeLio
{
  public class LogfileMessages : LoggerObject
  {
    #region Methods

    public override void InitAfterUserCreate ()
    {
      InitAfterUserCreateForChildren ();
    }
    #endregion
  }
}
