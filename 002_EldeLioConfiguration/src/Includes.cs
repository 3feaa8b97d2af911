/*
 * Groups Include children under a container node and writes them into a single includes element.
 * GetIncludes finds the system's child named "Includes" and returns its Include extensions. Two
 * static entry points choose the entries for a call. DoExportLocalIncludes takes those whose
 * container lies directly under a given parent. DoExportSystemIncludes takes the non-dataset ones,
 * split by the exportAfterScripts flag. Both hand the caller's node list to the private DoExport
 * of the container that owns the first match, and that DoExport filters the container's own
 * children again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EldeLio.Configuration.HelperClasses;
using EldeLio.Configuration.Properties;
using CALVETIX.Import.Interfaces.Constants;
using CALVETIX.Import.Interfaces.Constants.Datalog;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared.Types;

namespace EldeLio
{
  public class Includes : LoggerObject, ISupportSubConfig
  {

    #region Methods

    public override void InitAfterUserCreate ()
    {
      InitAfterUserCreateForChildren ();
    }

    public override void CleanupBeforeUserDelete ()
    {
      CleanupBeforeUserDeleteForChildren ();
    }


    public override bool CreateSubConfigSupported => MalNode.ParentMalNode is IMalSystem;

    public static List<Include> GetIncludes (IMalNode node)
    {
      IMalSystem iMalSystem = node.MalSystem;
      if (iMalSystem == null)
        return new List<Include> ();

      // The container is found only by the exact name "Includes"; without it, or without a system,
      // the list is empty.
      IMalNode child = iMalSystem.ChildMalNodeList.Find (x => x.Name == "Includes");
      if (child == null)
        return new List<Include> ();

      return child.ChildExtensionList.OfType<Include> ().ToList ();
    }

    public override bool CanExport ()
    {
      // A container with no children is never exported.
      if (MalNode.ChildMalNodeList.Count < 1)
        return false;

      return base.CanExport ();
    }
    private void DoExport (DatalogConfigurationWriter iw, List<IMalNode> nodes, bool exportAfterScripts)
    {
      if (!CanExport ())
        return;
      // A child is kept only if it is in the caller's list, is an Include whose configuration
      // check is Ok, and either is a dataset include or has ExportAfterScripts equal to the flag.
      // Dataset includes therefore pass regardless of the flag.
      var includeChildren = MalNode.ChildMalNodeList.Where (x => nodes.Contains (x) && ((x as IMalNode)?.Extension is Include) && ((Include) ((IMalNode) x).Extension).CheckConfiguration () == ConfigurationState.Ok && ( ((Include) ((IMalNode) x).Extension).datasetInclude || ((Include) ((IMalNode) x).Extension).ExportAfterScripts == exportAfterScripts) ).ToList ();
      // Nothing is written, not even an empty includes element, when no child qualifies.
      if (includeChildren.Count < 1)
        return;

      iw.WriteOpenTag ("includes");

      foreach (var node in includeChildren)
      {
        var extension = (Include) ((IMalNode) node).Extension;
        extension.DoExport (iw);
      }
      
      iw.WriteCloseTag ("includes");
    }

    public static void DoExportLocalIncludes (DatalogConfigurationWriter iw, IMalNode parentNode, List<IMalNode> nodes)
    {
      if (parentNode == null || nodes == null || nodes.Count == 0)
        return;

      // An Include whose grandparent is parentNode sits in an Includes container directly below
      // that parent.
      var includes = nodes.Where (x => (x as IMalNode)?.Extension is Include && x.ParentMalNode?.ParentMalNode == parentNode).ToList ();
      // The first match's container does the export, always with exportAfterScripts false.
      if (includes.Count > 0)
        ((Includes) includes[0].ParentExtension).DoExport (iw, nodes, false);
    }

    public static void DoExportSystemIncludes (DatalogConfigurationWriter iw, List<IMalNode> nodes, bool exportAfterScripts)
    {
      if (nodes == null || nodes.Count == 0)
        return;

      // Dataset includes are left out here, so they are written only by the local pass.
      var includes = nodes.Where (x => (x as IMalNode)?.Extension is Include && (((Include) ((IMalNode) x).Extension).datasetInclude == false)).ToList ();
      if (includes.Count > 0)
        ((Includes) includes[0].ParentExtension).DoExport (iw, nodes, exportAfterScripts);
    }

    #endregion
  }
}
