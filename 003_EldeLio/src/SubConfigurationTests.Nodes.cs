/*
 * Declares, inside the partial test class, an enum whose members each stand for one node of a
 * configuration tree, described only by attribute data. Each member's NodeIdentification attribute
 * gives a display name, an optional second string naming a parent node, and zero or more
 * ExportSection values the node is tagged with. A node is told apart by its name together with its
 * parent, so a leaf name such as CAN 03 can repeat under different parents. The list runs from bus
 * interfaces and signal sources through formulas, scripts, includes, monitoring and triggers to
 * dataset and ring-buffer writers, and ends with data transfer and display signals.
 */
namespace EldeLio.Configuration.Tests {
  using System;

  using NUnit.Framework;

  using System.IO;

  public partial class SubConfigurationTests {
    /// <summary>
    /// No member has an explicit value, so the underlying integers follow declaration order from 0:
    /// CAN_01 is 0, LIN_01 is 1, and so on. Inserting or reordering a member renumbers every member
    /// after it. Wherever a parent string names a node that is itself a member here, that member is
    /// declared above its children, for example UPS_Status above its two signals.
    /// </summary>
    public enum NodesInInclude {
      #region Explicitly Enumerated DglElements

      /// <summary>
      /// A single string before the sections selects the name-only form, so these interface nodes
      /// have no parent and carry ExportSection.Settings alone.
      /// </summary>
      [NodeIdentification("CAN 01", ExportSection.Settings)] CAN_01,
      [NodeIdentification("LIN 01", ExportSection.Settings)] LIN_01,
      [NodeIdentification("FlexRay 01", ExportSection.Settings)] FlexRay_01,
      [NodeIdentification("Front", ExportSection.Settings)] ETH_Front,
      /// <summary>
      /// UPS Status carries only Signal and has no parent of its own. The next two members pass
      /// this exact string as their second argument, which places them beneath it.
      /// </summary>
      [NodeIdentification("UPS Status", ExportSection.Signal)] UPS_Status,
      /// <summary>
      /// The second string is the parent, so the path here is UPS Status, then Capacitator voltage.
      /// The same leaf name appears again under Signal Group 01 MDF 4.1 1 Timelog 2, and only the
      /// differing parent keeps the two entries apart.
      /// </summary>
      [NodeIdentification("Capacitator voltage", "UPS Status", ExportSection.Signal)] UPS_Status_Signal1, // paths must be unique
      [NodeIdentification("Remaining runtime", "UPS Status", ExportSection.Signal)] UPS_Status_Signal2,  // paths must be unique
      [NodeIdentification("DBC", ExportSection.Signal)] Can01_DBC,
      [NodeIdentification("Manual messages 01", ExportSection.Signal)] Can01_ManualMessages,
      [NodeIdentification("ARXML CAN", ExportSection.Signal)] Can02_ARXML,
      /// <summary>
      /// These A2L and diagnostic sources carry two sections, an engine section first and Signal
      /// second, so one node is tagged for both. The XCP variants use SignalEngineXcp where the
      /// others use SignalEngine.
      /// </summary>
      [NodeIdentification("A2L CCP", ExportSection.SignalEngine, ExportSection.Signal)] Can03_A2L_CCP,
      [NodeIdentification("A2L XCP CAN", ExportSection.SignalEngineXcp, ExportSection.Signal)] Can04_A2L_XCP,
      [NodeIdentification("A2L KWP", ExportSection.SignalEngine, ExportSection.Signal)] Can05_A2L_KWP,
      [NodeIdentification("Fibex CAN", ExportSection.Signal)] Can06_FIBEX,
      [NodeIdentification("pdx UDS", ExportSection.SignalEngine, ExportSection.Signal)] Can07_PDX_UDS,
      [NodeIdentification("DBC J1939", ExportSection.SignalEngine, ExportSection.Signal)] Can08_DBC_J1939,
      /// <summary>
      /// The children of this node refer to it by the string CAN Bus statistic, not by the member
      /// name. Changing the string therefore means changing the parent argument of both CAN 08
      /// statistic children as well.
      /// </summary>
      [NodeIdentification("CAN Bus statistic", ExportSection.Signal)] Can08_BusStatistic,
      /// <summary>
      /// Both audio sources pair SettingsAudio with Event rather than with Signal, which sets them
      /// apart from every bus signal source around them.
      /// </summary>
      [NodeIdentification("G.i.N. VoCAN", ExportSection.SettingsAudio, ExportSection.Event)] Can10_AudioVocan,
      [NodeIdentification("G.i.N. CASM2T3L", ExportSection.SettingsAudio, ExportSection.Event)] Can09_AudioCasm,
      [NodeIdentification("CAN-FD Bus statistic", ExportSection.Signal)] Can09_BusStatistic,
      [NodeIdentification("LDF", ExportSection.Signal)] Lin01_LDF,
      [NodeIdentification("LIN Bus statistic", ExportSection.Signal)] Lin02_BusStatistic,
      [NodeIdentification("ARXML FlexRay", ExportSection.Signal)] FlexRay01_ARXML,
      [NodeIdentification("A2L XCP FlexRay", ExportSection.SignalEngineXcp, ExportSection.Signal)] FlexRay02_A2L_XCP,
      [NodeIdentification("Fibex FlexRay", ExportSection.Signal)] FlexRay03_FIBEX,
      [NodeIdentification("FlexRay Bus statistic", ExportSection.Signal)] FlexRay04_BusStatistic,
      [NodeIdentification("A2L XCP Ethernet", ExportSection.SignalEngineXcp, ExportSection.Signal)] ETHfront_A2L_XCP,
      /// <summary>
      /// DLT stations carry SignalEngineDlt alone, with no trailing Signal section, unlike the XCP
      /// and SOME/IP sources that add Signal after their engine section.
      /// </summary>
      [NodeIdentification("DLT-Station 1", ExportSection.SignalEngineDlt)] ETHfront_DLT1,
      [NodeIdentification("ETH Bus statistic", ExportSection.Signal)] ETHinternal_BusStatistic,
      /// <summary>
      /// The two SOME/IP sources differ only in the trailing digit of their names. Both carry
      /// SignalEngineSomeIp followed by Signal.
      /// </summary>
      [NodeIdentification("Fibex SomeIp 1", ExportSection.SignalEngineSomeIp, ExportSection.Signal)] ETH04_FIBEX_SomeIP1,
      [NodeIdentification("Fibex SomeIp 2", ExportSection.SignalEngineSomeIp, ExportSection.Signal)] ETH04_FIBEX_SomeIP2,
      /// <summary>
      /// These statistic children are declared after all the Ethernet sources, well below their
      /// parents. Only the parent string links them, so CAN 08 Busload resolves to the path CAN Bus
      /// statistic, then CAN 08 Busload, wherever it sits in the list.
      /// </summary>
      [NodeIdentification("CAN 08 Busload", "CAN Bus statistic", ExportSection.Signal)] Can08_BusStatistic_Signal1,  // paths must be unique
      [NodeIdentification("CAN 08 Number of error frames", "CAN Bus statistic", ExportSection.Signal)] Can08_BusStatistic_Signal2, // paths must be unique
      [NodeIdentification("CAN 09 Number of messages with standard ID", "CAN-FD Bus statistic", ExportSection.Signal)] Can09_BusStatistic_Signal1, // paths must be unique
      [NodeIdentification("CAN 09 Number of messages with extended ID", "CAN-FD Bus statistic", ExportSection.Signal)] Can09_BusStatistic_Signal2, // paths must be unique
      [NodeIdentification("LIN 02 Number of messages", "LIN Bus statistic", ExportSection.Signal)] Lin02_BusStatistic_Signal1,  // paths must be unique
      [NodeIdentification("LIN 02 Message rate total", "LIN Bus statistic", ExportSection.Signal)] Lin02_BusStatistic_Signal2,  // paths must be unique
      [NodeIdentification("FlexRay 04 Controller state", "FlexRay Bus statistic", ExportSection.Signal)] FlexRay04_BusStatistic_Signal1, // paths must be unique
      [NodeIdentification("FlexRay 04 Message rate total", "FlexRay Bus statistic", ExportSection.Signal)] FlexRay04_BusStatistic_Signal2,  // paths must be unique
      [NodeIdentification("Internal Current packet rate", "ETH Bus statistic", ExportSection.Signal)] ETHinternal_BusStatistic_Signal1,  // paths must be unique
      [NodeIdentification("Internal Number of error frames", "ETH Bus statistic", ExportSection.Signal)] ETHinternal_BusStatistic_Signal2, // paths must be unique
      /// <summary>
      /// Each camera here is a parent for video signal entries further down. The ETH07 camera has
      /// five children, video signals 14 to 18, and every other camera has exactly one.
      /// </summary>
      [NodeIdentification("Basler Camera", ExportSection.Signal)] ETH05_Camera_Basler,
      [NodeIdentification("DLT-Station 2", ExportSection.SignalEngineDlt)] ETH05_DLT2,
      [NodeIdentification("Linksys Camera", ExportSection.Signal)] ETH06_Camera_Linksys,
      [NodeIdentification("Axis F44 Camera", ExportSection.Signal)] ETH07_Camera_AxisF44,
      [NodeIdentification("Custom Camera", ExportSection.Signal)] ETH08_Camera_Custom,
      [NodeIdentification("USB Camera", ExportSection.Signal)] USB_Camera_USBVideo,
      /// <summary>
      /// Video signal numbers 01 to 19 are each used once across these cameras and the two video
      /// interfaces, so the leaf names are already distinct. The parent string still forms part of
      /// each path.
      /// </summary>
      [NodeIdentification("Video signal 02", "Basler Camera", ExportSection.Signal)] ETH05_Camera_Basler_VideoSignal2,  // paths must be unique
      [NodeIdentification("Video signal 13", "Linksys Camera", ExportSection.Signal)] ETH06_Camera_Linksys_VideoSignal13,  // paths must be unique
      [NodeIdentification("Video signal 14", "Axis F44 Camera", ExportSection.Signal)] ETH07_Camera_AxisF44_VideoSignal14, // paths must be unique
      [NodeIdentification("Video signal 15", "Axis F44 Camera", ExportSection.Signal)] ETH07_Camera_AxisF44_VideoSignal15, // paths must be unique
      [NodeIdentification("Video signal 16", "Axis F44 Camera", ExportSection.Signal)] ETH07_Camera_AxisF44_VideoSignal16, // paths must be unique
      [NodeIdentification("Video signal 17", "Axis F44 Camera", ExportSection.Signal)] ETH07_Camera_AxisF44_VideoSignal17, // paths must be unique
      [NodeIdentification("Video signal 18", "Axis F44 Camera", ExportSection.Signal)] ETH07_Camera_AxisF44_VideoSignal18, // paths must be unique
      [NodeIdentification("Video signal 19", "Custom Camera", ExportSection.Signal)] ETH08_Camera_Custom_VideoSignal19, // paths must be unique
      [NodeIdentification("Video signal 01", "USB Camera", ExportSection.Signal)] USB_Camera_USBVideo_VideoSignal1,  // paths must be unique
      [NodeIdentification("GPS", ExportSection.Signal)] GPS,
      [NodeIdentification("GPS date", "GPS", ExportSection.Signal)] GPS_Signal1,  // paths must be unique
      [NodeIdentification("GPS altitude", "GPS", ExportSection.Signal)] GPS_Signal2, // paths must be unique
      /// <summary>
      /// PPP Connector is the only member here tagged with both Settings and Signal. PPP Status and
      /// PPP Wake on are separate top-level nodes that do not name it as their parent.
      /// </summary>
      [NodeIdentification("PPP Connector", ExportSection.Settings, ExportSection.Signal)] PPP,
      [NodeIdentification("PPP Status", ExportSection.Signal)] PPP_Status,
      /// <summary>
      /// The wake-on node and both of its children stay in Settings, while the PPP Status children
      /// use Signal.
      /// </summary>
      [NodeIdentification("PPP Wake on", ExportSection.Settings)] PPP_WakeOn,
      [NodeIdentification("Network operator", "PPP Status", ExportSection.Signal)] PPP_Status_Signal1,  // paths must be unique
      [NodeIdentification("Signal strength", "PPP Status", ExportSection.Signal)] PPP_Status_Signal2, // paths must be unique
      [NodeIdentification("Wake on Call 01", "PPP Wake on", ExportSection.Settings)] PPP_WakeOn_Call1,  // paths must be unique
      [NodeIdentification("Wake on Text 01", "PPP Wake on", ExportSection.Settings)] PPP_WakeOn_Text1,  // paths must be unique
      /// <summary>
      /// Each video interface has four single cameras and one quad camera. The quad camera's member
      /// ends in Camera5 while its name string says Quad Camera, and the video signal child names
      /// it by that string.
      /// </summary>
      [NodeIdentification("VI 1 Camera 01", ExportSection.Signal)] VideoInterface1_Camera1,
      [NodeIdentification("VI 1 Camera 02", ExportSection.Signal)] VideoInterface1_Camera2,
      [NodeIdentification("VI 1 Camera 03", ExportSection.Signal)] VideoInterface1_Camera3,
      [NodeIdentification("VI 1 Camera 04", ExportSection.Signal)] VideoInterface1_Camera4,
      [NodeIdentification("VI 1 Quad Camera", ExportSection.Signal)] VideoInterface1_Camera5,
      [NodeIdentification("Video signal 03", "VI 1 Camera 01", ExportSection.Signal)] VideoInterface1_Camera1_VideoSignal3,  // paths must be unique
      [NodeIdentification("Video signal 04", "VI 1 Camera 02", ExportSection.Signal)] VideoInterface1_Camera2_VideoSignal4,  // paths must be unique
      [NodeIdentification("Video signal 05", "VI 1 Camera 03", ExportSection.Signal)] VideoInterface1_Camera3_VideoSignal5,  // paths must be unique
      [NodeIdentification("Video signal 06", "VI 1 Camera 04", ExportSection.Signal)] VideoInterface1_Camera4_VideoSignal6,  // paths must be unique
      [NodeIdentification("Video signal 07", "VI 1 Quad Camera", ExportSection.Signal)] VideoInterface1_Camera5_VideoSignal7,  // paths must be unique
      [NodeIdentification("VI 2 Camera 01", ExportSection.Signal)] VideoInterface2_Camera1,
      [NodeIdentification("VI 2 Camera 02", ExportSection.Signal)] VideoInterface2_Camera2,
      [NodeIdentification("VI 2 Camera 03", ExportSection.Signal)] VideoInterface2_Camera3,
      [NodeIdentification("VI 2 Camera 04", ExportSection.Signal)] VideoInterface2_Camera4,
      [NodeIdentification("VI 2 Quad Camera", ExportSection.Signal)] VideoInterface2_Camera5,
      [NodeIdentification("Video signal 08", "VI 2 Camera 01", ExportSection.Signal)] VideoInterface2_Camera1_VideoSignal8,  // paths must be unique
      [NodeIdentification("Video signal 09", "VI 2 Camera 02", ExportSection.Signal)] VideoInterface2_Camera2_VideoSignal9,  // paths must be unique
      [NodeIdentification("Video signal 10", "VI 2 Camera 03", ExportSection.Signal)] VideoInterface2_Camera3_VideoSignal10, // paths must be unique
      [NodeIdentification("Video signal 11", "VI 2 Camera 04", ExportSection.Signal)] VideoInterface2_Camera4_VideoSignal11, // paths must be unique
      [NodeIdentification("Video signal 12", "VI 2 Quad Camera", ExportSection.Signal)] VideoInterface2_Camera5_VideoSignal12, // paths must be unique
      /// <summary>
      /// These three internal nodes are parents for the six Signal children below. Each child picks
      /// its parent by the exact string, so Internal Run state, Internal System info and Internal
      /// Time must change together with their children.
      /// </summary>
      [NodeIdentification("Internal Run state", ExportSection.Signal)] InternalRunstate,
      [NodeIdentification("Internal System info", ExportSection.Signal)] InternalSysInfo,
      [NodeIdentification("Internal Time", ExportSection.Signal)] InternalTime,
      [NodeIdentification("State system switch", "Internal Run state", ExportSection.Signal)] InternalRunstate_Signal1, // paths must be unique
      [NodeIdentification("State clamp 15", "Internal Run state", ExportSection.Signal)] InternalRunstate_Signal2, // paths must be unique
      [NodeIdentification("Used disk space", "Internal System info", ExportSection.Signal)] InternalSysInfo_Signal1, // paths must be unique
      [NodeIdentification("CPU load", "Internal System info", ExportSection.Signal)] InternalSysInfo_Signal2, // paths must be unique
      [NodeIdentification("Time since beginning of day", "Internal Time", ExportSection.Signal)] InternalTime_Signal1, // paths must be unique
      [NodeIdentification("Time since START MEAS", "Internal Time", ExportSection.Signal)] InternalTime_Signal2, // paths must be unique
      /// <summary>
      /// Formulas is the parent of six entries. The two formulas and the two script expressions
      /// carry Signal only.
      /// </summary>
      [NodeIdentification("Formulas", ExportSection.Signal)] Formulas,
      [NodeIdentification("Formula 01", "Formulas", ExportSection.Signal)] Formulas_Formula1,
      [NodeIdentification("Formula 02", "Formulas", ExportSection.Signal)] Formulas_Formula2,
      [NodeIdentification("Script expression 01", "Formulas", ExportSection.Signal)] Formulas_ScriptExpression1,
      [NodeIdentification("Script expression 02", "Formulas", ExportSection.Signal)] Formulas_ScriptExpression2,
      /// <summary>
      /// Formula 03 and Formula 04 add Calcdefines after Signal. They are the only two members in
      /// this enum tagged with that section.
      /// </summary>
      [NodeIdentification("Formula 03", "Formulas", ExportSection.Signal, ExportSection.Calcdefines)] Formulas_Formula3_Calctables,
      [NodeIdentification("Formula 04", "Formulas", ExportSection.Signal, ExportSection.Calcdefines)] Formulas_Formula4_Calctables,
      /// <summary>
      /// DIN 01 takes the name-only form, so it sits at top level with no parent.
      /// </summary>
      [NodeIdentification("DIN 01", ExportSection.Signal)] DigitalIn_Signal1,
      /// <summary>
      /// Script 01 and Script 02 are the only members tagged with ExportSection.Script.
      /// </summary>
      [NodeIdentification("Script 01", ExportSection.Script)] Script1,
      [NodeIdentification("Script 02", ExportSection.Script)] Script2,
      /// <summary>
      /// Includes has neither a parent nor any section, so the group node itself carries no tag.
      /// Its two children carry SystemIncludes. Dataset 1, Ringbuffer 01 and Display Signals take
      /// the same bare form.
      /// </summary>
      [NodeIdentification("Includes")] Includes,
      [NodeIdentification("Include 01", "Includes", ExportSection.SystemIncludes)] Include1,
      [NodeIdentification("Include 02", "Includes", ExportSection.SystemIncludes)] Include2,
      /// <summary>
      /// Monitoring groups and their children use Event, and the group names Booleans, Limit Values
      /// and Ranges are the parent strings of the children that follow each one.
      /// </summary>
      [NodeIdentification("Booleans", ExportSection.Event)] Monitoring_Booleans,
      [NodeIdentification("Boolean 01", "Booleans", ExportSection.Event)] Monitoring_Boolean1,
      [NodeIdentification("Boolean 02", "Booleans", ExportSection.Event)] Monitoring_Boolean2,
      [NodeIdentification("Limit Values", ExportSection.Event)] Monitoring_Limits,
      [NodeIdentification("Limit value 01", "Limit Values", ExportSection.Event)] Monitoring_Limit1,
      [NodeIdentification("Limit value 02", "Limit Values", ExportSection.Event)] Monitoring_Limit2,
      /// <summary>
      /// Ranges and Range 02 add Trigger after Event, but Range 01 does not. The tags of a child
      /// therefore need not match those of its parent.
      /// </summary>
      [NodeIdentification("Ranges", ExportSection.Event, ExportSection.Trigger)] Monitoring_Ranges,
      [NodeIdentification("Range 01", "Ranges", ExportSection.Event)] Monitoring_Range1,
      [NodeIdentification("Range 02", "Ranges", ExportSection.Event, ExportSection.Trigger)] Monitoring_Range2,
      /// <summary>
      /// Standard, level and group triggers carry Event plus Trigger. The cyclic triggers just
      /// below carry Event only.
      /// </summary>
      [NodeIdentification("Standard trigger 01", ExportSection.Event, ExportSection.Trigger)] Trigger_Standard1,
      [NodeIdentification("Standard trigger 02", ExportSection.Event, ExportSection.Trigger)] Trigger_Standard2,
      [NodeIdentification("Level trigger 01", ExportSection.Event, ExportSection.Trigger)] Trigger_Level1,
      [NodeIdentification("Level trigger 02", ExportSection.Event, ExportSection.Trigger)] Trigger_Level2,
      [NodeIdentification("Cyclic trigger 01", ExportSection.Event)] Trigger_Cyclic1,
      [NodeIdentification("Cyclic trigger 02", ExportSection.Event)] Trigger_Cyclic2,
      [NodeIdentification("Trigger group 01", ExportSection.Event, ExportSection.Trigger)] Trigger_Group1,
      [NodeIdentification("Trigger group 02", ExportSection.Event, ExportSection.Trigger)] Trigger_Group2,
      /// <summary>
      /// Dataset 1 and Ringbuffer 01 take no sections. The writers from ATFX 1 onward name no
      /// parent and are grouped here by their Dataset1 or Ringbuffer1 section value rather than by
      /// a parent string.
      /// </summary>
      [NodeIdentification("Dataset 1")] Dataset1,
      [NodeIdentification("Ringbuffer 01")] Ringbuffer1,
      [NodeIdentification("ATFX 1", ExportSection.Dataset1)] Dataset1_ATFX_1,
      [NodeIdentification("MDF 4.1 1", ExportSection.Dataset1)] Dataset1_MDF41_1,
      [NodeIdentification("MDF 4.1 2", ExportSection.Dataset1)] Dataset1_MDF41_2,
      /// <summary>
      /// Timelogs are top-level entries whose names embed the writer. MDF 4.1 1 Timelog 1 is the
      /// first timelog of MDF 4.1 1, and the writer is not passed as a parent.
      /// </summary>
      [NodeIdentification("MDF 4.1 1 Timelog 1", ExportSection.Dataset1)] Dataset1_MDF41_1_Timelog1,
      [NodeIdentification("MDF 4.1 1 Timelog 2", ExportSection.Dataset1)] Dataset1_MDF41_1_Timelog2,
      [NodeIdentification("ATFX 2", ExportSection.Dataset1)] Dataset1_ATFX_2,
      [NodeIdentification("MDF 4.1 2 Timelog 1", ExportSection.Dataset1)] Dataset1_MDF41_2_Timelog1,
      /// <summary>
      /// Bus traces and the event writer follow the same naming pattern as the timelogs. The two
      /// bus trace names are used below as parent strings for the traced interfaces.
      /// </summary>
      [NodeIdentification("MDF 4.1 2 Bus trace 1", ExportSection.Dataset1)] Dataset1_MDF41_2_Trace1,
      [NodeIdentification("MDF 4.1 2 Bus trace 2", ExportSection.Dataset1)] Dataset1_MDF41_2_Trace2,
      [NodeIdentification("MDF 4.1 2 Event Writer 1", ExportSection.Dataset1)] Dataset1_MDF41_2_EventWriter1,
      [NodeIdentification("Vector ASCII 1", ExportSection.Dataset1)] Dataset1_ASCII_1,
      [NodeIdentification("Vector ASCII 2", ExportSection.Dataset1)] Dataset1_ASCII_2,
      [NodeIdentification("PCAP 1", ExportSection.Dataset1)] Dataset1_PCAP_1,
      [NodeIdentification("AVI 01", ExportSection.Dataset1)] Dataset1_AVI_1,
      [NodeIdentification("GPX 1", ExportSection.Dataset1)] Dataset1_GPX_1,
      [NodeIdentification("WAV 1", ExportSection.Dataset1)] Dataset1_WAV_1,
      [NodeIdentification("CTC BIN 1", ExportSection.Dataset1)] Dataset1_CtcBin_1,
      [NodeIdentification("CTC ASCII 1", ExportSection.Dataset1)] Dataset1_CtcAsc_1,
      [NodeIdentification("CTC BIN 2", ExportSection.Dataset1)] Dataset1_CtcBin_2,
      [NodeIdentification("J1939 DM1 Log 01", ExportSection.Dataset1)] Dataset1_J1939Log_1,
      [NodeIdentification("DLT 1", ExportSection.Dataset1)] Dataset1_DLT_1,
      /// <summary>
      /// Group names embed both the timelog and the writer. Signal Group 01 appears as a prefix
      /// three times, yet every full name is distinct. The signals and triggers further down use
      /// these full names as their parent strings.
      /// </summary>
      [NodeIdentification("Signal Group 01 MDF 4.1 1 Timelog 1", ExportSection.Dataset1)] Dataset1_MDF41_1_Timelog1_SignalGroup1,
      [NodeIdentification("Signal Group 02 MDF 4.1 1 Timelog 1", ExportSection.Dataset1)] Dataset1_MDF41_1_Timelog1_SignalGroup2,
      [NodeIdentification("Video Stream 01 MDF 4.1 1 Timelog 1", ExportSection.Dataset1)] Dataset1_MDF41_1_Timelog1_VideoStream1,
      [NodeIdentification("Video Stream 02 MDF 4.1 1 Timelog 1", ExportSection.Dataset1)] Dataset1_MDF41_1_Timelog1_VideoStream2,
      [NodeIdentification("Trigger Group 01 MDF 4.1 1 Timelog 1", ExportSection.Dataset1)] Dataset1_MDF41_1_Timelog1_TriggerGroup1,
      [NodeIdentification("Trigger Group 02 MDF 4.1 1 Timelog 1", ExportSection.Dataset1)] Dataset1_MDF41_1_Timelog1_TriggerGroup2,
      [NodeIdentification("Signal Group 01 MDF 4.1 1 Timelog 2", ExportSection.Dataset1)] Dataset1_MDF41_1_Timelog2_SignalGroup1,
      [NodeIdentification("Signal Group 02 MDF 4.1 1 Timelog 2", ExportSection.Dataset1)] Dataset1_MDF41_1_Timelog2_SignalGroup2,
      [NodeIdentification("Video Stream 01 MDF 4.1 1 Timelog 2", ExportSection.Dataset1)] Dataset1_MDF41_1_Timelog2_VideoStream1,
      [NodeIdentification("Video Stream 02 MDF 4.1 1 Timelog 2", ExportSection.Dataset1)] Dataset1_MDF41_1_Timelog2_VideoStream2,
      [NodeIdentification("Trigger Group 01 MDF 4.1 1 Timelog 2", ExportSection.Dataset1)] Dataset1_MDF41_1_Timelog2_TriggerGroup1,
      [NodeIdentification("Trigger Group 02 MDF 4.1 1 Timelog 2", ExportSection.Dataset1)] Dataset1_MDF41_1_Timelog2_TriggerGroup2,
      [NodeIdentification("Signal Group 01 MDF 4.1 2 Timelog 1", ExportSection.Dataset1)] Dataset1_MDF41_2_Timelog1_SignalGroup1,
      [NodeIdentification("Signal Group 02 MDF 4.1 2 Timelog 1", ExportSection.Dataset1)] Dataset1_MDF41_2_Timelog1_SignalGroup2,
      [NodeIdentification("Video Stream 01 MDF 4.1 2 Timelog 1", ExportSection.Dataset1)] Dataset1_MDF41_2_Timelog1_VideoStream1,
      [NodeIdentification("Video Stream 02 MDF 4.1 2 Timelog 1", ExportSection.Dataset1)] Dataset1_MDF41_2_Timelog1_VideoStream2,
      [NodeIdentification("Trigger Group 01 MDF 4.1 2 Timelog 1", ExportSection.Dataset1)] Dataset1_MDF41_2_Timelog1_TriggerGroup1,
      [NodeIdentification("Trigger Group 02 MDF 4.1 2 Timelog 1", ExportSection.Dataset1)] Dataset1_MDF41_2_Timelog1_TriggerGroup2,
      /// <summary>
      /// Bus trace children reuse interface names such as CAN 03 and LIN 02. The parent string, MDF
      /// 4.1 2 Bus trace 1 or 2, the two ASCII bus traces or the compressed ASCII writer, keeps
      /// each path distinct. LIN 01 under Bus trace 2 also matches the top-level LIN 01 node, which
      /// has no parent.
      /// </summary>
      [NodeIdentification("CAN 03", "MDF 4.1 2 Bus trace 1", ExportSection.Dataset1)] Dataset1_MDF41_2_Trace1_Can3,
      [NodeIdentification("LIN 02", "MDF 4.1 2 Bus trace 1", ExportSection.Dataset1)] Dataset1_MDF41_2_Trace1_Lin2,
      [NodeIdentification("FlexRay 04", "MDF 4.1 2 Bus trace 1", ExportSection.Dataset1)] Dataset1_MDF41_2_Trace1_FlexRay4,
      [NodeIdentification("openABK", "MDF 4.1 2 Bus trace 1", ExportSection.Dataset1)] Dataset1_MDF41_2_Trace1_OpenAbk,
      [NodeIdentification("CAN 06", "MDF 4.1 2 Bus trace 2", ExportSection.Dataset1)] Dataset1_MDF41_2_Trace2_Can6,
      [NodeIdentification("LIN 01", "MDF 4.1 2 Bus trace 2", ExportSection.Dataset1)] Dataset1_MDF41_2_Trace2_Lin1,
      [NodeIdentification("FlexRay 02", "MDF 4.1 2 Bus trace 2", ExportSection.Dataset1)] Dataset1_MDF41_2_Trace2_FlexRay2,
      [NodeIdentification("ETH 05", "MDF 4.1 2 Bus trace 2", ExportSection.Dataset1)] Dataset1_MDF41_2_Trace2_Eth5,
      /// <summary>
      /// Trigger traces are top-level entries tagged Dataset1. Their children reuse the names
      /// Standard trigger 02 and Limit value 01, which already occur elsewhere in the list.
      /// </summary>
      [NodeIdentification("ASCII 1 Triggers trace", ExportSection.Dataset1)] Dataset1_ASCII_1_TriggerTrace,
      /// <summary>
      /// ASCII 1 Bus trace is used only as a parent string, and no member in this enum carries that
      /// name. The same holds for ASCII 2 Bus trace below.
      /// </summary>
      [NodeIdentification("CAN 03", "ASCII 1 Bus trace", ExportSection.Dataset1)] Dataset1_ASCII_1_Can3,
      [NodeIdentification("LIN 01", "ASCII 1 Bus trace", ExportSection.Dataset1)] Dataset1_ASCII_1_Lin1,
      [NodeIdentification("FlexRay 02", "ASCII 1 Bus trace", ExportSection.Dataset1)] Dataset1_ASCII_1_FlexRay2,
      [NodeIdentification("ASCII 2 Triggers trace", ExportSection.Dataset1)] Dataset1_ASCII_2_TriggerTrace,
      [NodeIdentification("CAN 06", "ASCII 2 Bus trace", ExportSection.Dataset1)] Dataset1_ASCII_2_Can6,
      [NodeIdentification("LIN 02", "ASCII 2 Bus trace", ExportSection.Dataset1)] Dataset1_ASCII_2_Lin2,
      [NodeIdentification("FlexRay 04", "ASCII 2 Bus trace", ExportSection.Dataset1)] Dataset1_ASCII_2_FlexRay4,
      /// <summary>
      /// The PCAP 1 writer is named directly as the parent here, unlike the MDF traces whose
      /// children name a trace entry.
      /// </summary>
      [NodeIdentification("openABK", "PCAP 1", ExportSection.Dataset1)] Dataset1_PCAP_1_OpenAbk,
      [NodeIdentification("ETH 05", "PCAP 1", ExportSection.Dataset1)] Dataset1_PCAP_1_Eth5,
      /// <summary>
      /// Signal Group ATFX 1 and Trigger Group ATFX 1, like the ASCII bus traces, exist here only
      /// as parent strings. Pressure_Abs occurs again under Signal Group 01 MDF 4.1 1 Timelog 1,
      /// and the two paths differ only in that parent.
      /// </summary>
      [NodeIdentification("Pressure_Abs", "Signal Group ATFX 1", ExportSection.Dataset1)] Dataset1_ATFX_1_Timelog_SignalGroup_Signal1,    // paths must be unique
      [NodeIdentification("Pressure_Rel", "Signal Group ATFX 1", ExportSection.Dataset1)] Dataset1_ATFX_1_Timelog_SignalGroup_Signal2,    // paths must be unique
      /// <summary>
      /// Standard trigger 01 is used as a leaf name three times: at top level, here under Trigger
      /// Group ATFX 1, and under Trigger Group 02 MDF 4.1 2 Timelog 1. The three paths differ only
      /// in the parent part, which is absent for the first.
      /// </summary>
      [NodeIdentification("Standard trigger 01", "Trigger Group ATFX 1", ExportSection.Dataset1)] Dataset1_ATFX_1_Timelog_TriggerGroup_Trigger1,  // paths must be unique
      [NodeIdentification("Level trigger 01", "Trigger Group ATFX 1", ExportSection.Dataset1)] Dataset1_ATFX_1_Timelog_TriggerGroup_Trigger2,   // paths must be unique
      [NodeIdentification("Pressure_Abs", "Signal Group 01 MDF 4.1 1 Timelog 1", ExportSection.Dataset1)] Dataset1_MDF41_1_Timelog1_SignalGroup1_Signal1,   // paths must be unique
      [NodeIdentification("Pressure_Rel", "Signal Group 01 MDF 4.1 1 Timelog 1", ExportSection.Dataset1)] Dataset1_MDF41_1_Timelog1_SignalGroup1_Signal2,   // paths must be unique
      [NodeIdentification("Temp1", "Signal Group 02 MDF 4.1 1 Timelog 1", ExportSection.Dataset1)] Dataset1_MDF41_1_Timelog1_SignalGroup2_Signal1,    // paths must be unique
      [NodeIdentification("Temp2", "Signal Group 02 MDF 4.1 1 Timelog 1", ExportSection.Dataset1)] Dataset1_MDF41_1_Timelog1_SignalGroup2_Signal2,    // paths must be unique
      [NodeIdentification("Cyclic trigger 01", "Trigger Group 01 MDF 4.1 1 Timelog 1", ExportSection.Dataset1)] Dataset1_MDF41_1_Timelog1_TriggerGroup1_Trigger1,  // paths must be unique
      [NodeIdentification("Trigger group 01", "Trigger Group 01 MDF 4.1 1 Timelog 1", ExportSection.Dataset1)] Dataset1_MDF41_1_Timelog1_TriggerGroup1_Trigger2,  // paths must be unique
      [NodeIdentification("Cyclic trigger 02", "Trigger Group 02 MDF 4.1 1 Timelog 1", ExportSection.Dataset1)] Dataset1_MDF41_1_Timelog1_TriggerGroup2_Trigger1,  // paths must be unique
      [NodeIdentification("Trigger group 02", "Trigger Group 02 MDF 4.1 1 Timelog 1", ExportSection.Dataset1)] Dataset1_MDF41_1_Timelog1_TriggerGroup2_Trigger2,  // paths must be unique
      /// <summary>
      /// The signals of this timelog reuse source names from earlier in the list, so leaf names
      /// alone would collide.
      /// </summary>
      [NodeIdentification("Capacitator voltage", "Signal Group 01 MDF 4.1 1 Timelog 2", ExportSection.Dataset1)] Dataset1_MDF41_1_Timelog2_SignalGroup1_Signal1,  // paths must be unique
      [NodeIdentification("Sinus", "Signal Group 01 MDF 4.1 1 Timelog 2", ExportSection.Dataset1)] Dataset1_MDF41_1_Timelog2_SignalGroup1_Signal2, // paths must be unique
      [NodeIdentification("U_Batt", "Signal Group 02 MDF 4.1 1 Timelog 2", ExportSection.Dataset1)] Dataset1_MDF41_1_Timelog2_SignalGroup2_Signal1, // paths must be unique
      /// <summary>
      /// Internal Number of error frames is also the name of the second ETH Bus statistic child.
      /// This entry and that one share a leaf name and differ by parent only.
      /// </summary>
      [NodeIdentification("Internal Number of error frames", "Signal Group 02 MDF 4.1 1 Timelog 2", ExportSection.Dataset1)] Dataset1_MDF41_1_Timelog2_SignalGroup2_Signal2, // paths must be unique
      [NodeIdentification("Boolean 01", "Trigger Group 01 MDF 4.1 1 Timelog 2", ExportSection.Dataset1)] Dataset1_MDF41_1_Timelog2_TriggerGroup1_Trigger1,  // paths must be unique
      [NodeIdentification("Limit value 01", "Trigger Group 01 MDF 4.1 1 Timelog 2", ExportSection.Dataset1)] Dataset1_MDF41_1_Timelog2_TriggerGroup1_Trigger2,  // paths must be unique
      [NodeIdentification("Range 02", "Trigger Group 02 MDF 4.1 1 Timelog 2", ExportSection.Dataset1)] Dataset1_MDF41_1_Timelog2_TriggerGroup2_Trigger1,  // paths must be unique
      [NodeIdentification("Red Button 02", "Trigger Group 02 MDF 4.1 1 Timelog 2", ExportSection.Dataset1)] Dataset1_MDF41_1_Timelog2_TriggerGroup2_Trigger2, // paths must be unique
      [NodeIdentification("Temp2", "Signal Group ATFX 2", ExportSection.Dataset1)] Dataset1_ATFX_2_Timelog_SignalGroup_Signal1,    // paths must be unique
      [NodeIdentification("Sinus", "Signal Group ATFX 2", ExportSection.Dataset1)] Dataset1_ATFX_2_Timelog_SignalGroup_Signal2,    // paths must be unique
      [NodeIdentification("Standard trigger 02", "Trigger Group ATFX 2", ExportSection.Dataset1)] Dataset1_ATFX_2_Timelog_TriggerGroup_Trigger1,  // paths must be unique
      [NodeIdentification("Level trigger 02", "Trigger Group ATFX 2", ExportSection.Dataset1)] Dataset1_ATFX_2_Timelog_TriggerGroup_Trigger2,   // paths must be unique
      [NodeIdentification("TPS_Volt", "Signal Group 01 MDF 4.1 2 Timelog 1", ExportSection.Dataset1)] Dataset1_MDF41_2_Timelog1_SignalGroup1_Signal1,   // paths must be unique
      [NodeIdentification("U_Batt", "Signal Group 01 MDF 4.1 2 Timelog 1", ExportSection.Dataset1)] Dataset1_MDF41_2_Timelog1_SignalGroup1_Signal2,   // paths must be unique
      [NodeIdentification("Front_left", "Signal Group 02 MDF 4.1 2 Timelog 1", ExportSection.Dataset1)] Dataset1_MDF41_2_Timelog1_SignalGroup2_Signal1,    // paths must be unique
      [NodeIdentification("Front_right", "Signal Group 02 MDF 4.1 2 Timelog 1", ExportSection.Dataset1)] Dataset1_MDF41_2_Timelog1_SignalGroup2_Signal2,    // paths must be unique
      [NodeIdentification("Red Button 01", "Trigger Group 01 MDF 4.1 2 Timelog 1", ExportSection.Dataset1)] Dataset1_MDF41_2_Timelog1_TriggerGroup1_Trigger1,  // paths must be unique
      [NodeIdentification("Microphone Button 01", "Trigger Group 01 MDF 4.1 2 Timelog 1", ExportSection.Dataset1)] Dataset1_MDF41_2_Timelog1_TriggerGroup1_Trigger2,  // paths must be unique
      [NodeIdentification("Standard trigger 01", "Trigger Group 02 MDF 4.1 2 Timelog 1", ExportSection.Dataset1)] Dataset1_MDF41_2_Timelog1_TriggerGroup2_Trigger1,  // paths must be unique
      [NodeIdentification("Cyclic trigger 02", "Trigger Group 02 MDF 4.1 2 Timelog 1", ExportSection.Dataset1)] Dataset1_MDF41_2_Timelog1_TriggerGroup2_Trigger2,  // paths must be unique
      /// <summary>
      /// Each of the two trigger names here occurs once under ASCII 1 Triggers trace and once under
      /// ASCII 2 Triggers trace. This gives four entries that only the parent string separates.
      /// </summary>
      [NodeIdentification("Standard trigger 02", "ASCII 1 Triggers trace", ExportSection.Dataset1)] Dataset1_ASCII_1_TriggerTrace_Trigger1, // paths must be unique
      [NodeIdentification("Limit value 01", "ASCII 1 Triggers trace", ExportSection.Dataset1)] Dataset1_ASCII_1_TriggerTrace_Trigger2,  // paths must be unique
      [NodeIdentification("Standard trigger 02", "ASCII 2 Triggers trace", ExportSection.Dataset1)] Dataset1_ASCII_2_TriggerTrace_Trigger1, // paths must be unique
      [NodeIdentification("Limit value 01", "ASCII 2 Triggers trace", ExportSection.Dataset1)] Dataset1_ASCII_2_TriggerTrace_Trigger2,  // paths must be unique
      /// <summary>
      /// The CTC parent strings carry a statistic prefix, MinMax, Peak or Sample Count, and none of
      /// them is a member. Temp1 appears under MinMax CTC BIN 1 and Sample Count CTC BIN 2 as well
      /// as under Signal Group 02 MDF 4.1 1 Timelog 1.
      /// </summary>
      [NodeIdentification("Temp1", "MinMax CTC BIN 1", ExportSection.Dataset1)] Dataset1_CtcBin_1_MinMax_Signal1,  // paths must be unique
      [NodeIdentification("Temp2", "MinMax CTC BIN 1", ExportSection.Dataset1)] Dataset1_CtcBin_1_MinMax_Signal2,  // paths must be unique
      [NodeIdentification("Voltage_1", "MinMax CTC BIN 1", ExportSection.Dataset1)] Dataset1_CtcBin_1_MinMax_Signal3,   // paths must be unique
      [NodeIdentification("Sinus", "Peak CTC ASCII 1", ExportSection.Dataset1)] Dataset1_CtcAsc_1_Peak_Signal,  // paths must be unique
      [NodeIdentification("Temp1", "Sample Count CTC BIN 2", ExportSection.Dataset1)] Dataset1_CtcBin_2_SampleCount_Signal1,   // paths must be unique
      [NodeIdentification("Temp2", "Sample Count CTC BIN 2", ExportSection.Dataset1)] Dataset1_CtcBin_2_SampleCount_Signal2,   // paths must be unique
      [NodeIdentification("Voltage_1", "Sample Count CTC BIN 2", ExportSection.Dataset1)] Dataset1_CtcBin_2_SampleCount_Signal3,  // paths must be unique
      /// <summary>
      /// Ring-buffer writers use ExportSection.Ringbuffer1 in the same way that the dataset writers
      /// use Dataset1, and they name no parent.
      /// </summary>
      [NodeIdentification("Vector ASCII compressed 1", ExportSection.Ringbuffer1)] Ringbuffer1_ASCIIc_1,
      [NodeIdentification("PCAP 2", ExportSection.Ringbuffer1)] Ringbuffer1_PCAP_2,
      [NodeIdentification("AVI 02", ExportSection.Ringbuffer1)] Ringbuffer1_AVI_2,
      /// <summary>
      /// The trigger trace for the compressed ASCII writer is a top-level entry whose name is used
      /// as the parent string of the last two trigger children.
      /// </summary>
      [NodeIdentification("ASCII comp 1 Triggers trace", ExportSection.Ringbuffer1)] Ringbuffer1_ASCIIc_1_TriggerTrace,
      /// <summary>
      /// Like the PCAP 1 children, these name the writer itself as parent, the compressed ASCII
      /// writer and PCAP 2, and both parents are members declared just above.
      /// </summary>
      [NodeIdentification("CAN 03", "Vector ASCII compressed 1", ExportSection.Ringbuffer1)] Ringbuffer1_ASCIIc_1_Can3,
      [NodeIdentification("CAN 06", "Vector ASCII compressed 1", ExportSection.Ringbuffer1)] Ringbuffer1_ASCIIc_1_Can6,
      [NodeIdentification("openABK", "PCAP 2", ExportSection.Ringbuffer1)] Ringbuffer1_PCAP_2_OpenAbk,
      [NodeIdentification("ETH 05", "PCAP 2", ExportSection.Ringbuffer1)] Ringbuffer1_PCAP_2_Eth5,
      /// <summary>
      /// These two entries repeat the leaf names used under both ASCII triggers traces. This third
      /// parent keeps all six paths for Standard trigger 02 and Limit value 01 apart.
      /// </summary>
      [NodeIdentification("Standard trigger 02", "ASCII comp 1 Triggers trace", ExportSection.Ringbuffer1)] Ringbuffer1_ASCIIc_1_TriggerTrace_Trigger1,
      [NodeIdentification("Limit value 01", "ASCII comp 1 Triggers trace", ExportSection.Ringbuffer1)] Ringbuffer1_ASCIIc_1_TriggerTrace_Trigger2,
      /// <summary>
      /// Data transfer returns to the Settings section after the writer entries.
      /// </summary>
      [NodeIdentification("Data transfer", ExportSection.Settings)] DataTransfer,
      /// <summary>
      /// Display Signals is the last member and, like Includes, takes neither a parent nor a
      /// section.
      /// </summary>
      [NodeIdentification("Display Signals")] DisplaySignals
    #endregion
    }
  }
}
