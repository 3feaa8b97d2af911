/*
 * A comment node whose text is exported as datalog lines, each prefixed with "#". The static
 * overload exports every active comment node in a given list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using EldeLio.Configuration.HelperClasses;

namespace EldeLio
{
   public class ConfigurationComment : LoggerObject, ISupportSubConfig
   {
      public override void InitAfterUserCreate()
      {
         ModifyName(NodeSearchMode.Local);
      }

      #region Properties

      private string CommentText
      {
         get
         {
            var malComment = MalNode as IMalComment;
            // A node that is not an IMalComment yields empty text, which exports as a single "#"
            // line.
            return malComment != null ? malComment.CommentText : string.Empty;
         }
      }
      #endregion

      public override string DoExport(DatalogConfigurationWriter iw)
      {
         // The two-character endings are listed first so each counts as one break. Empty lines are
         // kept, so "a\n\nb" becomes "#a", "#" and "#b".
         var lines = CommentText.Split(new[] { "\r\n", "\n\r", "\n", "\r" }, StringSplitOptions.None);
         foreach (var line in lines)
         {
            iw.WriteLine("#" + line);
         }
         return string.Empty;
      }

      public static void DoExport(DatalogConfigurationWriter iw, List<IMalNode> nodes)
      {
         // Inactive nodes and nodes with other extension types are skipped.
         foreach (var child in nodes.Where(x => x.Active && x.Extension is ConfigurationComment).ToList())
            ((ConfigurationComment)child.Extension).DoExport(iw);
      }
   }
}
