/*
 * Builds two texts in the same nested tag-and-key format for a given selection of configuration
 * nodes: the main configuration text and the include text that receives the selected nodes.
 * GetExpectedExport walks one fixed sample configuration section by section and sends each
 * fragment to one side. A wrapper tag goes to every side that ends up holding at least one of its
 * children, and the display section is split between both sides. Wrapper choices come from Any and
 * All checks over the NodeExportSections lists, and fragments placed in the include text get the
 * aliasRef flag while their main-text copies get false. Dataset and ring-buffer content passes
 * through extra buffers that are stitched into the include text at the end, and because everything
 * is plain concatenation, the order of the steps is the order of the resulting text.
 */
using System.Collections.Generic;
using System.Linq;

namespace EldeLio.Configuration.Tests
{
  public partial class SubConfigurationTests
  {
    /// <summary>
    /// Builds cfgExport and includeExport from scratch using only the two parameters, the
    /// NodeExportSections lists and the class's fixed fragments. nodesInInclude is only queried
    /// with Contains and Any, so its order and any duplicates have no effect. An empty list sends
    /// every fragment to cfgExport and leaves includeExport empty, because every include-side
    /// append sits behind a membership test. A null list fails at the first Contains call. Every
    /// literal ends its lines with CRLF, so any comparison against these texts depends on that
    /// line-ending style.
    /// </summary>
    private static void GetExpectedExport(
      bool aliasRef, List<NodesInInclude> nodesInInclude, out string cfgExport, out string includeExport)
    {
      // The include text has no header of its own. It starts empty and only grows when some
      // selected node pulls a fragment into it.
      includeExport = string.Empty;
      // The main text opens with fixed header pieces that are interleaved with the four channel
      // blocks. A channel block is skipped here when its channel node is selected, and the same
      // block is then written into the include text further down.
      cfgExport = cfgHeaderSettingsCanBegin;
      // Example: with CAN_01 selected, cfgExport goes straight from the opening piece to the
      // CAN-to-LIN joining piece, and cfgHeaderCan01 appears only in the include text inside a can
      // wrapper.
      if (!nodesInInclude.Contains(NodesInInclude.CAN_01))
        cfgExport += cfgHeaderCan01;
      // The joining pieces are written whether or not a channel block was skipped, so the main
      // text keeps its surrounding structure even when every channel is moved.
      cfgExport += cfgHeaderSettingsCanChLinBegin;
      if (!nodesInInclude.Contains(NodesInInclude.LIN_01))
        cfgExport += cfgHeaderLin01;
      cfgExport += cfgHeaderSettingsLinChFlexRayBegin;
      if (!nodesInInclude.Contains(NodesInInclude.FlexRay_01))
        cfgExport += cfgHeaderFlexRay01;
      cfgExport += cfgHeaderSettingsFlexRayChEthBegin;
      if (!nodesInInclude.Contains(NodesInInclude.ETH_Front))
        cfgExport += cfgHeaderEthernetFront;
      // After this piece the main text has all channel settings that were not moved. The remaining
      // settings sections are appended below.
      cfgExport += cfgHeaderSettingsEthChEnd;

      // Export settings
      string exportSettingsTemp = string.Empty;
      // Settings is checked with Any: if at least one listed settings node is selected, the
      // include text needs its own settings wrapper, which is opened here and closed once the
      // data-transfer block has been written.
      bool commonSettingsTag = NodeExportSections.Settings.Any(nodesInInclude.Contains);
      // Only the include side opens a settings tag in this method. The main text's settings
      // framing comes from the fixed header pieces.
      if (commonSettingsTag)
        includeExport += "<settings>\r\n";
      // Each moved channel gets its own wrapper in the include text. The order CAN, LIN, FlexRay,
      // Ethernet matches the order in the main header, so the two texts list channels the same
      // way.
      if (nodesInInclude.Contains(NodesInInclude.CAN_01))
      {
        // The indentation of two spaces places the channel wrapper one level inside the include's
        // settings wrapper.
        includeExport += "  <can>\r\n";
        includeExport += cfgHeaderCan01;
        includeExport += "  </can>\r\n";
      }
      if (nodesInInclude.Contains(NodesInInclude.LIN_01))
      {
        includeExport += "  <lin>\r\n";
        includeExport += cfgHeaderLin01;
        includeExport += "  </lin>\r\n";
      }
      if (nodesInInclude.Contains(NodesInInclude.FlexRay_01))
      {
        includeExport += "  <flexray>\r\n";
        includeExport += cfgHeaderFlexRay01;
        includeExport += "  </flexray>\r\n";
      }
      if (nodesInInclude.Contains(NodesInInclude.ETH_Front))
      {
        includeExport += "  <ethernet>\r\n";
        includeExport += cfgHeaderEthernetFront;
        includeExport += "  </ethernet>\r\n";
      }
      // The video interface settings have no node that selects them, so they are always written to
      // the main text, directly after the channel settings.
      cfgExport += "  <video>\r\n" +
                   "    <videobox>\r\n" +
                   "      num=1\r\n" +
                   "      alias='Video Interface 01'\r\n" +
                   "      network=1.1.1.0\r\n" +
                   "      netmask=255.255.255.0\r\n" +
                   "    </videobox>\r\n" +
                   "    <videobox>\r\n" +
                   "      num=2\r\n" +
                   "      alias='Video Interface 02'\r\n" +
                   "      network=2.2.2.0\r\n" +
                   "      netmask=255.255.255.0\r\n" +
                   "    </videobox>\r\n" +
                   "  </video>\r\n";
      // Audio wrappers use the pattern shared by most sections below. Any decides whether the
      // include side needs the wrapper, and not-All decides whether the main side still has
      // something left to wrap.
      bool exportSettingsAudio1 = NodeExportSections.SettingsAudio.Any(nodesInInclude.Contains);
      if (exportSettingsAudio1)
        includeExport += "  <audio>\r\n";
      // Example: if SettingsAudio lists both audio nodes and only Can10_AudioVocan is selected,
      // Any is true and All is false, so both sides open an audio tag. The vocan block goes to the
      // include text and the casm block stays in the main text.
      bool exportSettingsAudio2 = !NodeExportSections.SettingsAudio.All(nodesInInclude.Contains);
      if (exportSettingsAudio2)
        cfgExport += "  <audio>\r\n";
      // Each audio block goes to exactly one side. Whether that side has an open wrapper depends
      // on the two flags above.
      if (nodesInInclude.Contains(NodesInInclude.Can10_AudioVocan))
        includeExport += cfgHeaderAudioVocan;
      else
        cfgExport += cfgHeaderAudioVocan;
      if (nodesInInclude.Contains(NodesInInclude.Can09_AudioCasm))
        includeExport += cfgHeaderAudioCasm;
      else
        cfgExport += cfgHeaderAudioCasm;
      // The closing tags reuse the same two flags as the opening tags, so each side gets a closing
      // tag exactly when it got an opening tag.
      if (exportSettingsAudio1)
        includeExport += "  </audio>\r\n";
      if (exportSettingsAudio2)
        cfgExport += "  </audio>\r\n";
      // The UPS settings block has no selecting node and always stays in the main text, after the
      // audio section.
      cfgExport += cfgHeaderUps;

      // This is the partial PPP case: at least one wake-on child is selected, and neither the PPP
      // node nor the PPP_WakeOn parent is. Only in this case are the two children split between
      // the sides. Otherwise the whole PPP block moves or stays as one piece in the branch below.
      if (nodesInInclude.Any(x => x == NodesInInclude.PPP_WakeOn_Call1 || x == NodesInInclude.PPP_WakeOn_Text1) &&
          !nodesInInclude.Contains(NodesInInclude.PPP) &&
          !nodesInInclude.Contains(NodesInInclude.PPP_WakeOn))
      {
        // The include side opens both PPP wrappers without a check, because the branch condition
        // guarantees that at least one child lands here.
        includeExport += "  <ppp>\r\n    <pppch>\r\n";
        // This temporary string collects the children that stay in the main text, so their
        // wrappers can be added only if something is left over.
        exportSettingsTemp = string.Empty;
        // Each wake-on child goes to the include text when its own node is selected, and otherwise
        // to the leftover buffer for the main text.
        if (nodesInInclude.Contains(NodesInInclude.PPP) || nodesInInclude.Contains(NodesInInclude.PPP_WakeOn) ||
            nodesInInclude.Contains(NodesInInclude.PPP_WakeOn_Call1))
          includeExport += cfgHeaderPppCall1;
        else
          exportSettingsTemp += cfgHeaderPppCall1;
        if (nodesInInclude.Contains(NodesInInclude.PPP) || nodesInInclude.Contains(NodesInInclude.PPP_WakeOn) ||
            nodesInInclude.Contains(NodesInInclude.PPP_WakeOn_Text1))
          includeExport += cfgHeaderPppText1;
        else
          exportSettingsTemp += cfgHeaderPppText1;
        // The include wrappers are closed right after the children, before any main-text content
        // is added for this section.
        includeExport += "    </pppch>\r\n  </ppp>\r\n";
        // Example: with only PPP_WakeOn_Call1 selected, the call block goes to the include text
        // and the text block is left over, so the main text gets its own ppp and pppch wrappers
        // around the text block.
        if (!string.IsNullOrEmpty(exportSettingsTemp))
        {
          exportSettingsTemp = "  <ppp>\r\n    <pppch>\r\n" + exportSettingsTemp +
              "    </pppch>\r\n  </ppp>\r\n";
        }
        // When both wake-on children are selected, the leftover string is still empty at this
        // point, and appending it leaves the main text without any PPP section.
        cfgExport += exportSettingsTemp;
      }
      else
      {
        // This is the unsplit PPP section with both wake-on entries and their fixed values, built
        // once so it can be sent as a whole to either side.
        exportSettingsTemp = "  <ppp>\r\n    <pppch>\r\n" +
                             "      <wakeoncall>\r\n" +
                             "        number=1234\r\n" +
                             "      </wakeoncall>\r\n" +
                             "      <wakeontext>\r\n" +
                             "        passphrase=asdf\r\n" +
                             "      </wakeontext>\r\n" +
                             "    </pppch>\r\n" +
                             "  </ppp>\r\n";
        // Selecting either PPP or PPP_WakeOn moves the whole section to the include text. With
        // neither selected, and no wake-on child selected, it stays in the main text.
        if (nodesInInclude.Contains(NodesInInclude.PPP) ||
            nodesInInclude.Contains(NodesInInclude.PPP_WakeOn))
          includeExport += exportSettingsTemp;
        else
          cfgExport += exportSettingsTemp;
      }

      // ETH_Front is added to the Any check because selecting it also pulls the Ethernet XCP block
      // and the front DLT block into the include text. Without this term those blocks would land
      // there with no signalengines wrapper around them.
      bool signalenginesTag = NodeExportSections.SignalEngines.Any(nodesInInclude.Contains) || nodesInInclude.Contains(NodesInInclude.ETH_Front);
      if (signalenginesTag)
        includeExport += "  <signalengines>\r\n";
      // The main side uses not-All: it keeps a signalengines wrapper unless every listed
      // signal-engine node has moved. ETH_Front does not appear in this check.
      bool exportCfgSignalenginesTag = !NodeExportSections.SignalEngines.All(nodesInInclude.Contains);
      if (exportCfgSignalenginesTag)
        cfgExport += "  <signalengines>\r\n";

      // The moved CCP fragment is built with aliasRef, while the copy kept in the main text is
      // always built with false. The same split holds for every helper call that takes the flag in
      // this method.
      if (nodesInInclude.Contains(NodesInInclude.Can03_A2L_CCP))
        includeExport += cfgSettingsSignalenginesCcp(aliasRef);
      else
        cfgExport += cfgSettingsSignalenginesCcp(false);

      // The XCP sub-wrapper follows the same Any / not-All pattern, one indentation level deeper,
      // with ETH_Front added for the reason given for the signalengines wrapper.
      bool exportSettingsXcp = NodeExportSections.SignalEnginesXcp.Any(nodesInInclude.Contains) || nodesInInclude.Contains(NodesInInclude.ETH_Front);
      if (exportSettingsXcp)
        includeExport += "    <xcp>\r\n";
      bool exportSettingsXcpCfg = !NodeExportSections.SignalEnginesXcp.All(nodesInInclude.Contains);
      if (exportSettingsXcpCfg)
        cfgExport += "    <xcp>\r\n";

      // Each of the three XCP blocks (CAN, FlexRay, Ethernet) decides its side on its own, so any
      // mix of the three can end up split across the two xcp wrappers.
      if (nodesInInclude.Contains(NodesInInclude.Can04_A2L_XCP))
        includeExport += cfgSettingsSignalenginesXcpCan(aliasRef);
      else
        cfgExport += cfgSettingsSignalenginesXcpCan(false);
      if (nodesInInclude.Contains(NodesInInclude.FlexRay02_A2L_XCP))
        includeExport += cfgSettingsSignalenginesXcpFlexRay(aliasRef);
      else
        cfgExport += cfgSettingsSignalenginesXcpFlexRay(false);
      // The Ethernet XCP block moves when either its own node or the whole ETH_Front channel is
      // selected.
      if (nodesInInclude.Contains(NodesInInclude.ETHfront_A2L_XCP) || nodesInInclude.Contains(NodesInInclude.ETH_Front))
        includeExport += cfgSettingsSignalenginesXcpEth;
      else
        cfgExport += cfgSettingsSignalenginesXcpEth;

      // The closing xcp tags depend on the same flags as the opening ones, so nesting stays
      // balanced on each side.
      if (exportSettingsXcp)
        includeExport += "    </xcp>\r\n";
      if (exportSettingsXcpCfg)
        cfgExport += "    </xcp>\r\n";

      // The KWP and UDS blocks sit directly in signalengines with no sub-wrapper, so only their
      // own node decides where they go.
      if (nodesInInclude.Contains(NodesInInclude.Can05_A2L_KWP))
        includeExport += cfgSettingsSignalenginesKwpCan(aliasRef);
      else
        cfgExport += cfgSettingsSignalenginesKwpCan(false);

      if (nodesInInclude.Contains(NodesInInclude.Can07_PDX_UDS))
        includeExport += cfgSettingsSignalenginesUdsCan(aliasRef);
      else
        cfgExport += cfgSettingsSignalenginesUdsCan(false);

      // The SOME/IP sub-wrapper uses the same Any / not-All pattern. Unlike XCP and DLT, it has no
      // extra channel-node term.
      bool exportSettingsSomeIp = NodeExportSections.SignalEnginesSomeIp.Any(nodesInInclude.Contains);
      if (exportSettingsSomeIp)
        includeExport += "    <someip>\r\n";
      bool exportSettingsSomeIpCfg = !NodeExportSections.SignalEnginesSomeIp.All(nodesInInclude.Contains);
      if (exportSettingsSomeIpCfg)
        cfgExport += "    <someip>\r\n";

      // The two SOME/IP blocks are routed on their own. Selecting only ETH04_FIBEX_SomeIP1 puts
      // block 1 in the include text and block 2 in the main text, each inside its own someip
      // wrapper.
      if (nodesInInclude.Contains(NodesInInclude.ETH04_FIBEX_SomeIP1))
        includeExport += cfgSettingsSignalenginesSomeIp1;
      else
        cfgExport += cfgSettingsSignalenginesSomeIp1;
      if (nodesInInclude.Contains(NodesInInclude.ETH04_FIBEX_SomeIP2))
        includeExport += cfgSettingsSignalenginesSomeIp2;
      else
        cfgExport += cfgSettingsSignalenginesSomeIp2;

      if (exportSettingsSomeIp)
        includeExport += "    </someip>\r\n";
      if (exportSettingsSomeIpCfg)
        cfgExport += "    </someip>\r\n";

      // The DLT sub-wrapper adds ETH_Front to Any because that channel node pulls the front DLT
      // block into the include text, as the check below shows.
      bool exportSettingsDlt = NodeExportSections.SignalEnginesDlt.Any(nodesInInclude.Contains) || nodesInInclude.Contains(NodesInInclude.ETH_Front);
      if (exportSettingsDlt)
        includeExport += "    <dlt>\r\n";
      bool exportSettingsDltCfg = !NodeExportSections.SignalEnginesDlt.All(nodesInInclude.Contains);
      if (exportSettingsDltCfg)
        cfgExport += "    <dlt>\r\n";

      // The front DLT block follows either its own node or ETH_Front. The second DLT block only
      // follows ETH05_DLT2.
      if (nodesInInclude.Contains(NodesInInclude.ETHfront_DLT1) || nodesInInclude.Contains(NodesInInclude.ETH_Front))
        includeExport += cfgSettingsSignalenginesDltFront;
      else
        cfgExport += cfgSettingsSignalenginesDltFront;
      if (nodesInInclude.Contains(NodesInInclude.ETH05_DLT2))
        includeExport += cfgSettingsSignalenginesDltEth5;
      else
        cfgExport += cfgSettingsSignalenginesDltEth5;

      if (exportSettingsDlt)
        includeExport += "    </dlt>\r\n";
      if (exportSettingsDltCfg)
        cfgExport += "    </dlt>\r\n";

      // J1939 is the last signal-engine block, so it is written before both signalengines wrappers
      // are closed.
      if (nodesInInclude.Contains(NodesInInclude.Can08_DBC_J1939))
        includeExport += cfgSettingsSignalenginesJ1939(aliasRef);
      else
        cfgExport += cfgSettingsSignalenginesJ1939(false);

      // Closing signalengines on each side mirrors the opening flags computed at the start of the
      // signal-engine part.
      if (signalenginesTag)
        includeExport += "  </signalengines>\r\n";
      if (exportCfgSignalenginesTag)
        cfgExport += "  </signalengines>\r\n";

      // The data-transfer block is the last entry inside settings. On the include side it is
      // written before the settings wrapper is closed.
      if (nodesInInclude.Contains(NodesInInclude.DataTransfer))
        includeExport += cfgDataTransfer;
      else
        cfgExport += cfgDataTransfer;

      // This closes the include-side settings wrapper only if it was opened, that is, when at
      // least one settings node was selected.
      if (commonSettingsTag)
        includeExport += "</settings>\r\n";

      // cfgHeader2 always goes to the main text, between the settings part and the includes part.
      cfgExport += cfgHeader2;

      // tagIncludes tells whether any include-related node is selected. The split branch runs only
      // when some of them are selected and the parent Includes node is not, so that selecting the
      // parent always moves the whole block.
      bool tagIncludes = NodeExportSections.SystemIncludes.Any(nodesInInclude.Contains);
      if (tagIncludes && !nodesInInclude.Contains(NodesInInclude.Includes))
      {
        // In the split case, the include side always gets an includes wrapper, because at least
        // one of the two entries is selected.
        includeExport += "<includes>\r\n";
        exportSettingsTemp = string.Empty;
        // Each of the two include entries goes to the include text if selected, and otherwise to
        // the leftover buffer for the main text.
        if (nodesInInclude.Contains(NodesInInclude.Include1))
          includeExport += cfgInclude1;
        else
          exportSettingsTemp += cfgInclude1;
        if (nodesInInclude.Contains(NodesInInclude.Include2))
          includeExport += cfgInclude2;
        else
          exportSettingsTemp += cfgInclude2;
        includeExport += "</includes>\r\n";
        // The main side gets an includes wrapper only if at least one entry is left over. With
        // both entries selected, the main text has no includes section.
        if (!string.IsNullOrEmpty(exportSettingsTemp))
          exportSettingsTemp = "<includes>\r\n" + exportSettingsTemp + "</includes>\r\n";
        cfgExport += exportSettingsTemp;
      }
      else
      {
        // This is the unsplit includes section with both entries, used when the parent node is
        // selected or when no include-related node is selected.
        exportSettingsTemp = "<includes>\r\n" +
                             "  <include>\r\n"+
                             "    name=file.cfginclude\r\n"+
                             "    path=path/to/\r\n"+
                             "    copy_to_dataset=1\r\n"+
                             "    local=0\r\n"+
                             "    optional=0\r\n"+
                             "  </include>\r\n"+
                             "  <include>\r\n"+
                             "    path=path/to/dir/\r\n"+
                             "    copy_to_dataset=1\r\n"+
                             "    local=0\r\n"+
                             "    optional=0\r\n"+
                             "  </include>\r\n"+
                             "</includes>\r\n";
        // Selecting the Includes parent moves the whole block. Otherwise it stays in the main text
        // unchanged.
        if (nodesInInclude.Contains(NodesInInclude.Includes))
          includeExport += exportSettingsTemp;
        else
          cfgExport += exportSettingsTemp;
      }

      // Calc-tables follow the includes pattern: the split happens only when some calcdefines node
      // is selected but the Formulas parent is not.
      bool tagCalcdefines = NodeExportSections.Calcdefines.Any(nodesInInclude.Contains);
      if (tagCalcdefines && !nodesInInclude.Contains(NodesInInclude.Formulas))
      {
        includeExport += "<calcdefines>\r\n";
        exportSettingsTemp = string.Empty;
        // The Formula 3 tables move with Formulas_Formula3_Calctables. The same node also moves
        // the Formula 3 signal in the signals part, so the tables and the signal end up on the
        // same side.
        if (nodesInInclude.Contains(NodesInInclude.Formulas_Formula3_Calctables))
          includeExport += cfgCalcdefinesTablesF3;
        else
          exportSettingsTemp += cfgCalcdefinesTablesF3;
        if (nodesInInclude.Contains(NodesInInclude.Formulas_Formula4_Calctables))
          includeExport += cfgCalcdefinesTablesF4;
        else
          exportSettingsTemp += cfgCalcdefinesTablesF4;
        includeExport += "</calcdefines>\r\n";
        // As with includes, the main side gets a calcdefines wrapper only when at least one table
        // set stays behind.
        if (!string.IsNullOrEmpty(exportSettingsTemp))
          exportSettingsTemp = "<calcdefines>\r\n" + exportSettingsTemp + "</calcdefines>\r\n";
        cfgExport += exportSettingsTemp;
      }
      else
      {
        // These are the full calc-table definitions for both formulas, four tables each with four
        // points, used when the calcdefines section is not split.
        exportSettingsTemp = "<calcdefines>\r\n" +
                             "  <calctable>\r\n" +
                             "    name='Formula 03_calctable_0'\r\n" +
                             "    interpolate=1\r\n" +
                             "    extrapolate=0\r\n" +
                             "    <tablepoint>\r\n" +
                             "      x=0\r\n" +
                             "      y=0\r\n" +
                             "    </tablepoint>\r\n" +
                             "    <tablepoint>\r\n" +
                             "      x=1\r\n" +
                             "      y=1\r\n" +
                             "    </tablepoint>\r\n" +
                             "    <tablepoint>\r\n" +
                             "      x=2\r\n" +
                             "      y=2\r\n" +
                             "    </tablepoint>\r\n" +
                             "    <tablepoint>\r\n" +
                             "      x=3\r\n" +
                             "      y=3\r\n" +
                             "    </tablepoint>\r\n" +
                             "  </calctable>\r\n" +
                             "  <calctable>\r\n" +
                             "    name='Formula 03_calctable_1'\r\n" +
                             "    interpolate=1\r\n" +
                             "    extrapolate=0\r\n" +
                             "    <tablepoint>\r\n" +
                             "      x=0.001\r\n" +
                             "      y=0.1\r\n" +
                             "    </tablepoint>\r\n" +
                             "    <tablepoint>\r\n" +
                             "      x=1.5\r\n" +
                             "      y=1.999999\r\n" +
                             "    </tablepoint>\r\n" +
                             "    <tablepoint>\r\n" +
                             "      x=20\r\n" +
                             "      y=2\r\n" +
                             "    </tablepoint>\r\n" +
                             "    <tablepoint>\r\n" +
                             "      x=3.1415\r\n" +
                             "      y=2.7182\r\n" +
                             "    </tablepoint>\r\n" +
                             "  </calctable>\r\n" +
                             "  <calctable>\r\n" +
                             "    name='Formula 04_calctable_0'\r\n" +
                             "    interpolate=1\r\n" +
                             "    extrapolate=0\r\n" +
                             "    <tablepoint>\r\n" +
                             "      x=-0.1\r\n" +
                             "      y=0.1\r\n" +
                             "    </tablepoint>\r\n" +
                             "    <tablepoint>\r\n" +
                             "      x=-1.2\r\n" +
                             "      y=-1.2\r\n" +
                             "    </tablepoint>\r\n" +
                             "    <tablepoint>\r\n" +
                             "      x=2.3\r\n" +
                             "      y=-2.3\r\n" +
                             "    </tablepoint>\r\n" +
                             "    <tablepoint>\r\n" +
                             "      x=3.4\r\n" +
                             "      y=3.4\r\n" +
                             "    </tablepoint>\r\n" +
                             "  </calctable>\r\n" +
                             "  <calctable>\r\n" +
                             "    name='Formula 04_calctable_1'\r\n" +
                             "    interpolate=1\r\n" +
                             "    extrapolate=0\r\n" +
                             "    <tablepoint>\r\n" +
                             "      x=-1\r\n" +
                             "      y=100\r\n" +
                             "    </tablepoint>\r\n" +
                             "    <tablepoint>\r\n" +
                             "      x=2000\r\n" +
                             "      y=-2000\r\n" +
                             "    </tablepoint>\r\n" +
                             "    <tablepoint>\r\n" +
                             "      x=3\r\n" +
                             "      y=3\r\n" +
                             "    </tablepoint>\r\n" +
                             "    <tablepoint>\r\n" +
                             "      x=-3.1415\r\n" +
                             "      y=-2.7182\r\n" +
                             "    </tablepoint>\r\n" +
                             "  </calctable>\r\n" +
                             "</calcdefines>\r\n";
        // Formulas moves the whole table block. This is the same node that moves all six formula
        // signals further down.
        if (nodesInInclude.Contains(NodesInInclude.Formulas))
          includeExport += exportSettingsTemp;
        else
          cfgExport += exportSettingsTemp;
      }

      // The include side needs a signals wrapper when a listed signal node is selected, or when
      // any of the four channel nodes is selected. Those channel nodes also pull their own signal
      // blocks (CAN manual and DBC, LIN, FlexRay ARXML, Ethernet XCP) into the include text.
      bool exportSignalsTag = NodeExportSections.Signals.Any(nodesInInclude.Contains) ||
                              nodesInInclude.Contains(NodesInInclude.CAN_01) ||
                              nodesInInclude.Contains(NodesInInclude.LIN_01) ||
                              nodesInInclude.Contains(NodesInInclude.FlexRay_01) ||
                              nodesInInclude.Contains(NodesInInclude.ETH_Front);
      if (exportSignalsTag)
        includeExport += "<signals>\r\n";
      // The main text opens signals without a check, so it keeps an empty signals section even if
      // every signal block has moved.
      cfgExport += "<signals>\r\n";

      // Manual CAN messages move with their own node or with the whole CAN_01 channel. When moved,
      // the helper gets aliasRef.
      if (nodesInInclude.Contains(NodesInInclude.Can01_ManualMessages) ||
        nodesInInclude.Contains(NodesInInclude.CAN_01))
        includeExport += cfgSignalsCanManual(aliasRef);
      else
        cfgExport += cfgSignalsCanManual(false);
      // Each UPS status signal moves with the UPS_Status parent or with its own signal node. This
      // parent-or-child rule is repeated for most signal pairs below.
      if (nodesInInclude.Contains(NodesInInclude.UPS_Status) ||
        nodesInInclude.Contains(NodesInInclude.UPS_Status_Signal1))
        includeExport += cfgSignalsUps1;
      else
        cfgExport += cfgSignalsUps1;
      if (nodesInInclude.Contains(NodesInInclude.UPS_Status) ||
        nodesInInclude.Contains(NodesInInclude.UPS_Status_Signal2))
        includeExport += cfgSignalsUps2;
      else
        cfgExport += cfgSignalsUps2;
      // CAN DBC signals, like the manual messages, also follow CAN_01.
      if (nodesInInclude.Contains(NodesInInclude.Can01_DBC) ||
        nodesInInclude.Contains(NodesInInclude.CAN_01))
        includeExport += cfgSignalsCanDbc(aliasRef);
      else
        cfgExport += cfgSignalsCanDbc(false);
      // The remaining CAN signal sources each follow only their own node, with no channel-level
      // term.
      if (nodesInInclude.Contains(NodesInInclude.Can02_ARXML))
        includeExport += cfgSignalsCanArxml(aliasRef);
      else
        cfgExport += cfgSignalsCanArxml(false);
      // The CCP, CAN XCP and KWP signals use fixed fragments with no alias flag, so they look the
      // same on either side.
      if (nodesInInclude.Contains(NodesInInclude.Can03_A2L_CCP))
        includeExport += cfgSignalsCcp;
      else
        cfgExport += cfgSignalsCcp;
      if (nodesInInclude.Contains(NodesInInclude.Can04_A2L_XCP))
        includeExport += cfgSignalsXcpCan;
      else
        cfgExport += cfgSignalsXcpCan;
      if (nodesInInclude.Contains(NodesInInclude.Can05_A2L_KWP))
        includeExport += cfgSignalsKwp;
      else
        cfgExport += cfgSignalsKwp;
      // FIBEX CAN signals take the alias flag like the other database-based sources.
      if (nodesInInclude.Contains(NodesInInclude.Can06_FIBEX))
        includeExport += cfgSignalsCanFibex(aliasRef);
      else
        cfgExport += cfgSignalsCanFibex(false);
      if (nodesInInclude.Contains(NodesInInclude.Can07_PDX_UDS))
        includeExport += cfgSignalsUds;
      else
        cfgExport += cfgSignalsUds;
      if (nodesInInclude.Contains(NodesInInclude.Can08_DBC_J1939))
        includeExport += cfgSignalsJ1939;
      else
        cfgExport += cfgSignalsJ1939;

      // Bus-statistic signals come in pairs: the statistic node moves both signals, and each
      // signal node moves only its own signal. Example: selecting Can08_BusStatistic_Signal2 alone
      // leaves signal 1 in the main text and moves signal 2.
      if (nodesInInclude.Contains(NodesInInclude.Can08_BusStatistic) ||
        nodesInInclude.Contains(NodesInInclude.Can08_BusStatistic_Signal1))
        includeExport += cfgSignalsBusStatisticCan1;
      else
        cfgExport += cfgSignalsBusStatisticCan1;
      if (nodesInInclude.Contains(NodesInInclude.Can08_BusStatistic) ||
        nodesInInclude.Contains(NodesInInclude.Can08_BusStatistic_Signal2))
        includeExport += cfgSignalsBusStatisticCan2;
      else
        cfgExport += cfgSignalsBusStatisticCan2;
      if (nodesInInclude.Contains(NodesInInclude.Can09_BusStatistic) ||
        nodesInInclude.Contains(NodesInInclude.Can09_BusStatistic_Signal1))
        includeExport += cfgSignalsBusStatisticCanFd1;
      else
        cfgExport += cfgSignalsBusStatisticCanFd1;
      if (nodesInInclude.Contains(NodesInInclude.Can09_BusStatistic) ||
        nodesInInclude.Contains(NodesInInclude.Can09_BusStatistic_Signal2))
        includeExport += cfgSignalsBusStatisticCanFd2;
      else
        cfgExport += cfgSignalsBusStatisticCanFd2;

      // LIN LDF signals follow their own node or the whole LIN_01 channel.
      if (nodesInInclude.Contains(NodesInInclude.Lin01_LDF) ||
        nodesInInclude.Contains(NodesInInclude.LIN_01))
        includeExport += cfgSignalsLinLdf(aliasRef);
      else
        cfgExport += cfgSignalsLinLdf(false);

      if (nodesInInclude.Contains(NodesInInclude.Lin02_BusStatistic) ||
        nodesInInclude.Contains(NodesInInclude.Lin02_BusStatistic_Signal1))
        includeExport += cfgSignalsBusStatisticLin1;
      else
        cfgExport += cfgSignalsBusStatisticLin1;
      if (nodesInInclude.Contains(NodesInInclude.Lin02_BusStatistic) ||
        nodesInInclude.Contains(NodesInInclude.Lin02_BusStatistic_Signal2))
        includeExport += cfgSignalsBusStatisticLin2;
      else
        cfgExport += cfgSignalsBusStatisticLin2;

      // FlexRay ARXML signals follow their own node or the whole FlexRay_01 channel.
      if (nodesInInclude.Contains(NodesInInclude.FlexRay01_ARXML) ||
        nodesInInclude.Contains(NodesInInclude.FlexRay_01))
        includeExport += cfgSignalsFlexRayArxml(aliasRef);
      else
        cfgExport += cfgSignalsFlexRayArxml(false);
      // The FlexRay XCP signals move with the same node that moves the FlexRay XCP signal-engine
      // block, so the engine and its signals stay together.
      if (nodesInInclude.Contains(NodesInInclude.FlexRay02_A2L_XCP))
        includeExport += cfgSignalsXcpFlexRay;
      else
        cfgExport += cfgSignalsXcpFlexRay;
      if (nodesInInclude.Contains(NodesInInclude.FlexRay03_FIBEX))
        includeExport += cfgSignalsFlexRayFibex(aliasRef);
      else
        cfgExport += cfgSignalsFlexRayFibex(false);

      if (nodesInInclude.Contains(NodesInInclude.FlexRay04_BusStatistic) ||
        nodesInInclude.Contains(NodesInInclude.FlexRay04_BusStatistic_Signal1))
        includeExport += cfgSignalsBusStatisticFlexRay1;
      else
        cfgExport += cfgSignalsBusStatisticFlexRay1;
      if (nodesInInclude.Contains(NodesInInclude.FlexRay04_BusStatistic) ||
        nodesInInclude.Contains(NodesInInclude.FlexRay04_BusStatistic_Signal2))
        includeExport += cfgSignalsBusStatisticFlexRay2;
      else
        cfgExport += cfgSignalsBusStatisticFlexRay2;

      // Ethernet XCP signals also follow ETH_Front, matching the Ethernet XCP signal-engine block.
      if (nodesInInclude.Contains(NodesInInclude.ETHfront_A2L_XCP) ||
        nodesInInclude.Contains(NodesInInclude.ETH_Front))
        includeExport += cfgSignalsXcpEth;
      else
        cfgExport += cfgSignalsXcpEth;

      // Internal Ethernet bus statistics follow the same parent-or-signal pair rule as the other
      // bus statistics.
      if (nodesInInclude.Contains(NodesInInclude.ETHinternal_BusStatistic) ||
        nodesInInclude.Contains(NodesInInclude.ETHinternal_BusStatistic_Signal1))
        includeExport += cfgSignalsBusStatisticEth1;
      else
        cfgExport += cfgSignalsBusStatisticEth1;
      if (nodesInInclude.Contains(NodesInInclude.ETHinternal_BusStatistic) ||
        nodesInInclude.Contains(NodesInInclude.ETHinternal_BusStatistic_Signal2))
        includeExport += cfgSignalsBusStatisticEth2;
      else
        cfgExport += cfgSignalsBusStatisticEth2;

      // The SOME/IP signals use the same two nodes as their signal-engine blocks, so each SOME/IP
      // source moves with its engine block.
      if (nodesInInclude.Contains(NodesInInclude.ETH04_FIBEX_SomeIP1))
        includeExport += cfgSignalsSomeIp1;
      else
        cfgExport += cfgSignalsSomeIp1;
      if (nodesInInclude.Contains(NodesInInclude.ETH04_FIBEX_SomeIP2))
        includeExport += cfgSignalsSomeIp2;
      else
        cfgExport += cfgSignalsSomeIp2;

      // Each camera video signal moves either with its camera node or with the node of its single
      // video signal.
      if (nodesInInclude.Contains(NodesInInclude.ETH05_Camera_Basler) || 
        nodesInInclude.Contains(NodesInInclude.ETH05_Camera_Basler_VideoSignal2))
        includeExport += cfgSignalVideoBasler;
      else
        cfgExport += cfgSignalVideoBasler;

      if (nodesInInclude.Contains(NodesInInclude.ETH06_Camera_Linksys) || 
        nodesInInclude.Contains(NodesInInclude.ETH06_Camera_Linksys_VideoSignal13))
        includeExport += cfgSignalVideoLinksys;
      else
        cfgExport += cfgSignalVideoLinksys;

      // The four single-camera signals and the quad view all share the ETH07 camera node, so
      // selecting that node moves all five, while each video-signal node moves just one.
      if (nodesInInclude.Contains(NodesInInclude.ETH07_Camera_AxisF44) || 
        nodesInInclude.Contains(NodesInInclude.ETH07_Camera_AxisF44_VideoSignal14))
        includeExport += cfgSignalsVideoAxisF44_Camera1;
      else
        cfgExport += cfgSignalsVideoAxisF44_Camera1;

      if (nodesInInclude.Contains(NodesInInclude.ETH07_Camera_AxisF44) || 
        nodesInInclude.Contains(NodesInInclude.ETH07_Camera_AxisF44_VideoSignal15))
        includeExport += cfgSignalsVideoAxisF44_Camera2;
      else
        cfgExport += cfgSignalsVideoAxisF44_Camera2;

      if (nodesInInclude.Contains(NodesInInclude.ETH07_Camera_AxisF44) || 
        nodesInInclude.Contains(NodesInInclude.ETH07_Camera_AxisF44_VideoSignal16))
        includeExport += cfgSignalsVideoAxisF44_Camera3;
      else
        cfgExport += cfgSignalsVideoAxisF44_Camera3;

      if (nodesInInclude.Contains(NodesInInclude.ETH07_Camera_AxisF44) || 
        nodesInInclude.Contains(NodesInInclude.ETH07_Camera_AxisF44_VideoSignal17))
        includeExport += cfgSignalsVideoAxisF44_Camera4;
      else
        cfgExport += cfgSignalsVideoAxisF44_Camera4;

      if (nodesInInclude.Contains(NodesInInclude.ETH07_Camera_AxisF44) ||
          nodesInInclude.Contains(NodesInInclude.ETH07_Camera_AxisF44_VideoSignal18))
      {
        includeExport += cfgSignalsVideoAxisF44_CameraQuad;
      }
      else
      {
        cfgExport += cfgSignalsVideoAxisF44_CameraQuad;
      }

      if (nodesInInclude.Contains(NodesInInclude.ETH08_Camera_Custom) || 
          nodesInInclude.Contains(NodesInInclude.ETH08_Camera_Custom_VideoSignal19))
        includeExport += cfgSignalVideoCustom;
      else
        cfgExport += cfgSignalVideoCustom;      

      // The digital input signal has no parent node, so only its own node moves it.
      if (nodesInInclude.Contains(NodesInInclude.DigitalIn_Signal1))
        includeExport += cfgSignalsDigitalIn1;
      else
        cfgExport += cfgSignalsDigitalIn1;

      if (nodesInInclude.Contains(NodesInInclude.USB_Camera_USBVideo) ||
          nodesInInclude.Contains(NodesInInclude.USB_Camera_USBVideo_VideoSignal1))
      {
        includeExport += cfgSignalVideoUsb;
      }
      else
      {
        cfgExport += cfgSignalVideoUsb;
      }

      // GPS signals follow the GPS parent or their own signal node.
      if (nodesInInclude.Contains(NodesInInclude.GPS) || 
          nodesInInclude.Contains(NodesInInclude.GPS_Signal1))
        includeExport += cfgSignalsGps1;
      else
        cfgExport += cfgSignalsGps1;
      if (nodesInInclude.Contains(NodesInInclude.GPS) || 
          nodesInInclude.Contains(NodesInInclude.GPS_Signal2))
        includeExport += cfgSignalsGps2;
      else
        cfgExport += cfgSignalsGps2;

      // The PPP status signals also move with the PPP node itself, so selecting PPP carries its
      // settings section and both status signals together.
      if (nodesInInclude.Contains(NodesInInclude.PPP) || 
          nodesInInclude.Contains(NodesInInclude.PPP_Status) ||
          nodesInInclude.Contains(NodesInInclude.PPP_Status_Signal1))
      {
        includeExport += cfgSignalsPppStatusSignal1;
      }
      else
      {
        cfgExport += cfgSignalsPppStatusSignal1;
      }
      if (nodesInInclude.Contains(NodesInInclude.PPP) || 
          nodesInInclude.Contains(NodesInInclude.PPP_Status) ||
          nodesInInclude.Contains(NodesInInclude.PPP_Status_Signal2))
      {
        includeExport += cfgSignalsPppStatusSignal2;
      }
      else
      {
        cfgExport += cfgSignalsPppStatusSignal2;
      }

      // Each of the ten video-interface camera signals, five per interface, moves with its camera
      // node or with the node of its numbered video signal.
      if (nodesInInclude.Contains(NodesInInclude.VideoInterface1_Camera1) || 
          nodesInInclude.Contains(NodesInInclude.VideoInterface1_Camera1_VideoSignal3))
      {
        includeExport += cfgSignalVideobox1Cam1;
      }
      else
      {
        cfgExport += cfgSignalVideobox1Cam1;
      }
      if (nodesInInclude.Contains(NodesInInclude.VideoInterface1_Camera2) ||
          nodesInInclude.Contains(NodesInInclude.VideoInterface1_Camera2_VideoSignal4))
      {
        includeExport += cfgSignalVideobox1Cam2;
      }
      else
      {
        cfgExport += cfgSignalVideobox1Cam2;
      }
      if (nodesInInclude.Contains(NodesInInclude.VideoInterface1_Camera3) ||
          nodesInInclude.Contains(NodesInInclude.VideoInterface1_Camera3_VideoSignal5))
      {
        includeExport += cfgSignalVideobox1Cam3;
      }
      else
      {
        cfgExport += cfgSignalVideobox1Cam3;
      }
      if (nodesInInclude.Contains(NodesInInclude.VideoInterface1_Camera4) ||
          nodesInInclude.Contains(NodesInInclude.VideoInterface1_Camera4_VideoSignal6))
      {
        includeExport += cfgSignalVideobox1Cam4;
      }
      else
      {
        cfgExport += cfgSignalVideobox1Cam4;
      }
      if (nodesInInclude.Contains(NodesInInclude.VideoInterface1_Camera5) ||
          nodesInInclude.Contains(NodesInInclude.VideoInterface1_Camera5_VideoSignal7))
      {
        includeExport += cfgSignalVideobox1Cam5;
      }
      else
      {
        cfgExport += cfgSignalVideobox1Cam5;
      }
      if (nodesInInclude.Contains(NodesInInclude.VideoInterface2_Camera1) ||
          nodesInInclude.Contains(NodesInInclude.VideoInterface2_Camera1_VideoSignal8))
      {
        includeExport += cfgSignalVideobox2Cam1;
      }
      else
      {
        cfgExport += cfgSignalVideobox2Cam1;
      }
      if (nodesInInclude.Contains(NodesInInclude.VideoInterface2_Camera2) ||
          nodesInInclude.Contains(NodesInInclude.VideoInterface2_Camera2_VideoSignal9))
      {
        includeExport += cfgSignalVideobox2Cam2;
      }
      else
      {
        cfgExport += cfgSignalVideobox2Cam2;
      }
      if (nodesInInclude.Contains(NodesInInclude.VideoInterface2_Camera3) ||
          nodesInInclude.Contains(NodesInInclude.VideoInterface2_Camera3_VideoSignal10))
      {
        includeExport += cfgSignalVideobox2Cam3;
      }
      else
      {
        cfgExport += cfgSignalVideobox2Cam3;
      }
      if (nodesInInclude.Contains(NodesInInclude.VideoInterface2_Camera4) ||
          nodesInInclude.Contains(NodesInInclude.VideoInterface2_Camera4_VideoSignal11))
      {
        includeExport += cfgSignalVideobox2Cam4;
      }
      else
      {
        cfgExport += cfgSignalVideobox2Cam4;
      }
      if (nodesInInclude.Contains(NodesInInclude.VideoInterface2_Camera5) ||
          nodesInInclude.Contains(NodesInInclude.VideoInterface2_Camera5_VideoSignal12))
      {
        includeExport += cfgSignalVideobox2Cam5;
      }
      else
      {
        cfgExport += cfgSignalVideobox2Cam5;
      }

      // Internal run-state, system-info and time signals each come in parent-or-signal pairs.
      if (nodesInInclude.Contains(NodesInInclude.InternalRunstate) ||
          nodesInInclude.Contains(NodesInInclude.InternalRunstate_Signal1))
      {
        includeExport += cfgSignalsInternalRunstate1;
      }
      else
      {
        cfgExport += cfgSignalsInternalRunstate1;
      }
      if (nodesInInclude.Contains(NodesInInclude.InternalRunstate) ||
          nodesInInclude.Contains(NodesInInclude.InternalRunstate_Signal2))
      {
        includeExport += cfgSignalsInternalRunstate2;
      }
      else
      {
        cfgExport += cfgSignalsInternalRunstate2;
      }

      if (nodesInInclude.Contains(NodesInInclude.InternalSysInfo) ||
          nodesInInclude.Contains(NodesInInclude.InternalSysInfo_Signal1))
      {
        includeExport += cfgSignalsInternalSysInfo1;
      }
      else
      {
        cfgExport += cfgSignalsInternalSysInfo1;
      }
      if (nodesInInclude.Contains(NodesInInclude.InternalSysInfo) ||
          nodesInInclude.Contains(NodesInInclude.InternalSysInfo_Signal2))
      {
        includeExport += cfgSignalsInternalSysInfo2;
      }
      else
      {
        cfgExport += cfgSignalsInternalSysInfo2;
      }

      if (nodesInInclude.Contains(NodesInInclude.InternalTime) ||
          nodesInInclude.Contains(NodesInInclude.InternalTime_Signal1))
      {
        includeExport += cfgSignalsInternalTime1;
      }
      else
      {
        cfgExport += cfgSignalsInternalTime1;
      }
      if (nodesInInclude.Contains(NodesInInclude.InternalTime) ||
        nodesInInclude.Contains(NodesInInclude.InternalTime_Signal2))
      {
        includeExport += cfgSignalsInternalTime2;
      }
      else
      {
        cfgExport += cfgSignalsInternalTime2;
      }

      // Formulas moves all six formula and script-expression signals. Each child node moves only
      // its own signal, and the Calctables children are the same nodes that move the matching
      // calc-table sets.
      if (nodesInInclude.Contains(NodesInInclude.Formulas) ||
          nodesInInclude.Contains(NodesInInclude.Formulas_Formula1))
        includeExport += cfgSignalsFormula1;
      else
        cfgExport += cfgSignalsFormula1;
      if (nodesInInclude.Contains(NodesInInclude.Formulas) ||
          nodesInInclude.Contains(NodesInInclude.Formulas_Formula2))
        includeExport += cfgSignalsFormula2;
      else
        cfgExport += cfgSignalsFormula2;
      if (nodesInInclude.Contains(NodesInInclude.Formulas) ||
          nodesInInclude.Contains(NodesInInclude.Formulas_ScriptExpression1))
        includeExport += cfgSignalsScriptExpression1;
      else
        cfgExport += cfgSignalsScriptExpression1;
      if (nodesInInclude.Contains(NodesInInclude.Formulas) ||
          nodesInInclude.Contains(NodesInInclude.Formulas_ScriptExpression2))
        includeExport += cfgSignalsScriptExpression2;
      else
        cfgExport += cfgSignalsScriptExpression2;
      if (nodesInInclude.Contains(NodesInInclude.Formulas) ||
          nodesInInclude.Contains(NodesInInclude.Formulas_Formula3_Calctables))
        includeExport += cfgSignalsFormula3;
      else
        cfgExport += cfgSignalsFormula3;
      if (nodesInInclude.Contains(NodesInInclude.Formulas) ||
          nodesInInclude.Contains(NodesInInclude.Formulas_Formula4_Calctables))
        includeExport += cfgSignalsFormula4;
      else
        cfgExport += cfgSignalsFormula4;

      // Both signals wrappers are closed here. The include closing tag depends on the same flag as
      // its opening tag, and the main closing tag is always written.
      if (exportSignalsTag)
        includeExport += "</signals>\r\n";
      cfgExport += "</signals>\r\n";

      // Events only uses Any for the include side. The main side always gets an events wrapper,
      // just as with signals.
      var tagEvents = NodeExportSections.Events.Any(nodesInInclude.Contains);
      if (tagEvents)
        includeExport += "<events>\r\n";
      cfgExport += "<events>\r\n";

      // The audio event blocks follow the same nodes as the audio settings blocks, so each audio
      // source keeps its settings and events on one side.
      if (nodesInInclude.Contains(NodesInInclude.Can10_AudioVocan))
        includeExport += cfgEventsAudioVocan;
      else
        cfgExport += cfgEventsAudioVocan;
      if (nodesInInclude.Contains(NodesInInclude.Can09_AudioCasm))
        includeExport += cfgEventsAudioCasm;
      else
        cfgExport += cfgEventsAudioCasm;
      // The monitoring-range event block moves with Monitoring_Ranges or with Monitoring_Range2
      // alone. The trigger block for ranges follows the same pair of nodes in the triggers part.
      if (nodesInInclude.Contains(NodesInInclude.Monitoring_Ranges) ||
          nodesInInclude.Contains(NodesInInclude.Monitoring_Range2))
      {
        includeExport += cfgEventsTriggerMonitoringRanges;
      }
      else
      {
        cfgExport += cfgEventsTriggerMonitoringRanges;
      }
      // The display-trigger events block has no selecting node and always stays in the main text,
      // between the range block and the standard triggers.
      cfgExport += cfgEventsTriggerDisplay;
      // Each trigger event (standard, level, cyclic, group; two of each) follows only its own
      // node.
      if (nodesInInclude.Contains(NodesInInclude.Trigger_Standard1))
        includeExport += cfgEventsTriggerStandard1;
      else
        cfgExport += cfgEventsTriggerStandard1;
      if (nodesInInclude.Contains(NodesInInclude.Trigger_Standard2))
        includeExport += cfgEventsTriggerStandard2;
      else
        cfgExport += cfgEventsTriggerStandard2;
      if (nodesInInclude.Contains(NodesInInclude.Trigger_Level1))
        includeExport += cfgEventsTriggerLevel1;
      else
        cfgExport += cfgEventsTriggerLevel1;
      if (nodesInInclude.Contains(NodesInInclude.Trigger_Level2))
        includeExport += cfgEventsTriggerLevel2;
      else
        cfgExport += cfgEventsTriggerLevel2;
      if (nodesInInclude.Contains(NodesInInclude.Trigger_Cyclic1))
        includeExport += cfgEventsTriggerCyclic1;
      else
        cfgExport += cfgEventsTriggerCyclic1;
      if (nodesInInclude.Contains(NodesInInclude.Trigger_Cyclic2))
        includeExport += cfgEventsTriggerCyclic2;
      else
        cfgExport += cfgEventsTriggerCyclic2;
      if (nodesInInclude.Contains(NodesInInclude.Trigger_Group1))
        includeExport += cfgEventsTriggerGroup1;
      else
        cfgExport += cfgEventsTriggerGroup1;
      if (nodesInInclude.Contains(NodesInInclude.Trigger_Group2))
        includeExport += cfgEventsTriggerGroup2;
      else
        cfgExport += cfgEventsTriggerGroup2;

      // Monitoring booleans, limits and ranges each come in parent-or-child pairs, in that order.
      if (nodesInInclude.Contains(NodesInInclude.Monitoring_Booleans) ||
          nodesInInclude.Contains(NodesInInclude.Monitoring_Boolean1))
      {
        includeExport += cfgEventsMonitoringBoolean1;
      }
      else
      {
        cfgExport += cfgEventsMonitoringBoolean1;
      }
      if (nodesInInclude.Contains(NodesInInclude.Monitoring_Booleans) ||
          nodesInInclude.Contains(NodesInInclude.Monitoring_Boolean2))
      {
        includeExport += cfgEventsMonitoringBoolean2;
      }
      else
      {
        cfgExport += cfgEventsMonitoringBoolean2;
      }
      if (nodesInInclude.Contains(NodesInInclude.Monitoring_Limits) ||
          nodesInInclude.Contains(NodesInInclude.Monitoring_Limit1))
      {
        includeExport += cfgEventsMonitoringLimit1;
      }
      else
      {
        cfgExport += cfgEventsMonitoringLimit1;
      }
      if (nodesInInclude.Contains(NodesInInclude.Monitoring_Limits) ||
          nodesInInclude.Contains(NodesInInclude.Monitoring_Limit2))
      {
        includeExport += cfgEventsMonitoringLimit2;
      }
      else
      {
        cfgExport += cfgEventsMonitoringLimit2;
      }
      if (nodesInInclude.Contains(NodesInInclude.Monitoring_Ranges) ||
          nodesInInclude.Contains(NodesInInclude.Monitoring_Range1))
      {
        includeExport += cfgEventsMonitoringRange1;
      }
      else
      {
        cfgExport += cfgEventsMonitoringRange1;
      }
      if (nodesInInclude.Contains(NodesInInclude.Monitoring_Ranges) ||
          nodesInInclude.Contains(NodesInInclude.Monitoring_Range2))
      {
        includeExport += cfgEventsMonitoringRange2;
      }
      else
      {
        cfgExport += cfgEventsMonitoringRange2;
      }

      // The events wrapper closes the same way as signals: conditionally on the include side and
      // always on the main side.
      if (tagEvents)
        includeExport += "</events>\r\n";
      cfgExport += "</events>\r\n";

      // Triggers return to the Any / not-All pattern, so the main text drops its triggers wrapper
      // when every listed trigger node is selected.
      var tagTriggers = NodeExportSections.Triggers.Any(nodesInInclude.Contains);
      bool exportCfgTriggerTag = !NodeExportSections.Triggers.All(nodesInInclude.Contains);
      if (tagTriggers)
        includeExport += "<triggers>\r\n";
      if (exportCfgTriggerTag)
        cfgExport += "<triggers>\r\n";

      // The range trigger block uses the same two nodes as the range events block above, so both
      // move together.
      if (nodesInInclude.Contains(NodesInInclude.Monitoring_Ranges) ||
          nodesInInclude.Contains(NodesInInclude.Monitoring_Range2))
      {
        includeExport += cfgTriggersMonitoringRanges;
      }
      else
      {
        cfgExport += cfgTriggersMonitoringRanges;
      }
      // Standard, level and group triggers each follow their own node. No cyclic entries are
      // written in this part.
      if (nodesInInclude.Contains(NodesInInclude.Trigger_Standard1))
        includeExport += cfgTriggersTriggerStandard1;
      else
        cfgExport += cfgTriggersTriggerStandard1;
      if (nodesInInclude.Contains(NodesInInclude.Trigger_Standard2))
        includeExport += cfgTriggersTriggerStandard2;
      else
        cfgExport += cfgTriggersTriggerStandard2;
      if (nodesInInclude.Contains(NodesInInclude.Trigger_Level1))
        includeExport += cfgTriggersTriggerLevel1;
      else
        cfgExport += cfgTriggersTriggerLevel1;
      if (nodesInInclude.Contains(NodesInInclude.Trigger_Level2))
        includeExport += cfgTriggersTriggerLevel2;
      else
        cfgExport += cfgTriggersTriggerLevel2;
      if (nodesInInclude.Contains(NodesInInclude.Trigger_Group1))
        includeExport += cfgTriggersTriggerGroup1;
      else
        cfgExport += cfgTriggersTriggerGroup1;
      if (nodesInInclude.Contains(NodesInInclude.Trigger_Group2))
        includeExport += cfgTriggersTriggerGroup2;
      else
        cfgExport += cfgTriggersTriggerGroup2;

      // Closing triggers reuses the opening flags, which keeps both sides balanced.
      if (tagTriggers)
        includeExport += "</triggers>\r\n";
      if (exportCfgTriggerTag)
        cfgExport += "</triggers>\r\n";

      // Scripts also use Any / not-All, so the main text keeps a scripts wrapper unless both
      // script nodes are selected.
      var tagScripts = NodeExportSections.Scripts.Any(nodesInInclude.Contains);
      bool exportCfgScriptTag = !NodeExportSections.Scripts.All(nodesInInclude.Contains);
      if (tagScripts)
        includeExport += "<scripts>\r\n";
      if (exportCfgScriptTag)
        cfgExport += "<scripts>\r\n";

      // Each script goes to one side based only on its own node.
      if (nodesInInclude.Contains(NodesInInclude.Script1))
        includeExport += cfgScript1;
      else
        cfgExport += cfgScript1;
      if (nodesInInclude.Contains(NodesInInclude.Script2))
        includeExport += cfgScript2;
      else
        cfgExport += cfgScript2;

      if (tagScripts)
        includeExport += "</scripts>\r\n";
      if (exportCfgScriptTag)
        cfgExport += "</scripts>\r\n";

      // Whole datasets moved to the include text collect in exportIncludeDatasets, and partly
      // moved datasets collect in exportIncludeDatasetExtensions. Both are appended to
      // includeExport only after the ring buffer is finished.
      string exportIncludeDatasets = string.Empty;
      string exportIncludeDatasetExtensions = string.Empty;
      // Selecting Dataset1 or Ringbuffer1 moves that whole dataset. Every partial branch below
      // first checks that its dataset is not already moved.
      bool dataset1Included = nodesInInclude.Contains(NodesInInclude.Dataset1);
      bool ringBuffer1Included = nodesInInclude.Contains(NodesInInclude.Ringbuffer1);
      // Example: with only Dataset1 selected, the main text still needs a datasets wrapper for the
      // ring buffer. Only when both datasets are selected does the main text lose the wrapper.
      bool exportCfgDatasetsTag = !(dataset1Included && ringBuffer1Included);
      if (exportCfgDatasetsTag)
        cfgExport += "<datasets>\r\n";
      // The include side gets a datasets wrapper as soon as one whole dataset has moved.
      if (dataset1Included || ringBuffer1Included)
        exportIncludeDatasets += "<datasets>\r\n";
      // A dataset extension is opened only for a dataset that is not wholly moved but has at least
      // one of its listed child nodes selected.
      var tagDataset1 = !dataset1Included && NodeExportSections.Dataset1.Any(nodesInInclude.Contains);
      var tagRingbuffer1 = !ringBuffer1Included && NodeExportSections.Ringbuffer1.Any(nodesInInclude.Contains);
      // One dataset_extensions wrapper holds the extensions of both datasets, so it opens if
      // either one needs an extension.
      if (tagDataset1 || tagRingbuffer1)
        exportIncludeDatasetExtensions += "<dataset_extensions>\r\n";

      // This is the fixed dataset header with settings, its own includes and header engines, up to
      // the opening of the datafile list. The datafile entries are added next, and the methods tag
      // follows them.
      exportSettingsTemp = "  <dataset>\r\n" +
                           "    <settings>\r\n" +
                           "      name='Dataset 1'\r\n" +
                           "      alias=Dataset Alias 1\r\n" +
                           "      type=zip\r\n" +
                           "      span=run\r\n" +
                           "      logfilelocation=external\r\n" +
                           "      embeddedconfigfile=native\r\n" +
                           "      methodfilenameformat=default\r\n" +
                           "      protocolfilenameformat=default\r\n" +
                           "      structure=default\r\n" +
                           "      ziponclose=yes\r\n" +
                           "      appendendtime=no\r\n" +
                           "      compressionlevel=6\r\n" +
                           "      storagetarget='internal'\r\n" +
                           "    </settings>\r\n" +
                           "    <includes>\r\n" +
                           "      <include>\r\n" +
                           "        name=file.cfginclude\r\n" +
                           "        path=path/to/some/other/\r\n" +
                           "        copy_to_dataset=1\r\n" +
                           "        local=0\r\n" +
                           "        optional=0\r\n" +
                           "      </include>\r\n" +
                           "    </includes>\r\n" +
                           "    <headerengines>\r\n" +
                           "    </headerengines>\r\n" +
                           "    <datafiles>\r\n";

      // A datafile entry stays in the dataset body unless the dataset is not moved and that
      // datafile's node is selected. In that case it goes only into the extension's datafile list.
      exportSettingsTemp += dataset1Included || !dataset1Included && !nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_1) ?
        cfgDataset1DatafileMdf411 : string.Empty;
      exportSettingsTemp += dataset1Included || !dataset1Included && !nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_2) ?
        cfgDataset1DatafileMdf412 : string.Empty;

      // The body ends with an open methods tag. Every method fragment below is written after it,
      // and the dataset is closed only after the last method.
      exportSettingsTemp += "    </datafiles>\r\n" +
                            "    <methods>\r\n";

      // The dataset header goes to the include text only when the whole dataset moves. Otherwise
      // it is the start of the dataset in the main text.
      if (dataset1Included)
        exportIncludeDatasets += exportSettingsTemp;
      else
        cfgExport += exportSettingsTemp;

      if (tagDataset1)
      {
        // The extension identifies its dataset through the name helper, which gets aliasRef,
        // instead of repeating the full settings.
        exportIncludeDatasetExtensions += "  <dataset_extension>\r\n" +
                                          cfgDataset1Name(aliasRef) +
                                          "    <datafiles>\r\n";

        // The extension lists exactly those datafiles whose nodes were selected, which are the
        // same ones dropped from the body above.
        exportIncludeDatasetExtensions += nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_1)
          ? cfgDataset1DatafileMdf411
          : string.Empty;

        exportIncludeDatasetExtensions += nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_2)
          ? cfgDataset1DatafileMdf412
          : string.Empty;

        // The extension's methods tag stays open. Method fragments for this extension are added
        // later, and it is closed when the buffers below are stitched in.
        exportIncludeDatasetExtensions += "    </datafiles>\r\n" +
                                          "    <methods>\r\n";
      }

      // exportMethodsTemp1 collects methods that moved as a whole into the extension's methods
      // list. exportMethodsTemp2 collects partial methods for the method_extensions list.
      // exportMethodsTemp is a per-group scratch buffer for entries that stay in the main text.
      string exportMethodsTemp1 = string.Empty;
      string exportMethodsTemp2 = string.Empty;
      string exportMethodsTemp;

      // This is the partial ATFX 1 case: the dataset is not moved, at least one ATFX 1 signal or
      // trigger node is selected, and the ATFX 1 node itself is not. Each child is then split
      // between the main timelog and its method extension.
      if (!dataset1Included &&
          nodesInInclude.Any(x => x == NodesInInclude.Dataset1_ATFX_1_Timelog_SignalGroup_Signal1 ||
                                  x == NodesInInclude.Dataset1_ATFX_1_Timelog_SignalGroup_Signal2 ||
                                  x == NodesInInclude.Dataset1_ATFX_1_Timelog_TriggerGroup_Trigger1 ||
                                  x == NodesInInclude.Dataset1_ATFX_1_Timelog_TriggerGroup_Trigger2) &&
          !nodesInInclude.Contains(NodesInInclude.Dataset1_ATFX_1))
      {
        // The method extension opens its own timelog and names the target through a helper with
        // aliasRef. The full settings stay in the main text.
        exportMethodsTemp2 += "      <timelog>\r\n" +
                              cfgDataset1Atfx1TimelogName(aliasRef);
        // In this case the main text keeps the timelog with all its settings, and only the
        // selected children are taken out of it.
        cfgExport += "      <timelog>\r\n" +
                     "        name='ATFX 1'\r\n" +
                     "        alias='ATFX 1 Alias'\r\n" +
                     "        datafileformat=atfx\r\n" +
                     "        datafilecreation=ondatasetbegin\r\n" +
                     "        datafilecreationonlimit=1\r\n" +
                     "        datafilesize=2000000000\r\n" +
                     "        datafiledataformat=float\r\n" +
                     "        samplerate=1\r\n" +
                     "        discardifempty=0\r\n";
        // Each of the four ATFX 1 entries goes to one side only, so the two timelogs together
        // always hold all four.
        if (nodesInInclude.Contains(NodesInInclude.Dataset1_ATFX_1_Timelog_SignalGroup_Signal1))
          exportMethodsTemp2 += cfgDataset1Atfx1TimelogSignal1;
        else
          cfgExport += cfgDataset1Atfx1TimelogSignal1;
        if (nodesInInclude.Contains(NodesInInclude.Dataset1_ATFX_1_Timelog_SignalGroup_Signal2))
          exportMethodsTemp2 += cfgDataset1Atfx1TimelogSignal2;
        else
          cfgExport += cfgDataset1Atfx1TimelogSignal2;
        if (nodesInInclude.Contains(NodesInInclude.Dataset1_ATFX_1_Timelog_TriggerGroup_Trigger1))
          exportMethodsTemp2 += cfgDataset1Atfx1TimelogTrigger1;
        else
          cfgExport += cfgDataset1Atfx1TimelogTrigger1;
        if (nodesInInclude.Contains(NodesInInclude.Dataset1_ATFX_1_Timelog_TriggerGroup_Trigger2))
          exportMethodsTemp2 += cfgDataset1Atfx1TimelogTrigger2;
        else
          cfgExport += cfgDataset1Atfx1TimelogTrigger2;
        // Both timelogs are closed here, because this branch opened a timelog on each side.
        exportMethodsTemp2 += "      </timelog>\r\n";
        cfgExport += "      </timelog>\r\n";
      }
      else
      {
        // This is the complete ATFX 1 timelog, used when nothing inside it is split.
        exportSettingsTemp = "      <timelog>\r\n" +
                             "        name='ATFX 1'\r\n" +
                             "        alias='ATFX 1 Alias'\r\n" +
                             "        datafileformat=atfx\r\n" +
                             "        datafilecreation=ondatasetbegin\r\n" +
                             "        datafilecreationonlimit=1\r\n" +
                             "        datafilesize=2000000000\r\n" +
                             "        datafiledataformat=float\r\n" +
                             "        samplerate=1\r\n" +
                             "        discardifempty=0\r\n" +
                             "        <signal>\r\n" +
                             "          name='CAN 01'::'SIM_51499999_ID_A'::'10'::'Pressure_Abs'\r\n" +
                             "        </signal>\r\n" +
                             "        <signal>\r\n" +
                             "          name='CAN 01'::'SIM_51499999_ID_A'::'10'::'Pressure_Rel'\r\n" +
                             "        </signal>\r\n" +
                             "        <trigger>\r\n" +
                             "          name='Standard trigger 01'\r\n" +
                             "        </trigger>\r\n" +
                             "        <trigger>\r\n" +
                             "          name='Level trigger 01'\r\n" +
                             "        </trigger>\r\n" +
                             "      </timelog>\r\n";
        // Routing order matters: a moved dataset takes everything, then a selected method node
        // moves the method into the extension's methods list, and otherwise it stays in the main
        // text.
        if (dataset1Included)
          exportIncludeDatasets += exportSettingsTemp;
        else if (nodesInInclude.Contains(NodesInInclude.Dataset1_ATFX_1))
          exportMethodsTemp1 += exportSettingsTemp;
        else
          cfgExport += exportSettingsTemp;
      }

      // This is the partial case for MDF 4.1 1 Timelog 1: the dataset is not moved, at least one
      // of its group, signal, video or trigger nodes is selected, and the timelog node itself is
      // not.
      if (!dataset1Included &&
          nodesInInclude.Any(x => x == NodesInInclude.Dataset1_MDF41_1_Timelog1_SignalGroup1 ||
                                  x == NodesInInclude.Dataset1_MDF41_1_Timelog1_SignalGroup1_Signal1 ||
                                  x == NodesInInclude.Dataset1_MDF41_1_Timelog1_SignalGroup1_Signal2 ||
                                  x == NodesInInclude.Dataset1_MDF41_1_Timelog1_SignalGroup2 ||
                                  x == NodesInInclude.Dataset1_MDF41_1_Timelog1_SignalGroup2_Signal1 ||
                                  x == NodesInInclude.Dataset1_MDF41_1_Timelog1_SignalGroup2_Signal2 ||
                                  x == NodesInInclude.Dataset1_MDF41_1_Timelog1_VideoStream1 ||
                                  x == NodesInInclude.Dataset1_MDF41_1_Timelog1_VideoStream2 ||
                                  x == NodesInInclude.Dataset1_MDF41_1_Timelog1_TriggerGroup1 ||
                                  x == NodesInInclude.Dataset1_MDF41_1_Timelog1_TriggerGroup1_Trigger1 ||
                                  x == NodesInInclude.Dataset1_MDF41_1_Timelog1_TriggerGroup1_Trigger2 ||
                                  x == NodesInInclude.Dataset1_MDF41_1_Timelog1_TriggerGroup2 ||
                                  x == NodesInInclude.Dataset1_MDF41_1_Timelog1_TriggerGroup2_Trigger1 ||
                                  x == NodesInInclude.Dataset1_MDF41_1_Timelog1_TriggerGroup2_Trigger2) &&
          !nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_1_Timelog1))
      {
        // The method extension and the main text each open a timelog. The extension identifies it
        // with a name helper, while the main text keeps name, alias and datafile.
        exportMethodsTemp2 += "      <timelog>\r\n" +
                              cfgDataset1Mdf411Timelog1Name(aliasRef);
        cfgExport += "      <timelog>\r\n" +
                     "        name='MDF 4.1 1 Timelog 1'\r\n" +
                     "        alias='MDF 4.1 1 Timelog 1 Alias'\r\n" +
                     "        datafile='MDF 4.1 1'\r\n";
        // A selected group node moves the whole group with both signals into the method extension.
        // In that case the main timelog has no Signal Group 01 at all.
        if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_1_Timelog1_SignalGroup1))
        {
          exportMethodsTemp2 += "        <group>\r\n" +
                                "          name='Signal Group 01 MDF 4.1 1 Timelog 1'\r\n" +
                                "          sampletype=periodic\r\n" +
                                "          samplerate=1\r\n" +
                                "          <signal>\r\n" +
                                "            name='CAN 01'::'SIM_51499999_ID_A'::'10'::'Pressure_Abs'\r\n" +
                                "          </signal>\r\n" +
                                "          <signal>\r\n" +
                                "            name='CAN 01'::'SIM_51499999_ID_A'::'10'::'Pressure_Rel'\r\n" +
                                "          </signal>\r\n" +
                                "        </group>\r\n";
        }
        else
        {
          // When the group node is not selected, each signal is routed separately.
          // exportMethodsTemp3 gathers the moved signals and exportMethodsTemp gathers the ones
          // that stay.
          string exportMethodsTemp3 = string.Empty;
          exportMethodsTemp = string.Empty;
          if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_1_Timelog1_SignalGroup1_Signal1))
            exportMethodsTemp3 += cfgDataset1Mdf411Timelog1SignalGroup1Signal1;
          else
            exportMethodsTemp += cfgDataset1Mdf411Timelog1SignalGroup1Signal1;
          if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_1_Timelog1_SignalGroup1_Signal2))
            exportMethodsTemp3 += cfgDataset1Mdf411Timelog1SignalGroup1Signal2;
          else
            exportMethodsTemp += cfgDataset1Mdf411Timelog1SignalGroup1Signal2;
          // A group wrapper with the same name and sampling settings is written on each side that
          // got at least one signal. Example: with only SignalGroup1_Signal1 selected, signal 1
          // sits in the extension's Signal Group 01 and signal 2 in the main text's Signal Group
          // 01.
          if (!string.IsNullOrEmpty(exportMethodsTemp3))
          {
            exportMethodsTemp2 += "        <group>\r\n" +
                                  "          name='Signal Group 01 MDF 4.1 1 Timelog 1'\r\n" +
                                  "          sampletype=periodic\r\n" +
                                  "          samplerate=1\r\n" +
                                  exportMethodsTemp3 +
                                  "        </group>\r\n";
          }
          // If both signals moved, the scratch buffer is empty and the main timelog gets no Signal
          // Group 01.
          if (!string.IsNullOrEmpty(exportMethodsTemp))
          {
            cfgExport += "        <group>\r\n" +
                         "          name='Signal Group 01 MDF 4.1 1 Timelog 1'\r\n" +
                         "          sampletype=periodic\r\n" +
                         "          samplerate=1\r\n" +
                         exportMethodsTemp +
                         "        </group>\r\n";
          }
        }

        // Signal Group 02 follows the same whole-group rule. When the group node is selected, all
        // five of its signals go to the method extension.
        if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_1_Timelog1_SignalGroup2))
        {
          exportMethodsTemp2 += "        <group>\r\n" +
                                "          name='Signal Group 02 MDF 4.1 1 Timelog 1'\r\n" +
                                "          sampletype=periodic\r\n" +
                                "          samplerate=1\r\n" +
                                "          <signal>\r\n" +
                                "            name='CAN 02'::'DemoMessage'::'353'::'Temp1'\r\n" +
                                "          </signal>\r\n" +
                                "          <signal>\r\n" +
                                "            name='CAN 02'::'DemoMessage'::'353'::'Temp2'\r\n" +
                                "          </signal>\r\n" +
                                "          <signal>\r\n" +
                                "            name='A2L CCP'::'Voltage_1'\r\n" +
                                "          </signal>\r\n" +
                                "          <signal>\r\n" +
                                "            name='A2L XCP CAN'::'Voltage_2'\r\n" +
                                "          </signal>\r\n" +
                                "          <signal>\r\n" +
                                "            name='A2L KWP'::'Voltage_3'\r\n" +
                                "          </signal>\r\n" +
                                "        </group>\r\n";
        }
        else
        {
          string exportMethodsTemp3 = string.Empty;
          exportMethodsTemp = string.Empty;
          if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_1_Timelog1_SignalGroup2_Signal1))
            exportMethodsTemp3 += cfgDataset1Mdf411Timelog1SignalGroup2Signal1;
          else
            exportMethodsTemp += cfgDataset1Mdf411Timelog1SignalGroup2Signal1;
          if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_1_Timelog1_SignalGroup2_Signal2))
            exportMethodsTemp3 += cfgDataset1Mdf411Timelog1SignalGroup2Signal2;
          else
            exportMethodsTemp += cfgDataset1Mdf411Timelog1SignalGroup2Signal2;
          if (!string.IsNullOrEmpty(exportMethodsTemp3))
          {
            exportMethodsTemp2 += "        <group>\r\n" +
                                  "          name='Signal Group 02 MDF 4.1 1 Timelog 1'\r\n" +
                                  "          sampletype=periodic\r\n" +
                                  "          samplerate=1\r\n" +
                                  exportMethodsTemp3 +
                                  "        </group>\r\n";
          }
          cfgExport += "        <group>\r\n" +
                       "          name='Signal Group 02 MDF 4.1 1 Timelog 1'\r\n" +
                       "          sampletype=periodic\r\n" +
                       "          samplerate=1\r\n" +
                       exportMethodsTemp +
                       "          <signal>\r\n" +
                       "            name='A2L CCP'::'Voltage_1'\r\n" +
                       "          </signal>\r\n" +
                       "          <signal>\r\n" +
                       "            name='A2L XCP CAN'::'Voltage_2'\r\n" +
                       "          </signal>\r\n" +
                       "          <signal>\r\n" +
                       "            name='A2L KWP'::'Voltage_3'\r\n" +
                       "          </signal>\r\n" +
                       "        </group>\r\n";
        }

        // The two video streams have no children of their own, so each goes whole to one side.
        if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_1_Timelog1_VideoStream1))
          exportMethodsTemp2 += cfgDataset1Mdf411Timelog1VideoStream1;
        else
          cfgExport += cfgDataset1Mdf411Timelog1VideoStream1;
        if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_1_Timelog1_VideoStream2))
          exportMethodsTemp2 += cfgDataset1Mdf411Timelog1VideoStream2;
        else
          cfgExport += cfgDataset1Mdf411Timelog1VideoStream2;

        // Trigger groups repeat the signal-group rule: the group node moves the whole group, and
        // otherwise each trigger is routed separately, with a group wrapper on each side that gets
        // one.
        if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_1_Timelog1_TriggerGroup1))
        {
          exportMethodsTemp2 += "        <group>\r\n" +
                                "          name='Trigger Group 01 MDF 4.1 1 Timelog 1'\r\n" +
                                "          sampletype=periodic\r\n" +
                                "          samplerate=1\r\n" +
                                "          <trigger>\r\n" +
                                "            name='Cyclic trigger 01'\r\n" +
                                "          </trigger>\r\n" +
                                "          <trigger>\r\n" +
                                "            name='Trigger group 01'\r\n" +
                                "          </trigger>\r\n" +
                                "        </group>\r\n";
        }
        else
        {
          string exportMethodsTemp3 = string.Empty;
          exportMethodsTemp = string.Empty;
          
          if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_1_Timelog1_TriggerGroup1_Trigger1))
            exportMethodsTemp3 += cfgDataset1Mdf411Timelog1TriggerGroup1Trigger1;
          else
            exportMethodsTemp += cfgDataset1Mdf411Timelog1TriggerGroup1Trigger1;
          
          if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_1_Timelog1_TriggerGroup1_Trigger2))
            exportMethodsTemp3 += cfgDataset1Mdf411Timelog1TriggerGroup1Trigger2;
          else
            exportMethodsTemp += cfgDataset1Mdf411Timelog1TriggerGroup1Trigger2;

          if (!string.IsNullOrEmpty(exportMethodsTemp3))
          {
            exportMethodsTemp2 += "        <group>\r\n" +
                                  "          name='Trigger Group 01 MDF 4.1 1 Timelog 1'\r\n" +
                                  "          sampletype=periodic\r\n" +
                                  "          samplerate=1\r\n" +
                                  exportMethodsTemp3 +
                                  "        </group>\r\n";
          }
          if (!string.IsNullOrEmpty(exportMethodsTemp))
          {
            cfgExport += "        <group>\r\n" +
                         "          name='Trigger Group 01 MDF 4.1 1 Timelog 1'\r\n" +
                         "          sampletype=periodic\r\n" +
                         "          samplerate=1\r\n" +
                         exportMethodsTemp +
                         "        </group>\r\n";
          }
        }


        if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_1_Timelog1_TriggerGroup2))
        {
          exportMethodsTemp2 += "        <group>\r\n" +
                                "          name='Trigger Group 02 MDF 4.1 1 Timelog 1'\r\n" +
                                "          sampletype=periodic\r\n" +
                                "          samplerate=1\r\n" +
                                "          <trigger>\r\n" +
                                "            name='Cyclic trigger 02'\r\n" +
                                "          </trigger>\r\n" +
                                "          <trigger>\r\n" +
                                "            name='Trigger group 02'\r\n" +
                                "          </trigger>\r\n" +
                                "        </group>\r\n";
        }
        else
        {
          string exportMethodsTemp3 = string.Empty;
          exportMethodsTemp = string.Empty;
          if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_1_Timelog1_TriggerGroup2_Trigger1))
            exportMethodsTemp3 += "          <trigger>\r\n" +
                            "            name='Cyclic trigger 02'\r\n" +
                            "          </trigger>\r\n";
          else
            exportMethodsTemp += "          <trigger>\r\n" +
                            "            name='Cyclic trigger 02'\r\n" +
                            "          </trigger>\r\n";

          if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_1_Timelog1_TriggerGroup2_Trigger2))
            exportMethodsTemp3 += cfgDataset1Mdf411Timelog1TriggerGroup2Trigger2;
          else
            exportMethodsTemp += cfgDataset1Mdf411Timelog1TriggerGroup2Trigger2;

          if (!string.IsNullOrEmpty(exportMethodsTemp3))
          {
            exportMethodsTemp2 += "        <group>\r\n" +
                                  "          name='Trigger Group 02 MDF 4.1 1 Timelog 1'\r\n" +
                                  "          sampletype=periodic\r\n" +
                                  "          samplerate=1\r\n" +
                                  exportMethodsTemp3 +
                                  "        </group>\r\n";
          }
          if (!string.IsNullOrEmpty(exportMethodsTemp))
          {
            cfgExport += "        <group>\r\n" +
                         "          name='Trigger Group 02 MDF 4.1 1 Timelog 1'\r\n" +
                         "          sampletype=periodic\r\n" +
                         "          samplerate=1\r\n" +
                         exportMethodsTemp +
                         "        </group>\r\n";
          }
        }

        // Both timelogs of the split case close here, after the last trigger group.
        exportMethodsTemp2 += "      </timelog>\r\n";
        cfgExport += "      </timelog>\r\n";
      }
      else
      {
        // This is the complete Timelog 1 with both signal groups, both video streams and both
        // trigger groups, used when nothing inside it is split.
        exportSettingsTemp = "      <timelog>\r\n" +
                             "        name='MDF 4.1 1 Timelog 1'\r\n" +
                             "        alias='MDF 4.1 1 Timelog 1 Alias'\r\n" +
                             "        datafile='MDF 4.1 1'\r\n" +
                             "        <group>\r\n" +
                             "          name='Signal Group 01 MDF 4.1 1 Timelog 1'\r\n" +
                             "          sampletype=periodic\r\n" +
                             "          samplerate=1\r\n" +
                             "          <signal>\r\n" +
                             "            name='CAN 01'::'SIM_51499999_ID_A'::'10'::'Pressure_Abs'\r\n" +
                             "          </signal>\r\n" +
                             "          <signal>\r\n" +
                             "            name='CAN 01'::'SIM_51499999_ID_A'::'10'::'Pressure_Rel'\r\n" +
                             "          </signal>\r\n" +
                             "        </group>\r\n" +
                             "        <group>\r\n" +
                             "          name='Signal Group 02 MDF 4.1 1 Timelog 1'\r\n" +
                             "          sampletype=periodic\r\n" +
                             "          samplerate=1\r\n" +
                             "          <signal>\r\n" +
                             "            name='CAN 02'::'DemoMessage'::'353'::'Temp1'\r\n" +
                             "          </signal>\r\n" +
                             "          <signal>\r\n" +
                             "            name='CAN 02'::'DemoMessage'::'353'::'Temp2'\r\n" +
                             "          </signal>\r\n" +
                             "          <signal>\r\n" +
                             "            name='A2L CCP'::'Voltage_1'\r\n" +
                             "          </signal>\r\n" +
                             "          <signal>\r\n" +
                             "            name='A2L XCP CAN'::'Voltage_2'\r\n" +
                             "          </signal>\r\n" +
                             "          <signal>\r\n" +
                             "            name='A2L KWP'::'Voltage_3'\r\n" +
                             "          </signal>\r\n" +
                             "        </group>\r\n" +
                             "        <group>\r\n" +
                             "          name='Video Stream 01 MDF 4.1 1 Timelog 1'\r\n" +
                             "          samplerate=25\r\n" +
                             "          <signal>\r\n" +
                             "            name='VIDEO'::'Video signal 01'\r\n" +
                             "          </signal>\r\n" +
                             "        </group>\r\n" +
                             "        <group>\r\n" +
                             "          name='Video Stream 02 MDF 4.1 1 Timelog 1'\r\n" +
                             "          samplerate=25\r\n" +
                             "          <signal>\r\n" +
                             "            name='VIDEO'::'Video signal 02'\r\n" +
                             "          </signal>\r\n" +
                             "        </group>\r\n" +
                             "        <group>\r\n" +
                             "          name='Trigger Group 01 MDF 4.1 1 Timelog 1'\r\n" +
                             "          sampletype=periodic\r\n" +
                             "          samplerate=1\r\n" +
                             "          <trigger>\r\n" +
                             "            name='Cyclic trigger 01'\r\n" +
                             "          </trigger>\r\n" +
                             "          <trigger>\r\n" +
                             "            name='Trigger group 01'\r\n" +
                             "          </trigger>\r\n" +
                             "        </group>\r\n" +
                             "        <group>\r\n" +
                             "          name='Trigger Group 02 MDF 4.1 1 Timelog 1'\r\n" +
                             "          sampletype=periodic\r\n" +
                             "          samplerate=1\r\n" +
                             "          <trigger>\r\n" +
                             "            name='Cyclic trigger 02'\r\n" +
                             "          </trigger>\r\n" +
                             "          <trigger>\r\n" +
                             "            name='Trigger group 02'\r\n" +
                             "          </trigger>\r\n" +
                             "        </group>\r\n" +
                             "      </timelog>\r\n";
        // Four-way routing: moved dataset, then selected timelog node (into the extension's
        // methods list), then selected datafile node, and otherwise the main text. Output for a
        // selected datafile node goes straight into the extension text, so it comes before any
        // exportMethodsTemp1 content when the buffers are stitched.
        if (dataset1Included)
          exportIncludeDatasets += exportSettingsTemp;
        else if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_1_Timelog1))
          exportMethodsTemp1 += exportSettingsTemp;
        else if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_1))
          exportIncludeDatasetExtensions += exportSettingsTemp;
        else
          cfgExport += exportSettingsTemp;
      }

      // This partial case for MDF 4.1 1 Timelog 2 uses the same structure and routing as Timelog
      // 1, with its own groups, signals and triggers.
      if (!dataset1Included &&
          nodesInInclude.Any(x => x == NodesInInclude.Dataset1_MDF41_1_Timelog2_SignalGroup1 ||
                                  x == NodesInInclude.Dataset1_MDF41_1_Timelog2_SignalGroup1_Signal1 ||
                                  x == NodesInInclude.Dataset1_MDF41_1_Timelog2_SignalGroup1_Signal2 ||
                                  x == NodesInInclude.Dataset1_MDF41_1_Timelog2_SignalGroup2 ||
                                  x == NodesInInclude.Dataset1_MDF41_1_Timelog2_SignalGroup2_Signal1 ||
                                  x == NodesInInclude.Dataset1_MDF41_1_Timelog2_SignalGroup2_Signal2 ||
                                  x == NodesInInclude.Dataset1_MDF41_1_Timelog2_VideoStream1 ||
                                  x == NodesInInclude.Dataset1_MDF41_1_Timelog2_VideoStream2 ||
                                  x == NodesInInclude.Dataset1_MDF41_1_Timelog2_TriggerGroup1 ||
                                  x == NodesInInclude.Dataset1_MDF41_1_Timelog2_TriggerGroup1_Trigger1 ||
                                  x == NodesInInclude.Dataset1_MDF41_1_Timelog2_TriggerGroup1_Trigger2 ||
                                  x == NodesInInclude.Dataset1_MDF41_1_Timelog2_TriggerGroup2 ||
                                  x == NodesInInclude.Dataset1_MDF41_1_Timelog2_TriggerGroup2_Trigger1 ||
                                  x == NodesInInclude.Dataset1_MDF41_1_Timelog2_TriggerGroup2_Trigger2) &&
          !nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_1_Timelog2))
      {
        // As for Timelog 1, the extension side names its timelog through a helper with aliasRef.
        exportMethodsTemp2 += "      <timelog>\r\n" +
                              cfgDataset1Mdf411Timelog2Name(aliasRef);
        cfgExport += "      <timelog>\r\n" +
                     "        name='MDF 4.1 1 Timelog 2'\r\n" +
                     "        alias='MDF 4.1 1 Timelog 2 Alias'\r\n" +
                     "        datafile='MDF 4.1 1'\r\n";
        // The group node moves both Signal Group 01 signals of Timelog 2 as one block.
        if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_1_Timelog2_SignalGroup1))
        {
          exportMethodsTemp2 += "        <group>\r\n" +
                                "          name='Signal Group 01 MDF 4.1 1 Timelog 2'\r\n" +
                                "          sampletype=periodic\r\n" +
                                "          samplerate=1\r\n" +
                                "          <signal>\r\n" +
                                "            name='INTERNAL'::'Capacitator voltage'\r\n" +
                                "          </signal>\r\n" +
                                "          <signal>\r\n" +
                                "            name='CAN 06'::'frmSimulationSinus'::'48'::'Sinus'\r\n" +
                                "          </signal>\r\n" +
                                "        </group>\r\n";
        }
        else
        {
          string exportMethodsTemp3 = string.Empty;
          exportMethodsTemp = string.Empty;
          if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_1_Timelog2_SignalGroup1_Signal1))
            exportMethodsTemp3 += cfgDataset1Mdf411Timelog2SignalGroup1Signal1;
          else
            exportMethodsTemp += cfgDataset1Mdf411Timelog2SignalGroup1Signal1;
          if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_1_Timelog2_SignalGroup1_Signal2))
            exportMethodsTemp3 += cfgDataset1Mdf411Timelog2SignalGroup1Signal2;
          else
            exportMethodsTemp += cfgDataset1Mdf411Timelog2SignalGroup1Signal2;
          if (!string.IsNullOrEmpty(exportMethodsTemp3))
          {
            exportMethodsTemp2 += "        <group>\r\n" +
                                  "          name='Signal Group 01 MDF 4.1 1 Timelog 2'\r\n" +
                                  "          sampletype=periodic\r\n" +
                                  "          samplerate=1\r\n" +
                                  exportMethodsTemp3 +
                                  "        </group>\r\n";
          }
          if (!string.IsNullOrEmpty(exportMethodsTemp))
          {
            cfgExport += "        <group>\r\n" +
                         "          name='Signal Group 01 MDF 4.1 1 Timelog 2'\r\n" +
                         "          sampletype=periodic\r\n" +
                         "          samplerate=1\r\n" +
                         exportMethodsTemp +
                         "        </group>\r\n";
          }
        }

        if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_1_Timelog2_SignalGroup2))
        {
          exportMethodsTemp2 += "        <group>\r\n" +
                                "          name='Signal Group 02 MDF 4.1 1 Timelog 2'\r\n" +
                                "          sampletype=periodic\r\n" +
                                "          samplerate=1\r\n" +
                                "          <signal>\r\n" +
                                "            name='A2L XCP FlexRay'::'U_Batt'\r\n" +
                                "          </signal>\r\n" +
                                "          <signal>\r\n" +
                                "            name='Internal'::'STATISTIC'::'Internal Number of error frames'\r\n" +
                                "          </signal>\r\n" +
                                "        </group>\r\n";
        }
        else
        {
          string exportMethodsTemp3 = string.Empty;
          exportMethodsTemp = string.Empty;
          if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_1_Timelog2_SignalGroup2_Signal1))
            exportMethodsTemp3 += "          <signal>\r\n            name='A2L XCP FlexRay'::'U_Batt'\r\n          </signal>\r\n";
          else
            exportMethodsTemp += "          <signal>\r\n            name='A2L XCP FlexRay'::'U_Batt'\r\n          </signal>\r\n";
          if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_1_Timelog2_SignalGroup2_Signal2))
            exportMethodsTemp3 += cfgDataset1Mdf411Timelog2SignalGroup2Signal2;
          else
            exportMethodsTemp += cfgDataset1Mdf411Timelog2SignalGroup2Signal2;
          if (!string.IsNullOrEmpty(exportMethodsTemp3))
          {
            exportMethodsTemp2 += "        <group>\r\n" +
                                  "          name='Signal Group 02 MDF 4.1 1 Timelog 2'\r\n" +
                                  "          sampletype=periodic\r\n" +
                                  "          samplerate=1\r\n" +
                                  exportMethodsTemp3 +
                                  "        </group>\r\n";
          }
          cfgExport += "        <group>\r\n" +
                       "          name='Signal Group 02 MDF 4.1 1 Timelog 2'\r\n" +
                       "          sampletype=periodic\r\n" +
                       "          samplerate=1\r\n" +
                       exportMethodsTemp +
                       "        </group>\r\n";
        }

        // Timelog 2 video streams move one by one, each with its own node.
        if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_1_Timelog2_VideoStream1))
          exportMethodsTemp2 += cfgDataset1Mdf411Timelog2VideoStream1;
        else
          cfgExport += cfgDataset1Mdf411Timelog2VideoStream1;
        if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_1_Timelog2_VideoStream2))
          exportMethodsTemp2 += cfgDataset1Mdf411Timelog2VideoStream2;
        else
          cfgExport += cfgDataset1Mdf411Timelog2VideoStream2;
        // Trigger Group 01 of Timelog 2 follows the whole-group or per-trigger rule.
        if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_1_Timelog2_TriggerGroup1))
        {
          exportMethodsTemp2 += "        <group>\r\n" +
                                "          name='Trigger Group 01 MDF 4.1 1 Timelog 2'\r\n" +
                                "          sampletype=periodic\r\n" +
                                "          samplerate=1\r\n" +
                                "          <trigger>\r\n" +
                                "            name='Boolean 01'\r\n" +
                                "          </trigger>\r\n" +
                                "          <trigger>\r\n" +
                                "            name='Limit value 01'\r\n" +
                                "          </trigger>\r\n" +
                                "        </group>\r\n";
        }
        else
        {
          string exportMethodsTemp3 = string.Empty;
          exportMethodsTemp = string.Empty;
          if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_1_Timelog2_TriggerGroup1_Trigger1))
            exportMethodsTemp3 += cfgDataset1Mdf411Timelog2TriggerGroup1Trigger1;
          else
            exportMethodsTemp += cfgDataset1Mdf411Timelog2TriggerGroup1Trigger1;
          if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_1_Timelog2_TriggerGroup1_Trigger2))
            exportMethodsTemp3 += cfgDataset1Mdf411Timelog2TriggerGroup1Trigger2;
          else
            exportMethodsTemp += cfgDataset1Mdf411Timelog2TriggerGroup1Trigger2;
          if (!string.IsNullOrEmpty(exportMethodsTemp3))
          {
            exportMethodsTemp2 += "        <group>\r\n" +
                                  "          name='Trigger Group 01 MDF 4.1 1 Timelog 2'\r\n" +
                                  "          sampletype=periodic\r\n" +
                                  "          samplerate=1\r\n" +
                                  exportMethodsTemp3 +
                                  "        </group>\r\n";
          }
          if (!string.IsNullOrEmpty(exportMethodsTemp))
          {
            cfgExport += "        <group>\r\n" +
                         "          name='Trigger Group 01 MDF 4.1 1 Timelog 2'\r\n" +
                         "          sampletype=periodic\r\n" +
                         "          samplerate=1\r\n" +
                         exportMethodsTemp +
                         "        </group>\r\n";
          }
        }

        // Trigger Group 02 of Timelog 2 follows the same rule. Each side gets a group wrapper only
        // if it received a trigger.
        if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_1_Timelog2_TriggerGroup2))
        {
          exportMethodsTemp2 += "        <group>\r\n" +
                                "          name='Trigger Group 02 MDF 4.1 1 Timelog 2'\r\n" +
                                "          sampletype=periodic\r\n" +
                                "          samplerate=1\r\n" +
                                "          <trigger>\r\n" +
                                "            name='Range 02'\r\n" +
                                "          </trigger>\r\n" +
                                "          <trigger>\r\n" +
                                "            name='Red Button 02'\r\n" +
                                "          </trigger>\r\n" +
                                "        </group>\r\n";
        }
        else
        {
          string exportMethodsTemp3 = string.Empty;
          exportMethodsTemp = string.Empty;
          if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_1_Timelog2_TriggerGroup2_Trigger1))
            exportMethodsTemp3 += cfgDataset1Mdf411Timelog2TriggerGroup2Trigger1;
          else
            exportMethodsTemp += cfgDataset1Mdf411Timelog2TriggerGroup2Trigger1;
          if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_1_Timelog2_TriggerGroup2_Trigger2))
            exportMethodsTemp3 += cfgDataset1Mdf411Timelog2TriggerGroup2Trigger2;
          else
            exportMethodsTemp += cfgDataset1Mdf411Timelog2TriggerGroup2Trigger2;
          if (!string.IsNullOrEmpty(exportMethodsTemp3))
          {
            exportMethodsTemp2 += "        <group>\r\n" +
                                  "          name='Trigger Group 02 MDF 4.1 1 Timelog 2'\r\n" +
                                  "          sampletype=periodic\r\n" +
                                  "          samplerate=1\r\n" +
                                  exportMethodsTemp3 +
                                  "        </group>\r\n";
          }
          if (!string.IsNullOrEmpty(exportMethodsTemp))
          {
            cfgExport += "        <group>\r\n" +
                         "          name='Trigger Group 02 MDF 4.1 1 Timelog 2'\r\n" +
                         "          sampletype=periodic\r\n" +
                         "          samplerate=1\r\n" +
                         exportMethodsTemp +
                         "        </group>\r\n";
          }
        }

        // This closes the two timelogs that the Timelog 2 split case opened.
        exportMethodsTemp2 += "      </timelog>\r\n";
        cfgExport += "      </timelog>\r\n";
      }
      else
      {
        // This is the complete Timelog 2, used when nothing inside it is split.
        exportSettingsTemp = "      <timelog>\r\n" +
                             "        name='MDF 4.1 1 Timelog 2'\r\n" +
                             "        alias='MDF 4.1 1 Timelog 2 Alias'\r\n" +
                             "        datafile='MDF 4.1 1'\r\n" +
                             "        <group>\r\n" +
                             "          name='Signal Group 01 MDF 4.1 1 Timelog 2'\r\n" +
                             "          sampletype=periodic\r\n" +
                             "          samplerate=1\r\n" +
                             "          <signal>\r\n" +
                             "            name='INTERNAL'::'Capacitator voltage'\r\n" +
                             "          </signal>\r\n" +
                             "          <signal>\r\n" +
                             "            name='CAN 06'::'frmSimulationSinus'::'48'::'Sinus'\r\n" +
                             "          </signal>\r\n" +
                             "        </group>\r\n" +
                             "        <group>\r\n" +
                             "          name='Signal Group 02 MDF 4.1 1 Timelog 2'\r\n" +
                             "          sampletype=periodic\r\n" +
                             "          samplerate=1\r\n" +
                             "          <signal>\r\n" +
                             "            name='A2L XCP FlexRay'::'U_Batt'\r\n" +
                             "          </signal>\r\n" +
                             "          <signal>\r\n" +
                             "            name='Internal'::'STATISTIC'::'Internal Number of error frames'\r\n" +
                             "          </signal>\r\n" +
                             "        </group>\r\n" +
                             "        <group>\r\n" +
                             "          name='Video Stream 01 MDF 4.1 1 Timelog 2'\r\n" +
                             "          samplerate=25\r\n" +
                             "          <signal>\r\n" +
                             "            name='VIDEO'::'Video signal 11'\r\n" +
                             "          </signal>\r\n" +
                             "        </group>\r\n" +
                             "        <group>\r\n" +
                             "          name='Video Stream 02 MDF 4.1 1 Timelog 2'\r\n" +
                             "          samplerate=25\r\n" +
                             "          <signal>\r\n" +
                             "            name='VIDEO'::'Video signal 12'\r\n" +
                             "          </signal>\r\n" +
                             "        </group>\r\n" +
                             "        <group>\r\n" +
                             "          name='Trigger Group 01 MDF 4.1 1 Timelog 2'\r\n" +
                             "          sampletype=periodic\r\n" +
                             "          samplerate=1\r\n" +
                             "          <trigger>\r\n" +
                             "            name='Boolean 01'\r\n" +
                             "          </trigger>\r\n" +
                             "          <trigger>\r\n" +
                             "            name='Limit value 01'\r\n" +
                             "          </trigger>\r\n" +
                             "        </group>\r\n" +
                             "        <group>\r\n" +
                             "          name='Trigger Group 02 MDF 4.1 1 Timelog 2'\r\n" +
                             "          sampletype=periodic\r\n" +
                             "          samplerate=1\r\n" +
                             "          <trigger>\r\n" +
                             "            name='Range 02'\r\n" +
                             "          </trigger>\r\n" +
                             "          <trigger>\r\n" +
                             "            name='Red Button 02'\r\n" +
                             "          </trigger>\r\n" +
                             "        </group>\r\n" +
                             "      </timelog>\r\n";
        // Timelog 2 uses the same four-way routing as Timelog 1. The selected Dataset1_MDF41_1
        // datafile node again sends it straight into the extension text.
        if (dataset1Included)
          exportIncludeDatasets += exportSettingsTemp;
        else if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_1_Timelog2))
          exportMethodsTemp1 += exportSettingsTemp;
        else if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_1))
          exportIncludeDatasetExtensions += exportSettingsTemp;
        else
          cfgExport += exportSettingsTemp;
      }

      // This is the partial ATFX 2 case, built like ATFX 1: the node set is its four signal and
      // trigger nodes, and the ATFX 2 node must not be selected.
      if (!dataset1Included &&
          nodesInInclude.Any(x => x == NodesInInclude.Dataset1_ATFX_2_Timelog_SignalGroup_Signal1 ||
                                  x == NodesInInclude.Dataset1_ATFX_2_Timelog_SignalGroup_Signal2 ||
                                  x == NodesInInclude.Dataset1_ATFX_2_Timelog_TriggerGroup_Trigger1 ||
                                  x == NodesInInclude.Dataset1_ATFX_2_Timelog_TriggerGroup_Trigger2) &&
          !nodesInInclude.Contains(NodesInInclude.Dataset1_ATFX_2))
      {
        exportMethodsTemp2 += "      <timelog>\r\n" +
                              cfgDataset1Atfx2TimelogName(aliasRef);
        cfgExport += "      <timelog>\r\n" +
                     "        name='ATFX 2'\r\n" +
                     "        alias='ATFX 2 Alias'\r\n" +
                     "        datafileformat=atfx\r\n" +
                     "        datafilecreation=ondatasetbegin\r\n" +
                     "        datafilecreationonlimit=1\r\n" +
                     "        datafilesize=2000000000\r\n" +
                     "        datafiledataformat=float\r\n" +
                     "        samplerate=1\r\n" +
                     "        discardifempty=0\r\n";
        // The first ATFX 2 signal is written as inline text on both sides rather than through a
        // shared fragment. The routing is the same as for the other entries.
        if (nodesInInclude.Contains(NodesInInclude.Dataset1_ATFX_2_Timelog_SignalGroup_Signal1))
          exportMethodsTemp2 += "        <signal>\r\n"+
                                "          name='CAN 02'::'DemoMessage'::'353'::'Temp2'\r\n" +
                                "        </signal>\r\n";
        else
          cfgExport += "        <signal>\r\n" +
                                "          name='CAN 02'::'DemoMessage'::'353'::'Temp2'\r\n" +
                                "        </signal>\r\n";
        if (nodesInInclude.Contains(NodesInInclude.Dataset1_ATFX_2_Timelog_SignalGroup_Signal2))
          exportMethodsTemp2 += cfgDataset1Atfx2TimelogSignal2;
        else
          cfgExport += cfgDataset1Atfx2TimelogSignal2;
        if (nodesInInclude.Contains(NodesInInclude.Dataset1_ATFX_2_Timelog_TriggerGroup_Trigger1))
          exportMethodsTemp2 += cfgDataset1Atfx2TimelogTrigger1;
        else
          cfgExport += cfgDataset1Atfx2TimelogTrigger1;
        if (nodesInInclude.Contains(NodesInInclude.Dataset1_ATFX_2_Timelog_TriggerGroup_Trigger2))
          exportMethodsTemp2 += cfgDataset1Atfx2TimelogTrigger2;
        else
          cfgExport += cfgDataset1Atfx2TimelogTrigger2;
        exportMethodsTemp2 += "      </timelog>\r\n";
        cfgExport += "      </timelog>\r\n";
      }
      else
      {
        exportSettingsTemp = "      <timelog>\r\n" +
                             "        name='ATFX 2'\r\n" +
                             "        alias='ATFX 2 Alias'\r\n" +
                             "        datafileformat=atfx\r\n" +
                             "        datafilecreation=ondatasetbegin\r\n" +
                             "        datafilecreationonlimit=1\r\n" +
                             "        datafilesize=2000000000\r\n" +
                             "        datafiledataformat=float\r\n" +
                             "        samplerate=1\r\n" +
                             "        discardifempty=0\r\n" +
                             "        <signal>\r\n" +
                             "          name='CAN 02'::'DemoMessage'::'353'::'Temp2'\r\n" +
                             "        </signal>\r\n" +
                             "        <signal>\r\n" +
                             "          name='CAN 06'::'frmSimulationSinus'::'48'::'Sinus'\r\n" +
                             "        </signal>\r\n" +
                             "        <trigger>\r\n" +
                             "          name='Standard trigger 02'\r\n" +
                             "        </trigger>\r\n" +
                             "        <trigger>\r\n" +
                             "          name='Level trigger 02'\r\n" +
                             "        </trigger>\r\n" +
                             "      </timelog>\r\n";
        // ATFX 2 has no datafile-level routing. It moves with the dataset or its own node, and
        // otherwise stays in the main text.
        if (dataset1Included)
          exportIncludeDatasets += exportSettingsTemp;
        else if (nodesInInclude.Contains(NodesInInclude.Dataset1_ATFX_2))
          exportMethodsTemp1 += exportSettingsTemp;
        else
          cfgExport += exportSettingsTemp;
      }

      // This is the partial case for MDF 4.1 2 Timelog 1, with the same group, video and trigger
      // structure as the MDF 4.1 1 timelogs, but its own signals and triggers.
      if (!dataset1Included &&
          nodesInInclude.Any(x => x == NodesInInclude.Dataset1_MDF41_2_Timelog1_SignalGroup1 ||
                                  x == NodesInInclude.Dataset1_MDF41_2_Timelog1_SignalGroup1_Signal1 ||
                                  x == NodesInInclude.Dataset1_MDF41_2_Timelog1_SignalGroup1_Signal2 ||
                                  x == NodesInInclude.Dataset1_MDF41_2_Timelog1_SignalGroup2 ||
                                  x == NodesInInclude.Dataset1_MDF41_2_Timelog1_SignalGroup2_Signal1 ||
                                  x == NodesInInclude.Dataset1_MDF41_2_Timelog1_SignalGroup2_Signal2 ||
                                  x == NodesInInclude.Dataset1_MDF41_2_Timelog1_VideoStream1 ||
                                  x == NodesInInclude.Dataset1_MDF41_2_Timelog1_VideoStream2 ||
                                  x == NodesInInclude.Dataset1_MDF41_2_Timelog1_TriggerGroup1 ||
                                  x == NodesInInclude.Dataset1_MDF41_2_Timelog1_TriggerGroup1_Trigger1 ||
                                  x == NodesInInclude.Dataset1_MDF41_2_Timelog1_TriggerGroup1_Trigger2 ||
                                  x == NodesInInclude.Dataset1_MDF41_2_Timelog1_TriggerGroup2 ||
                                  x == NodesInInclude.Dataset1_MDF41_2_Timelog1_TriggerGroup2_Trigger1 ||
                                  x == NodesInInclude.Dataset1_MDF41_2_Timelog1_TriggerGroup2_Trigger2) &&
          !nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_2_Timelog1))
      {
        // The extension timelog is named through the helper for this timelog, with aliasRef.
        exportMethodsTemp2 += "      <timelog>\r\n" +
                              cfgDataset1Mdf412Timelog1Name(aliasRef);
        cfgExport += "      <timelog>\r\n" +
                     "        name='MDF 4.1 2 Timelog 1'\r\n" +
                     "        alias='MDF 4.1 2 Timelog 1 Alias'\r\n" +
                     "        datafile='MDF 4.1 2'\r\n";
        // The group node moves both Signal Group 01 signals. Otherwise the two signals are split
        // and each side gets a wrapper only if it received one.
        if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_2_Timelog1_SignalGroup1))
        {
          exportMethodsTemp2 += "        <group>\r\n" +
                                "          name='Signal Group 01 MDF 4.1 2 Timelog 1'\r\n" +
                                "          sampletype=periodic\r\n" +
                                "          samplerate=1\r\n" +
                                "          <signal>\r\n" +
                                "            name='LIN 01'::'SIM_51499999_ID_A'::'10'::'TPS_Volt'\r\n" +
                                "          </signal>\r\n" +
                                "          <signal>\r\n" +
                                "            name='A2L XCP FlexRay'::'U_Batt'\r\n" +
                                "          </signal>\r\n" +
                                "        </group>\r\n";
        }
        else
        {
          string exportMethodsTemp3 = string.Empty;
          exportMethodsTemp = string.Empty;
          if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_2_Timelog1_SignalGroup1_Signal1))
            exportMethodsTemp3 += cfgDataset1Mdf412Timelog1SignalGroup1Signal1;
          else
            exportMethodsTemp += cfgDataset1Mdf412Timelog1SignalGroup1Signal1;
          if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_2_Timelog1_SignalGroup1_Signal2))
            exportMethodsTemp3 += "          <signal>\r\n            name='A2L XCP FlexRay'::'U_Batt'\r\n          </signal>\r\n";
          else
            exportMethodsTemp += "          <signal>\r\n            name='A2L XCP FlexRay'::'U_Batt'\r\n          </signal>\r\n";
          if (!string.IsNullOrEmpty(exportMethodsTemp3))
          {
            exportMethodsTemp2 += "        <group>\r\n" +
                                  "          name='Signal Group 01 MDF 4.1 2 Timelog 1'\r\n" +
                                  "          sampletype=periodic\r\n" +
                                  "          samplerate=1\r\n" +
                                  exportMethodsTemp3 +
                                  "        </group>\r\n";
          }
          if (!string.IsNullOrEmpty(exportMethodsTemp))
          {
            cfgExport += "        <group>\r\n" +
                         "          name='Signal Group 01 MDF 4.1 2 Timelog 1'\r\n" +
                         "          sampletype=periodic\r\n" +
                         "          samplerate=1\r\n" +
                         exportMethodsTemp +
                         "        </group>\r\n";
          }
        }

        // Signal Group 02 of this timelog follows the same rule, with both wrappers guarded by
        // empty checks.
        if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_2_Timelog1_SignalGroup2))
        {
          exportMethodsTemp2 += "        <group>\r\n" +
                                "          name='Signal Group 02 MDF 4.1 2 Timelog 1'\r\n" +
                                "          sampletype=periodic\r\n" +
                                "          samplerate=1\r\n" +
                                "          <signal>\r\n" +
                                "            name='pdx UDS'::'513'::'Front_left'\r\n" +
                                "          </signal>\r\n" +
                                "          <signal>\r\n" +
                                "            name='pdx UDS'::'513'::'Front_right'\r\n" +
                                "          </signal>\r\n" +
                                "        </group>\r\n";
        }
        else
        {
          string exportMethodsTemp3 = string.Empty;
          exportMethodsTemp = string.Empty;
          if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_2_Timelog1_SignalGroup2_Signal1))
            exportMethodsTemp3 += cfgDataset1Mdf412Timelog1SignalGroup2Signal1;
          else
            exportMethodsTemp += cfgDataset1Mdf412Timelog1SignalGroup2Signal1;
          if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_2_Timelog1_SignalGroup2_Signal2))
            exportMethodsTemp3 += cfgDataset1Mdf412Timelog1SignalGroup2Signal2;
          else
            exportMethodsTemp += cfgDataset1Mdf412Timelog1SignalGroup2Signal2;
          if (!string.IsNullOrEmpty(exportMethodsTemp3))
          {
            exportMethodsTemp2 += "        <group>\r\n" +
                                  "          name='Signal Group 02 MDF 4.1 2 Timelog 1'\r\n" +
                                  "          sampletype=periodic\r\n" +
                                  "          samplerate=1\r\n" +
                                  exportMethodsTemp3 +
                                  "        </group>\r\n";
          }
          if (!string.IsNullOrEmpty(exportMethodsTemp))
          {
            cfgExport += "        <group>\r\n" +
                         "          name='Signal Group 02 MDF 4.1 2 Timelog 1'\r\n" +
                         "          sampletype=periodic\r\n" +
                         "          samplerate=1\r\n" +
                         exportMethodsTemp +
                         "        </group>\r\n";
          }
        }

        // The video streams of this timelog move one by one.
        if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_2_Timelog1_VideoStream1))
          exportMethodsTemp2 += cfgDataset1Mdf412Timelog1VideoStream1;
        else
          cfgExport += cfgDataset1Mdf412Timelog1VideoStream1;
        if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_2_Timelog1_VideoStream2))
          exportMethodsTemp2 += cfgDataset1Mdf412Timelog1VideoStream2;
        else
          cfgExport += cfgDataset1Mdf412Timelog1VideoStream2;
        // The trigger groups of this timelog follow the whole-group or per-trigger rule.
        if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_2_Timelog1_TriggerGroup1))
        {
          exportMethodsTemp2 += "        <group>\r\n" +
                                "          name='Trigger Group 01 MDF 4.1 2 Timelog 1'\r\n" +
                                "          sampletype=periodic\r\n" +
                                "          samplerate=1\r\n" +
                                "          <trigger>\r\n" +
                                "            name='Red Button 01'\r\n" +
                                "          </trigger>\r\n" +
                                "          <trigger>\r\n" +
                                "            name='Microphone Button 01'\r\n" +
                                "          </trigger>\r\n" +
                                "        </group>\r\n";
        }
        else
        {
          string exportMethodsTemp3 = string.Empty;
          exportMethodsTemp = string.Empty;
          if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_2_Timelog1_TriggerGroup1_Trigger1))
            exportMethodsTemp3 += cfgDataset1Mdf412Timelog1TriggerGroup1Trigger1;
          else
            exportMethodsTemp += cfgDataset1Mdf412Timelog1TriggerGroup1Trigger1;
          if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_2_Timelog1_TriggerGroup1_Trigger2))
            exportMethodsTemp3 += cfgDataset1Mdf412Timelog1TriggerGroup1Trigger2;
          else
            exportMethodsTemp += cfgDataset1Mdf412Timelog1TriggerGroup1Trigger2;
          if (!string.IsNullOrEmpty(exportMethodsTemp3))
          {
            exportMethodsTemp2 += "        <group>\r\n" +
                                  "          name='Trigger Group 01 MDF 4.1 2 Timelog 1'\r\n" +
                                  "          sampletype=periodic\r\n" +
                                  "          samplerate=1\r\n" +
                                  exportMethodsTemp3 +
                                  "        </group>\r\n";
          }
          if (!string.IsNullOrEmpty(exportMethodsTemp))
          {
            cfgExport += "        <group>\r\n" +
                         "          name='Trigger Group 01 MDF 4.1 2 Timelog 1'\r\n" +
                         "          sampletype=periodic\r\n" +
                         "          samplerate=1\r\n" +
                         exportMethodsTemp +
                         "        </group>\r\n";
          }
        }

        if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_2_Timelog1_TriggerGroup2))
        {
          exportMethodsTemp2 += "        <group>\r\n" +
                                "          name='Trigger Group 02 MDF 4.1 2 Timelog 1'\r\n" +
                                "          sampletype=periodic\r\n" +
                                "          samplerate=1\r\n" +
                                "          <trigger>\r\n" +
                                "            name='Standard trigger 01'\r\n" +
                                "          </trigger>\r\n" +
                                "          <trigger>\r\n" +
                                "            name='Cyclic trigger 02'\r\n" +
                                "          </trigger>\r\n" +
                                "        </group>\r\n";
        }
        else
        {
          string exportMethodsTemp3 = string.Empty;
          exportMethodsTemp = string.Empty;
          if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_2_Timelog1_TriggerGroup2_Trigger1))
            exportMethodsTemp3 += cfgDataset1Mdf412Timelog1TriggerGroup2Trigger1;
          else
            exportMethodsTemp += cfgDataset1Mdf412Timelog1TriggerGroup2Trigger1;
          if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_2_Timelog1_TriggerGroup2_Trigger2))
            exportMethodsTemp3 += "          <trigger>\r\n" +
                            "            name='Cyclic trigger 02'\r\n" +
                            "          </trigger>\r\n";
          else
            exportMethodsTemp += "          <trigger>\r\n" +
                            "            name='Cyclic trigger 02'\r\n" +
                            "          </trigger>\r\n";
          if (!string.IsNullOrEmpty(exportMethodsTemp3))
          {
            exportMethodsTemp2 += "        <group>\r\n" +
                                  "          name='Trigger Group 02 MDF 4.1 2 Timelog 1'\r\n" +
                                  "          sampletype=periodic\r\n" +
                                  "          samplerate=1\r\n" +
                                  exportMethodsTemp3 +
                                  "        </group>\r\n";
          }
          if (!string.IsNullOrEmpty(exportMethodsTemp))
          {
            cfgExport += "        <group>\r\n" +
                         "          name='Trigger Group 02 MDF 4.1 2 Timelog 1'\r\n" +
                         "          sampletype=periodic\r\n" +
                         "          samplerate=1\r\n" +
                         exportMethodsTemp +
                         "        </group>\r\n";
          }
        }

        // This closes both timelogs of the split case.
        exportMethodsTemp2 += "      </timelog>\r\n";
        cfgExport += "      </timelog>\r\n";
      }
      else
      {
        // This is the complete MDF 4.1 2 Timelog 1, used when nothing inside it is split.
        exportSettingsTemp = "      <timelog>\r\n" +
                             "        name='MDF 4.1 2 Timelog 1'\r\n" +
                             "        alias='MDF 4.1 2 Timelog 1 Alias'\r\n" +
                             "        datafile='MDF 4.1 2'\r\n" +
                             "        <group>\r\n" +
                             "          name='Signal Group 01 MDF 4.1 2 Timelog 1'\r\n" +
                             "          sampletype=periodic\r\n" +
                             "          samplerate=1\r\n" +
                             "          <signal>\r\n" +
                             "            name='LIN 01'::'SIM_51499999_ID_A'::'10'::'TPS_Volt'\r\n" +
                             "          </signal>\r\n" +
                             "          <signal>\r\n" +
                             "            name='A2L XCP FlexRay'::'U_Batt'\r\n" +
                             "          </signal>\r\n" +
                             "        </group>\r\n" +
                             "        <group>\r\n" +
                             "          name='Signal Group 02 MDF 4.1 2 Timelog 1'\r\n" +
                             "          sampletype=periodic\r\n" +
                             "          samplerate=1\r\n" +
                             "          <signal>\r\n" +
                             "            name='pdx UDS'::'513'::'Front_left'\r\n" +
                             "          </signal>\r\n" +
                             "          <signal>\r\n" +
                             "            name='pdx UDS'::'513'::'Front_right'\r\n" +
                             "          </signal>\r\n" +
                             "        </group>\r\n" +
                             "        <group>\r\n" +
                             "          name='Video Stream 01 MDF 4.1 2 Timelog 1'\r\n" +
                             "          samplerate=25\r\n" +
                             "          <signal>\r\n" +
                             "            name='VIDEO'::'Video signal 01'\r\n" +
                             "          </signal>\r\n" +
                             "        </group>\r\n" +
                             "        <group>\r\n" +
                             "          name='Video Stream 02 MDF 4.1 2 Timelog 1'\r\n" +
                             "          samplerate=25\r\n" +
                             "          <signal>\r\n" +
                             "            name='VIDEO'::'Video signal 02'\r\n" +
                             "          </signal>\r\n" +
                             "        </group>\r\n" +
                             "        <group>\r\n" +
                             "          name='Trigger Group 01 MDF 4.1 2 Timelog 1'\r\n" +
                             "          sampletype=periodic\r\n" +
                             "          samplerate=1\r\n" +
                             "          <trigger>\r\n" +
                             "            name='Red Button 01'\r\n" +
                             "          </trigger>\r\n" +
                             "          <trigger>\r\n" +
                             "            name='Microphone Button 01'\r\n" +
                             "          </trigger>\r\n" +
                             "        </group>\r\n" +
                             "        <group>\r\n" +
                             "          name='Trigger Group 02 MDF 4.1 2 Timelog 1'\r\n" +
                             "          sampletype=periodic\r\n" +
                             "          samplerate=1\r\n" +
                             "          <trigger>\r\n" +
                             "            name='Standard trigger 01'\r\n" +
                             "          </trigger>\r\n" +
                             "          <trigger>\r\n" +
                             "            name='Cyclic trigger 02'\r\n" +
                             "          </trigger>\r\n" +
                             "        </group>\r\n" +
                             "      </timelog>\r\n";
        // The fallback datafile check here uses Dataset1_MDF41_2, because this timelog belongs to
        // the second MDF datafile.
        if (dataset1Included)
          exportIncludeDatasets += exportSettingsTemp;
        else if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_2_Timelog1))
          exportMethodsTemp1 += exportSettingsTemp;
        else if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_2))
          exportIncludeDatasetExtensions += exportSettingsTemp;
        else
          cfgExport += exportSettingsTemp;
      }

      // This is the partial case for bus trace 1 of MDF 4.1 2: at least one of its four channel
      // entries is selected and the trace node itself is not.
      if (!dataset1Included &&
          nodesInInclude.Any(x => x == NodesInInclude.Dataset1_MDF41_2_Trace1_Can3 ||
                                  x == NodesInInclude.Dataset1_MDF41_2_Trace1_Lin2 ||
                                  x == NodesInInclude.Dataset1_MDF41_2_Trace1_FlexRay4 ||
                                  x == NodesInInclude.Dataset1_MDF41_2_Trace1_OpenAbk) &&
          !nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_2_Trace1))
      {
        // The extension trace opens with its name helper. The main trace keeps name, alias,
        // datafile and the internal-events setting.
        exportMethodsTemp2 += "      <trace>\r\n" +
                              cfgDataset1Mdf412Trace1Name(aliasRef);
        cfgExport += "      <trace>\r\n" +
                     "        name='MDF 4.1 2 Bus trace 1'\r\n" +
                     "        alias='MDF 4.1 2 Bus trace 1 Alias'\r\n" +
                     "        datafile='MDF 4.1 2'\r\n" +
                     "        traceinternalevents=1\r\n";
        // Each channel entry moved to the extension is built with aliasRef, and each one kept in
        // the main text is built with false.
        if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_2_Trace1_Can3))
          exportMethodsTemp2 += cfgDatasetTraceCan3(aliasRef);
        else
          cfgExport += cfgDatasetTraceCan3(false);
        if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_2_Trace1_Lin2))
          exportMethodsTemp2 += cfgDatasetTraceLin2(aliasRef);
        else
          cfgExport += cfgDatasetTraceLin2(false);
        if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_2_Trace1_FlexRay4))
          exportMethodsTemp2 += cfgDatasetTraceFlexRay4(aliasRef);
        else
          cfgExport += cfgDatasetTraceFlexRay4(false);
        if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_2_Trace1_OpenAbk))
          exportMethodsTemp2 += cfgDatasetTraceEth2(aliasRef);
        else
          cfgExport += cfgDatasetTraceEth2(false);
        // Both trace tags are closed, because this branch opened one on each side.
        exportMethodsTemp2 += "      </trace>\r\n";
        cfgExport += "      </trace>\r\n";
      }
      else
      {
        // This is the complete trace 1 built with aliasRef, which is only right for include-side
        // destinations.
        exportSettingsTemp = "      <trace>\r\n" +
                             "        name='MDF 4.1 2 Bus trace 1'\r\n" +
                             "        alias='MDF 4.1 2 Bus trace 1 Alias'\r\n" +
                             "        datafile='MDF 4.1 2'\r\n" +
                             "        traceinternalevents=1\r\n" +
                             cfgDatasetTraceCan3(aliasRef) +
                             cfgDatasetTraceLin2(aliasRef) +
                             cfgDatasetTraceFlexRay4(aliasRef) +
                             cfgDatasetTraceEth2(aliasRef) +
                             "      </trace>\r\n";
        // The first three destinations are include-side, so they reuse the aliasRef text built
        // above.
        if (dataset1Included)
          exportIncludeDatasets += exportSettingsTemp;
        else if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_2_Trace1))
          exportMethodsTemp1 += exportSettingsTemp;
        else if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_2))
          exportIncludeDatasetExtensions += exportSettingsTemp;
        else
        {
          // The main-text copy is rebuilt with false for every channel entry instead of reusing
          // the aliasRef text, so that it matches the flag used for main-text fragments everywhere
          // else.
          cfgExport += "      <trace>\r\n" +
                       "        name='MDF 4.1 2 Bus trace 1'\r\n" +
                       "        alias='MDF 4.1 2 Bus trace 1 Alias'\r\n" +
                       "        datafile='MDF 4.1 2'\r\n" +
                       "        traceinternalevents=1\r\n" +
                       cfgDatasetTraceCan3(false) +
                       cfgDatasetTraceLin2(false) +
                       cfgDatasetTraceFlexRay4(false) +
                       cfgDatasetTraceEth2(false) +
                       "      </trace>\r\n";
        }
      }

      // Bus trace 2 repeats the trace 1 structure with its own four channel entries.
      if (!dataset1Included &&
          nodesInInclude.Any(x => x == NodesInInclude.Dataset1_MDF41_2_Trace2_Can6 ||
                                  x == NodesInInclude.Dataset1_MDF41_2_Trace2_Lin1 ||
                                  x == NodesInInclude.Dataset1_MDF41_2_Trace2_FlexRay2 ||
                                  x == NodesInInclude.Dataset1_MDF41_2_Trace2_Eth5) &&
          !nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_2_Trace2))
      {
        exportMethodsTemp2 += "      <trace>\r\n" +
                              cfgDataset1Mdf412Trace2Name(aliasRef);
        cfgExport += "      <trace>\r\n" +
                     "        name='MDF 4.1 2 Bus trace 2'\r\n" +
                     "        alias='MDF 4.1 2 Bus trace 2 Alias'\r\n" +
                     "        datafile='MDF 4.1 2'\r\n" +
                     "        traceinternalevents=1\r\n";
        // Each trace 2 channel entry goes to one side based on its own node.
        if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_2_Trace2_Can6))
          exportMethodsTemp2 += cfgDatasetTraceCan6(aliasRef);
        else
          cfgExport += cfgDatasetTraceCan6(false);
        if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_2_Trace2_Lin1))
          exportMethodsTemp2 += cfgDatasetTraceLin1(aliasRef);
        else
          cfgExport += cfgDatasetTraceLin1(false);
        if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_2_Trace2_FlexRay2))
          exportMethodsTemp2 += cfgDatasetTraceFlexRay2(aliasRef);
        else
          cfgExport += cfgDatasetTraceFlexRay2(false);
        if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_2_Trace2_Eth5))
          exportMethodsTemp2 += cfgDatasetTraceEth5(aliasRef);
        else
          cfgExport += cfgDatasetTraceEth5(false);
        exportMethodsTemp2 += "      </trace>\r\n";
        cfgExport += "      </trace>\r\n";
      }
      else
      {
        // This is the complete trace 2 with aliasRef, for the include-side destinations.
        exportSettingsTemp = "      <trace>\r\n" +
                             "        name='MDF 4.1 2 Bus trace 2'\r\n" +
                             "        alias='MDF 4.1 2 Bus trace 2 Alias'\r\n" +
                             "        datafile='MDF 4.1 2'\r\n" +
                             "        traceinternalevents=1\r\n" +
                             cfgDatasetTraceCan6(aliasRef) +
                             cfgDatasetTraceLin1(aliasRef) +
                             cfgDatasetTraceFlexRay2(aliasRef) +
                             cfgDatasetTraceEth5(aliasRef) +
                             "      </trace>\r\n";
        if (dataset1Included)
          exportIncludeDatasets += exportSettingsTemp;
        else if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_2_Trace2))
          exportMethodsTemp1 += exportSettingsTemp;
        else if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_2))
          exportIncludeDatasetExtensions += exportSettingsTemp;
        else
        {
          // As with trace 1, the main text gets a copy rebuilt with false.
          cfgExport += "      <trace>\r\n" +
                       "        name='MDF 4.1 2 Bus trace 2'\r\n" +
                       "        alias='MDF 4.1 2 Bus trace 2 Alias'\r\n" +
                       "        datafile='MDF 4.1 2'\r\n" +
                       "        traceinternalevents=1\r\n" +
                       cfgDatasetTraceCan6(false) +
                       cfgDatasetTraceLin1(false) +
                       cfgDatasetTraceFlexRay2(false) +
                       cfgDatasetTraceEth5(false) +
                       "      </trace>\r\n";
        }
      }

      // This is the partial case for the ASCII_1 trace: at least one of its channel or trigger
      // nodes is selected and Dataset1_ASCII_1 itself is not.
      if (!dataset1Included &&
          nodesInInclude.Any(x => x == NodesInInclude.Dataset1_ASCII_1_TriggerTrace ||
                                  x == NodesInInclude.Dataset1_ASCII_1_TriggerTrace_Trigger1 ||
                                  x == NodesInInclude.Dataset1_ASCII_1_TriggerTrace_Trigger2 ||
                                  x == NodesInInclude.Dataset1_ASCII_1_Can3 ||
                                  x == NodesInInclude.Dataset1_ASCII_1_Lin1 ||
                                  x == NodesInInclude.Dataset1_ASCII_1_FlexRay2) &&
          !nodesInInclude.Contains(NodesInInclude.Dataset1_ASCII_1))
      {
        // The extension trace is named through its helper, and the main trace keeps all file and
        // timing settings.
        exportMethodsTemp2 += "      <trace>\r\n" +
                              cfgDataset1TraceAscii1Name(aliasRef);
        cfgExport += "      <trace>\r\n" +
                     "        name='Vector ASCII 1'\r\n" +
                     "        alias='Vector ASCII 1 Alias'\r\n" +
                     "        fileformat=vector_asc\r\n" +
                     "        datafilecreation=ondatasetbegin\r\n" +
                     "        datafilecreationonlimit=1\r\n" +
                     "        datafilesize=2000000000\r\n" +
                     "        traceinternalevents=1\r\n" +
                     "        tracealltriggers=1\r\n" +
                     "        timestampformat=relative\r\n" +
                     "        discardifempty=0\r\n";
        // The three channel entries are routed separately, with aliasRef for moved entries and
        // false for kept ones.
        if (nodesInInclude.Contains(NodesInInclude.Dataset1_ASCII_1_Can3))
          exportMethodsTemp2 += cfgDatasetTraceCan3(aliasRef);
        else
          cfgExport += cfgDatasetTraceCan3(false);
        if (nodesInInclude.Contains(NodesInInclude.Dataset1_ASCII_1_Lin1))
          exportMethodsTemp2 += cfgDatasetTraceLin1(aliasRef);
        else
          cfgExport += cfgDatasetTraceLin1(false);
        if (nodesInInclude.Contains(NodesInInclude.Dataset1_ASCII_1_FlexRay2))
          exportMethodsTemp2 += cfgDatasetTraceFlexRay2(aliasRef);
        else
          cfgExport += cfgDatasetTraceFlexRay2(false);
        // Dataset1_ASCII_1_TriggerTrace moves both trace triggers as one block. In that case the
        // main trace keeps no trace triggers.
        if (nodesInInclude.Contains(NodesInInclude.Dataset1_ASCII_1_TriggerTrace))
          exportMethodsTemp2 += "        <tracetrigger>\r\n" +
                                "          name='Standard trigger 02'\r\n" +
                                "          writemode=0\r\n" +
                                "        </tracetrigger>\r\n" +
                                "        <tracetrigger>\r\n" +
                                "          name='Limit value 01'\r\n" +
                                "          writemode=0\r\n" +
                                "        </tracetrigger>\r\n";
        else
        {
          // Without the parent trigger node, each trace trigger goes to one side based on its own
          // node.
          if (nodesInInclude.Contains(NodesInInclude.Dataset1_ASCII_1_TriggerTrace_Trigger1))
            exportMethodsTemp2 += cfgDatasetTraceTriggerTraceTrigger1;
          else
            cfgExport += cfgDatasetTraceTriggerTraceTrigger1;
          if (nodesInInclude.Contains(NodesInInclude.Dataset1_ASCII_1_TriggerTrace_Trigger2))
            exportMethodsTemp2 += cfgDatasetTraceTriggerTraceTrigger2;
          else
            cfgExport += cfgDatasetTraceTriggerTraceTrigger2;
        }

        // This closes both ASCII_1 trace tags of the split case.
        exportMethodsTemp2 += "      </trace>\r\n";
        cfgExport += "      </trace>\r\n";
      }
      else
      {
        // This is the complete ASCII_1 trace with aliasRef, for the include-side destinations.
        exportSettingsTemp = "      <trace>\r\n" +
                             "        name='Vector ASCII 1'\r\n" +
                             "        alias='Vector ASCII 1 Alias'\r\n" +
                             "        fileformat=vector_asc\r\n" +
                             "        datafilecreation=ondatasetbegin\r\n" +
                             "        datafilecreationonlimit=1\r\n" +
                             "        datafilesize=2000000000\r\n" +
                             "        traceinternalevents=1\r\n" +
                             "        tracealltriggers=1\r\n" +
                             "        timestampformat=relative\r\n" +
                             "        discardifempty=0\r\n" +
                             cfgDatasetTraceCan3(aliasRef) +
                             cfgDatasetTraceLin1(aliasRef) +
                             cfgDatasetTraceFlexRay2(aliasRef) +
                             "        <tracetrigger>\r\n" +
                             "          name='Standard trigger 02'\r\n" +
                             "          writemode=0\r\n" +
                             "        </tracetrigger>\r\n" +
                             "        <tracetrigger>\r\n" +
                             "          name='Limit value 01'\r\n" +
                             "          writemode=0\r\n" +
                             "        </tracetrigger>\r\n" +
                             "      </trace>\r\n";
        // ASCII_1 has no datafile-level route. It goes to the moved dataset, to the extension's
        // methods, or to the main text.
        if (dataset1Included)
          exportIncludeDatasets += exportSettingsTemp;
        else if (nodesInInclude.Contains(NodesInInclude.Dataset1_ASCII_1))
          exportMethodsTemp1 += exportSettingsTemp;
        else
        {
          // The main-text copy is rebuilt with false channel fragments, as for the bus traces.
          cfgExport += "      <trace>\r\n" +
                       "        name='Vector ASCII 1'\r\n" +
                       "        alias='Vector ASCII 1 Alias'\r\n" +
                       "        fileformat=vector_asc\r\n" +
                       "        datafilecreation=ondatasetbegin\r\n" +
                       "        datafilecreationonlimit=1\r\n" +
                       "        datafilesize=2000000000\r\n" +
                       "        traceinternalevents=1\r\n" +
                       "        tracealltriggers=1\r\n" +
                       "        timestampformat=relative\r\n" +
                       "        discardifempty=0\r\n" +
                       cfgDatasetTraceCan3(false) +
                       cfgDatasetTraceLin1(false) +
                       cfgDatasetTraceFlexRay2(false) +
                       "        <tracetrigger>\r\n" +
                       "          name='Standard trigger 02'\r\n" +
                       "          writemode=0\r\n" +
                       "        </tracetrigger>\r\n" +
                       "        <tracetrigger>\r\n" +
                       "          name='Limit value 01'\r\n" +
                       "          writemode=0\r\n" +
                       "        </tracetrigger>\r\n" +
                       "      </trace>\r\n";
        }
      }

      // This is the partial case for the ASCII_2 trace, built like ASCII_1 but with its own
      // channel nodes (CAN 6, LIN 2, FlexRay 4).
      if (!dataset1Included &&
          nodesInInclude.Any(x => x == NodesInInclude.Dataset1_ASCII_2_TriggerTrace ||
                                  x == NodesInInclude.Dataset1_ASCII_2_TriggerTrace_Trigger1 ||
                                  x == NodesInInclude.Dataset1_ASCII_2_TriggerTrace_Trigger2 ||
                                  x == NodesInInclude.Dataset1_ASCII_2_Can6 ||
                                  x == NodesInInclude.Dataset1_ASCII_2_Lin2 ||
                                  x == NodesInInclude.Dataset1_ASCII_2_FlexRay4) &&
          !nodesInInclude.Contains(NodesInInclude.Dataset1_ASCII_2))
      {
        exportMethodsTemp2 += "      <trace>\r\n" +
                              cfgDataset1TraceAscii2Name(aliasRef);
        cfgExport += "      <trace>\r\n" +
                     "        name='Vector ASCII 2'\r\n" +
                     "        alias='Vector ASCII 2 Alias'\r\n" +
                     "        fileformat=vector_asc\r\n" +
                     "        datafilecreation=ondatasetbegin\r\n" +
                     "        datafilecreationonlimit=1\r\n" +
                     "        datafilesize=2000000000\r\n" +
                     "        traceinternalevents=1\r\n" +
                     "        tracealltriggers=1\r\n" +
                     "        timestampformat=relative\r\n" +
                     "        discardifempty=0\r\n";
        if (nodesInInclude.Contains(NodesInInclude.Dataset1_ASCII_2_Can6))
          exportMethodsTemp2 += cfgDatasetTraceCan6(aliasRef);
        else
          cfgExport += cfgDatasetTraceCan6(false);
        if (nodesInInclude.Contains(NodesInInclude.Dataset1_ASCII_2_Lin2))
          exportMethodsTemp2 += cfgDatasetTraceLin2(aliasRef);
        else
          cfgExport += cfgDatasetTraceLin2(false);
        if (nodesInInclude.Contains(NodesInInclude.Dataset1_ASCII_2_FlexRay4))
          exportMethodsTemp2 += cfgDatasetTraceFlexRay4(aliasRef);
        else
          cfgExport += cfgDatasetTraceFlexRay4(false);
        // Dataset1_ASCII_2_TriggerTrace moves both trace triggers together. Otherwise each trigger
        // follows its own node.
        if (nodesInInclude.Contains(NodesInInclude.Dataset1_ASCII_2_TriggerTrace))
          exportMethodsTemp2 += "        <tracetrigger>\r\n" +
                                "          name='Standard trigger 02'\r\n" +
                                "          writemode=0\r\n" +
                                "        </tracetrigger>\r\n" +
                                "        <tracetrigger>\r\n" +
                                "          name='Limit value 01'\r\n" +
                                "          writemode=0\r\n" +
                                "        </tracetrigger>\r\n";
        else
        {
          if (nodesInInclude.Contains(NodesInInclude.Dataset1_ASCII_2_TriggerTrace_Trigger1))
            exportMethodsTemp2 += cfgDatasetTraceTriggerTraceTrigger1;
          else
            cfgExport += cfgDatasetTraceTriggerTraceTrigger1;
          if (nodesInInclude.Contains(NodesInInclude.Dataset1_ASCII_2_TriggerTrace_Trigger2))
            exportMethodsTemp2 += cfgDatasetTraceTriggerTraceTrigger2;
          else
            cfgExport += cfgDatasetTraceTriggerTraceTrigger2;
        }

        exportMethodsTemp2 += "      </trace>\r\n";
        cfgExport += "      </trace>\r\n";
      }
      else
      {
        // This is the complete ASCII_2 trace with aliasRef, for the include-side destinations.
        exportSettingsTemp = "      <trace>\r\n" +
                             "        name='Vector ASCII 2'\r\n" +
                             "        alias='Vector ASCII 2 Alias'\r\n" +
                             "        fileformat=vector_asc\r\n" +
                             "        datafilecreation=ondatasetbegin\r\n" +
                             "        datafilecreationonlimit=1\r\n" +
                             "        datafilesize=2000000000\r\n" +
                             "        traceinternalevents=1\r\n" +
                             "        tracealltriggers=1\r\n" +
                             "        timestampformat=relative\r\n" +
                             "        discardifempty=0\r\n" +
                             cfgDatasetTraceCan6(aliasRef) +
                             cfgDatasetTraceLin2(aliasRef) +
                             cfgDatasetTraceFlexRay4(aliasRef) +
                             "        <tracetrigger>\r\n" +
                             "          name='Standard trigger 02'\r\n" +
                             "          writemode=0\r\n" +
                             "        </tracetrigger>\r\n" +
                             "        <tracetrigger>\r\n" +
                             "          name='Limit value 01'\r\n" +
                             "          writemode=0\r\n" +
                             "        </tracetrigger>\r\n" +
                             "      </trace>\r\n";
        if (dataset1Included)
          exportIncludeDatasets += exportSettingsTemp;
        else if (nodesInInclude.Contains(NodesInInclude.Dataset1_ASCII_2))
          exportMethodsTemp1 += exportSettingsTemp;
        else
        {
          // The main-text copy of ASCII_2 is rebuilt with false channel fragments.
          cfgExport += "      <trace>\r\n" +
                       "        name='Vector ASCII 2'\r\n" +
                       "        alias='Vector ASCII 2 Alias'\r\n" +
                       "        fileformat=vector_asc\r\n" +
                       "        datafilecreation=ondatasetbegin\r\n" +
                       "        datafilecreationonlimit=1\r\n" +
                       "        datafilesize=2000000000\r\n" +
                       "        traceinternalevents=1\r\n" +
                       "        tracealltriggers=1\r\n" +
                       "        timestampformat=relative\r\n" +
                       "        discardifempty=0\r\n" +
                       cfgDatasetTraceCan6(false) +
                       cfgDatasetTraceLin2(false) +
                       cfgDatasetTraceFlexRay4(false) +
                       "        <tracetrigger>\r\n" +
                       "          name='Standard trigger 02'\r\n" +
                       "          writemode=0\r\n" +
                       "        </tracetrigger>\r\n" +
                       "        <tracetrigger>\r\n" +
                       "          name='Limit value 01'\r\n" +
                       "          writemode=0\r\n" +
                       "        </tracetrigger>\r\n" +
                       "      </trace>\r\n";
        }
      }

      // This is the partial case for PCAP 1: at least one of its two Ethernet entries is selected
      // and Dataset1_PCAP_1 is not.
      if (!dataset1Included &&
          nodesInInclude.Any(x => x == NodesInInclude.Dataset1_PCAP_1_OpenAbk ||
                                  x == NodesInInclude.Dataset1_PCAP_1_Eth5) &&
          !nodesInInclude.Contains(NodesInInclude.Dataset1_PCAP_1))
      {
        exportMethodsTemp2 += "      <trace>\r\n" +
                              cfgDatasetTracePcap1Name(aliasRef);
        cfgExport += "      <trace>\r\n" +
                     "        name='PCAP 1'\r\n" +
                     "        alias='PCAP 1 Alias'\r\n" +
                     "        fileformat=pcap\r\n" +
                     "        datafilecreation=ondatasetbegin\r\n" +
                     "        datafilecreationonlimit=1\r\n" +
                     "        datafilesize=2000000000\r\n" +
                     "        discardifempty=0\r\n";
        // Each Ethernet entry goes to one side. The extension gets it with aliasRef, and the main
        // text gets it with false.
        if (nodesInInclude.Contains(NodesInInclude.Dataset1_PCAP_1_OpenAbk))
          exportMethodsTemp2 += cfgDatasetTraceEth2(aliasRef);
        else
          cfgExport += cfgDatasetTraceEth2(false);
        if (nodesInInclude.Contains(NodesInInclude.Dataset1_PCAP_1_Eth5))
          exportMethodsTemp2 += cfgDatasetTraceEth5(aliasRef);
        else
          cfgExport += cfgDatasetTraceEth5(false);
        exportMethodsTemp2 += "      </trace>\r\n";
        cfgExport += "      </trace>\r\n";
      }
      else
      {
        // This is the complete PCAP 1 trace with aliasRef, for the include-side destinations.
        exportSettingsTemp = "      <trace>\r\n" +
                             "        name='PCAP 1'\r\n" +
                             "        alias='PCAP 1 Alias'\r\n" +
                             "        fileformat=pcap\r\n" +
                             "        datafilecreation=ondatasetbegin\r\n" +
                             "        datafilecreationonlimit=1\r\n" +
                             "        datafilesize=2000000000\r\n" +
                             "        discardifempty=0\r\n" +
                             cfgDatasetTraceEth2(aliasRef) +
                             cfgDatasetTraceEth5(aliasRef) +
                             "      </trace>\r\n";
        if (dataset1Included)
          exportIncludeDatasets += exportSettingsTemp;
        else if (nodesInInclude.Contains(NodesInInclude.Dataset1_PCAP_1))
          exportMethodsTemp1 += exportSettingsTemp;
        else
        {
          // The main-text copy of PCAP 1 is rebuilt with false, as for the other traces.
          cfgExport += "      <trace>\r\n" +
                       "        name='PCAP 1'\r\n" +
                       "        alias='PCAP 1 Alias'\r\n" +
                       "        fileformat=pcap\r\n" +
                       "        datafilecreation=ondatasetbegin\r\n" +
                       "        datafilecreationonlimit=1\r\n" +
                       "        datafilesize=2000000000\r\n" +
                       "        discardifempty=0\r\n" +
                       cfgDatasetTraceEth2(false) +
                       cfgDatasetTraceEth5(false) +
                       "      </trace>\r\n";
        }
      }

      // The AVI, GPX and WAV methods have no child nodes. Each one goes whole to the moved
      // dataset, to the extension's methods, or to the main text.
      if (dataset1Included)
        exportIncludeDatasets += cfgDataset1Avi;
      else if (nodesInInclude.Contains(NodesInInclude.Dataset1_AVI_1))
        exportMethodsTemp1 += cfgDataset1Avi;
      else
        cfgExport += cfgDataset1Avi;

      if (dataset1Included)
        exportIncludeDatasets += cfgDataset1Gpx1;
      else if (nodesInInclude.Contains(NodesInInclude.Dataset1_GPX_1))
        exportMethodsTemp1 += cfgDataset1Gpx1;
      else
        cfgExport += cfgDataset1Gpx1;

      if (dataset1Included)
        exportIncludeDatasets += cfgDataset1Wav;
      else if (nodesInInclude.Contains(NodesInInclude.Dataset1_WAV_1))
        exportMethodsTemp1 += cfgDataset1Wav;
      else
        cfgExport += cfgDataset1Wav;

      // This is the partial case for CTC BIN 1 (min/max): at least one of its three signal nodes
      // is selected and Dataset1_CtcBin_1 is not.
      if (!dataset1Included &&
          (nodesInInclude.Contains(NodesInInclude.Dataset1_CtcBin_1_MinMax_Signal1) ||
           nodesInInclude.Contains(NodesInInclude.Dataset1_CtcBin_1_MinMax_Signal2) ||
           nodesInInclude.Contains(NodesInInclude.Dataset1_CtcBin_1_MinMax_Signal3)) &&
          !nodesInInclude.Contains(NodesInInclude.Dataset1_CtcBin_1))
      {
        // The extension min/max block is named by its helper. The main block keeps file format,
        // sample rate and persistence.
        exportMethodsTemp2 += "      <minmax>\r\n" +
                              cfgDataset1MinMax1Name(aliasRef);
        cfgExport += "      <minmax>\r\n" +
                     "        name='CTC BIN 1'\r\n" +
                     "        alias='CTC BIN 1 Alias'\r\n" +
                     "        fileformat=lantavio_bin\r\n" +
                     "        samplerate=1\r\n" +
                     "        persistence=dataset\r\n";
        // Each of the three min/max signals goes to one side only. The second one is inline text
        // on both sides.
        if (nodesInInclude.Contains(NodesInInclude.Dataset1_CtcBin_1_MinMax_Signal1))
          exportMethodsTemp2 += cfgDataset1MinMax1Signal1;
        else
          cfgExport += cfgDataset1MinMax1Signal1;
        if (nodesInInclude.Contains(NodesInInclude.Dataset1_CtcBin_1_MinMax_Signal2))
          exportMethodsTemp2 += "        <signal>\r\n" +
                  "          name='CAN 02'::'DemoMessage'::'353'::'Temp2'\r\n" +
                  "        </signal>\r\n";
        else
          cfgExport += "        <signal>\r\n" +
                  "          name='CAN 02'::'DemoMessage'::'353'::'Temp2'\r\n" +
                  "        </signal>\r\n";
        if (nodesInInclude.Contains(NodesInInclude.Dataset1_CtcBin_1_MinMax_Signal3))
          exportMethodsTemp2 += cfgDataset1MinMax1Signal3;
        else
          cfgExport += cfgDataset1MinMax1Signal3;
        exportMethodsTemp2 += "      </minmax>\r\n";
        cfgExport += "      </minmax>\r\n";
      }
      else
      {
        // This is the complete CTC BIN 1 block, which has no alias-dependent parts, so one text
        // serves every destination.
        exportSettingsTemp = "      <minmax>\r\n" +
                             "        name='CTC BIN 1'\r\n" +
                             "        alias='CTC BIN 1 Alias'\r\n" +
                             "        fileformat=lantavio_bin\r\n" +
                             "        samplerate=1\r\n" +
                             "        persistence=dataset\r\n" +
                             "        <signal>\r\n" +
                             "          name='CAN 02'::'DemoMessage'::'353'::'Temp1'\r\n" +
                             "        </signal>\r\n" +
                             "        <signal>\r\n" +
                             "          name='CAN 02'::'DemoMessage'::'353'::'Temp2'\r\n" +
                             "        </signal>\r\n" +
                             "        <signal>\r\n" +
                             "          name='A2L CCP'::'Voltage_1'\r\n" +
                             "        </signal>\r\n" +
                             "      </minmax>\r\n";
        if (dataset1Included)
          exportIncludeDatasets += exportSettingsTemp;
        else if (nodesInInclude.Contains(NodesInInclude.Dataset1_CtcBin_1))
          exportMethodsTemp1 += exportSettingsTemp;
        else
          cfgExport += exportSettingsTemp;
      }

      // CTC ASCII 1 has a single signal. In the partial case the whole signal goes to the
      // extension, and the main text keeps the classing settings with no signal entry.
      if (!dataset1Included &&
          nodesInInclude.Contains(NodesInInclude.Dataset1_CtcAsc_1_Peak_Signal) &&
          !nodesInInclude.Contains(NodesInInclude.Dataset1_CtcAsc_1))
      {
        exportMethodsTemp2 += "      <classing>\r\n" +
                              cfgDataset1Classing1Name(aliasRef) +
                              "        <signal>\r\n" +
                              "          name='CAN 06'::'frmSimulationSinus'::'48'::'Sinus'\r\n" +
                              "          classes=1\r\n" +
                              "          start=0\r\n" +
                              "          end=0\r\n" +
                              "          hysteresis=0\r\n" +
                              "          reference=0\r\n" +
                              "        </signal>\r\n" +
                              "      </classing>\r\n";
        cfgExport += "      <classing>\r\n" +
                     "        name='CTC ASCII 1'\r\n" +
                     "        alias='CTC ASCII 1 Alias'\r\n" +
                     "        type=peakvalue\r\n" +
                     "        method=peak\r\n" +
                     "        fileformat=lantavio_asc\r\n" +
                     "        samplerate=1\r\n" +
                     "        persistence=dataset\r\n" +
                     "      </classing>\r\n";
      }
      else
      {
        // This is the complete CTC ASCII 1 block, used when its signal is not moved on its own.
        exportSettingsTemp = "      <classing>\r\n" +
                             "        name='CTC ASCII 1'\r\n" +
                             "        alias='CTC ASCII 1 Alias'\r\n" +
                             "        type=peakvalue\r\n" +
                             "        method=peak\r\n" +
                             "        fileformat=lantavio_asc\r\n" +
                             "        samplerate=1\r\n" +
                             "        persistence=dataset\r\n" +
                             "        <signal>\r\n" +
                             "          name='CAN 06'::'frmSimulationSinus'::'48'::'Sinus'\r\n" +
                             "          classes=1\r\n" +
                             "          start=0\r\n" +
                             "          end=0\r\n" +
                             "          hysteresis=0\r\n" +
                             "          reference=0\r\n" +
                             "        </signal>\r\n" +
                             "      </classing>\r\n";
        if (dataset1Included)
          exportIncludeDatasets += exportSettingsTemp;
        else if (nodesInInclude.Contains(NodesInInclude.Dataset1_CtcAsc_1))
          exportMethodsTemp1 += exportSettingsTemp;
        else
          cfgExport += exportSettingsTemp;
      }

      // This is the partial case for CTC BIN 2: at least one of its three sample-count signals is
      // selected and Dataset1_CtcBin_2 is not.
      if (!dataset1Included &&
          (nodesInInclude.Contains(NodesInInclude.Dataset1_CtcBin_2_SampleCount_Signal1) ||
           nodesInInclude.Contains(NodesInInclude.Dataset1_CtcBin_2_SampleCount_Signal2) ||
           nodesInInclude.Contains(NodesInInclude.Dataset1_CtcBin_2_SampleCount_Signal3)) &&
          !nodesInInclude.Contains(NodesInInclude.Dataset1_CtcBin_2))
      {
        exportMethodsTemp2 += "      <classing>\r\n" +
                              cfgDataset1Classing2Name(aliasRef);
        cfgExport += "      <classing>\r\n" +
                     "        name='CTC BIN 2'\r\n" +
                     "        alias='CTC BIN 2 Alias'\r\n" +
                     "        type=timeatlevel\r\n" +
                     "        method=spotsample\r\n" +
                     "        fileformat=lantavio_bin\r\n" +
                     "        samplerate=1\r\n" +
                     "        persistence=dataset\r\n" +
                     "        openborderclasses=0\r\n";
        // Each CTC BIN 2 signal is routed separately, so the two classing blocks together hold all
        // three.
        if (nodesInInclude.Contains(NodesInInclude.Dataset1_CtcBin_2_SampleCount_Signal1))
          exportMethodsTemp2 += cfgDataset1Classing2Signal1;
        else
          cfgExport += cfgDataset1Classing2Signal1;
        if (nodesInInclude.Contains(NodesInInclude.Dataset1_CtcBin_2_SampleCount_Signal2))
          exportMethodsTemp2 += cfgDataset1Classing2Signal2;
        else
          cfgExport += cfgDataset1Classing2Signal2;
        if (nodesInInclude.Contains(NodesInInclude.Dataset1_CtcBin_2_SampleCount_Signal3))
          exportMethodsTemp2 += cfgDataset1Classing2Signal3;
        else
          cfgExport += cfgDataset1Classing2Signal3;
        exportMethodsTemp2 += "      </classing>\r\n";
        cfgExport += "      </classing>\r\n";
      }
      else
      {
        // This is the complete CTC BIN 2 block, where each signal carries its class settings.
        exportSettingsTemp = "      <classing>\r\n" +
                             "        name='CTC BIN 2'\r\n" +
                             "        alias='CTC BIN 2 Alias'\r\n" +
                             "        type=timeatlevel\r\n" +
                             "        method=spotsample\r\n" +
                             "        fileformat=lantavio_bin\r\n" +
                             "        samplerate=1\r\n" +
                             "        persistence=dataset\r\n" +
                             "        openborderclasses=0\r\n" +
                             "        <signal>\r\n" +
                             "          name='CAN 02'::'DemoMessage'::'353'::'Temp1'\r\n" +
                             "          classes=1\r\n" +
                             "          start=0\r\n" +
                             "          end=0\r\n" +
                             "          hysteresis=0\r\n" +
                             "        </signal>\r\n" +
                             "        <signal>\r\n" +
                             "          name='CAN 02'::'DemoMessage'::'353'::'Temp2'\r\n" +
                             "          classes=1\r\n" +
                             "          start=0\r\n" +
                             "          end=0\r\n" +
                             "          hysteresis=0\r\n" +
                             "        </signal>\r\n" +
                             "        <signal>\r\n" +
                             "          name='A2L CCP'::'Voltage_1'\r\n" +
                             "          classes=1\r\n" +
                             "          start=0\r\n" +
                             "          end=0\r\n" +
                             "          hysteresis=0\r\n" +
                             "        </signal>\r\n" +
                             "      </classing>\r\n";
        if (dataset1Included)
          exportIncludeDatasets += exportSettingsTemp;
        else if (nodesInInclude.Contains(NodesInInclude.Dataset1_CtcBin_2))
          exportMethodsTemp1 += exportSettingsTemp;
        else
          cfgExport += exportSettingsTemp;
      }

      // The J1939 log and DLT methods have no children and are routed three ways like AVI.
      if (dataset1Included)
        exportIncludeDatasets += cfgDataset1J1939Log1;
      else if (nodesInInclude.Contains(NodesInInclude.Dataset1_J1939Log_1))
        exportMethodsTemp1 += cfgDataset1J1939Log1;
      else
        cfgExport += cfgDataset1J1939Log1;

      if (dataset1Included)
        exportIncludeDatasets += cfgDataset1Dlt1;
      else if (nodesInInclude.Contains(NodesInInclude.Dataset1_DLT_1))
        exportMethodsTemp1 += cfgDataset1Dlt1;
      else
        cfgExport += cfgDataset1Dlt1;

      // The event writer belongs to the second MDF datafile, so a selected Dataset1_MDF41_2 node
      // sends it straight into the extension text, like the MDF 4.1 2 timelog and traces.
      if (dataset1Included)
        exportIncludeDatasets += cfgDataset1EventWriter1;
      else if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_2_EventWriter1))
        exportMethodsTemp1 += cfgDataset1EventWriter1;
      else if (nodesInInclude.Contains(NodesInInclude.Dataset1_MDF41_2))
        exportIncludeDatasetExtensions += cfgDataset1EventWriter1;
      else
        cfgExport += cfgDataset1EventWriter1;
      // These tags close the dataset opened by the header. They go to the same side as the header,
      // so the dataset stays balanced.
      exportSettingsTemp = "    </methods>\r\n" +
                           "  </dataset>\r\n";

      if (dataset1Included)
        exportIncludeDatasets += exportSettingsTemp;
      else
        cfgExport += exportSettingsTemp;

      // The dataset extension is completed in a fixed order: wholly moved methods close the
      // methods list, then the partial methods are wrapped in method_extensions, then the
      // extension closes. This happens before the ring buffer starts, so the two extensions do not
      // interleave.
      if (tagDataset1)
      {
        exportIncludeDatasetExtensions += exportMethodsTemp1 +
                                          "    </methods>\r\n"+
                                          "    <method_extensions>\r\n" +
                                          exportMethodsTemp2 +
                                          "    </method_extensions>\r\n"+
                                          "  </dataset_extension>\r\n";
      }
      // This is the ring-buffer header, with no datafile entries and an open methods tag. Its
      // methods follow the same routing as the first dataset.
      exportSettingsTemp = "  <dataset>\r\n" +
                           "    <settings>\r\n" +
                           "      name='Ringbuffer 01'\r\n" +
                           "      alias=Ringbuffer Alias 1\r\n" +
                           "      type=zip\r\n" +
                           "      methodfilenameformat=default\r\n" +
                           "      protocolfilenameformat=default\r\n" +
                           "      structure=default\r\n" +
                           "      appendendtime=no\r\n" +
                           "      compressionlevel=6\r\n" +
                           "      storagetarget='internal'\r\n" +
                           "      endless=1\r\n" +
                           "    </settings>\r\n" +
                           "    <datafiles>\r\n" +
                           "    </datafiles>\r\n" +
                           "    <methods>\r\n";
      
      // The ring-buffer header goes to the include text only when Ringbuffer1 itself is selected.
      if (ringBuffer1Included)
        exportIncludeDatasets += exportSettingsTemp;
      else
        cfgExport += exportSettingsTemp;

      if (tagRingbuffer1)
      {
        // The ring-buffer extension opens with its name helper and an empty datafile list, because
        // this dataset has no datafiles.
        exportIncludeDatasetExtensions += "  <dataset_extension>\r\n" +
                                          cfgRingbuffer1Name(aliasRef) +
                                          "    <datafiles>\r\n" +
                                          "    </datafiles>\r\n" +
                                          "    <methods>\r\n";
      }

      // Both method buffers are cleared so that nothing from the first dataset's methods ends up
      // in the ring-buffer extension.
      exportMethodsTemp1 = string.Empty;
      exportMethodsTemp2 = string.Empty;

      // This is the partial case for the compressed ASCII trace of the ring buffer: at least one
      // of its CAN or trigger nodes is selected and Ringbuffer1_ASCIIc_1 is not.
      if (!ringBuffer1Included &&
          nodesInInclude.Any(x => x == NodesInInclude.Ringbuffer1_ASCIIc_1_TriggerTrace ||
                                  x == NodesInInclude.Ringbuffer1_ASCIIc_1_TriggerTrace_Trigger1 ||
                                  x == NodesInInclude.Ringbuffer1_ASCIIc_1_TriggerTrace_Trigger2 ||
                                  x == NodesInInclude.Ringbuffer1_ASCIIc_1_Can3 ||
                                  x == NodesInInclude.Ringbuffer1_ASCIIc_1_Can6) &&
          !nodesInInclude.Contains(NodesInInclude.Ringbuffer1_ASCIIc_1))
      {
        exportMethodsTemp2 += "      <trace>\r\n" +
                              cfgRingbufferTraceAsciiCompName(aliasRef);
        cfgExport += "      <trace>\r\n" +
                     "        name='Vector ASCII compressed 1'\r\n" +
                     "        alias='Vector ASCII compressed 1 Alias'\r\n" +
                     "        fileformat=vector_asc_gz\r\n" +
                     "        datafilecreation=ondatasetbegin\r\n" +
                     "        datafilecreationonlimit=1\r\n" +
                     "        datafilesize=2000000000\r\n" +
                     "        datafilemaxtotalsize=20000000000\r\n" +
                     "        traceinternalevents=1\r\n" +
                     "        tracealltriggers=1\r\n" +
                     "        timestampformat=relative\r\n" +
                     "        snapshot=1\r\n" +
                     "        snapshotnumfiles=0\r\n" +
                     "        discardifempty=0\r\n";
        // The two CAN entries are routed separately, with aliasRef on the extension side and false
        // on the main side.
        if (nodesInInclude.Contains(NodesInInclude.Ringbuffer1_ASCIIc_1_Can3))
          exportMethodsTemp2 += cfgDatasetTraceCan3(aliasRef);
        else
          cfgExport += cfgDatasetTraceCan3(false);
        if (nodesInInclude.Contains(NodesInInclude.Ringbuffer1_ASCIIc_1_Can6))
          exportMethodsTemp2 += cfgDatasetTraceCan6(aliasRef);
        else
          cfgExport += cfgDatasetTraceCan6(false);
        // Ringbuffer1_ASCIIc_1_TriggerTrace moves both trace triggers together. Otherwise each
        // trigger follows its own node.
        if (nodesInInclude.Contains(NodesInInclude.Ringbuffer1_ASCIIc_1_TriggerTrace))
          exportMethodsTemp2 += "        <tracetrigger>\r\n" +
                                "          name='Standard trigger 02'\r\n" +
                                "          writemode=0\r\n" +
                                "        </tracetrigger>\r\n" +
                                "        <tracetrigger>\r\n" +
                                "          name='Limit value 01'\r\n" +
                                "          writemode=0\r\n" +
                                "        </tracetrigger>\r\n";
        else
        {
          if (nodesInInclude.Contains(NodesInInclude.Ringbuffer1_ASCIIc_1_TriggerTrace_Trigger1))
            exportMethodsTemp2 += cfgDatasetTraceTriggerTraceTrigger1;
          else
            cfgExport += cfgDatasetTraceTriggerTraceTrigger1;
          if (nodesInInclude.Contains(NodesInInclude.Ringbuffer1_ASCIIc_1_TriggerTrace_Trigger2))
            exportMethodsTemp2 += cfgDatasetTraceTriggerTraceTrigger2;
          else
            cfgExport += cfgDatasetTraceTriggerTraceTrigger2;
        }

        exportMethodsTemp2 += "      </trace>\r\n";
        cfgExport += "      </trace>\r\n";
      }
      else
      {
        // This is the complete compressed ASCII trace with aliasRef, for the include-side
        // destinations.
        exportSettingsTemp = "      <trace>\r\n" +
                             "        name='Vector ASCII compressed 1'\r\n" +
                             "        alias='Vector ASCII compressed 1 Alias'\r\n" +
                             "        fileformat=vector_asc_gz\r\n" +
                             "        datafilecreation=ondatasetbegin\r\n" +
                             "        datafilecreationonlimit=1\r\n" +
                             "        datafilesize=2000000000\r\n" +
                             "        datafilemaxtotalsize=20000000000\r\n" +
                             "        traceinternalevents=1\r\n" +
                             "        tracealltriggers=1\r\n" +
                             "        timestampformat=relative\r\n" +
                             "        snapshot=1\r\n" +
                             "        snapshotnumfiles=0\r\n" +
                             "        discardifempty=0\r\n" +
                             cfgDatasetTraceCan3(aliasRef) +
                             cfgDatasetTraceCan6(aliasRef) +
                             "        <tracetrigger>\r\n" +
                             "          name='Standard trigger 02'\r\n" +
                             "          writemode=0\r\n" +
                             "        </tracetrigger>\r\n" +
                             "        <tracetrigger>\r\n" +
                             "          name='Limit value 01'\r\n" +
                             "          writemode=0\r\n" +
                             "        </tracetrigger>\r\n" +
                             "      </trace>\r\n";
        // Ring-buffer methods are routed by ringBuffer1Included instead of dataset1Included, and
        // there is no datafile-level route.
        if (ringBuffer1Included)
          exportIncludeDatasets += exportSettingsTemp;
        else if (nodesInInclude.Contains(NodesInInclude.Ringbuffer1_ASCIIc_1))
          exportMethodsTemp1 += exportSettingsTemp;
        else
        {
          // The main-text copy is rebuilt with false channel fragments.
          cfgExport += "      <trace>\r\n" +
                       "        name='Vector ASCII compressed 1'\r\n" +
                       "        alias='Vector ASCII compressed 1 Alias'\r\n" +
                       "        fileformat=vector_asc_gz\r\n" +
                       "        datafilecreation=ondatasetbegin\r\n" +
                       "        datafilecreationonlimit=1\r\n" +
                       "        datafilesize=2000000000\r\n" +
                       "        datafilemaxtotalsize=20000000000\r\n" +
                       "        traceinternalevents=1\r\n" +
                       "        tracealltriggers=1\r\n" +
                       "        timestampformat=relative\r\n" +
                       "        snapshot=1\r\n" +
                       "        snapshotnumfiles=0\r\n" +
                       "        discardifempty=0\r\n" +
                       cfgDatasetTraceCan3(false) +
                       cfgDatasetTraceCan6(false) +
                       "        <tracetrigger>\r\n" +
                       "          name='Standard trigger 02'\r\n" +
                       "          writemode=0\r\n" +
                       "        </tracetrigger>\r\n" +
                       "        <tracetrigger>\r\n" +
                       "          name='Limit value 01'\r\n" +
                       "          writemode=0\r\n" +
                       "        </tracetrigger>\r\n" +
                       "      </trace>\r\n";
        }
      }

      // This is the partial case for PCAP 2 in the ring buffer, with the same two Ethernet entries
      // as PCAP 1.
      if (!ringBuffer1Included &&
          nodesInInclude.Any(x => x == NodesInInclude.Ringbuffer1_PCAP_2_OpenAbk ||
                                  x == NodesInInclude.Ringbuffer1_PCAP_2_Eth5) &&
          !nodesInInclude.Contains(NodesInInclude.Ringbuffer1_PCAP_2))
      {
        exportMethodsTemp2 += "      <trace>\r\n" +
                              cfgRingbufferTracePcapName(aliasRef);
        cfgExport += "      <trace>\r\n" +
                     "        name='PCAP 2'\r\n" +
                     "        alias='PCAP 2 Alias'\r\n" +
                     "        fileformat=pcap\r\n" +
                     "        datafilecreation=ondatasetbegin\r\n" +
                     "        datafilecreationonlimit=1\r\n" +
                     "        datafilesize=2000000000\r\n" +
                     "        datafilemaxtotalsize=20000000000\r\n" +
                     "        snapshot=1\r\n" +
                     "        snapshotnumfiles=0\r\n" +
                     "        discardifempty=0\r\n";
        if (nodesInInclude.Contains(NodesInInclude.Ringbuffer1_PCAP_2_OpenAbk))
          exportMethodsTemp2 += cfgDatasetTraceEth2(aliasRef);
        else
          cfgExport += cfgDatasetTraceEth2(false);
        if (nodesInInclude.Contains(NodesInInclude.Ringbuffer1_PCAP_2_Eth5))
          exportMethodsTemp2 += cfgDatasetTraceEth5(aliasRef);
        else
          cfgExport += cfgDatasetTraceEth5(false);
        exportMethodsTemp2 += "      </trace>\r\n";
        cfgExport += "      </trace>\r\n";
      }
      else
      {
        // This is the complete PCAP 2 trace with aliasRef, for the include-side destinations.
        exportSettingsTemp = "      <trace>\r\n" +
                             "        name='PCAP 2'\r\n" +
                             "        alias='PCAP 2 Alias'\r\n" +
                             "        fileformat=pcap\r\n" +
                             "        datafilecreation=ondatasetbegin\r\n" +
                             "        datafilecreationonlimit=1\r\n" +
                             "        datafilesize=2000000000\r\n" +
                             "        datafilemaxtotalsize=20000000000\r\n" +
                             "        snapshot=1\r\n" +
                             "        snapshotnumfiles=0\r\n" +
                             "        discardifempty=0\r\n" +
                             cfgDatasetTraceEth2(aliasRef) +
                             cfgDatasetTraceEth5(aliasRef) +
                             "      </trace>\r\n";
        if (ringBuffer1Included)
          exportIncludeDatasets += exportSettingsTemp;
        else if (nodesInInclude.Contains(NodesInInclude.Ringbuffer1_PCAP_2))
          exportMethodsTemp1 += exportSettingsTemp;
        else
        {
          // The main-text copy of PCAP 2 is rebuilt with false.
          cfgExport += "      <trace>\r\n" +
                       "        name='PCAP 2'\r\n" +
                       "        alias='PCAP 2 Alias'\r\n" +
                       "        fileformat=pcap\r\n" +
                       "        datafilecreation=ondatasetbegin\r\n" +
                       "        datafilecreationonlimit=1\r\n" +
                       "        datafilesize=2000000000\r\n" +
                       "        datafilemaxtotalsize=20000000000\r\n" +
                       "        snapshot=1\r\n" +
                       "        snapshotnumfiles=0\r\n" +
                       "        discardifempty=0\r\n" +
                       cfgDatasetTraceEth2(false) +
                       cfgDatasetTraceEth5(false) +
                       "      </trace>\r\n";
        }
      }

      // The ring-buffer AVI method has no children and is routed three ways.
      if (ringBuffer1Included)
        exportIncludeDatasets += cfgRingbuffer1Avi;
      else if (nodesInInclude.Contains(NodesInInclude.Ringbuffer1_AVI_2))
        exportMethodsTemp1 += cfgRingbuffer1Avi;
      else
        cfgExport += cfgRingbuffer1Avi;
      // This closes the ring-buffer dataset on the same side as its header.
      exportSettingsTemp = "    </methods>\r\n" +
                           "  </dataset>\r\n";

      if (ringBuffer1Included)
        exportIncludeDatasets += exportSettingsTemp;
      else
        cfgExport += exportSettingsTemp;

      if (tagRingbuffer1)
      {
        // The ring-buffer extension is completed the same way as the first dataset's extension,
        // from buffers that were cleared before the ring-buffer methods started.
        exportIncludeDatasetExtensions += exportMethodsTemp1 +
                                          "    </methods>\r\n"+
                                          "    <method_extensions>\r\n" +
                                          exportMethodsTemp2 +
                                          "    </method_extensions>\r\n"+
                                          "  </dataset_extension>\r\n";

      }

      // The main-side datasets wrapper closes under the same condition that opened it.
      if (exportCfgDatasetsTag)
        cfgExport += "</datasets>\r\n";
      if (dataset1Included || ringBuffer1Included)
        exportIncludeDatasets += "</datasets>\r\n";
      // Whole moved datasets are placed in the include text before any dataset extensions,
      // whatever order they were filled in.
      includeExport += exportIncludeDatasets;

      // The shared dataset_extensions wrapper closes once, after both extensions, under the same
      // condition that opened it.
      if (tagDataset1 || tagRingbuffer1)
        exportIncludeDatasetExtensions += "</dataset_extensions>\r\n";
      includeExport += exportIncludeDatasetExtensions;

      // Selecting DisplaySignals splits the display: the include text gets a display with the same
      // name holding only its signal entry, and the main text keeps the display settings and
      // checks without that signal.
      if (nodesInInclude.Contains(NodesInInclude.DisplaySignals))
      {
        includeExport += "<displays>\r\n" +
                         "  <display>\r\n" +
                         "    name='LANTAVIO Display'\r\n" +
                         "    <signal>\r\n" +
                         "      name='CAN 01'::'SIM_51499999_ID_A'::'10'::'Pressure_Abs'\r\n" +
                         "      displayname='Pressure_Abs'\r\n" +
                         "    </signal>\r\n" +
                         "  </display>\r\n" +
                         "</displays>\r\n";
        cfgExport += "<displays>\r\n" +
                     "  <display>\r\n" +
                     "    name='LANTAVIO Display'\r\n" +
                     "    autoscrolldefault=1\r\n" +
                     "    autoscrolldelay=7200\r\n" +
                     "    <buscheck>\r\n" +
                     "      violation_priority=9\r\n" +
                     "      status_priority=8\r\n" +
                     "    </buscheck>\r\n" +
                     "    <signalcheck>\r\n" +
                     "      violation_priority=9\r\n" +
                     "      status_priority=8\r\n" +
                     "    </signalcheck>\r\n" +
                     "  </display>\r\n" +
                     "</displays>\r\n";
      }
      else
      {
        // Without DisplaySignals the main text holds the complete display, with settings, checks
        // and the signal entry, and the include text gets no displays section.
        cfgExport += "<displays>\r\n" +
                     "  <display>\r\n" +
                     "    name='LANTAVIO Display'\r\n" +
                     "    autoscrolldefault=1\r\n" +
                     "    autoscrolldelay=7200\r\n" +
                     "    <buscheck>\r\n" +
                     "      violation_priority=9\r\n" +
                     "      status_priority=8\r\n" +
                     "    </buscheck>\r\n" +
                     "    <signalcheck>\r\n" +
                     "      violation_priority=9\r\n" +
                     "      status_priority=8\r\n" +
                     "    </signalcheck>\r\n" +
                     "    <signal>\r\n" +
                     "      name='CAN 01'::'SIM_51499999_ID_A'::'10'::'Pressure_Abs'\r\n" +
                     "      displayname='Pressure_Abs'\r\n" +
                     "    </signal>\r\n" +
                     "  </display>\r\n" +
                     "</displays>\r\n";
      }
    }
  }
}
