/*
 * Represents one include entry that points to an external configuration file or folder, and writes
 * it as an include element. The user-entered Path is checked by CheckIncludeFileLocation according
 * to Mode, where 0 means a file and 1 a folder. That check splits Path into the "name" and "path"
 * parameters, and DoExport writes those two. datasetInclude records whether the owning container
 * sits below a Dataset; Includes uses it to decide which export pass takes the entry. Both
 * initialisation paths also keep the import priorities of sibling entries unique.
 */
using System;
using System.Text.RegularExpressions;
using EldeLio.Configuration.HelperClasses;
using EldeLio.Configuration.Properties;
using CALVETIX.Import.Interfaces.Constants;
using CALVETIX.Import.Interfaces.Constants.Datalog;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared.Types;

namespace EldeLio
{
  public class Include : LoggerObject, ISupportSubConfig
  {
    public Include ()
    {
      datasetInclude = false;
    }

    /// <summary>
    /// True only when the parent node's parent extension is a Dataset; recomputed in both
    /// InitAfterUserCreate and InitAfterLoad.
    /// </summary>
    public bool datasetInclude { get; set; }
    public string FileName
    {
      get { return MalNode.GetParameter ("name").ToString (); }
      private set { MalNode.SetParameter ("name", value); }
    }

    public string FilePath
    {
      get { return MalNode.GetParameter ("path").ToString (); }
      private set { MalNode.SetParameter ("path", value); }
    }

    public int Mode
    {
      get { return (int) MalNode.GetParameter ("Mode"); }
    }

    public string Path
    {
      get { return MalNode.GetParameter ("Path").ToString ().Trim (); }
      private set { MalNode.SetParameter ("Path", value); }
    }

    public bool Local
    {
      get { return (bool) MalNode.ReadParameterValue ("local", false); }
    }

    public bool ExportAfterScripts
    {
      get { return (bool) MalNode.ReadParameterValue ("exportAfterScripts", false); }
    }
    #region Methods

    public override void InitAfterUserCreate ()
    {      
      // Gives the new entry an import priority that no sortable sibling already uses.
      Helper.SetUniqueImportPriority (MalNode, Helper.PrioritySortableChildElements(MalNode.ParentMalNode));
      ModifyName (NodeSearchMode.Local);
      datasetInclude = MalNode.ParentMalNode != null && MalNode.ParentMalNode.ParentExtension is Dataset;
    }

    public override void InitAfterLoad ()
    {
      // After loading, priorities are recalculated for all children of the parent, not only for
      // this entry.
      Helper.UpdatePriorityForChildren (MalNode.ParentMalNode);
      datasetInclude = MalNode.ParentMalNode != null && MalNode.ParentMalNode.ParentExtension is Dataset;
    }

    /// <summary>
    /// A sub-configuration is possible only when the grandparent node is the system itself.
    /// </summary>
    public override bool CreateSubConfigSupported => MalNode.ParentMalNode.ParentMalNode is IMalSystem;

    #endregion

    /// <summary>
    /// Notification for change of parameter "Path".
    /// </summary>
    public void NotificationParameterPath (string newPath)
    {
      newPath = newPath.Trim ();
      MalNode.WriteParameterValue ("Path", newPath);
      // In folder mode a missing trailing slash is appended and reported, so "cfg" becomes "cfg/";
      // file mode keeps the trimmed text as is.
      if (Mode == 1)
        if (!newPath.EndsWith ("/"))
        {
          Path = newPath + "/";
          MalNode.AddStatusInformation (Resources.InformationAddedSlashToIncludePath);
        }
    }

    public ConfigurationState CheckIncludeFileLocation ()
    {
      var temp = ConfigurationState.Ok;
      var fileNameTmp = string.Empty;
      var filePathTmp = string.Empty;
      // Backslashes become forward slashes, so the patterns only need to accept '/'; "a\b.ccmi" is
      // checked as "a/b.ccmi". The stored Path keeps its original form.
      var path = Path.Replace ('\\', '/');

      // The warning is removed first, so after the check it reflects only the current path.
      MalNode.RemoveStatus ((ushort) LoggerObject.UniqueStatusId.WarningIncludeFilePathNotValid);

      switch (Mode)
      {
        case 0: //file
          fileNameTmp = path;

          // A bare file name ending in .cfginclude or .ccmi, with no separator, control or
          // reserved character, is accepted whole.
          Match matchFileName = Regex.Match (path, @"^[^\x00-\x1F\x7F""*/:<>?\\|]+\.(cfginclude|ccmi)$");
          if (!matchFileName.Success)
          {
            // Otherwise the path must be one or more folder segments, each ending in '/', before
            // such a file name. Segments that are only "." or ".." fail, as does a leading '/' or
            // a drive colon.
            Match match = Regex.Match (path, @"^(([^\x00-\x1F\x7F""*\/:<>?\\|.][^\x00-\x1F\x7F""*\/:<>?\\|]*|\.[^\x00-\x1F\x7F""*\/:<>?\\|.][^\x00-\x1F\x7F""*\/:<>?\\|]*|\.\.[^\x00-\x1F\x7F""*\/:<>?\\|]+)\/)+([^\x00-\x1F\x7F""*\/:<>?\\|]+\.(cfginclude|ccmi))$");
            if (match.Success)
            {
              fileNameTmp = match.Groups[3].Value;
              // Group 3 is the file name, and the folder is the text before its first occurrence:
              // "cfg/sub/a.ccmi" gives name "a.ccmi" and path "cfg/sub/".
              filePathTmp = path.Substring (0, path.IndexOf (fileNameTmp, StringComparison.Ordinal));
            }
            else
            {
              temp |= ManageWarningStatus (UniqueStatusId.WarningIncludeFilePathNotValid,
                                           Resources.WarningIncludeFileNameNotValid);
            }
          }

          break;
        case 1: //folder              
          filePathTmp = path;

          // Folder mode accepts the same segment rules, and the text must end with '/': "logs/"
          // passes, "logs" fails.
          Match matchFolderName = Regex.Match (path, @"^(([^\x00-\x1F\x7F""*/:<>?\\|.][^\x00-\x1F\x7F""*/:<>?\\|]*|\.[^\x00-\x1F\x7F""*/:<>?\\|.][^\x00-\x1F\x7F""*/:<>?\\|]*|\.\.[^\x00-\x1F\x7F""*/:<>?\\|]+)\/)+$");
          if (!matchFolderName.Success)
          {
            temp |= ManageWarningStatus (UniqueStatusId.WarningIncludeFilePathNotValid,
                                         Resources.WarningIncludeFilePathNotValid);
          }

          break;
        default:
          // An unknown mode returns Error at once and leaves the name and path parameters
          // untouched.
          return ConfigurationState.Error;
      }

      // Both parameters are written even after a failed check; a rejected file path leaves the
      // whole text as the name and an empty path.
      FileName = fileNameTmp;
      FilePath = filePathTmp;

      return temp;
    }

    public override ConfigurationState CheckConfiguration ()
    {
      return ConfigurationState.Ok | CheckIncludeFileLocation ();
    }


    public override string DoExport (DatalogConfigurationWriter iw)
    {
      if (!CanExport ())
        return string.Empty;

      iw.WriteOpenTag ("include");

      iw.WriteParameter ("name", FileName, DatalogParameterType.StringWithoutInvComma);
      iw.WriteParameter ("path", FilePath, DatalogParameterType.StringWithoutInvComma);
      // The three boolean attributes are written through the writer with the node itself, not with
      // a value read here.
      iw.WriteParameter ("copy_to_dataset", MalNode, DatalogParameterType.Bool);
      iw.WriteParameter ("local", MalNode, DatalogParameterType.Bool);
      iw.WriteParameter ("optional", MalNode, DatalogParameterType.Bool);

      iw.WriteCloseTag ("include");

      return string.Empty;
    }
  }
}
