/*
 * Models one WLAN access point in the logger configuration, which it checks, imports and exports.
 * InitAfterUserCreate gives a new node a priority and a name, and CleanupBeforeUserDelete moves
 * the node to the end of its siblings before the parent's priorities are set again.
 * CheckConfiguration combines the SSID check and the key check. DoImport adds one access point
 * node for each "accesspoint" section of a read configuration. DoExport writes one "accesspoint"
 * block, and the file server and time server children write their own entries inside it.
 */
using System;
using System.Linq;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using EldeLio.Configuration.HelperClasses;
using Properties = EldeLio.Configuration.Properties;

namespace EldeLio
{
   public class AccessPoint : LoggerObject
   {
      //---------------------- Network SSID ----------------------
      public string NetworkName
      {
         get { return MalNode.ReadParameterValue("ssid", string.Empty).ToString(); }
      }

      #region Methods to initialize and cleanup user created nodes

      public override void InitAfterUserCreate()
      {
         // The node is not yet among its parent's children, so it gets the next priority: with 2
         // existing children it gets priority 3.
         if (MalNode.ParentMalNode.ChildMalNodeList.All(x => x != MalNode))
         {
            // When created during reader connect, the priority parameter is already added
            MalNode.WriteParameterValue("priority", MalNode.ParentMalNode.ChildMalNodeList.Count + 1);
         }

         // make sure the name is unique (among all nodes of the same name )
         ModifyName(NodeSearchMode.Local);
      }

      public override void CleanupBeforeUserDelete()
      {
         CleanupBeforeUserDeleteForChildren();

         var parent = MalNode.ParentMalNode;
         // The node is moved to index Count - 1, behind every sibling, before the parent's
         // priorities are set again.
         parent.MoveComponent(MalNode, parent.ChildMalNodeList.Count - 1);

         Helper.SetPriorityForChildren(parent);
      }
      #endregion

      #region Check methods
      public ConfigurationState CheckSsid()
      {
         var state = ConfigurationState.Ok;

         // ReadParameterValue falls back to an empty string, so a missing ssid and an empty ssid
         // both raise the warning.
         var networkNameSet = !string.IsNullOrEmpty(NetworkName);
         state |= ManageWarningStatus(UniqueStatusId.WarningNetworkNameMustBeProperlySet, Properties.Resources.WarningNetworkNameMustBeProperlySet, !networkNameSet);

         return state;
      }

      public ConfigurationState CheckKey()
      {
         var state = ConfigurationState.Ok;

         // A key_mgmt value of 0 is WPA_PSK, so only PSK needs a key of at least 8 characters:
         // "abc123" (6 characters) raises the warning, while WPA_EAP (1) never does.
         var keyIsSetByUser = (byte) MalNode.GetParameter("key_mgmt") != 0 || MalNode.GetParameter("key").ToString().Length >= 8;
         state |= ManageWarningStatus(UniqueStatusId.WarningKeyMustBeAtLeast8CharactersLong, Properties.Resources.WarningKeyMustBeAtLeast8CharactersLong, !keyIsSetByUser);

         return state;
      }

      public override ConfigurationState CheckConfiguration()
      {
         // Bitwise OR keeps the flags from both checks, so a warning from either one shows in the
         // result.
         return ConfigurationState.Ok |
            CheckSsid() |
            CheckKey();
      }
      #endregion // Check methods

      /// <summary>
      /// Takes the access points of an imported configuration's WLAN target back into the WLAN node.
      /// </summary>
      public static void DoImport(IMalNode wlanNode, DatalogConfigurationReader reader)
      {
         var wlanSection = reader.Find("datalog_cfg.settings.datatransfer.wlan");
         // Without a wlan section the WLAN node is left unchanged.
         if (wlanSection == null)
         {
            return;
         }

         // Only ssid and key are copied into each new AccessPoint node; its other parameters are
         // not set here.
         foreach (var section in wlanSection.CfgNodeChildList.Cast<CfgNode>().Where(x => x.Name == "accesspoint"))
         {
            var accessPoint = wlanNode.AddComponent("AccessPoint");
            section.SetMalNodeParameter(accessPoint, "ssid", DatalogParameterType.StringWithoutInvComma);
            section.SetMalNodeParameter(accessPoint, "key", DatalogParameterType.StringWithoutInvComma);
         }
      }

      public override string DoExport(DatalogConfigurationWriter iw)
      {
         // When export is not allowed, nothing is written, not even the tags.
         if (!CanExport())
         {
            return string.Empty;
         }

         MalNode.SetCurrentOperation(Properties.Resources.CurrentOperationExportingAccessPoint);
         {
            iw.WriteOpenTag("accesspoint");

            iw.WriteParameter("ssid", MalNode, DatalogParameterType.StringWithoutInvComma);
            
            var keyMgmt = (AuthenticationModes)(byte)MalNode.GetParameter("key_mgmt");
            // Each underscore in the enum name becomes a hyphen: WPA_PSK is written as "WPA-PSK"
            // and WPA_EAP as "WPA-EAP".
            iw.WriteParameter("key_mgmt", keyMgmt.ToString().Replace("_", "-"), DatalogParameterType.StringWithoutInvComma);

            switch (keyMgmt)
            {
               case AuthenticationModes.WPA_PSK:
               {
                  iw.WriteParameter("key", MalNode, DatalogParameterType.StringWithoutInvComma);
                  break;
               }

               case AuthenticationModes.WPA_EAP:
               {
                  var group = string.Empty;
                  var proto = string.Empty;

                  // WPA maps to TKIP/WPA, WPA2 to CCMP/WPA2, and WPA_WPA2 to "CCMP+TKIP" with
                  // proto left empty. Any other byte leaves both values empty. The same cipher
                  // text goes to both pairwise and group.
                  switch ((SecurityProtocolTypes)(byte) MalNode.GetParameter("proto"))
                  {
                     case SecurityProtocolTypes.WPA:
                     {
                        group = "TKIP";
                        proto = "WPA";
                        break;
                     }

                     case SecurityProtocolTypes.WPA2:
                     {
                        group = "CCMP";
                        proto = "WPA2";
                        break;
                     }

                     case SecurityProtocolTypes.WPA_WPA2:
                     {
                        group = "CCMP+TKIP";
                        break;
                     }
                  }

                  iw.WriteParameter("proto", proto, DatalogParameterType.StringWithoutInvComma);
                  iw.WriteParameter("pairwise", group, DatalogParameterType.StringWithoutInvComma);
                  iw.WriteParameter("group", group, DatalogParameterType.StringWithoutInvComma);
                  iw.WriteParameter("identity", MalNode, DatalogParameterType.StringWithoutInvComma);
                  iw.WriteParameter("password", MalNode, DatalogParameterType.StringWithoutInvComma);
                  // The byte is written as a LoginModes name: 0 gives "default" and 1 gives
                  // "none".
                  iw.WriteParameter("cert", ((LoginModes)(byte)MalNode.GetParameter("cert")).ToString(), DatalogParameterType.StringWithoutInvComma);
                  break;
               }
            }

            // TCP/IP
            var requestDynamicIp = (bool)MalNode.ReadParameterValue("RequestDynamicIpAddr", false);
            // With DHCP the literal "dhcp" is written; otherwise the stored uint, 0 if absent, is
            // formatted as an IPv4 address.
            if(requestDynamicIp)
            {
               iw.WriteParameter("loggerip", "dhcp", DatalogParameterType.StringWithoutInvComma);
            }
            else
            {
               var staticLoggerIp = (uint)MalNode.ReadParameterValue("StaticLoggerIpAddr", 0u);
               iw.WriteParameter("loggerip", staticLoggerIp, DatalogParameterType.IpV4Addr);
            }

            // Accesspoint specific parameters
            var networkMode = (byte)MalNode.ReadParameterValue("NetworkMode", (byte)1);
            // Infrastructure is "yes" only when NetworkMode is 1, which is also the default when
            // the parameter is missing.
            iw.WriteParameter("infrastructure", networkMode == 1, DatalogParameterType.YesNo);

            var connectPriority = (byte)MalNode.ReadParameterValue("connectPriority", (byte)0);
            // The "priority" entry comes from the connectPriority parameter, or 0 if it is absent.
            iw.WriteParameter("priority", connectPriority, DatalogParameterType.Integer);

            // Both server containers are optional. Their children are written in list order, and
            // the cast expects every child's extension to be a FileServer.
            var fileServerContainerNode = MalNode.GetFirstChildOfType("FileServerNode", false);
            if (fileServerContainerNode != null)
            {
               foreach (var childMalNode in fileServerContainerNode.ChildMalNodeList)
               {
                  ((FileServer)childMalNode.Extension).DoExport(iw);
               }
            }

            var timeServerContainerNode = MalNode.GetFirstChildOfType("TimeServerNode", false);
            if (timeServerContainerNode != null)
            {
               foreach (var childMalNode in timeServerContainerNode.ChildMalNodeList)
               {
                  ((TimeServer)childMalNode.Extension).DoExport(iw);
               }
            }

            // The tag is closed only after the server entries, so they end up nested inside the
            // block.
            iw.WriteCloseTag("accesspoint");
         }
         // All output goes through the writer, so the return value is always empty.
         return string.Empty;
      }

      /// <summary>
      /// These enums are cast from byte parameters, and their member names are the text written to
      /// the export.
      /// </summary>
      enum AuthenticationModes
      {
         WPA_PSK = 0,
         WPA_EAP
      };

      enum LoginModes
      {
         @default = 0,
         none
      };

      enum SecurityProtocolTypes
      {
         WPA = 0,
         WPA2,
         WPA_WPA2
      };
   }
}
