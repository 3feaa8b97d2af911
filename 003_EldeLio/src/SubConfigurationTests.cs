/*
 * Holds expected text for a sectioned configuration format as string constants of a partial NUnit
 * test class, plus one node field. Every fragment ends its lines with CRLF, blocks open with <tag>
 * and close with </tag>, properties are key=value lines, and most lines are indented two spaces
 * per nesting level. Many text values sit in single quotes, and hierarchical paths join quoted
 * parts with ::. Fragments take four shapes: whole blocks; Begin/End pieces that leave a block
 * open for other fragments to fill; bare parameter bodies without their enclosing tags; and four
 * bus templates with a {0} placeholder. Fragments name one another (signals name stations,
 * compumethods and daqlists; events and dataset entries name triggers and signals), so a renamed
 * item must be renamed wherever it is quoted.
 */
using System;

using EldeLio.Configuration.Utilities;

using CALVETIX.IPEmotion.Datalog.Configuration;

using NUnit.Framework;

using PCUSE02271_MTS = CALVETIX.IPEmotion.Datalog.Configuration.Acquisition.PC.PCUSE02271.MTS;
using CALVETIX.IPEmotion.Acquisition.MalTestApi;
using System.IO;
using EldeLio.Configuration.Commons.Settings;
using EldeLio.Configuration.Tests.Helper;
using EldeLio.Configuration.Commons;

namespace EldeLio.Configuration.Tests
{
  [TestFixture]
  public partial class SubConfigurationTests
  {
    /// <summary>
    /// Starts as null and no constant below refers to it, so a test that needs a system node must
    /// assign one before using it.
    /// </summary>
    private IMalTestNode      _systemNode       = null;

    #region Section definitions
    /// <summary>
    /// Opens the &lt;settings&gt; block and then its &lt;can&gt; sub-block, and closes neither. The
    /// settings block closes only in cfgHeader2, and the can block closes inside
    /// cfgHeaderSettingsCanChLinBegin. The global keys sit at two-space indent, one level below
    /// &lt;settings&gt;. The text ends right after the open &lt;can&gt; line, so a CAN channel
    /// entry placed next, such as cfgHeaderCan01 with num=1, lands ahead of channels 2 onward.
    /// </summary>
    private const string cfgHeaderSettingsCanBegin = "<settings>\r\n" +
      "  systemname='ARCOS 1.5'\r\n" +
      "  postruntime=0\r\n" +
      "  datapartitionreserve=0.15\r\n" +
      "  shutdowndelay=0\r\n" +
      "  maxshutdowntime=300\r\n" +
      "  create_coredump_on_stacktrace=0\r\n" +
      "  defaultlanguage=en\r\n" +
      "  displaytriggerpersistence=none\r\n" +
      "  <can>\r\n";
    /// <summary>
    /// Continues inside the &lt;can&gt; block with nine channel entries, then writes &lt;/can&gt;
    /// and an open &lt;lin&gt; that cfgHeaderSettingsLinChFlexRayBegin continues. The entries are
    /// not in channel order: num=10 comes before num=9, so any exact comparison depends on this
    /// sequence. Only num=9 has canfd=1 and, with it, the extra bitrate_fast and samplepoint_fast
    /// keys; the other entries leave those keys out rather than writing zero. The aliases 'CAN 08',
    /// 'CAN 09' and 'CAN 10' are the channels that the statistic, J1939 and audio fragments refer
    /// to.
    /// </summary>
    private const string cfgHeaderSettingsCanChLinBegin = "    <canch>\r\n" +
      "      num=2\r\n" +
      "      alias='CAN 02'\r\n" +
      "      canfd=0\r\n" +
      "      kbaud=500\r\n" +
      "      samplepoint=80\r\n" +
      "      woc=off\r\n" +
      "      wocid=0\r\n" +
      "      wocidmask=0\r\n" +
      "      wocdata=0\r\n" +
      "      wocdatamask=0\r\n" +
      "      silent=silent\r\n" +
      "      timeout=0\r\n" +
      "    </canch>\r\n" +
      "    <canch>\r\n" +
      "      num=3\r\n" +
      "      alias='CAN 03'\r\n" +
      "      canfd=0\r\n" +
      "      kbaud=500\r\n" +
      "      samplepoint=80\r\n" +
      "      woc=off\r\n" +
      "      wocid=0\r\n" +
      "      wocidmask=0\r\n" +
      "      wocdata=0\r\n" +
      "      wocdatamask=0\r\n" +
      "      silent=off\r\n" +
      "      timeout=0\r\n" +
      "    </canch>\r\n" +
      "    <canch>\r\n" +
      "      num=4\r\n" +
      "      alias='CAN 04'\r\n" +
      "      canfd=0\r\n" +
      "      kbaud=250\r\n" +
      "      samplepoint=80\r\n" +
      "      woc=off\r\n" +
      "      wocid=0\r\n" +
      "      wocidmask=0\r\n" +
      "      wocdata=0\r\n" +
      "      wocdatamask=0\r\n" +
      "      silent=off\r\n" +
      "      timeout=0\r\n" +
      "    </canch>\r\n" +
      "    <canch>\r\n" +
      "      num=5\r\n" +
      "      alias='CAN 05'\r\n" +
      "      canfd=0\r\n" +
      "      kbaud=500\r\n" +
      "      samplepoint=80\r\n" +
      "      woc=off\r\n" +
      "      wocid=0\r\n" +
      "      wocidmask=0\r\n" +
      "      wocdata=0\r\n" +
      "      wocdatamask=0\r\n" +
      "      silent=off\r\n" +
      "      timeout=0\r\n" +
      "    </canch>\r\n" +
      "    <canch>\r\n" +
      "      num=6\r\n" +
      "      alias='CAN 06'\r\n" +
      "      canfd=0\r\n" +
      "      kbaud=500\r\n" +
      "      samplepoint=80\r\n" +
      "      woc=off\r\n" +
      "      wocid=0\r\n" +
      "      wocidmask=0\r\n" +
      "      wocdata=0\r\n" +
      "      wocdatamask=0\r\n" +
      "      silent=silent\r\n" +
      "      timeout=0\r\n" +
      "    </canch>\r\n" +
      "    <canch>\r\n" +
      "      num=7\r\n" +
      "      alias='CAN 07'\r\n" +
      "      canfd=0\r\n" +
      "      kbaud=500\r\n" +
      "      samplepoint=80\r\n" +
      "      woc=off\r\n" +
      "      wocid=0\r\n" +
      "      wocidmask=0\r\n" +
      "      wocdata=0\r\n" +
      "      wocdatamask=0\r\n" +
      "      silent=off\r\n" +
      "      timeout=0\r\n" +
      "    </canch>\r\n" +
      "    <canch>\r\n" +
      "      num=8\r\n" +
      "      alias='CAN 08'\r\n" +
      "      canfd=0\r\n" +
      "      kbaud=500\r\n" +
      "      samplepoint=0\r\n" +
      "      woc=off\r\n" +
      "      wocid=0\r\n" +
      "      wocidmask=0\r\n" +
      "      wocdata=0\r\n" +
      "      wocdatamask=0\r\n" +
      "      silent=off\r\n" +
      "      timeout=0\r\n" +
      "    </canch>\r\n" +
      "    <canch>\r\n" +
      "      num=10\r\n" +
      "      alias='CAN 10'\r\n" +
      "      canfd=0\r\n" +
      "      kbaud=500\r\n" +
      "      samplepoint=75\r\n" +
      "      woc=off\r\n" +
      "      wocid=0\r\n" +
      "      wocidmask=0\r\n" +
      "      wocdata=0\r\n" +
      "      wocdatamask=0\r\n" +
      "      silent=off\r\n" +
      "      timeout=0\r\n" +
      "    </canch>\r\n" +
      "    <canch>\r\n" +
      "      num=9\r\n" +
      "      alias='CAN 09'\r\n" +
      "      canfd=1\r\n" +
      "      kbaud=500\r\n" +
      "      bitrate_fast=2000000\r\n" +
      "      samplepoint=75\r\n" +
      "      samplepoint_fast=75\r\n" +
      "      woc=off\r\n" +
      "      wocid=0\r\n" +
      "      wocidmask=0\r\n" +
      "      wocdata=0\r\n" +
      "      wocdatamask=0\r\n" +
      "      silent=off\r\n" +
      "      timeout=0\r\n" +
      "    </canch>\r\n" +
      "  </can>\r\n" +
      "  <lin>\r\n";
    /// <summary>
    /// Holds the single LIN 02 channel, then writes &lt;/lin&gt; and opens &lt;flexray&gt;. It must
    /// therefore follow cfgHeaderSettingsCanChLinBegin and precede
    /// cfgHeaderSettingsFlexRayChEthBegin. Its first line is a channel entry, so anything inserted
    /// after the open &lt;lin&gt;, such as cfgHeaderLin01, ends up ahead of LIN 02. The 'LIN 02'
    /// alias and chnum=2 are what the LIN statistic fragments quote.
    /// </summary>
    private const string cfgHeaderSettingsLinChFlexRayBegin = "    <linch>\r\n" +
      "      num=2\r\n" +
      "      alias='LIN 02'\r\n" +
      "      timeout=0\r\n" +
      "      wol=off\r\n" +
      "      wolid=0\r\n" +
      "      wolidmask=0\r\n" +
      "      woldata=0\r\n" +
      "      woldatamask=0\r\n" +
      "    </linch>\r\n" +
      "  </lin>\r\n" +
      "  <flexray>\r\n";
    /// <summary>
    /// Holds FlexRay channels 2, 3 and 4, then writes &lt;/flexray&gt; and opens &lt;ethernet&gt;,
    /// which cfgHeaderSettingsEthChEnd continues. Channels 2 and 4 carry identical values in every
    /// key except num and alias; channel 3 has its own set, starting with cchb=0. Every key is
    /// written even when zero, in the same fixed order in each entry. A key added or dropped
    /// therefore has to change in all three entries and in cfgHeaderFlexRay01. Channel 4 is the one
    /// the FlexRay statistic fragments name.
    /// </summary>
    private const string cfgHeaderSettingsFlexRayChEthBegin = "    <flexraych>\r\n" +
      "      num=2\r\n" +
      "      alias='FlexRay 02'\r\n" +
      "      wofr=off\r\n" +
      "      ccha=1\r\n" +
      "      cchb=1\r\n" +
      "      mtsa=0\r\n" +
      "      mtsb=0\r\n" +
      "      transmit_startup_frame_in_key_slot=0\r\n" +
      "      transmit_sync_frame_in_key_slot=0\r\n" +
      "      wakeup_channel=0\r\n" +
      "      decoding_correction=28\r\n" +
      "      extern_offset_control=0\r\n" +
      "      extern_rate_control=0\r\n" +
      "      sample_point_position=0\r\n" +
      "      baudrate_prescaler=0\r\n" +
      "      cluster_drift_damping=0\r\n" +
      "      max_drift=32\r\n" +
      "      extern_offset_correction=0\r\n" +
      "      extern_rate_correction=0\r\n" +
      "      latest_tx=249\r\n" +
      "      micro_per_cycle=6400\r\n" +
      "      offset_correction_out=8192\r\n" +
      "      rate_correction_out=2\r\n" +
      "      delay_compensation_a=1\r\n" +
      "      delay_compensation_b=1\r\n" +
      "      wakeup_pattern=32\r\n" +
      "      allow_halt_due_to_clock=1\r\n" +
      "      accepted_startup_range=212\r\n" +
      "      micro_initial_offset_a=0\r\n" +
      "      micro_initial_offset_b=0\r\n" +
      "      single_slot_enabled=0\r\n" +
      "      listen_timeout=401202\r\n" +
      "      allow_passive_to_active=0\r\n" +
      "      cold_start_attempts=16\r\n" +
      "      action_point_offset=32\r\n" +
      "      dynamic_slot_idle_phase=0\r\n" +
      "      minislot=16\r\n" +
      "      minislot_action_point_offset=2\r\n" +
      "      n_i_t=256\r\n" +
      "      static_slot=512\r\n" +
      "      t_s_s_transmitter=5\r\n" +
      "      wakeup_symbol_rx_idle=59\r\n" +
      "      wakeup_symbol_rx_low=55\r\n" +
      "      wakeup_symbol_rx_window=301\r\n" +
      "      wakeup_symbol_tx_idle=180\r\n" +
      "      wakeup_symbol_tx_low=60\r\n" +
      "      listen_noise=8\r\n" +
      "      macro_per_cycle=8000\r\n" +
      "      max_without_clock_correction_fatal=1\r\n" +
      "      max_without_clock_correction_passive=1\r\n" +
      "      network_management_vector_length=0\r\n" +
      "      number_of_minislots=4096\r\n" +
      "      number_of_static_slots=512\r\n" +
      "      offset_correction_start=8192\r\n" +
      "      payload_length_static=64\r\n" +
      "      sync_node_max=8\r\n" +
      "      cas_rx_low_max=0\r\n" +
      "      macro_initial_offset_a=2\r\n" +
      "      macro_initial_offset_b=2\r\n" +
      "      timeout=0\r\n" +
      "    </flexraych>\r\n" +
      "    <flexraych>\r\n" +
      "      num=3\r\n" +
      "      alias='FlexRay 03'\r\n" +
      "      wofr=off\r\n" +
      "      ccha=1\r\n" +
      "      cchb=0\r\n" +
      "      mtsa=0\r\n" +
      "      mtsb=0\r\n" +
      "      transmit_startup_frame_in_key_slot=0\r\n" +
      "      transmit_sync_frame_in_key_slot=0\r\n" +
      "      wakeup_channel=0\r\n" +
      "      decoding_correction=48\r\n" +
      "      extern_offset_control=0\r\n" +
      "      extern_rate_control=0\r\n" +
      "      sample_point_position=0\r\n" +
      "      baudrate_prescaler=0\r\n" +
      "      cluster_drift_damping=2\r\n" +
      "      max_drift=81\r\n" +
      "      extern_offset_correction=0\r\n" +
      "      extern_rate_correction=0\r\n" +
      "      latest_tx=281\r\n" +
      "      micro_per_cycle=200000\r\n" +
      "      offset_correction_out=126\r\n" +
      "      rate_correction_out=81\r\n" +
      "      delay_compensation_a=1\r\n" +
      "      delay_compensation_b=1\r\n" +
      "      wakeup_pattern=63\r\n" +
      "      allow_halt_due_to_clock=1\r\n" +
      "      accepted_startup_range=212\r\n" +
      "      micro_initial_offset_a=6\r\n" +
      "      micro_initial_offset_b=6\r\n" +
      "      single_slot_enabled=0\r\n" +
      "      listen_timeout=400162\r\n" +
      "      allow_passive_to_active=0\r\n" +
      "      cold_start_attempts=31\r\n" +
      "      action_point_offset=2\r\n" +
      "      dynamic_slot_idle_phase=1\r\n" +
      "      minislot=5\r\n" +
      "      minislot_action_point_offset=2\r\n" +
      "      n_i_t=7\r\n" +
      "      static_slot=24\r\n" +
      "      t_s_s_transmitter=9\r\n" +
      "      wakeup_symbol_rx_idle=59\r\n" +
      "      wakeup_symbol_rx_low=50\r\n" +
      "      wakeup_symbol_rx_window=301\r\n" +
      "      wakeup_symbol_tx_idle=180\r\n" +
      "      wakeup_symbol_tx_low=60\r\n" +
      "      listen_noise=2\r\n" +
      "      macro_per_cycle=3636\r\n" +
      "      max_without_clock_correction_fatal=1\r\n" +
      "      max_without_clock_correction_passive=1\r\n" +
      "      network_management_vector_length=0\r\n" +
      "      number_of_minislots=289\r\n" +
      "      number_of_static_slots=91\r\n" +
      "      offset_correction_start=3632\r\n" +
      "      payload_length_static=8\r\n" +
      "      sync_node_max=15\r\n" +
      "      cas_rx_low_max=79\r\n" +
      "      macro_initial_offset_a=5\r\n" +
      "      macro_initial_offset_b=5\r\n" +
      "      timeout=0\r\n" +
      "    </flexraych>\r\n" +
      "    <flexraych>\r\n" +
      "      num=4\r\n" +
      "      alias='FlexRay 04'\r\n" +
      "      wofr=off\r\n" +
      "      ccha=1\r\n" +
      "      cchb=1\r\n" +
      "      mtsa=0\r\n" +
      "      mtsb=0\r\n" +
      "      transmit_startup_frame_in_key_slot=0\r\n" +
      "      transmit_sync_frame_in_key_slot=0\r\n" +
      "      wakeup_channel=0\r\n" +
      "      decoding_correction=28\r\n" +
      "      extern_offset_control=0\r\n" +
      "      extern_rate_control=0\r\n" +
      "      sample_point_position=0\r\n" +
      "      baudrate_prescaler=0\r\n" +
      "      cluster_drift_damping=0\r\n" +
      "      max_drift=32\r\n" +
      "      extern_offset_correction=0\r\n" +
      "      extern_rate_correction=0\r\n" +
      "      latest_tx=249\r\n" +
      "      micro_per_cycle=6400\r\n" +
      "      offset_correction_out=8192\r\n" +
      "      rate_correction_out=2\r\n" +
      "      delay_compensation_a=1\r\n" +
      "      delay_compensation_b=1\r\n" +
      "      wakeup_pattern=32\r\n" +
      "      allow_halt_due_to_clock=1\r\n" +
      "      accepted_startup_range=212\r\n" +
      "      micro_initial_offset_a=0\r\n" +
      "      micro_initial_offset_b=0\r\n" +
      "      single_slot_enabled=0\r\n" +
      "      listen_timeout=401202\r\n" +
      "      allow_passive_to_active=0\r\n" +
      "      cold_start_attempts=16\r\n" +
      "      action_point_offset=32\r\n" +
      "      dynamic_slot_idle_phase=0\r\n" +
      "      minislot=16\r\n" +
      "      minislot_action_point_offset=2\r\n" +
      "      n_i_t=256\r\n" +
      "      static_slot=512\r\n" +
      "      t_s_s_transmitter=5\r\n" +
      "      wakeup_symbol_rx_idle=59\r\n" +
      "      wakeup_symbol_rx_low=55\r\n" +
      "      wakeup_symbol_rx_window=301\r\n" +
      "      wakeup_symbol_tx_idle=180\r\n" +
      "      wakeup_symbol_tx_low=60\r\n" +
      "      listen_noise=8\r\n" +
      "      macro_per_cycle=8000\r\n" +
      "      max_without_clock_correction_fatal=1\r\n" +
      "      max_without_clock_correction_passive=1\r\n" +
      "      network_management_vector_length=0\r\n" +
      "      number_of_minislots=4096\r\n" +
      "      number_of_static_slots=512\r\n" +
      "      offset_correction_start=8192\r\n" +
      "      payload_length_static=64\r\n" +
      "      sync_node_max=8\r\n" +
      "      cas_rx_low_max=0\r\n" +
      "      macro_initial_offset_a=2\r\n" +
      "      macro_initial_offset_b=2\r\n" +
      "      timeout=0\r\n" +
      "    </flexraych>\r\n" +
      "  </flexray>\r\n" +
      "  <ethernet>\r\n";
    /// <summary>
    /// Holds seven Ethernet channel entries, numbers 1, 2 and 4 to 8, then closes
    /// &lt;/ethernet&gt;; number 3 is the separate cfgHeaderEthernetFront. The entries carry
    /// different key sets. Channel 1 has only num and alias, channel 2 adds lan_transfer, and
    /// channels 4 to 8 add an ip with a /24 prefix and dhcpc=0. Station and camera fragments place
    /// their addresses inside these /24 ranges; for example, the SOME/IP stations fall in the range
    /// of 'ETH 04'.
    /// </summary>
    private const string cfgHeaderSettingsEthChEnd = "    <ethernetch>\r\n" +
      "      num=1\r\n" +
      "      alias='Internal'\r\n" +
      "    </ethernetch>\r\n" +
      "    <ethernetch>\r\n" +
      "      num=2\r\n" +
      "      alias='openABK'\r\n" +
      "      lan_transfer=0\r\n" +
      "    </ethernetch>\r\n" +
      "    <ethernetch>\r\n" +
      "      num=4\r\n" +
      "      alias='ETH 04'\r\n" +
      "      ip=203.0.113.1/24\r\n" +
      "      dhcpc=0\r\n" +
      "      lan_transfer=0\r\n" +
      "    </ethernetch>\r\n" +
      "    <ethernetch>\r\n" +
      "      num=5\r\n" +
      "      alias='ETH 05'\r\n" +
      "      ip=5.1.1.1/24\r\n" +
      "      dhcpc=0\r\n" +
      "      lan_transfer=0\r\n" +
      "    </ethernetch>\r\n" +
      "    <ethernetch>\r\n" +
      "      num=6\r\n" +
      "      alias='ETH 06'\r\n" +
      "      ip=6.1.1.1/24\r\n" +
      "      dhcpc=0\r\n" +
      "      lan_transfer=0\r\n" +
      "    </ethernetch>\r\n" +
      "    <ethernetch>\r\n" +
      "      num=7\r\n" +
      "      alias='ETH 07'\r\n" +
      "      ip=192.168.1.1/24\r\n" +
      "      dhcpc=0\r\n" +
      "      lan_transfer=0\r\n" +
      "    </ethernetch>\r\n" +
      "    <ethernetch>\r\n" +
      "      num=8\r\n" +
      "      alias='ETH 08'\r\n" +
      "      ip=8.1.1.1/24\r\n" +
      "      dhcpc=0\r\n" +
      "      lan_transfer=0\r\n" +
      "    </ethernetch>\r\n" +
      "  </ethernet>\r\n";
    /// <summary>
    /// Holds CAN channel 1 alone, with the same key set and key order as the entries in
    /// cfgHeaderSettingsCanChLinBegin. Its silent=silent matches channels 2 and 6, while the other
    /// channels use off. The monitoring events, dataset entries and display signal address it as
    /// 'CAN 01' at the head of their four-part paths.
    /// </summary>
    private const string cfgHeaderCan01 = "    <canch>\r\n" +
      "      num=1\r\n" +
      "      alias='CAN 01'\r\n" +
      "      canfd=0\r\n" +
      "      kbaud=500\r\n" +
      "      samplepoint=80\r\n" +
      "      woc=off\r\n" +
      "      wocid=0\r\n" +
      "      wocidmask=0\r\n" +
      "      wocdata=0\r\n" +
      "      wocdatamask=0\r\n" +
      "      silent=silent\r\n" +
      "      timeout=0\r\n" +
      "    </canch>\r\n";
    /// <summary>
    /// Holds LIN channel 1 with the same keys and order as LIN 02 in
    /// cfgHeaderSettingsLinChFlexRayBegin. Dataset signal paths that start with 'LIN 01' refer to
    /// this alias.
    /// </summary>
    private const string cfgHeaderLin01 = "    <linch>\r\n" +
      "      num=1\r\n" +
      "      alias='LIN 01'\r\n" +
      "      timeout=0\r\n" +
      "      wol=off\r\n" +
      "      wolid=0\r\n" +
      "      wolidmask=0\r\n" +
      "      woldata=0\r\n" +
      "      woldatamask=0\r\n" +
      "    </linch>\r\n";
    /// <summary>
    /// Holds FlexRay channel 1 with the same fixed key order as the three entries in
    /// cfgHeaderSettingsFlexRayChEthBegin, but with its own values. For example, max_drift and
    /// rate_correction_out are both 601 here, where channels 2 and 4 have 32 and 2. Any key added
    /// to the FlexRay entry layout has to go in at the same position here too.
    /// </summary>
    private const string cfgHeaderFlexRay01 = "    <flexraych>\r\n" +
      "      num=1\r\n" +
      "      alias='FlexRay 01'\r\n" +
      "      wofr=off\r\n" +
      "      ccha=1\r\n" +
      "      cchb=0\r\n" +
      "      mtsa=0\r\n" +
      "      mtsb=0\r\n" +
      "      transmit_startup_frame_in_key_slot=0\r\n" +
      "      transmit_sync_frame_in_key_slot=0\r\n" +
      "      wakeup_channel=0\r\n" +
      "      decoding_correction=48\r\n" +
      "      extern_offset_control=0\r\n" +
      "      extern_rate_control=0\r\n" +
      "      sample_point_position=0\r\n" +
      "      baudrate_prescaler=0\r\n" +
      "      cluster_drift_damping=2\r\n" +
      "      max_drift=601\r\n" +
      "      extern_offset_correction=0\r\n" +
      "      extern_rate_correction=0\r\n" +
      "      latest_tx=249\r\n" +
      "      micro_per_cycle=200000\r\n" +
      "      offset_correction_out=127\r\n" +
      "      rate_correction_out=601\r\n" +
      "      delay_compensation_a=1\r\n" +
      "      delay_compensation_b=1\r\n" +
      "      wakeup_pattern=33\r\n" +
      "      allow_halt_due_to_clock=1\r\n" +
      "      accepted_startup_range=220\r\n" +
      "      micro_initial_offset_a=31\r\n" +
      "      micro_initial_offset_b=31\r\n" +
      "      single_slot_enabled=0\r\n" +
      "      listen_timeout=401202\r\n" +
      "      allow_passive_to_active=0\r\n" +
      "      cold_start_attempts=8\r\n" +
      "      action_point_offset=2\r\n" +
      "      dynamic_slot_idle_phase=1\r\n" +
      "      minislot=7\r\n" +
      "      minislot_action_point_offset=2\r\n" +
      "      n_i_t=229\r\n" +
      "      static_slot=40\r\n" +
      "      t_s_s_transmitter=9\r\n" +
      "      wakeup_symbol_rx_idle=59\r\n" +
      "      wakeup_symbol_rx_low=55\r\n" +
      "      wakeup_symbol_rx_window=301\r\n" +
      "      wakeup_symbol_tx_idle=180\r\n" +
      "      wakeup_symbol_tx_low=60\r\n" +
      "      listen_noise=2\r\n" +
      "      macro_per_cycle=5000\r\n" +
      "      max_without_clock_correction_fatal=2\r\n" +
      "      max_without_clock_correction_passive=2\r\n" +
      "      network_management_vector_length=0\r\n" +
      "      number_of_minislots=293\r\n" +
      "      number_of_static_slots=68\r\n" +
      "      offset_correction_start=4773\r\n" +
      "      payload_length_static=12\r\n" +
      "      sync_node_max=15\r\n" +
      "      cas_rx_low_max=87\r\n" +
      "      macro_initial_offset_a=4\r\n" +
      "      macro_initial_offset_b=4\r\n" +
      "      timeout=0\r\n" +
      "    </flexraych>\r\n";
    /// <summary>
    /// Holds Ethernet channel 3, aliased 'Front', with ip, dhcpc and lan_transfer like channels 4
    /// to 8. Its /24 range is the one used by the XCP-on-Ethernet transport and the DLT-Station 1
    /// transport.
    /// </summary>
    private const string cfgHeaderEthernetFront = "    <ethernetch>\r\n" +
      "      num=3\r\n" +
      "      alias='Front'\r\n" +
      "      ip=192.168.0.1/24\r\n" +
      "      dhcpc=0\r\n" +
      "      lan_transfer=0\r\n" +
      "    </ethernetch>\r\n";
    /// <summary>
    /// Describes video interface 1 by a network and a netmask, not by an ip with a prefix as the
    /// Ethernet entries do. The videobox camera signals with num=1 point at this entry through that
    /// number.
    /// </summary>
    private const string cfgHeaderVideobox1 = "    <videobox>\r\n" +
      "      num=1\r\n" +
      "      alias='Video Interface 01'\r\n" +
      "      network=1.1.1.0\r\n" +
      "      netmask=255.255.255.0\r\n" +
      "    </videobox>\r\n";
    /// <summary>
    /// Same layout as cfgHeaderVideobox1, for interface 2 on a different network. Camera signals
    /// with num=2 refer to it, including 'Video signal 11' and 'Video signal 12', which the second
    /// MDF timelog records.
    /// </summary>
    private const string cfgHeaderVideobox2 = "    <videobox>\r\n" +
      "      num=2\r\n" +
      "      alias='Video Interface 02'\r\n" +
      "      network=2.2.2.0\r\n" +
      "      netmask=255.255.255.0\r\n" +
      "    </videobox>\r\n";
    /// <summary>
    /// Audio device on CAN channel 10 (chnum=10), with one button mapped to the trigger name 'Red
    /// Button 02'. That name must match the top-level trigger in cfgEventsAudioVocan and the
    /// dataset trigger entry that records it.
    /// </summary>
    private const string cfgHeaderAudioVocan = "    <vocan>\r\n" +
      "      name='G.i.N. VoCAN'\r\n" +
      "      chnum=10\r\n" +
      "      button1_trigger='Red Button 02'\r\n" +
      "    </vocan>\r\n";
    /// <summary>
    /// Second audio device, on chnum=9, the channel set to canfd=1. It has two buttons whose
    /// trigger names are defined in cfgEventsAudioCasm. Its name value is repeated verbatim as the
    /// audiodevice of cfgDataset1Wav, so the two must change together.
    /// </summary>
    private const string cfgHeaderAudioCasm = "    <casm2t3l>\r\n" +
      "      name='G.i.N. CASM2T3L'\r\n" +
      "      chnum=9\r\n" +
      "      button1_trigger='Red Button 01'\r\n" +
      "      button2_trigger='Microphone Button 01'\r\n" +
      "    </casm2t3l>\r\n";
    /// <summary>
    /// Top-level &lt;ups&gt; block at two-space indent, directly inside &lt;settings&gt;. Both
    /// thresholds are zero and shutdown_condition_disable_time is -1, so whatever produces this
    /// block has to write a negative value in that key.
    /// </summary>
    private const string cfgHeaderUps = "  <ups>\r\n" +
      "    charge_threshold=0\r\n" +
      "    time_threshold=0\r\n" +
      "    shutdown_condition_disable_time=-1\r\n" +
      "  </ups>\r\n";
    /// <summary>
    /// The six-space indent places this &lt;wakeoncall&gt; block two levels below &lt;settings&gt;,
    /// so it belongs inside another block rather than directly in the settings. It carries a single
    /// number key.
    /// </summary>
    private const string cfgHeaderPppCall1 = "      <wakeoncall>\r\n" +
      "        number=1234\r\n" +
      "      </wakeoncall>\r\n";
    /// <summary>
    /// Sibling of cfgHeaderPppCall1 at the same six-space depth, holding a single passphrase key.
    /// Its value is unquoted, unlike many text values in these fragments.
    /// </summary>
    private const string cfgHeaderPppText1 = "      <wakeontext>\r\n" +
      "        passphrase=asdf\r\n" +
      "      </wakeontext>\r\n";
    /// <summary>
    /// Writes an empty &lt;messaging&gt; block, with both tags present, and then closes the
    /// &lt;settings&gt; opened by cfgHeaderSettingsCanBegin. It therefore has to come last among
    /// the settings pieces.
    /// </summary>
    private const string cfgHeader2 = "  <messaging>\r\n" +
      "  </messaging>\r\n" +
      "</settings>\r\n";
    /// <summary>
    /// One signal-engine station for XCP over Ethernet, at six-space indent.
    /// supported_optional_command is repeated once per value, so a key may occur many times, and
    /// its entries keep the listed, unsorted order. The nested blocks define names that
    /// cfgSignalsXcpEth quotes: daqlist '100_ms_task', whose eventchnum=2 matches event num=2, and
    /// the two scale/offset methods 'Standard_107Crational' and 'Standard_107Clinear'. The
    /// transport address lies in the 'Front' channel's /24 range.
    /// </summary>
    private const string cfgSettingsSignalenginesXcpEth = "      <station>\r\n" +
      "        name='A2L XCP Ethernet'\r\n" +
      "        use_settings_from_station=0\r\n" +
      "        daqlistsstartsync=1\r\n" +
      "        daq_config_type=dynamic\r\n" +
      "        identification_field_type=absolute\r\n" +
      "        supported_optional_command=0xf9\r\n" +
      "        supported_optional_command=0xf6\r\n" +
      "        supported_optional_command=0xf5\r\n" +
      "        supported_optional_command=0xf3\r\n" +
      "        supported_optional_command=0xf2\r\n" +
      "        supported_optional_command=0xe3\r\n" +
      "        supported_optional_command=0xe2\r\n" +
      "        supported_optional_command=0xe1\r\n" +
      "        supported_optional_command=0xe0\r\n" +
      "        supported_optional_command=0xde\r\n" +
      "        supported_optional_command=0xdd\r\n" +
      "        supported_optional_command=0xdc\r\n" +
      "        supported_optional_command=0xf8\r\n" +
      "        supported_optional_command=0xf7\r\n" +
      "        supported_optional_command=0xfb\r\n" +
      "        supported_optional_command=0xd8\r\n" +
      "        supported_optional_command=0xda\r\n" +
      "        supported_optional_command=0xd9\r\n" +
      "        supported_optional_command=0xfa\r\n" +
      "        supported_optional_command=0xf4\r\n" +
      "        supported_optional_command=0xdf\r\n" +
      "        timestamp_supported=1\r\n" +
      "        timestamp_fixed=1\r\n" +
      "        timestamp_size=dword\r\n" +
      "        timestamp_resolution=1ms\r\n" +
      "        timestamp_ticks=1\r\n" +
      "        store_daq_supported=0\r\n" +
      "        resume_supported=0\r\n" +
      "        optimisation_type=om_default\r\n" +
      "        address_extension=free\r\n" +
      "        overload_indication=event_packet\r\n" +
      "        prescaler_supported=0\r\n" +
      "        pid_off_supported=0\r\n" +
      "        min_daq=0\r\n" +
      "        max_daq=7\r\n" +
      "        max_odt_entry_size_daq=4\r\n" +
      "        granularity_odt_entry_size_daq=1\r\n" +
      "        timeout_t1=2000\r\n" +
      "        timeout_t2=0\r\n" +
      "        timeout_t3=0\r\n" +
      "        timeout_t4=0\r\n" +
      "        timeout_t5=0\r\n" +
      "        timeout_t6=0\r\n" +
      "        timeout_t7=5\r\n" +
      "        second_master_detection_master_com=1\r\n" +
      "        second_master_detection_daq_running=0\r\n" +
      "        <daqlist>\r\n" +
      "          name='100_ms_task'\r\n" +
      "          daqlistnum=2\r\n" +
      "          eventchnum=2\r\n" +
      "          eventchprescaler=1\r\n" +
      "          first_pid=40\r\n" +
      "          max_odt=20\r\n" +
      "          max_odt_entries=7\r\n" +
      "          fixed_event=2\r\n" +
      "          priority=96\r\n" +
      "          predefined=0\r\n" +
      "          daq_packed_mode_supported=0\r\n" +
      "          expected_updaterate=10\r\n" +
      "        </daqlist>\r\n" +
      "        <event>\r\n" +
      "          num=2\r\n" +
      "          name='100_ms_task'\r\n" +
      "          period=100000\r\n" +
      "        </event>\r\n" +
      "        <transportlayer>\r\n" +
      "          type=udp_ip\r\n" +
      "          ip=192.168.0.2\r\n" +
      "          port=11000\r\n" +
      "        </transportlayer>\r\n" +
      "        <versioncheck>\r\n" +
      "          mode=epk\r\n" +
      "          onerror=disconnect\r\n" +
      "          epk_mta=5242946\r\n" +
      "          version='CALVETIX V2'\r\n" +
      "        </versioncheck>\r\n" +
      "        <compumethods>\r\n" +
      "          <scaleoffset>\r\n" +
      "            name='Standard_107Crational'\r\n" +
      "            scale=0.5\r\n" +
      "            offset=-20\r\n" +
      "          </scaleoffset>\r\n" +
      "          <scaleoffset>\r\n" +
      "            name='Standard_107Clinear'\r\n" +
      "            scale=0.5\r\n" +
      "            offset=-20\r\n" +
      "          </scaleoffset>\r\n" +
      "        </compumethods>\r\n" +
      "      </station>\r\n";
    /// <summary>
    /// SOME/IP station on Ethernet channel 4. Its name joins the channel alias, the engine name,
    /// the ip with dots replaced by underscores, and UDP followed by the port. Changing ip or port
    /// without rebuilding the name breaks the match with the station key in cfgSignalsSomeIp1. The
    /// source value is JSON with escaped double quotes, held inside single quotes.
    /// </summary>
    private const string cfgSettingsSignalenginesSomeIp1 = "      <station>\r\n" +
      "        name='ETH 04_Fibex SomeIp 1_203_0_113_117_UDP30501'\r\n" +
      "        source='{\"filename\":\"IPEmotionDemo_Fibex_SOME_IP.xml\",\"filetype\":\"xml/fbx\"}'\r\n" +
      "        ethernetch=4\r\n" +
      "        ip=203.0.113.117\r\n" +
      "        port=30501\r\n" +
      "      </station>\r\n";
    /// <summary>
    /// Two stations from the same description file, on channel 4 and port 30501. They differ only
    /// in ip and in the name built from it. cfgSignalsSomeIp2 quotes the name of the second
    /// station.
    /// </summary>
    private const string cfgSettingsSignalenginesSomeIp2 = "      <station>\r\n" +
      "        name='ETH 04_Fibex SomeIp 2_203_0_113_118_UDP30501'\r\n" +
      "        source='{\"filename\":\"IPEmotionDemo_Fibex_SOME_IP.xml\",\"filetype\":\"xml/fbx\"}'\r\n" +
      "        ethernetch=4\r\n" +
      "        ip=203.0.113.118\r\n" +
      "        port=30501\r\n" +
      "      </station>\r\n" +
      "      <station>\r\n" +
      "        name='ETH 04_Fibex SomeIp 2_203_0_113_119_UDP30501'\r\n" +
      "        source='{\"filename\":\"IPEmotionDemo_Fibex_SOME_IP.xml\",\"filetype\":\"xml/fbx\"}'\r\n" +
      "        ethernetch=4\r\n" +
      "        ip=203.0.113.119\r\n" +
      "        port=30501\r\n" +
      "      </station>\r\n";
    /// <summary>
    /// DLT station whose TCP transport targets an address in the 'Front' /24 range; ecuid is a
    /// quoted four-character id. Its name 'DLT-Station 1' is the first of the two station keys in
    /// cfgDataset1Dlt1.
    /// </summary>
    private const string cfgSettingsSignalenginesDltFront = "      <station>\r\n" +
      "        name='DLT-Station 1'\r\n" +
      "        loglevel=debug\r\n" +
      "        tracestatus=0\r\n" +
      "        ecuid='ECUX'\r\n" +
      "        <transportlayer>\r\n" +
      "          type=tcp_ip\r\n" +
      "          ip=192.168.0.3\r\n" +
      "          port=3490\r\n" +
      "        </transportlayer>\r\n" +
      "      </station>\r\n";
    /// <summary>
    /// Same layout as cfgSettingsSignalenginesDltFront, with a transport address in the 'ETH 05'
    /// /24 range. Both stations use port 3490 and the same ecuid, so only name and ip tell them
    /// apart.
    /// </summary>
    private const string cfgSettingsSignalenginesDltEth5 = "      <station>\r\n" +
      "        name='DLT-Station 2'\r\n" +
      "        loglevel=debug\r\n" +
      "        tracestatus=0\r\n" +
      "        ecuid='ECUX'\r\n" +
      "        <transportlayer>\r\n" +
      "          type=tcp_ip\r\n" +
      "          ip=5.1.1.3\r\n" +
      "          port=3490\r\n" +
      "        </transportlayer>\r\n" +
      "      </station>\r\n";
    /// <summary>
    /// Top-level data-transfer block. default=ppp names a target, and the time event uses
    /// target=default, while the system event names usb directly. The block defines both a
    /// &lt;ppp&gt; and a &lt;usb&gt; sub-block, one for each target name used. The three md5sum
    /// keys carry the same values in both sub-blocks. The peer block holds its connection values
    /// unquoted.
    /// </summary>
    private const string cfgDataTransfer = "  <datatransfer>\r\n" +
      "    default=ppp\r\n" +
      "    <transferevents>\r\n" +
      "      <timeevent>\r\n" +
      "        type=hourly\r\n" +
      "        minute=0\r\n" +
      "        hour=0\r\n" +
      "        day=1\r\n" +
      "        month=1\r\n" +
      "        target=default\r\n" +
      "        override=0\r\n" +
      "        nonendless_datasets=all\r\n" +
      "        endless_datasets=none\r\n" +
      "        priority=0\r\n" +
      "        nodialog=0\r\n" +
      "      </timeevent>\r\n" +
      "      <systemevent>\r\n" +
      "        type=recordingstart\r\n" +
      "        target=usb\r\n" +
      "        override=0\r\n" +
      "        nonendless_datasets=all\r\n" +
      "        endless_datasets=none\r\n" +
      "        priority=0\r\n" +
      "        nodialog=0\r\n" +
      "      </systemevent>\r\n" +
      "    </transferevents>\r\n" +
      "    <ppp>\r\n" +
      "      persistent=1\r\n" +
      "      max_occurrence=once_an_hour\r\n" +
      "      max_occurrence_interval=0\r\n" +
      "      max_datatransfer=unlimited\r\n" +
      "      max_datatransfer_interval=0\r\n" +
      "      md5sum_recheckiterations=2\r\n" +
      "      md5sum_recheckdelay=2000\r\n" +
      "      md5sum_maxfailedchecks=5\r\n" +
      "      <peer>\r\n" +
      "        provider=testprovider\r\n" +
      "        apn=apn\r\n" +
      "        user=user\r\n" +
      "        pw=pw\r\n" +
      "      </peer>\r\n" +
      "    </ppp>\r\n" +
      "    <usb>\r\n" +
      "      datadir=/\r\n" +
      "      cfgdir=/\r\n" +
      "      max_occurrence=unlimited\r\n" +
      "      max_occurrence_interval=0\r\n" +
      "      max_datatransfer=unlimited\r\n" +
      "      max_datatransfer_interval=0\r\n" +
      "      md5sum_recheckiterations=2\r\n" +
      "      md5sum_recheckdelay=2000\r\n" +
      "      md5sum_maxfailedchecks=5\r\n" +
      "    </usb>\r\n" +
      "  </datatransfer>\r\n";
    /// <summary>
    /// Top-level include entry naming a file and the directory path it lives in; the path keeps a
    /// trailing slash. The flags copy_to_dataset=1, local=0 and optional=0 are all written,
    /// including the zero ones.
    /// </summary>
    private const string cfgInclude1 = "  <include>\r\n" +
      "    name=file.cfginclude\r\n" +
      "    path=path/to/\r\n" +
      "    copy_to_dataset=1\r\n" +
      "    local=0\r\n" +
      "    optional=0\r\n" +
      "  </include>\r\n";
    /// <summary>
    /// Unlike cfgInclude1, this entry has no name key and gives only a directory path. It carries
    /// the same three flags.
    /// </summary>
    private const string cfgInclude2 = "  <include>\r\n" +
      "    path=path/to/dir/\r\n" +
      "    copy_to_dataset=1\r\n" +
      "    local=0\r\n" +
      "    optional=0\r\n" +
      "  </include>\r\n";
    /// <summary>
    /// Two lookup tables whose names, 'Formula 03_calctable_0' and 'Formula 03_calctable_1', are
    /// exactly the strings passed to calctable in cfgSignalsFormula3. The first table maps 0, 1, 2
    /// and 3 each to itself. The second lists x values 0.001, 1.5, 20 and 3.1415 in that order, so
    /// the points keep entry order rather than ascending x. Decimals such as 1.999999 are written
    /// in full.
    /// </summary>
    private const string cfgCalcdefinesTablesF3 = "  <calctable>\r\n" +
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
      "  </calctable>\r\n";
    /// <summary>
    /// Tables for cfgSignalsFormula4, with negative x and y values and again unsorted x, such as
    /// -0.1 before -1.2 and 2000 before 3. Each table has four points and the same interpolate=1
    /// and extrapolate=0 flags as the Formula 03 tables.
    /// </summary>
    private const string cfgCalcdefinesTablesF4 = "  <calctable>\r\n" +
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
      "  </calctable>\r\n";
    /// <summary>
    /// Internal UPS signal in namespace 'INTERNAL'. Dataset paths address it as
    /// 'INTERNAL'::'Capacitator voltage', that is namespace then name. The name here must therefore
    /// match the dataset entry character for character.
    /// </summary>
    private const string cfgSignalsUps1 = "  <internal>\r\n" +
      "    name='Capacitator voltage'\r\n" +
      "    namespace='INTERNAL'\r\n" +
      "    desc='Capacitator voltage of the UPS'\r\n" +
      "    type=ups\r\n" +
      "    subtype=cap_voltage\r\n" +
      "    persistence=none\r\n" +
      "    decimal_places=2\r\n" +
      "    <scaleoffset>\r\n" +
      "      name='scaleoffset_0'\r\n" +
      "      scale=1\r\n" +
      "      offset=0\r\n" +
      "    </scaleoffset>\r\n" +
      "  </internal>\r\n";
    /// <summary>
    /// Second UPS signal, with the same layout as cfgSignalsUps1; it differs in name, desc and
    /// subtype.
    /// </summary>
    private const string cfgSignalsUps2 = "  <internal>\r\n" +
      "    name='Remaining runtime'\r\n" +
      "    namespace='INTERNAL'\r\n" +
      "    desc='Remaining runtime if powered by UPS'\r\n" +
      "    type=ups\r\n" +
      "    subtype=remaining_time\r\n" +
      "    persistence=none\r\n" +
      "    decimal_places=2\r\n" +
      "    <scaleoffset>\r\n" +
      "      name='scaleoffset_0'\r\n" +
      "      scale=1\r\n" +
      "      offset=0\r\n" +
      "    </scaleoffset>\r\n" +
      "  </internal>\r\n";
    /// <summary>
    /// CCP signal read from station 'A2L CCP' through the daqlist named in its daqlist key. It has
    /// num_bytes=1 and a bitmask with all 64 bits set, so the mask keeps every bit of the single
    /// byte. The source key is JSON inside single quotes naming the ecu, the file and the signal.
    /// Datasets refer to it as 'A2L CCP'::'Voltage_1'.
    /// </summary>
    private const string cfgSignalsCcp = "  <ccp>\r\n" +
      "    name='Voltage_1'\r\n" +
      "    namespace='A2L CCP'\r\n" +
      "    desc='Test voltage 1'\r\n" +
      "    unit='V'\r\n" +
      "    source='{\"ecu\":\"A2L CCP\",\"filename\":\"IPEmotionDemo XCP_V1.4.a2l\",\"filetype\":\"a2l\",\"signal\":\"Voltage_1\"}'\r\n" +
      "    station='A2L CCP'\r\n" +
      "    daqlist='100 ms sync event channel'\r\n" +
      "    compumethod='Standard_1V'\r\n" +
      "    mta_ext=0\r\n" +
      "    mta=0x5b884a\r\n" +
      "    num_bytes=1\r\n" +
      "    byteorder=motorola\r\n" +
      "    signed=unsigned\r\n" +
      "    bitmask=0xffffffffffffffff\r\n" +
      "    shift_type=default\r\n" +
      "    timeout=0\r\n" +
      "    persistence=none\r\n" +
      "    decimal_places=4\r\n" +
      "  </ccp>\r\n";
    /// <summary>
    /// Same layout as cfgSignalsCcp, but for the XCP-on-CAN station, using daqlist '100_ms_task'.
    /// Datasets refer to it as 'A2L XCP CAN'::'Voltage_2'.
    /// </summary>
    private const string cfgSignalsXcpCan = "  <xcp>\r\n" +
      "    name='Voltage_2'\r\n" +
      "    namespace='A2L XCP CAN'\r\n" +
      "    desc='Test voltage 2'\r\n" +
      "    unit='V'\r\n" +
      "    source='{\"ecu\":\"A2L XCP CAN\",\"filename\":\"IPEmotionDemo XCP_V1.3.a2l\",\"filetype\":\"a2l\",\"signal\":\"Voltage_2\"}'\r\n" +
      "    station='A2L XCP CAN'\r\n" +
      "    daqlist='100_ms_task'\r\n" +
      "    compumethod='Standard_1V'\r\n" +
      "    mta_ext=0\r\n" +
      "    mta=0x5b885a\r\n" +
      "    num_bytes=1\r\n" +
      "    byteorder=motorola\r\n" +
      "    signed=unsigned\r\n" +
      "    bitmask=0xffffffffffffffff\r\n" +
      "    shift_type=default\r\n" +
      "    timeout=0\r\n" +
      "    persistence=none\r\n" +
      "    decimal_places=4\r\n" +
      "  </xcp>\r\n";
    /// <summary>
    /// Signal requested by sid and a four-byte pid from station 'A2L KWP', taken from 2 signed
    /// bytes at byteoffset 0. The scale equals 10/32768, so multiplying the signed 16-bit raw range
    /// of -32768 to 32767 by it spans -10 up to just under 10. Unlike the CCP and XCP signals, it
    /// carries its own &lt;scaleoffset&gt; instead of naming a compumethod.
    /// </summary>
    private const string cfgSignalsKwp = "  <obd>\r\n" +
      "    name='Voltage_3'\r\n" +
      "    namespace='A2L KWP'\r\n" +
      "    type=custom\r\n" +
      "    desc='Test voltage 3'\r\n" +
      "    unit='V'\r\n" +
      "    station='A2L KWP'\r\n" +
      "    updaterate=1\r\n" +
      "    sid=0x23\r\n" +
      "    pid=0x5b9a4c02\r\n" +
      "    signed=signed\r\n" +
      "    byteoffset=0\r\n" +
      "    bytelength=2\r\n" +
      "    byteorder=motorola\r\n" +
      "    datatype=double\r\n" +
      "    timeout=0\r\n" +
      "    persistence=none\r\n" +
      "    decimal_places=2\r\n" +
      "    <scaleoffset>\r\n" +
      "      name='Standard_10V'\r\n" +
      "      scale=0.00030517578125\r\n" +
      "      offset=0\r\n" +
      "    </scaleoffset>\r\n" +
      "  </obd>\r\n";
    /// <summary>
    /// Two UDS signals read from the same identifier, 0x201, which is 2×256+1 = 513 in decimal.
    /// That 513 is the second part of their namespace 'pdx UDS'::'513'. Front_left takes bytes 0–1
    /// and Front_right bytes 2–3 (byteoffset 0 and 2, bytelength 2 each), so the two fields sit
    /// side by side without overlap. Front_right is also quoted as a dynamic_value in
    /// cfgEventsMonitoringRange2.
    /// </summary>
    private const string cfgSignalsUds = "  <uds>\r\n" +
      "    name='Front_left'\r\n" +
      "    namespace='pdx UDS'::'513'\r\n" +
      "    unit='°C'\r\n" +
      "    datatype=double\r\n" +
      "    station='pdx UDS'\r\n" +
      "    request_mode=individual\r\n" +
      "    identifier=0x201\r\n" +
      "    updaterate=1\r\n" +
      "    signed=unsigned\r\n" +
      "    byteoffset=0\r\n" +
      "    bytelength=2\r\n" +
      "    byteorder=intel\r\n" +
      "    timeout=0\r\n" +
      "    persistence=none\r\n" +
      "    decimal_places=3\r\n" +
      "    <scaleoffset>\r\n" +
      "      name='scaleoffset_0'\r\n" +
      "      scale=0.00381679389312977\r\n" +
      "      offset=-50\r\n" +
      "    </scaleoffset>\r\n" +
      "  </uds>\r\n" +
      "  <uds>\r\n" +
      "    name='Front_right'\r\n" +
      "    namespace='pdx UDS'::'513'\r\n" +
      "    unit='°C'\r\n" +
      "    datatype=double\r\n" +
      "    station='pdx UDS'\r\n" +
      "    request_mode=individual\r\n" +
      "    identifier=0x201\r\n" +
      "    updaterate=1\r\n" +
      "    signed=unsigned\r\n" +
      "    byteoffset=2\r\n" +
      "    bytelength=2\r\n" +
      "    byteorder=intel\r\n" +
      "    timeout=0\r\n" +
      "    persistence=none\r\n" +
      "    decimal_places=3\r\n" +
      "    <scaleoffset>\r\n" +
      "      name='scaleoffset_0'\r\n" +
      "      scale=0.00381679389312977\r\n" +
      "      offset=-50\r\n" +
      "    </scaleoffset>\r\n" +
      "  </uds>\r\n";
    /// <summary>
    /// Two J1939 signals from PGN 65271, sent by ecuid 254 on CAN 08. The namespace 'CAN
    /// 08'::'254'::'VEP1' repeats the channel alias, the ecuid and the message name from source.
    /// The bit ranges are 0 to 7 and 8 to 15 (bitoffset 0 and 8, bitlength 8), so the pair fills
    /// the first two bytes. Their scale/offset blocks differ only in offset: -125 for the first and
    /// 0 for the second. Station 'DBC J1939' is also named by cfgDataset1J1939Log1.
    /// </summary>
    private const string cfgSignalsJ1939 = "  <j1939>\r\n" +
      "    name='NetBatteryCurrent'\r\n" +
      "    namespace='CAN 08'::'254'::'VEP1'\r\n" +
      "    desc='Net flow of electrical current into/out of the battery or batteries.'\r\n" +
      "    subtype=pgn\r\n" +
      "    ecuid=254\r\n" +
      "    pgn=65271\r\n" +
      "    unit='A'\r\n" +
      "    source='{\"ecu\":\"\",\"filename\":\"IPEmotionDemo_J1939.dbc\",\"filetype\":\"dbc\",\"message\":\"VEP1\",\"signal\":\"NetBatteryCurrent\"}'\r\n" +
      "    timeout=0\r\n" +
      "    persistence=none\r\n" +
      "    station='DBC J1939'\r\n" +
      "    bitoffset=0\r\n" +
      "    bitlength=8\r\n" +
      "    byteorder=intel\r\n" +
      "    signed=unsigned\r\n" +
      "    expected_updaterate=1\r\n" +
      "    decimal_places=0\r\n" +
      "    <scaleoffset>\r\n" +
      "      name='scaleoffset_0'\r\n" +
      "      scale=1\r\n" +
      "      offset=-125\r\n" +
      "    </scaleoffset>\r\n" +
      "  </j1939>\r\n" +
      "  <j1939>\r\n" +
      "    name='AlternatorCurrent'\r\n" +
      "    namespace='CAN 08'::'254'::'VEP1'\r\n" +
      "    desc='Net flow of electrical current into/out of the battery or batteries.'\r\n" +
      "    subtype=pgn\r\n" +
      "    ecuid=254\r\n" +
      "    pgn=65271\r\n" +
      "    unit='A'\r\n" +
      "    source='{\"ecu\":\"\",\"filename\":\"IPEmotionDemo_J1939.dbc\",\"filetype\":\"dbc\",\"message\":\"VEP1\",\"signal\":\"AlternatorCurrent\"}'\r\n" +
      "    timeout=0\r\n" +
      "    persistence=none\r\n" +
      "    station='DBC J1939'\r\n" +
      "    bitoffset=8\r\n" +
      "    bitlength=8\r\n" +
      "    byteorder=intel\r\n" +
      "    signed=unsigned\r\n" +
      "    expected_updaterate=1\r\n" +
      "    decimal_places=0\r\n" +
      "    <scaleoffset>\r\n" +
      "      name='scaleoffset_0'\r\n" +
      "      scale=1\r\n" +
      "      offset=0\r\n" +
      "    </scaleoffset>\r\n" +
      "  </j1939>\r\n";
    /// <summary>
    /// Bus statistic for CAN 08. The namespace 'CAN 08'::'STATISTIC', bustype=can and chnum=8 all
    /// have to name the same channel in the header fragments.
    /// </summary>
    private const string cfgSignalsBusStatisticCan1 = "  <internal>\r\n" +
      "    name='CAN 08 Busload'\r\n" +
      "    namespace='CAN 08'::'STATISTIC'\r\n" +
      "    desc='Sends the busload'\r\n" +
      "    type=busstatistic\r\n" +
      "    subtype=load\r\n" +
      "    bustype=can\r\n" +
      "    chnum=8\r\n" +
      "    persistence=none\r\n" +
      "    decimal_places=2\r\n" +
      "    <scaleoffset>\r\n" +
      "      name='scaleoffset_0'\r\n" +
      "      scale=1\r\n" +
      "      offset=0\r\n" +
      "    </scaleoffset>\r\n" +
      "  </internal>\r\n";
    /// <summary>
    /// Same channel as cfgSignalsBusStatisticCan1, with subtype=abs_error; the two differ only in
    /// name, desc and subtype.
    /// </summary>
    private const string cfgSignalsBusStatisticCan2 = "  <internal>\r\n" +
      "    name='CAN 08 Number of error frames'\r\n" +
      "    namespace='CAN 08'::'STATISTIC'\r\n" +
      "    desc='Sends the number of error frames'\r\n" +
      "    type=busstatistic\r\n" +
      "    subtype=abs_error\r\n" +
      "    bustype=can\r\n" +
      "    chnum=8\r\n" +
      "    persistence=none\r\n" +
      "    decimal_places=2\r\n" +
      "    <scaleoffset>\r\n" +
      "      name='scaleoffset_0'\r\n" +
      "      scale=1\r\n" +
      "      offset=0\r\n" +
      "    </scaleoffset>\r\n" +
      "  </internal>\r\n";
    /// <summary>
    /// Statistic on CAN 09, the one channel set to canfd=1 in the header, with
    /// subtype=abs_normal_std. bustype stays can for that channel as well.
    /// </summary>
    private const string cfgSignalsBusStatisticCanFd1 = "  <internal>\r\n" +
      "    name='CAN 09 Number of messages with standard ID'\r\n" +
      "    namespace='CAN 09'::'STATISTIC'\r\n" +
      "    desc='Sends the number of messages with standard ID'\r\n" +
      "    type=busstatistic\r\n" +
      "    subtype=abs_normal_std\r\n" +
      "    bustype=can\r\n" +
      "    chnum=9\r\n" +
      "    persistence=none\r\n" +
      "    decimal_places=2\r\n" +
      "    <scaleoffset>\r\n" +
      "      name='scaleoffset_0'\r\n" +
      "      scale=1\r\n" +
      "      offset=0\r\n" +
      "    </scaleoffset>\r\n" +
      "  </internal>\r\n";
    /// <summary>
    /// Counterpart of cfgSignalsBusStatisticCanFd1 on the same channel, with
    /// subtype=abs_normal_ext.
    /// </summary>
    private const string cfgSignalsBusStatisticCanFd2 = "  <internal>\r\n" +
      "    name='CAN 09 Number of messages with extended ID'\r\n" +
      "    namespace='CAN 09'::'STATISTIC'\r\n" +
      "    desc='Sends the number of messages with extended ID'\r\n" +
      "    type=busstatistic\r\n" +
      "    subtype=abs_normal_ext\r\n" +
      "    bustype=can\r\n" +
      "    chnum=9\r\n" +
      "    persistence=none\r\n" +
      "    decimal_places=2\r\n" +
      "    <scaleoffset>\r\n" +
      "      name='scaleoffset_0'\r\n" +
      "      scale=1\r\n" +
      "      offset=0\r\n" +
      "    </scaleoffset>\r\n" +
      "  </internal>\r\n";
    /// <summary>
    /// LIN statistic with bustype=lin and chnum=2, matching the 'LIN 02' entry in
    /// cfgHeaderSettingsLinChFlexRayBegin.
    /// </summary>
    private const string cfgSignalsBusStatisticLin1 = "  <internal>\r\n" +
      "    name='LIN 02 Number of messages'\r\n" +
      "    namespace='LIN 02'::'STATISTIC'\r\n" +
      "    desc='Sends the number of messages'\r\n" +
      "    type=busstatistic\r\n" +
      "    subtype=abs_msg\r\n" +
      "    bustype=lin\r\n" +
      "    chnum=2\r\n" +
      "    persistence=none\r\n" +
      "    decimal_places=2\r\n" +
      "    <scaleoffset>\r\n" +
      "      name='scaleoffset_0'\r\n" +
      "      scale=1\r\n" +
      "      offset=0\r\n" +
      "    </scaleoffset>\r\n" +
      "  </internal>\r\n";
    /// <summary>
    /// Same LIN 02 channel as cfgSignalsBusStatisticLin1, with subtype=rate_msg; the FlexRay and
    /// Ethernet statistics use that subtype too.
    /// </summary>
    private const string cfgSignalsBusStatisticLin2 = "  <internal>\r\n" +
      "    name='LIN 02 Message rate total'\r\n" +
      "    namespace='LIN 02'::'STATISTIC'\r\n" +
      "    desc='Sends the message rate'\r\n" +
      "    type=busstatistic\r\n" +
      "    subtype=rate_msg\r\n" +
      "    bustype=lin\r\n" +
      "    chnum=2\r\n" +
      "    persistence=none\r\n" +
      "    decimal_places=2\r\n" +
      "    <scaleoffset>\r\n" +
      "      name='scaleoffset_0'\r\n" +
      "      scale=1\r\n" +
      "      offset=0\r\n" +
      "    </scaleoffset>\r\n" +
      "  </internal>\r\n";
    /// <summary>
    /// Two XCP signals from station 'A2L XCP FlexRay' in daqlist '100_ms_task'. The second has no
    /// unit key, which shows optional keys are left out rather than written empty. Here
    /// bitmask=0xff covers exactly the one byte given by num_bytes=1. U_Batt is quoted by two
    /// dataset signal groups as 'A2L XCP FlexRay'::'U_Batt'.
    /// </summary>
    private const string cfgSignalsXcpFlexRay = "  <xcp>\r\n" +
      "    name='U_Batt'\r\n" +
      "    namespace='A2L XCP FlexRay'\r\n" +
      "    desc='Battery voltage'\r\n" +
      "    unit='V'\r\n" +
      "    source='{\"ecu\":\"A2L XCP FlexRay\",\"filename\":\"IPEmotionDemo XCP_V1.4.a2l\",\"filetype\":\"a2l\",\"signal\":\"U_Batt\"}'\r\n" +
      "    station='A2L XCP FlexRay'\r\n" +
      "    daqlist='100_ms_task'\r\n" +
      "    compumethod='Standard_24V'\r\n" +
      "    mta_ext=0\r\n" +
      "    mta=0x5000a\r\n" +
      "    num_bytes=1\r\n" +
      "    byteorder=motorola\r\n" +
      "    signed=unsigned\r\n" +
      "    bitmask=0xff\r\n" +
      "    shift_type=default\r\n" +
      "    timeout=0\r\n" +
      "    persistence=none\r\n" +
      "    decimal_places=2\r\n" +
      "  </xcp>\r\n" +
      "  <xcp>\r\n" +
      "    name='SampleStatus'\r\n" +
      "    namespace='A2L XCP FlexRay'\r\n" +
      "    desc='Sample status'\r\n" +
      "    source='{\"ecu\":\"A2L XCP FlexRay\",\"filename\":\"IPEmotionDemo XCP_V1.4.a2l\",\"filetype\":\"a2l\",\"signal\":\"SampleStatus\"}'\r\n" +
      "    station='A2L XCP FlexRay'\r\n" +
      "    daqlist='100_ms_task'\r\n" +
      "    compumethod='Standard_Identity'\r\n" +
      "    mta_ext=0\r\n" +
      "    mta=0x60000\r\n" +
      "    num_bytes=1\r\n" +
      "    byteorder=motorola\r\n" +
      "    signed=unsigned\r\n" +
      "    bitmask=0xff\r\n" +
      "    shift_type=default\r\n" +
      "    timeout=0\r\n" +
      "    persistence=none\r\n" +
      "    decimal_places=0\r\n" +
      "  </xcp>\r\n";
    /// <summary>
    /// FlexRay 04 controller-state statistic, carrying a value table instead of a scale/offset
    /// block. Each entry pairs a numeric value with a text. The values jump from 5 to 15 and from
    /// 19 to 32, so no entry exists for 6 to 14 or 20 to 31. Entries stay in ascending listed
    /// order.
    /// </summary>
    private const string cfgSignalsBusStatisticFlexRay1 = "  <internal>\r\n" +
      "    name='FlexRay 04 Controller state'\r\n" +
      "    namespace='FlexRay 04'::'STATISTIC'\r\n" +
      "    desc='Sends the controller state'\r\n" +
      "    type=busstatistic\r\n" +
      "    subtype=state\r\n" +
      "    bustype=flexray\r\n" +
      "    chnum=4\r\n" +
      "    persistence=none\r\n" +
      "    decimal_places=0\r\n" +
      "    <vtab>\r\n" +
      "      name='vtab_0'\r\n" +
      "      <entry>\r\n" +
      "        value=0\r\n" +
      "        text='DEFAULT_CONFIG'\r\n" +
      "      </entry>\r\n" +
      "      <entry>\r\n" +
      "        value=1\r\n" +
      "        text='READY'\r\n" +
      "      </entry>\r\n" +
      "      <entry>\r\n" +
      "        value=2\r\n" +
      "        text='NORMAL_ACTIVE'\r\n" +
      "      </entry>\r\n" +
      "      <entry>\r\n" +
      "        value=3\r\n" +
      "        text='NORMAL_PASSIVE'\r\n" +
      "      </entry>\r\n" +
      "      <entry>\r\n" +
      "        value=4\r\n" +
      "        text='HALT'\r\n" +
      "      </entry>\r\n" +
      "      <entry>\r\n" +
      "        value=5\r\n" +
      "        text='MONITOR_MODE'\r\n" +
      "      </entry>\r\n" +
      "      <entry>\r\n" +
      "        value=15\r\n" +
      "        text='CONFIG'\r\n" +
      "      </entry>\r\n" +
      "      <entry>\r\n" +
      "        value=16\r\n" +
      "        text='WAKEUP_STANDBY'\r\n" +
      "      </entry>\r\n" +
      "      <entry>\r\n" +
      "        value=17\r\n" +
      "        text='WAKEUP_LISTEN'\r\n" +
      "      </entry>\r\n" +
      "      <entry>\r\n" +
      "        value=18\r\n" +
      "        text='WAKEUP_SEND'\r\n" +
      "      </entry>\r\n" +
      "      <entry>\r\n" +
      "        value=19\r\n" +
      "        text='WAKEUP_DETECT'\r\n" +
      "      </entry>\r\n" +
      "      <entry>\r\n" +
      "        value=32\r\n" +
      "        text='STARTUP_PREPARE'\r\n" +
      "      </entry>\r\n" +
      "      <entry>\r\n" +
      "        value=33\r\n" +
      "        text='COLDSTART_LISTEN'\r\n" +
      "      </entry>\r\n" +
      "      <entry>\r\n" +
      "        value=34\r\n" +
      "        text='COLDSTART_COLLISION_RESOLUTION'\r\n" +
      "      </entry>\r\n" +
      "      <entry>\r\n" +
      "        value=35\r\n" +
      "        text='COLDSTART_CONSISTENCY_CHECK'\r\n" +
      "      </entry>\r\n" +
      "      <entry>\r\n" +
      "        value=36\r\n" +
      "        text='COLDSTART_GAP'\r\n" +
      "      </entry>\r\n" +
      "      <entry>\r\n" +
      "        value=37\r\n" +
      "        text='COLDSTART_JOIN'\r\n" +
      "      </entry>\r\n" +
      "      <entry>\r\n" +
      "        value=38\r\n" +
      "        text='INTEGRATION_COLDSTART_CHECK'\r\n" +
      "      </entry>\r\n" +
      "      <entry>\r\n" +
      "        value=39\r\n" +
      "        text='INTEGRATION_LISTEN'\r\n" +
      "      </entry>\r\n" +
      "      <entry>\r\n" +
      "        value=40\r\n" +
      "        text='INTEGRATION_CONSISTENCY_CHECK'\r\n" +
      "      </entry>\r\n" +
      "      <entry>\r\n" +
      "        value=41\r\n" +
      "        text='INITIALIZE_SCHEDULE'\r\n" +
      "      </entry>\r\n" +
      "      <entry>\r\n" +
      "        value=42\r\n" +
      "        text='ABORT_STARTUP'\r\n" +
      "      </entry>\r\n" +
      "      <entry>\r\n" +
      "        value=43\r\n" +
      "        text='STARTUP_SUCCESS'\r\n" +
      "      </entry>\r\n" +
      "    </vtab>\r\n" +
      "  </internal>\r\n";
    /// <summary>
    /// FlexRay 04 message-rate statistic, with the same namespace and chnum as
    /// cfgSignalsBusStatisticFlexRay1 but with a scale/offset block.
    /// </summary>
    private const string cfgSignalsBusStatisticFlexRay2 = "  <internal>\r\n" +
      "    name='FlexRay 04 Message rate total'\r\n" +
      "    namespace='FlexRay 04'::'STATISTIC'\r\n" +
      "    desc='Sends the message rate'\r\n" +
      "    type=busstatistic\r\n" +
      "    subtype=rate_msg\r\n" +
      "    bustype=flexray\r\n" +
      "    chnum=4\r\n" +
      "    persistence=none\r\n" +
      "    decimal_places=2\r\n" +
      "    <scaleoffset>\r\n" +
      "      name='scaleoffset_0'\r\n" +
      "      scale=1\r\n" +
      "      offset=0\r\n" +
      "    </scaleoffset>\r\n" +
      "  </internal>\r\n";
    /// <summary>
    /// Two XCP signals from station 'A2L XCP Ethernet' that name the two compumethods defined in
    /// cfgSettingsSignalenginesXcpEth. Both methods have scale 0.5 and offset -20, so the two
    /// signals share the same conversion parameters despite the different method names.
    /// </summary>
    private const string cfgSignalsXcpEth = "  <xcp>\r\n" +
      "    name='StrgTemp'\r\n" +
      "    namespace='A2L XCP Ethernet'\r\n" +
      "    desc='ECU temp'\r\n" +
      "    unit='°C'\r\n" +
      "    source='{\"ecu\":\"A2L XCP Ethernet\",\"filename\":\"IPEmotionDemo XCP_V1.3.a2l\",\"filetype\":\"a2l\",\"signal\":\"StrgTemp\"}'\r\n" +
      "    station='A2L XCP Ethernet'\r\n" +
      "    daqlist='100_ms_task'\r\n" +
      "    compumethod='Standard_107Crational'\r\n" +
      "    mta_ext=0\r\n" +
      "    mta=0x60005\r\n" +
      "    num_bytes=1\r\n" +
      "    byteorder=motorola\r\n" +
      "    signed=unsigned\r\n" +
      "    bitmask=0xff\r\n" +
      "    shift_type=default\r\n" +
      "    timeout=0\r\n" +
      "    persistence=none\r\n" +
      "    decimal_places=2\r\n" +
      "  </xcp>\r\n" +
      "  <xcp>\r\n" +
      "    name='BatTemp'\r\n" +
      "    namespace='A2L XCP Ethernet'\r\n" +
      "    desc='Battery temp'\r\n" +
      "    unit='°C'\r\n" +
      "    source='{\"ecu\":\"A2L XCP Ethernet\",\"filename\":\"IPEmotionDemo XCP_V1.3.a2l\",\"filetype\":\"a2l\",\"signal\":\"BatTemp\"}'\r\n" +
      "    station='A2L XCP Ethernet'\r\n" +
      "    daqlist='100_ms_task'\r\n" +
      "    compumethod='Standard_107Clinear'\r\n" +
      "    mta_ext=0\r\n" +
      "    mta=0x60002\r\n" +
      "    num_bytes=1\r\n" +
      "    byteorder=motorola\r\n" +
      "    signed=unsigned\r\n" +
      "    bitmask=0xff\r\n" +
      "    shift_type=default\r\n" +
      "    timeout=0\r\n" +
      "    persistence=none\r\n" +
      "    decimal_places=2\r\n" +
      "  </xcp>\r\n";
    /// <summary>
    /// Ethernet statistic on channel 1, aliased 'Internal'. Its namespace uses that alias, which
    /// differs in case from the upper-case 'INTERNAL' namespace of the system signals.
    /// </summary>
    private const string cfgSignalsBusStatisticEth1 = "  <internal>\r\n" +
      "    name='Internal Current packet rate'\r\n" +
      "    namespace='Internal'::'STATISTIC'\r\n" +
      "    desc='Sends the current packet rate'\r\n" +
      "    type=busstatistic\r\n" +
      "    subtype=rate_msg\r\n" +
      "    bustype=ethernet\r\n" +
      "    chnum=1\r\n" +
      "    persistence=none\r\n" +
      "    decimal_places=2\r\n" +
      "    <scaleoffset>\r\n" +
      "      name='scaleoffset_0'\r\n" +
      "      scale=1\r\n" +
      "      offset=0\r\n" +
      "    </scaleoffset>\r\n" +
      "  </internal>\r\n";
    /// <summary>
    /// Error-frame count on the same Ethernet channel 1. Its full path
    /// 'Internal'::'STATISTIC'::'Internal Number of error frames' is quoted in the second signal
    /// group of the second MDF timelog.
    /// </summary>
    private const string cfgSignalsBusStatisticEth2 = "  <internal>\r\n" +
      "    name='Internal Number of error frames'\r\n" +
      "    namespace='Internal'::'STATISTIC'\r\n" +
      "    desc='Sends the number of error frames'\r\n" +
      "    type=busstatistic\r\n" +
      "    subtype=abs_error\r\n" +
      "    bustype=ethernet\r\n" +
      "    chnum=1\r\n" +
      "    persistence=none\r\n" +
      "    decimal_places=2\r\n" +
      "    <scaleoffset>\r\n" +
      "      name='scaleoffset_0'\r\n" +
      "      scale=1\r\n" +
      "      offset=0\r\n" +
      "    </scaleoffset>\r\n" +
      "  </internal>\r\n";
    /// <summary>
    /// Two SOME/IP signals from one event message. The namespace joins the engine name, the station
    /// ip, the port and the message name. The station key repeats the exact name from
    /// cfgSettingsSignalenginesSomeIp1. Both signals share serviceid and methodid and differ in
    /// bitoffset and bitlength; the second has no desc.
    /// </summary>
    private const string cfgSignalsSomeIp1 = "  <someip>\r\n" +
      "    name='Time'\r\n" +
      "    namespace='Fibex SomeIp 1'::'203.0.113.117'::'30501'::'ServiceInterface_ServiceEvent'\r\n" +
      "    desc='This counter counts the seconds.'\r\n" +
      "    unit='s'\r\n" +
      "    source='{\"filename\":\"IPEmotionDemo_Fibex_SOME_IP.xml\",\"filetype\":\"xml/fbx\",\"message\":\"ServiceInterface_ServiceEvent\",\"signal\":\"Time\"}'\r\n" +
      "    timeout=0\r\n" +
      "    persistence=none\r\n" +
      "    station='ETH 04_Fibex SomeIp 1_203_0_113_117_UDP30501'\r\n" +
      "    serviceid=0xb00d\r\n" +
      "    methodid=0x8003\r\n" +
      "    bitoffset=24\r\n" +
      "    bitlength=32\r\n" +
      "    byteorder=motorola_fw_lsb\r\n" +
      "    signed=unsigned\r\n" +
      "    decimal_places=0\r\n" +
      "    <scaleoffset>\r\n" +
      "      name='scaleoffset_0'\r\n" +
      "      scale=1\r\n" +
      "      offset=0\r\n" +
      "    </scaleoffset>\r\n" +
      "  </someip>\r\n" +
      "  <someip>\r\n" +
      "    name='Day'\r\n" +
      "    namespace='Fibex SomeIp 1'::'203.0.113.117'::'30501'::'ServiceInterface_ServiceEvent'\r\n" +
      "    unit='d'\r\n" +
      "    source='{\"filename\":\"IPEmotionDemo_Fibex_SOME_IP.xml\",\"filetype\":\"xml/fbx\",\"message\":\"ServiceInterface_ServiceEvent\",\"signal\":\"Day\"}'\r\n" +
      "    timeout=0\r\n" +
      "    persistence=none\r\n" +
      "    station='ETH 04_Fibex SomeIp 1_203_0_113_117_UDP30501'\r\n" +
      "    serviceid=0xb00d\r\n" +
      "    methodid=0x8003\r\n" +
      "    bitoffset=40\r\n" +
      "    bitlength=16\r\n" +
      "    byteorder=motorola_fw_lsb\r\n" +
      "    signed=unsigned\r\n" +
      "    decimal_places=0\r\n" +
      "    <scaleoffset>\r\n" +
      "      name='scaleoffset_0'\r\n" +
      "      scale=1\r\n" +
      "      offset=0\r\n" +
      "    </scaleoffset>\r\n" +
      "  </someip>\r\n";
    /// <summary>
    /// Same structure as cfgSignalsSomeIp1, with serviceid and methodid each one higher. It uses
    /// the ip and the station name of the second station in cfgSettingsSignalenginesSomeIp2.
    /// </summary>
    private const string cfgSignalsSomeIp2 = "  <someip>\r\n" +
      "    name='Time2'\r\n" +
      "    namespace='Fibex SomeIp 2'::'203.0.113.119'::'30501'::'ServiceInterface3_ServiceEvent2'\r\n" +
      "    desc='This counter counts the seconds.'\r\n" +
      "    unit='s'\r\n" +
      "    source='{\"filename\":\"IPEmotionDemo_Fibex_SOME_IP.xml\",\"filetype\":\"xml/fbx\",\"message\":\"ServiceInterface3_ServiceEvent2\",\"signal\":\"Time2\"}'\r\n" +
      "    timeout=0\r\n" +
      "    persistence=none\r\n" +
      "    station='ETH 04_Fibex SomeIp 2_203_0_113_119_UDP30501'\r\n" +
      "    serviceid=0xb00e\r\n" +
      "    methodid=0x8004\r\n" +
      "    bitoffset=24\r\n" +
      "    bitlength=32\r\n" +
      "    byteorder=motorola_fw_lsb\r\n" +
      "    signed=unsigned\r\n" +
      "    decimal_places=0\r\n" +
      "    <scaleoffset>\r\n" +
      "      name='scaleoffset_0'\r\n" +
      "      scale=1\r\n" +
      "      offset=0\r\n" +
      "    </scaleoffset>\r\n" +
      "  </someip>\r\n" +
      "  <someip>\r\n" +
      "    name='Day2'\r\n" +
      "    namespace='Fibex SomeIp 2'::'203.0.113.119'::'30501'::'ServiceInterface3_ServiceEvent2'\r\n" +
      "    unit='d'\r\n" +
      "    source='{\"filename\":\"IPEmotionDemo_Fibex_SOME_IP.xml\",\"filetype\":\"xml/fbx\",\"message\":\"ServiceInterface3_ServiceEvent2\",\"signal\":\"Day2\"}'\r\n" +
      "    timeout=0\r\n" +
      "    persistence=none\r\n" +
      "    station='ETH 04_Fibex SomeIp 2_203_0_113_119_UDP30501'\r\n" +
      "    serviceid=0xb00e\r\n" +
      "    methodid=0x8004\r\n" +
      "    bitoffset=40\r\n" +
      "    bitlength=16\r\n" +
      "    byteorder=motorola_fw_lsb\r\n" +
      "    signed=unsigned\r\n" +
      "    decimal_places=0\r\n" +
      "    <scaleoffset>\r\n" +
      "      name='scaleoffset_0'\r\n" +
      "      scale=1\r\n" +
      "      offset=0\r\n" +
      "    </scaleoffset>\r\n" +
      "  </someip>\r\n";
    /// <summary>
    /// Network camera signal 'Video signal 02', whose ip lies in the 'ETH 05' /24 range. It uses a
    /// fixed camtype with ip, port, width and height, and no url. Dataset video streams quote it as
    /// 'VIDEO'::'Video signal 02'.
    /// </summary>
    private const string cfgSignalVideoBasler = "  <video>\r\n" +
      "    name='Video signal 02'\r\n" +
      "    namespace='VIDEO'\r\n" +
      "    desc='Video signal'\r\n" +
      "    camtype=basler\r\n" +
      "    ip=5.1.1.2\r\n" +
      "    port=80\r\n" +
      "    width=640\r\n" +
      "    height=480\r\n" +
      "    timecompensation=50\r\n" +
      "  </video>\r\n";
    /// <summary>
    /// Same layout as the previous camera, with a different camtype and an ip in the 'ETH 06'
    /// range, named 'Video signal 13'.
    /// </summary>
    private const string cfgSignalVideoLinksys = "  <video>\r\n" +
      "    name='Video signal 13'\r\n" +
      "    namespace='VIDEO'\r\n" +
      "    desc='Video signal'\r\n" +
      "    camtype=linksys\r\n" +
      "    ip=6.1.1.2\r\n" +
      "    port=80\r\n" +
      "    width=640\r\n" +
      "    height=480\r\n" +
      "    timecompensation=50\r\n" +
      "  </video>\r\n";
    /// <summary>
    /// First of five custom camera signals on one device in the 'ETH 07' range. The five differ
    /// only in name and in the camera parameter of the url query string, which runs 1 to 4 and then
    /// quad. A custom camtype adds a url key that the fixed camera types do not carry.
    /// </summary>
    private const string cfgSignalsVideoAxisF44_Camera1 = "  <video>\r\n" +
      "    name='Video signal 14'\r\n" +
      "    namespace='VIDEO'\r\n" +
      "    desc='Video signal'\r\n" +
      "    camtype=custom\r\n" +
      "    ip=192.168.1.90\r\n" +
      "    port=80\r\n" +
      "    url=/mjpg/video.mjpg?camera=1&resolution=4CIF&compression=30&rotation=0&mirror=0&fps=0\r\n" +
      "    width=640\r\n" +
      "    height=480\r\n" +
      "    timecompensation=50\r\n" +
      "  </video>\r\n";
    /// <summary>
    /// Second channel of the same custom camera device, 'Video signal 15'.
    /// </summary>
    private const string cfgSignalsVideoAxisF44_Camera2 = "  <video>\r\n" +
      "    name='Video signal 15'\r\n" +
      "    namespace='VIDEO'\r\n" +
      "    desc='Video signal'\r\n" +
      "    camtype=custom\r\n" +
      "    ip=192.168.1.90\r\n" +
      "    port=80\r\n" +
      "    url=/mjpg/video.mjpg?camera=2&resolution=4CIF&compression=30&rotation=0&mirror=0&fps=0\r\n" +
      "    width=640\r\n" +
      "    height=480\r\n" +
      "    timecompensation=50\r\n" +
      "  </video>\r\n";
    /// <summary>
    /// Third channel of the same device, 'Video signal 16'.
    /// </summary>
    private const string cfgSignalsVideoAxisF44_Camera3 = "  <video>\r\n" +
      "    name='Video signal 16'\r\n" +
      "    namespace='VIDEO'\r\n" +
      "    desc='Video signal'\r\n" +
      "    camtype=custom\r\n" +
      "    ip=192.168.1.90\r\n" +
      "    port=80\r\n" +
      "    url=/mjpg/video.mjpg?camera=3&resolution=4CIF&compression=30&rotation=0&mirror=0&fps=0\r\n" +
      "    width=640\r\n" +
      "    height=480\r\n" +
      "    timecompensation=50\r\n" +
      "  </video>\r\n";
    /// <summary>
    /// Fourth channel of the same device, 'Video signal 17'.
    /// </summary>
    private const string cfgSignalsVideoAxisF44_Camera4 = "  <video>\r\n" +
      "    name='Video signal 17'\r\n" +
      "    namespace='VIDEO'\r\n" +
      "    desc='Video signal'\r\n" +
      "    camtype=custom\r\n" +
      "    ip=192.168.1.90\r\n" +
      "    port=80\r\n" +
      "    url=/mjpg/video.mjpg?camera=4&resolution=4CIF&compression=30&rotation=0&mirror=0&fps=0\r\n" +
      "    width=640\r\n" +
      "    height=480\r\n" +
      "    timecompensation=50\r\n" +
      "  </video>\r\n";
    /// <summary>
    /// Combined view of the same device, selected by camera=quad in the url, named 'Video signal
    /// 18'.
    /// </summary>
    private const string cfgSignalsVideoAxisF44_CameraQuad = "  <video>\r\n" +
      "    name='Video signal 18'\r\n" +
      "    namespace='VIDEO'\r\n" +
      "    desc='Video signal'\r\n" +
      "    camtype=custom\r\n" +
      "    ip=192.168.1.90\r\n" +
      "    port=80\r\n" +
      "    url=/mjpg/video.mjpg?camera=quad&resolution=4CIF&compression=30&rotation=0&mirror=0&fps=0\r\n" +
      "    width=640\r\n" +
      "    height=480\r\n" +
      "    timecompensation=50\r\n" +
      "  </video>\r\n";
    /// <summary>
    /// Custom camera with a free-form url value and an ip in the 'ETH 08' range, named 'Video
    /// signal 19', the highest video number.
    /// </summary>
    private const string cfgSignalVideoCustom = "  <video>\r\n" +
      "    name='Video signal 19'\r\n" +
      "    namespace='VIDEO'\r\n" +
      "    desc='Video signal'\r\n" +
      "    camtype=custom\r\n" +
      "    ip=8.1.1.2\r\n" +
      "    port=80\r\n" +
      "    url=someurl\r\n" +
      "    width=640\r\n" +
      "    height=480\r\n" +
      "    timecompensation=50\r\n" +
      "  </video>\r\n";
    /// <summary>
    /// USB camera with no ip or port; usb_num=1 selects it and it sets autofocus. As 'Video signal
    /// 01' it is recorded by the first video stream of both MDF timelogs that have one and by the
    /// writer in cfgDataset1Avi.
    /// </summary>
    private const string cfgSignalVideoUsb = "  <video>\r\n" +
      "    name='Video signal 01'\r\n" +
      "    namespace='VIDEO'\r\n" +
      "    desc='Video signal'\r\n" +
      "    camtype=usb\r\n" +
      "    width=640\r\n" +
      "    height=480\r\n" +
      "    usb_num=1\r\n" +
      "    autofocus=1\r\n" +
      "    timecompensation=50\r\n" +
      "  </video>\r\n";
    /// <summary>
    /// Camera on video interface num=1, input channel 1. Videobox cameras give resolution,
    /// compression, rotation and mirror instead of width, height and ip. Ten such fragments cover
    /// channels 1 to 4 and quad on each of the two interfaces, numbered 'Video signal 03' to 'Video
    /// signal 12'.
    /// </summary>
    private const string cfgSignalVideobox1Cam1 = "  <video>\r\n" +
      "    name='Video signal 03'\r\n" +
      "    namespace='VIDEO'\r\n" +
      "    desc='Video signal'\r\n" +
      "    camtype=videobox\r\n" +
      "    num=1\r\n" +
      "    channel=1\r\n" +
      "    resolution=full\r\n" +
      "    compression=30\r\n" +
      "    rotation=0\r\n" +
      "    mirror=0\r\n" +
      "    timecompensation=50\r\n" +
      "  </video>\r\n";
    /// <summary>
    /// Interface 1, channel 2, 'Video signal 04'.
    /// </summary>
    private const string cfgSignalVideobox1Cam2 = "  <video>\r\n" +
      "    name='Video signal 04'\r\n" +
      "    namespace='VIDEO'\r\n" +
      "    desc='Video signal'\r\n" +
      "    camtype=videobox\r\n" +
      "    num=1\r\n" +
      "    channel=2\r\n" +
      "    resolution=full\r\n" +
      "    compression=30\r\n" +
      "    rotation=0\r\n" +
      "    mirror=0\r\n" +
      "    timecompensation=50\r\n" +
      "  </video>\r\n";
    /// <summary>
    /// Interface 1, channel 3, 'Video signal 05'.
    /// </summary>
    private const string cfgSignalVideobox1Cam3 = "  <video>\r\n" +
      "    name='Video signal 05'\r\n" +
      "    namespace='VIDEO'\r\n" +
      "    desc='Video signal'\r\n" +
      "    camtype=videobox\r\n" +
      "    num=1\r\n" +
      "    channel=3\r\n" +
      "    resolution=full\r\n" +
      "    compression=30\r\n" +
      "    rotation=0\r\n" +
      "    mirror=0\r\n" +
      "    timecompensation=50\r\n" +
      "  </video>\r\n";
    /// <summary>
    /// Interface 1, channel 4, 'Video signal 06'.
    /// </summary>
    private const string cfgSignalVideobox1Cam4 = "  <video>\r\n" +
      "    name='Video signal 06'\r\n" +
      "    namespace='VIDEO'\r\n" +
      "    desc='Video signal'\r\n" +
      "    camtype=videobox\r\n" +
      "    num=1\r\n" +
      "    channel=4\r\n" +
      "    resolution=full\r\n" +
      "    compression=30\r\n" +
      "    rotation=0\r\n" +
      "    mirror=0\r\n" +
      "    timecompensation=50\r\n" +
      "  </video>\r\n";
    /// <summary>
    /// Interface 1 with channel=quad, 'Video signal 07'; the channel key takes either a number or
    /// quad.
    /// </summary>
    private const string cfgSignalVideobox1Cam5 = "  <video>\r\n" +
      "    name='Video signal 07'\r\n" +
      "    namespace='VIDEO'\r\n" +
      "    desc='Video signal'\r\n" +
      "    camtype=videobox\r\n" +
      "    num=1\r\n" +
      "    channel=quad\r\n" +
      "    resolution=full\r\n" +
      "    compression=30\r\n" +
      "    rotation=0\r\n" +
      "    mirror=0\r\n" +
      "    timecompensation=50\r\n" +
      "  </video>\r\n";
    /// <summary>
    /// Interface 2, channel 1, 'Video signal 08', the signal the ringbuffer AVI writer records.
    /// </summary>
    private const string cfgSignalVideobox2Cam1 = "  <video>\r\n" +
      "    name='Video signal 08'\r\n" +
      "    namespace='VIDEO'\r\n" +
      "    desc='Video signal'\r\n" +
      "    camtype=videobox\r\n" +
      "    num=2\r\n" +
      "    channel=1\r\n" +
      "    resolution=full\r\n" +
      "    compression=30\r\n" +
      "    rotation=0\r\n" +
      "    mirror=0\r\n" +
      "    timecompensation=50\r\n" +
      "  </video>\r\n";
    /// <summary>
    /// Interface 2, channel 2, 'Video signal 09'.
    /// </summary>
    private const string cfgSignalVideobox2Cam2 = "  <video>\r\n" +
      "    name='Video signal 09'\r\n" +
      "    namespace='VIDEO'\r\n" +
      "    desc='Video signal'\r\n" +
      "    camtype=videobox\r\n" +
      "    num=2\r\n" +
      "    channel=2\r\n" +
      "    resolution=full\r\n" +
      "    compression=30\r\n" +
      "    rotation=0\r\n" +
      "    mirror=0\r\n" +
      "    timecompensation=50\r\n" +
      "  </video>\r\n";
    /// <summary>
    /// Interface 2, channel 3, 'Video signal 10'.
    /// </summary>
    private const string cfgSignalVideobox2Cam3 = "  <video>\r\n" +
      "    name='Video signal 10'\r\n" +
      "    namespace='VIDEO'\r\n" +
      "    desc='Video signal'\r\n" +
      "    camtype=videobox\r\n" +
      "    num=2\r\n" +
      "    channel=3\r\n" +
      "    resolution=full\r\n" +
      "    compression=30\r\n" +
      "    rotation=0\r\n" +
      "    mirror=0\r\n" +
      "    timecompensation=50\r\n" +
      "  </video>\r\n";
    /// <summary>
    /// Interface 2, channel 4, 'Video signal 11', recorded by the first video stream of the second
    /// MDF timelog.
    /// </summary>
    private const string cfgSignalVideobox2Cam4 = "  <video>\r\n" +
      "    name='Video signal 11'\r\n" +
      "    namespace='VIDEO'\r\n" +
      "    desc='Video signal'\r\n" +
      "    camtype=videobox\r\n" +
      "    num=2\r\n" +
      "    channel=4\r\n" +
      "    resolution=full\r\n" +
      "    compression=30\r\n" +
      "    rotation=0\r\n" +
      "    mirror=0\r\n" +
      "    timecompensation=50\r\n" +
      "  </video>\r\n";
    /// <summary>
    /// Interface 2, quad view, 'Video signal 12', recorded by the second video stream of the second
    /// MDF timelog.
    /// </summary>
    private const string cfgSignalVideobox2Cam5 = "  <video>\r\n" +
      "    name='Video signal 12'\r\n" +
      "    namespace='VIDEO'\r\n" +
      "    desc='Video signal'\r\n" +
      "    camtype=videobox\r\n" +
      "    num=2\r\n" +
      "    channel=quad\r\n" +
      "    resolution=full\r\n" +
      "    compression=30\r\n" +
      "    rotation=0\r\n" +
      "    mirror=0\r\n" +
      "    timecompensation=50\r\n" +
      "  </video>\r\n";
    /// <summary>
    /// GPS date signal with updaterate=10 and a scale/offset block of scale 1 and offset 0.
    /// </summary>
    private const string cfgSignalsGps1 = "  <gps>\r\n" +
      "    name='GPS date'\r\n" +
      "    namespace='GPS'\r\n" +
      "    desc='Sends the date'\r\n" +
      "    subtype=gpsdate\r\n" +
      "    updaterate=10\r\n" +
      "    persistence=none\r\n" +
      "    decimal_places=0\r\n" +
      "    <scaleoffset>\r\n" +
      "      name='scaleoffset_0'\r\n" +
      "      scale=1\r\n" +
      "      offset=0\r\n" +
      "    </scaleoffset>\r\n" +
      "  </gps>\r\n";
    /// <summary>
    /// GPS elevation signal. Unlike the date signal, it carries a quoted special key and two
    /// decimal places.
    /// </summary>
    private const string cfgSignalsGps2 = "  <gps>\r\n" +
      "    name='GPS altitude'\r\n" +
      "    namespace='GPS'\r\n" +
      "    desc='Sends the altitude'\r\n" +
      "    subtype=elevation\r\n" +
      "    updaterate=10\r\n" +
      "    persistence=none\r\n" +
      "    special='gps_ele'\r\n" +
      "    decimal_places=2\r\n" +
      "    <scaleoffset>\r\n" +
      "      name='scaleoffset_0'\r\n" +
      "      scale=1\r\n" +
      "      offset=0\r\n" +
      "    </scaleoffset>\r\n" +
      "  </gps>\r\n";
    /// <summary>
    /// Internal PPP status signal for the network operator, with neither a scale/offset block nor a
    /// value table.
    /// </summary>
    private const string cfgSignalsPppStatusSignal1 = "  <internal>\r\n" +
      "    name='Network operator'\r\n" +
      "    namespace='INTERNAL'\r\n" +
      "    desc='Sends the network operator'\r\n" +
      "    type=ppp\r\n" +
      "    subtype=operator\r\n" +
      "    persistence=none\r\n" +
      "    decimal_places=0\r\n" +
      "  </internal>\r\n";
    /// <summary>
    /// Internal PPP signal-strength signal whose scale/offset block uses scale 2 and offset -113.
    /// Every other internal signal with a scale/offset block here uses scale 1 and offset 0.
    /// </summary>
    private const string cfgSignalsPppStatusSignal2 = "  <internal>\r\n" +
      "    name='Signal strength'\r\n" +
      "    namespace='INTERNAL'\r\n" +
      "    desc='Sends the signal strength'\r\n" +
      "    type=ppp\r\n" +
      "    subtype=signal_strength\r\n" +
      "    persistence=none\r\n" +
      "    decimal_places=0\r\n" +
      "    <scaleoffset>\r\n" +
      "      name='scaleoffset_0'\r\n" +
      "      scale=2\r\n" +
      "      offset=-113\r\n" +
      "    </scaleoffset>\r\n" +
      "  </internal>\r\n";
    /// <summary>
    /// Run-state signal for the power switch, with a two-entry value table (0 is Off, 1 is On) and
    /// no scale/offset block.
    /// </summary>
    private const string cfgSignalsInternalRunstate1 = "  <internal>\r\n" +
      "    name='State system switch'\r\n" +
      "    namespace='INTERNAL'\r\n" +
      "    desc='Sends the state of the system powerswitch'\r\n" +
      "    type=runstate\r\n" +
      "    subtype=powerswitch\r\n" +
      "    updaterate=1\r\n" +
      "    persistence=none\r\n" +
      "    decimal_places=0\r\n" +
      "    <vtab>\r\n" +
      "      name='vtab_0'\r\n" +
      "      <entry>\r\n" +
      "        value=0\r\n" +
      "        text='Off'\r\n" +
      "      </entry>\r\n" +
      "      <entry>\r\n" +
      "        value=1\r\n" +
      "        text='On'\r\n" +
      "      </entry>\r\n" +
      "    </vtab>\r\n" +
      "  </internal>\r\n";
    /// <summary>
    /// Run-state signal with subtype=exttrigger, using the same two-entry table as
    /// cfgSignalsInternalRunstate1.
    /// </summary>
    private const string cfgSignalsInternalRunstate2 = "  <internal>\r\n" +
      "    name='State clamp 15'\r\n" +
      "    namespace='INTERNAL'\r\n" +
      "    desc='Sends the state of clamp 15'\r\n" +
      "    type=runstate\r\n" +
      "    subtype=exttrigger\r\n" +
      "    updaterate=1\r\n" +
      "    persistence=none\r\n" +
      "    decimal_places=0\r\n" +
      "    <vtab>\r\n" +
      "      name='vtab_0'\r\n" +
      "      <entry>\r\n" +
      "        value=0\r\n" +
      "        text='Off'\r\n" +
      "      </entry>\r\n" +
      "      <entry>\r\n" +
      "        value=1\r\n" +
      "        text='On'\r\n" +
      "      </entry>\r\n" +
      "    </vtab>\r\n" +
      "  </internal>\r\n";
    /// <summary>
    /// System-info signal for used disk space. Its partition=internal key is one the CPU-load
    /// signal does not carry.
    /// </summary>
    private const string cfgSignalsInternalSysInfo1 = "  <internal>\r\n" +
      "    name='Used disk space'\r\n" +
      "    namespace='INTERNAL'\r\n" +
      "    desc='Sends the used disk space'\r\n" +
      "    type=sysinfo\r\n" +
      "    subtype=partition_used\r\n" +
      "    updaterate=1\r\n" +
      "    partition=internal\r\n" +
      "    persistence=none\r\n" +
      "    decimal_places=2\r\n" +
      "    <scaleoffset>\r\n" +
      "      name='scaleoffset_0'\r\n" +
      "      scale=1\r\n" +
      "      offset=0\r\n" +
      "    </scaleoffset>\r\n" +
      "  </internal>\r\n";
    /// <summary>
    /// System-info CPU load, with the same layout as cfgSignalsInternalSysInfo1 minus the partition
    /// key.
    /// </summary>
    private const string cfgSignalsInternalSysInfo2 = "  <internal>\r\n" +
      "    name='CPU load'\r\n" +
      "    namespace='INTERNAL'\r\n" +
      "    desc='Sends the CPU load'\r\n" +
      "    type=sysinfo\r\n" +
      "    subtype=cpu_load\r\n" +
      "    updaterate=1\r\n" +
      "    persistence=none\r\n" +
      "    decimal_places=2\r\n" +
      "    <scaleoffset>\r\n" +
      "      name='scaleoffset_0'\r\n" +
      "      scale=1\r\n" +
      "      offset=0\r\n" +
      "    </scaleoffset>\r\n" +
      "  </internal>\r\n";
    /// <summary>
    /// Time signal with subtype=absolute and round=1.
    /// </summary>
    private const string cfgSignalsInternalTime1 = "  <internal>\r\n" +
      "    name='Time since beginning of day'\r\n" +
      "    namespace='INTERNAL'\r\n" +
      "    desc='Sends the time since the beginning of the day'\r\n" +
      "    type=time\r\n" +
      "    subtype=absolute\r\n" +
      "    updaterate=1\r\n" +
      "    round=1\r\n" +
      "    persistence=none\r\n" +
      "    decimal_places=2\r\n" +
      "    <scaleoffset>\r\n" +
      "      name='scaleoffset_0'\r\n" +
      "      scale=1\r\n" +
      "      offset=0\r\n" +
      "    </scaleoffset>\r\n" +
      "  </internal>\r\n";
    /// <summary>
    /// Time signal relative to measurement start, with the same keys as cfgSignalsInternalTime1
    /// apart from name, desc and subtype.
    /// </summary>
    private const string cfgSignalsInternalTime2 = "  <internal>\r\n" +
      "    name='Time since START MEAS'\r\n" +
      "    namespace='INTERNAL'\r\n" +
      "    desc='Sends the time since measurement start'\r\n" +
      "    type=time\r\n" +
      "    subtype=rel_measbegin\r\n" +
      "    updaterate=1\r\n" +
      "    round=1\r\n" +
      "    persistence=none\r\n" +
      "    decimal_places=2\r\n" +
      "    <scaleoffset>\r\n" +
      "      name='scaleoffset_0'\r\n" +
      "      scale=1\r\n" +
      "      offset=0\r\n" +
      "    </scaleoffset>\r\n" +
      "  </internal>\r\n";
    /// <summary>
    /// Free formula whose term is the constant 1, with delaydepth=1 and movingavgdepth=0.
    /// </summary>
    private const string cfgSignalsFormula1 = "  <calc>\r\n" +
      "    name='Formula 01'\r\n" +
      "    namespace='CALC'\r\n" +
      "    desc='Define the calculation of a free formula'\r\n" +
      "    term=1\r\n" +
      "    movingavgdepth=0\r\n" +
      "    delaydepth=1\r\n" +
      "    updaterate=1\r\n" +
      "    persistence=none\r\n" +
      "    decimal_places=2\r\n" +
      "    <scaleoffset>\r\n" +
      "      name='scaleoffset_0'\r\n" +
      "      scale=1\r\n" +
      "      offset=0\r\n" +
      "    </scaleoffset>\r\n" +
      "  </calc>\r\n";
    /// <summary>
    /// Second constant formula, identical to cfgSignalsFormula1 except for the name.
    /// </summary>
    private const string cfgSignalsFormula2 = "  <calc>\r\n" +
      "    name='Formula 02'\r\n" +
      "    namespace='CALC'\r\n" +
      "    desc='Define the calculation of a free formula'\r\n" +
      "    term=1\r\n" +
      "    movingavgdepth=0\r\n" +
      "    delaydepth=1\r\n" +
      "    updaterate=1\r\n" +
      "    persistence=none\r\n" +
      "    decimal_places=2\r\n" +
      "    <scaleoffset>\r\n" +
      "      name='scaleoffset_0'\r\n" +
      "      scale=1\r\n" +
      "      offset=0\r\n" +
      "    </scaleoffset>\r\n" +
      "  </calc>\r\n";
    /// <summary>
    /// Formula whose term adds two calctable calls with the numeric arguments 0 and 1. Each table
    /// name appears as a single-quoted name inside escaped double quotes. That name must match a
    /// table name in cfgCalcdefinesTablesF3 exactly.
    /// </summary>
    private const string cfgSignalsFormula3 = "  <calc>\r\n" +
      "    name='Formula 03'\r\n" +
      "    namespace='CALC'\r\n" +
      "    desc='Define the calculation of a free formula'\r\n" +
      "    term=calctable(\"'Formula 03_calctable_0'\",0) + calctable(\"'Formula 03_calctable_1'\",1)\r\n" +
      "    movingavgdepth=0\r\n" +
      "    delaydepth=1\r\n" +
      "    updaterate=1\r\n" +
      "    persistence=none\r\n" +
      "    decimal_places=2\r\n" +
      "    <scaleoffset>\r\n" +
      "      name='scaleoffset_0'\r\n" +
      "      scale=1\r\n" +
      "      offset=0\r\n" +
      "    </scaleoffset>\r\n" +
      "  </calc>\r\n";
    /// <summary>
    /// Same shape as cfgSignalsFormula3, over the Formula 04 tables. Its arguments are -5 and the
    /// identifier _pi, so the term holds a symbolic name as well as numbers.
    /// </summary>
    private const string cfgSignalsFormula4 = "  <calc>\r\n" +
      "    name='Formula 04'\r\n" +
      "    namespace='CALC'\r\n" +
      "    desc='Define the calculation of a free formula'\r\n" +
      "    term=calctable(\"'Formula 04_calctable_0'\",-5) + calctable(\"'Formula 04_calctable_1'\",_pi)\r\n" +
      "    movingavgdepth=0\r\n" +
      "    delaydepth=1\r\n" +
      "    updaterate=1\r\n" +
      "    persistence=none\r\n" +
      "    decimal_places=2\r\n" +
      "    <scaleoffset>\r\n" +
      "      name='scaleoffset_0'\r\n" +
      "      scale=1\r\n" +
      "      offset=0\r\n" +
      "    </scaleoffset>\r\n" +
      "  </calc>\r\n";
    /// <summary>
    /// Calculated signal defined by expression=1 rather than by a term. It has no movingavgdepth or
    /// delaydepth keys.
    /// </summary>
    private const string cfgSignalsScriptExpression1 = "  <calc>\r\n" +
      "    name='Script expression 01'\r\n" +
      "    namespace='CALC'\r\n" +
      "    desc='Script expression'\r\n" +
      "    expression=1\r\n" +
      "    updaterate=1\r\n" +
      "    persistence=none\r\n" +
      "    decimal_places=2\r\n" +
      "    <scaleoffset>\r\n" +
      "      name='scaleoffset_0'\r\n" +
      "      scale=1\r\n" +
      "      offset=0\r\n" +
      "    </scaleoffset>\r\n" +
      "  </calc>\r\n";
    /// <summary>
    /// Second script expression, identical to cfgSignalsScriptExpression1 except for the name.
    /// </summary>
    private const string cfgSignalsScriptExpression2 = "  <calc>\r\n" +
      "    name='Script expression 02'\r\n" +
      "    namespace='CALC'\r\n" +
      "    desc='Script expression'\r\n" +
      "    expression=1\r\n" +
      "    updaterate=1\r\n" +
      "    persistence=none\r\n" +
      "    decimal_places=2\r\n" +
      "    <scaleoffset>\r\n" +
      "      name='scaleoffset_0'\r\n" +
      "      scale=1\r\n" +
      "      offset=0\r\n" +
      "    </scaleoffset>\r\n" +
      "  </calc>\r\n";
    /// <summary>
    /// Digital input 1 with timeout=0 and a scale/offset block of scale 1 and offset 0.
    /// </summary>
    private const string cfgSignalsDigitalIn1 = "  <meas_digital>\r\n" +
      "    name='DIN 01'\r\n" +
      "    namespace='DIN'\r\n" +
      "    desc='Digital input'\r\n" +
      "    chnum=1\r\n" +
      "    updaterate=1\r\n" +
      "    persistence=none\r\n" +
      "    timeout=0\r\n" +
      "    decimal_places=0\r\n" +
      "    <scaleoffset>\r\n" +
      "      name='scaleoffset_0'\r\n" +
      "      scale=1\r\n" +
      "      offset=0\r\n" +
      "    </scaleoffset>\r\n" +
      "  </meas_digital>\r\n";
    /// <summary>
    /// Script block whose body line starts at column zero, without the indentation every other line
    /// carries. Exact comparisons of the body therefore see no leading spaces.
    /// </summary>
    private const string cfgScript1 = "  <script>\r\n" +
      "    name='Script 01'\r\n" +
      "    <scriptbody>\r\n" +
      "int test1;\r\n" +
      "    </scriptbody>\r\n" +
      "  </script>\r\n";
    /// <summary>
    /// Second script, differing from cfgScript1 only in name and body.
    /// </summary>
    private const string cfgScript2 = "  <script>\r\n" +
      "    name='Script 02'\r\n" +
      "    <scriptbody>\r\n" +
      "int test2;\r\n" +
      "    </scriptbody>\r\n" +
      "  </script>\r\n";
    /// <summary>
    /// Event-side trigger with an empty &lt;actions&gt; block. Its name 'Range 02 - TriggerGroup'
    /// is a different string from the 'Range 02' triggergroup in cfgTriggersMonitoringRanges.
    /// </summary>
    private const string cfgEventsTriggerMonitoringRanges = "  <trigger>\r\n" +
      "    name='Range 02 - TriggerGroup'\r\n" +
      "    <actions>\r\n" +
      "    </actions>\r\n" +
      "  </trigger>\r\n";
    /// <summary>
    /// Event-side trigger 'trig_display' with empty actions.
    /// </summary>
    private const string cfgEventsTriggerDisplay = "  <trigger>\r\n" +
      "    name='trig_display'\r\n" +
      "    <actions>\r\n" +
      "    </actions>\r\n" +
      "  </trigger>\r\n";
    /// <summary>
    /// Event for the button trigger 'Red Button 02' set up in cfgHeaderAudioVocan. Its one action
    /// is a nested trigger named with the _grouped suffix in mode=state. The nested trigger is
    /// indented six spaces, two levels below the outer one.
    /// </summary>
    private const string cfgEventsAudioVocan = "  <trigger>\r\n" +
      "    name='Red Button 02'\r\n" +
      "    <actions>\r\n" +
      "      <trigger>\r\n" +
      "        name='Red Button 02_grouped'\r\n" +
      "        mode=state\r\n" +
      "      </trigger>\r\n" +
      "    </actions>\r\n" +
      "  </trigger>\r\n";
    /// <summary>
    /// Two button events for the trigger names given in cfgHeaderAudioCasm. Each has one nested
    /// mode=state trigger carrying the _grouped suffix.
    /// </summary>
    private const string cfgEventsAudioCasm = "  <trigger>\r\n" +
      "    name='Red Button 01'\r\n" +
      "    <actions>\r\n" +
      "      <trigger>\r\n" +
      "        name='Red Button 01_grouped'\r\n" +
      "        mode=state\r\n" +
      "      </trigger>\r\n" +
      "    </actions>\r\n" +
      "  </trigger>\r\n" +
      "  <trigger>\r\n" +
      "    name='Microphone Button 01'\r\n" +
      "    <actions>\r\n" +
      "      <trigger>\r\n" +
      "        name='Microphone Button 01_grouped'\r\n" +
      "        mode=state\r\n" +
      "      </trigger>\r\n" +
      "    </actions>\r\n" +
      "  </trigger>\r\n";
    /// <summary>
    /// Event-side entry for 'Standard trigger 01' with empty actions. Its condition lives in
    /// cfgTriggersTriggerStandard1 under the same name.
    /// </summary>
    private const string cfgEventsTriggerStandard1 = "  <trigger>\r\n" +
      "    name='Standard trigger 01'\r\n" +
      "    <actions>\r\n" +
      "    </actions>\r\n" +
      "  </trigger>\r\n";
    /// <summary>
    /// Event-side entry for 'Standard trigger 02', paired by name with cfgTriggersTriggerStandard2.
    /// </summary>
    private const string cfgEventsTriggerStandard2 = "  <trigger>\r\n" +
      "    name='Standard trigger 02'\r\n" +
      "    <actions>\r\n" +
      "    </actions>\r\n" +
      "  </trigger>\r\n";
    /// <summary>
    /// Event-side entry for 'Level trigger 01', paired with the &lt;leveltrigger&gt; of the same
    /// name in cfgTriggersTriggerLevel1.
    /// </summary>
    private const string cfgEventsTriggerLevel1 = "  <trigger>\r\n" +
      "    name='Level trigger 01'\r\n" +
      "    <actions>\r\n" +
      "    </actions>\r\n" +
      "  </trigger>\r\n";
    /// <summary>
    /// Event-side entry for 'Level trigger 02', paired with cfgTriggersTriggerLevel2.
    /// </summary>
    private const string cfgEventsTriggerLevel2 = "  <trigger>\r\n" +
      "    name='Level trigger 02'\r\n" +
      "    <actions>\r\n" +
      "    </actions>\r\n" +
      "  </trigger>\r\n";
    /// <summary>
    /// Cyclic event with cycle=1000 whose single action is a positive-edge trigger carrying the
    /// cycle's own name, so the cycle and its trigger share one name. Dataset trigger groups record
    /// it as 'Cyclic trigger 01'.
    /// </summary>
    private const string cfgEventsTriggerCyclic1 = "  <cycle>\r\n" +
      "    name='Cyclic trigger 01'\r\n" +
      "    cycle=1000\r\n" +
      "    <actions>\r\n" +
      "      <trigger>\r\n" +
      "        name='Cyclic trigger 01'\r\n" +
      "        mode=edge_pos\r\n" +
      "      </trigger>\r\n" +
      "    </actions>\r\n" +
      "  </cycle>\r\n";
    /// <summary>
    /// Second cycle, identical to cfgEventsTriggerCyclic1 except that both names end in 02.
    /// </summary>
    private const string cfgEventsTriggerCyclic2 = "  <cycle>\r\n" +
      "    name='Cyclic trigger 02'\r\n" +
      "    cycle=1000\r\n" +
      "    <actions>\r\n" +
      "      <trigger>\r\n" +
      "        name='Cyclic trigger 02'\r\n" +
      "        mode=edge_pos\r\n" +
      "      </trigger>\r\n" +
      "    </actions>\r\n" +
      "  </cycle>\r\n";
    /// <summary>
    /// Event-side entry for 'Trigger group 01'. The group itself is defined in
    /// cfgTriggersTriggerGroup1, and both standard triggers join it.
    /// </summary>
    private const string cfgEventsTriggerGroup1 = "  <trigger>\r\n" +
      "    name='Trigger group 01'\r\n" +
      "    <actions>\r\n" +
      "    </actions>\r\n" +
      "  </trigger>\r\n";
    /// <summary>
    /// Event-side entry for 'Trigger group 02', the group that the boolean, limit and range
    /// monitors name in their trigger actions.
    /// </summary>
    private const string cfgEventsTriggerGroup2 = "  <trigger>\r\n" +
      "    name='Trigger group 02'\r\n" +
      "    <actions>\r\n" +
      "    </actions>\r\n" +
      "  </trigger>\r\n";
    /// <summary>
    /// Boolean monitor on the CAN 01 Pressure_Abs signal, with term=1. Its actions hold three kinds
    /// in this order: a limit warning with priority, class and a name/value parameter; a
    /// positive-edge trigger into 'Trigger group 02'; and an empty event list. The signal key uses
    /// the same four-part path as the dataset signal entries.
    /// </summary>
    private const string cfgEventsMonitoringBoolean1 = "  <signal_value>\r\n" +
      "    name='Boolean 01'\r\n" +
      "    signal='CAN 01'::'SIM_51499999_ID_A'::'10'::'Pressure_Abs'\r\n" +
      "    mode=bool\r\n" +
      "    term=1\r\n" +
      "    continuity=0\r\n" +
      "    repeatinterval=0\r\n" +
      "    <actions>\r\n" +
      "      <hid_limitwarning>\r\n" +
      "        priority=1\r\n" +
      "        class=2\r\n" +
      "        suppressstartupwarning=0\r\n" +
      "        <parameter>\r\n" +
      "          name='test'\r\n" +
      "          value='val'\r\n" +
      "        </parameter>\r\n" +
      "      </hid_limitwarning>\r\n" +
      "      <trigger>\r\n" +
      "        mode=edge_pos\r\n" +
      "        <group>\r\n" +
      "          name='Trigger group 02'\r\n" +
      "        </group>\r\n" +
      "      </trigger>\r\n" +
      "      <eventlist>\r\n" +
      "      </eventlist>\r\n" +
      "    </actions>\r\n" +
      "  </signal_value>\r\n";
    /// <summary>
    /// Boolean monitor on Pressure_Rel with term=2 and no actions; the empty &lt;actions&gt; tags
    /// are still written.
    /// </summary>
    private const string cfgEventsMonitoringBoolean2 = "  <signal_value>\r\n" +
      "    name='Boolean 02'\r\n" +
      "    signal='CAN 01'::'SIM_51499999_ID_A'::'10'::'Pressure_Rel'\r\n" +
      "    mode=bool\r\n" +
      "    term=2\r\n" +
      "    continuity=0\r\n" +
      "    repeatinterval=0\r\n" +
      "    <actions>\r\n" +
      "    </actions>\r\n" +
      "  </signal_value>\r\n";
    /// <summary>
    /// Limit monitor with mode=gte and term=12 on the CAN 02 Temp1 signal. Its trigger action uses
    /// mode=edge_neg, while the boolean and range monitors use edge_pos.
    /// </summary>
    private const string cfgEventsMonitoringLimit1 = "  <signal_value>\r\n" +
      "    name='Limit value 01'\r\n" +
      "    signal='CAN 02'::'DemoMessage'::'353'::'Temp1'\r\n" +
      "    mode=gte\r\n" +
      "    term=12\r\n" +
      "    continuity=0\r\n" +
      "    repeatinterval=0\r\n" +
      "    <actions>\r\n" +
      "      <trigger>\r\n" +
      "        mode=edge_neg\r\n" +
      "        <group>\r\n" +
      "          name='Trigger group 02'\r\n" +
      "        </group>\r\n" +
      "      </trigger>\r\n" +
      "      <eventlist>\r\n" +
      "      </eventlist>\r\n" +
      "    </actions>\r\n" +
      "  </signal_value>\r\n";
    /// <summary>
    /// Limit monitor with mode=lte and term=7 on Temp2. Its limit warning has priority 0 and leaves
    /// out class and parameters, which shows that both are optional.
    /// </summary>
    private const string cfgEventsMonitoringLimit2 = "  <signal_value>\r\n" +
      "    name='Limit value 02'\r\n" +
      "    signal='CAN 02'::'DemoMessage'::'353'::'Temp2'\r\n" +
      "    mode=lte\r\n" +
      "    term=7\r\n" +
      "    continuity=0\r\n" +
      "    repeatinterval=0\r\n" +
      "    <actions>\r\n" +
      "      <hid_limitwarning>\r\n" +
      "        priority=0\r\n" +
      "        suppressstartupwarning=0\r\n" +
      "      </hid_limitwarning>\r\n" +
      "    </actions>\r\n" +
      "  </signal_value>\r\n";
    /// <summary>
    /// A range is written as two monitors on the same signal: an upper one with mode=gte and a
    /// lower one with mode=lt, named with RangeUpper and RangeLower suffixes. For Range 01 on MAP
    /// the terms are 0 and 5, and both halves have empty actions.
    /// </summary>
    private const string cfgEventsMonitoringRange1 = "  <signal_value>\r\n" +
      "    name='Range 01 RangeUpper'\r\n" +
      "    signal='CAN 01'::'SIM_51499999_ID_A'::'10'::'MAP'\r\n" +
      "    mode=gte\r\n" +
      "    term=0\r\n" +
      "    continuity=0\r\n" +
      "    repeatinterval=0\r\n" +
      "    <actions>\r\n" +
      "    </actions>\r\n" +
      "  </signal_value>\r\n" +
      "  <signal_value>\r\n" +
      "    name='Range 01 RangeLower'\r\n" +
      "    signal='CAN 01'::'SIM_51499999_ID_A'::'10'::'MAP'\r\n" +
      "    mode=lt\r\n" +
      "    term=5\r\n" +
      "    continuity=0\r\n" +
      "    repeatinterval=0\r\n" +
      "    <actions>\r\n" +
      "    </actions>\r\n" +
      "  </signal_value>\r\n";
    /// <summary>
    /// Range 02 on TPS_Volt, with upper gte 1 and lower lt 2; both halves carry identical actions.
    /// Each limit warning has two parameters, one with a literal value and one with a dynamic_value
    /// naming the UDS signal Front_right. Each trigger action lists two groups, 'Range 02' from
    /// cfgTriggersMonitoringRanges and 'Trigger group 02', so one trigger action may name several
    /// groups.
    /// </summary>
    private const string cfgEventsMonitoringRange2 = "  <signal_value>\r\n" +
      "    name='Range 02 RangeUpper'\r\n" +
      "    signal='CAN 01'::'SIM_51499999_ID_A'::'10'::'TPS_Volt'\r\n" +
      "    mode=gte\r\n" +
      "    term=1\r\n" +
      "    continuity=0\r\n" +
      "    repeatinterval=0\r\n" +
      "    <actions>\r\n" +
      "      <hid_limitwarning>\r\n" +
      "        priority=5\r\n" +
      "        class=4\r\n" +
      "        suppressstartupwarning=0\r\n" +
      "        <parameter>\r\n" +
      "          name='test'\r\n" +
      "          dynamic_value='Front_right'\r\n" +
      "        </parameter>\r\n" +
      "        <parameter>\r\n" +
      "          name='asdf'\r\n" +
      "          value='qwer'\r\n" +
      "        </parameter>\r\n" +
      "      </hid_limitwarning>\r\n" +
      "      <trigger>\r\n" +
      "        mode=edge_pos\r\n" +
      "        <group>\r\n" +
      "          name='Range 02'\r\n" +
      "        </group>\r\n" +
      "        <group>\r\n" +
      "          name='Trigger group 02'\r\n" +
      "        </group>\r\n" +
      "      </trigger>\r\n" +
      "      <eventlist>\r\n" +
      "      </eventlist>\r\n" +
      "    </actions>\r\n" +
      "  </signal_value>\r\n" +
      "  <signal_value>\r\n" +
      "    name='Range 02 RangeLower'\r\n" +
      "    signal='CAN 01'::'SIM_51499999_ID_A'::'10'::'TPS_Volt'\r\n" +
      "    mode=lt\r\n" +
      "    term=2\r\n" +
      "    continuity=0\r\n" +
      "    repeatinterval=0\r\n" +
      "    <actions>\r\n" +
      "      <hid_limitwarning>\r\n" +
      "        priority=5\r\n" +
      "        class=4\r\n" +
      "        suppressstartupwarning=0\r\n" +
      "        <parameter>\r\n" +
      "          name='test'\r\n" +
      "          dynamic_value='Front_right'\r\n" +
      "        </parameter>\r\n" +
      "        <parameter>\r\n" +
      "          name='asdf'\r\n" +
      "          value='qwer'\r\n" +
      "        </parameter>\r\n" +
      "      </hid_limitwarning>\r\n" +
      "      <trigger>\r\n" +
      "        mode=edge_pos\r\n" +
      "        <group>\r\n" +
      "          name='Range 02'\r\n" +
      "        </group>\r\n" +
      "        <group>\r\n" +
      "          name='Trigger group 02'\r\n" +
      "        </group>\r\n" +
      "      </trigger>\r\n" +
      "      <eventlist>\r\n" +
      "      </eventlist>\r\n" +
      "    </actions>\r\n" +
      "  </signal_value>\r\n";
    /// <summary>
    /// Triggergroup 'Range 02' in mode=or. Both halves of cfgEventsMonitoringRange2 name it, and
    /// the second MDF timelog records it.
    /// </summary>
    private const string cfgTriggersMonitoringRanges = "  <triggergroup>\r\n" +
      "    name='Range 02'\r\n" +
      "    mode=or\r\n" +
      "    logmessage_on_trigger=0\r\n" +
      "  </triggergroup>\r\n";
    /// <summary>
    /// Standard trigger with term=1 that joins 'Trigger group 01'. maxtriggernum=0 and the other
    /// zero-valued keys are written out.
    /// </summary>
    private const string cfgTriggersTriggerStandard1 = "  <trigger>\r\n" +
      "    name='Standard trigger 01'\r\n" +
      "    term=1\r\n" +
      "    continuity=0\r\n" +
      "    persistence=none\r\n" +
      "    maxtriggernum=0\r\n" +
      "    logmessage_on_trigger=0\r\n" +
      "    <group>\r\n" +
      "      name='Trigger group 01'\r\n" +
      "    </group>\r\n" +
      "  </trigger>\r\n";
    /// <summary>
    /// Same as cfgTriggersTriggerStandard1 but with term=2, in the same group.
    /// </summary>
    private const string cfgTriggersTriggerStandard2 = "  <trigger>\r\n" +
      "    name='Standard trigger 02'\r\n" +
      "    term=2\r\n" +
      "    continuity=0\r\n" +
      "    persistence=none\r\n" +
      "    maxtriggernum=0\r\n" +
      "    logmessage_on_trigger=0\r\n" +
      "    <group>\r\n" +
      "      name='Trigger group 01'\r\n" +
      "    </group>\r\n" +
      "  </trigger>\r\n";
    /// <summary>
    /// Level trigger with two levels, num=1 and num=2, each with its own setterm and timeout. The
    /// level numbers count up from 1 in listed order.
    /// </summary>
    private const string cfgTriggersTriggerLevel1 = "  <leveltrigger>\r\n" +
      "    name='Level trigger 01'\r\n" +
      "    timeout=0\r\n" +
      "    continuity=0\r\n" +
      "    persistence=none\r\n" +
      "    maxtriggernum=0\r\n" +
      "    logmessage_on_trigger=0\r\n" +
      "    <level>\r\n" +
      "      num=1\r\n" +
      "      setterm=1\r\n" +
      "      timeout=0\r\n" +
      "    </level>\r\n" +
      "    <level>\r\n" +
      "      num=2\r\n" +
      "      setterm=2\r\n" +
      "      timeout=0\r\n" +
      "    </level>\r\n" +
      "  </leveltrigger>\r\n";
    /// <summary>
    /// Level trigger with a single level, num=1, which shows the level list may hold one entry.
    /// </summary>
    private const string cfgTriggersTriggerLevel2 = "  <leveltrigger>\r\n" +
      "    name='Level trigger 02'\r\n" +
      "    timeout=0\r\n" +
      "    continuity=0\r\n" +
      "    persistence=none\r\n" +
      "    maxtriggernum=0\r\n" +
      "    logmessage_on_trigger=0\r\n" +
      "    <level>\r\n" +
      "      num=1\r\n" +
      "      setterm=1\r\n" +
      "      timeout=0\r\n" +
      "    </level>\r\n" +
      "  </leveltrigger>\r\n";
    /// <summary>
    /// Trigger group 01 in mode=or, joined by both standard triggers.
    /// </summary>
    private const string cfgTriggersTriggerGroup1 = "  <triggergroup>\r\n" +
      "    name='Trigger group 01'\r\n" +
      "    mode=or\r\n" +
      "    logmessage_on_trigger=0\r\n" +
      "  </triggergroup>\r\n";
    /// <summary>
    /// Trigger group 02 in mode=or, named by the monitoring trigger actions.
    /// </summary>
    private const string cfgTriggersTriggerGroup2 = "  <triggergroup>\r\n" +
      "    name='Trigger group 02'\r\n" +
      "    mode=or\r\n" +
      "    logmessage_on_trigger=0\r\n" +
      "  </triggergroup>\r\n";
    /// <summary>
    /// Opening of a dataset: a &lt;settings&gt; block and an &lt;includes&gt; block at four-space
    /// indent, then an empty &lt;headerengines&gt; block. name and storagetarget are quoted, while
    /// alias is unquoted and contains spaces, so quoting depends on the key. The include has the
    /// same flags as cfgInclude1 but a different path.
    /// </summary>
    private const string cfgDataset1Header = "    <settings>\r\n" +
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
      "    </headerengines>\r\n";
    /// <summary>
    /// MDF 4.1 data file named 'MDF 4.1 1', with datafilesize 2000000000, which still fits in a
    /// signed 32-bit integer (maximum 2147483647). Timelogs attach to it through datafile='MDF 4.1
    /// 1'.
    /// </summary>
    private const string cfgDataset1DatafileMdf411 = "      <mdf41>\r\n" +
      "        name='MDF 4.1 1'\r\n" +
      "        datafilecreation=ondatasetbegin\r\n" +
      "        datafilecreationonlimit=1\r\n" +
      "        datafilesize=2000000000\r\n" +
      "        headerprofile=edr\r\n" +
      "        transpose_datablocks=0\r\n" +
      "        compressionlevel=6\r\n" +
      "        discardifempty=0\r\n" +
      "      </mdf41>\r\n";
    /// <summary>
    /// Second MDF 4.1 file, identical except for the name 'MDF 4.1 2'. The second file's timelog,
    /// both bus traces and the event writer name it in their datafile key.
    /// </summary>
    private const string cfgDataset1DatafileMdf412 = "      <mdf41>\r\n" +
      "        name='MDF 4.1 2'\r\n" +
      "        datafilecreation=ondatasetbegin\r\n" +
      "        datafilecreationonlimit=1\r\n" +
      "        datafilesize=2000000000\r\n" +
      "        headerprofile=edr\r\n" +
      "        transpose_datablocks=0\r\n" +
      "        compressionlevel=6\r\n" +
      "        discardifempty=0\r\n" +
      "      </mdf41>\r\n";
    /// <summary>
    /// Body of an ATFX timelog without enclosing tags. Unlike the MDF timelogs, it states its own
    /// format, creation and size keys instead of pointing at a datafile. The signal and trigger
    /// fragments below share its eight-space indent, so they fit in the same block after these
    /// keys.
    /// </summary>
    private const string cfgDataset1Atfx1TimelogParams = "        name='ATFX 1'\r\n" +
      "        alias='ATFX 1 Alias'\r\n" +
      "        datafileformat=atfx\r\n" +
      "        datafilecreation=ondatasetbegin\r\n" +
      "        datafilecreationonlimit=1\r\n" +
      "        datafilesize=2000000000\r\n" +
      "        datafiledataformat=float\r\n" +
      "        samplerate=1\r\n" +
      "        discardifempty=0\r\n";
    /// <summary>
    /// Signal entry at eight-space indent, the depth of the ATFX parameters, naming Pressure_Abs by
    /// its full four-part path.
    /// </summary>
    private const string cfgDataset1Atfx1TimelogSignal1 = "        <signal>\r\n" +
      "          name='CAN 01'::'SIM_51499999_ID_A'::'10'::'Pressure_Abs'\r\n" +
      "        </signal>\r\n";
    /// <summary>
    /// Companion ATFX signal entry for Pressure_Rel.
    /// </summary>
    private const string cfgDataset1Atfx1TimelogSignal2 = "        <signal>\r\n" +
      "          name='CAN 01'::'SIM_51499999_ID_A'::'10'::'Pressure_Rel'\r\n" +
      "        </signal>\r\n";
    /// <summary>
    /// ATFX trigger entry for 'Standard trigger 01', at the same depth as the ATFX parameters.
    /// </summary>
    private const string cfgDataset1Atfx1TimelogTrigger1 = "        <trigger>\r\n" +
      "          name='Standard trigger 01'\r\n" +
      "        </trigger>\r\n";
    /// <summary>
    /// ATFX trigger entry for 'Level trigger 01'.
    /// </summary>
    private const string cfgDataset1Atfx1TimelogTrigger2 = "        <trigger>\r\n" +
      "          name='Level trigger 01'\r\n" +
      "        </trigger>\r\n";
    /// <summary>
    /// Body of the first timelog on 'MDF 4.1 1': only name, alias and the datafile link. Its groups
    /// come from the deeper-indented group fragments.
    /// </summary>
    private const string cfgDataset1Mdf411Timelog1Params = "        name='MDF 4.1 1 Timelog 1'\r\n" +
      "        alias='MDF 4.1 1 Timelog 1 Alias'\r\n" +
      "        datafile='MDF 4.1 1'\r\n";
    /// <summary>
    /// Body of the second timelog on the same MDF file, with the same three keys.
    /// </summary>
    private const string cfgDataset1Mdf411Timelog2Params = "        name='MDF 4.1 1 Timelog 2'\r\n" +
      "        alias='MDF 4.1 1 Timelog 2 Alias'\r\n" +
      "        datafile='MDF 4.1 1'\r\n";
    /// <summary>
    /// Body of a signal group at ten-space indent, one level deeper than the timelog keys, with
    /// periodic sampling at samplerate=1.
    /// </summary>
    private const string cfgDataset1Mdf411Timelog1SignalGroup1Params = "          name='Signal Group 01 MDF 4.1 1 Timelog 1'\r\n" +
      "          sampletype=periodic\r\n" +
      "          samplerate=1\r\n";
    /// <summary>
    /// Signal entry at ten spaces, for use inside a signal group, naming Pressure_Abs.
    /// </summary>
    private const string cfgDataset1Mdf411Timelog1SignalGroup1Signal1 = "          <signal>\r\n" +
      "            name='CAN 01'::'SIM_51499999_ID_A'::'10'::'Pressure_Abs'\r\n" +
      "          </signal>\r\n";
    /// <summary>
    /// Signal-group entry for Pressure_Rel.
    /// </summary>
    private const string cfgDataset1Mdf411Timelog1SignalGroup1Signal2 = "          <signal>\r\n" +
      "            name='CAN 01'::'SIM_51499999_ID_A'::'10'::'Pressure_Rel'\r\n" +
      "          </signal>\r\n";
    /// <summary>
    /// Body of the second signal group of timelog 1, with the same sampling keys as the first.
    /// </summary>
    private const string cfgDataset1Mdf411Timelog1SignalGroup2Params = "          name='Signal Group 02 MDF 4.1 1 Timelog 1'\r\n" +
      "          sampletype=periodic\r\n" +
      "          samplerate=1\r\n";
    /// <summary>
    /// Signal-group entry for Temp1 on CAN 02.
    /// </summary>
    private const string cfgDataset1Mdf411Timelog1SignalGroup2Signal1 = "          <signal>\r\n" +
      "            name='CAN 02'::'DemoMessage'::'353'::'Temp1'\r\n" +
      "          </signal>\r\n";
    /// <summary>
    /// Signal-group entry for Temp2 on CAN 02.
    /// </summary>
    private const string cfgDataset1Mdf411Timelog1SignalGroup2Signal2 = "          <signal>\r\n" +
      "            name='CAN 02'::'DemoMessage'::'353'::'Temp2'\r\n" +
      "          </signal>\r\n";
    /// <summary>
    /// Three signal-group entries in one string, naming the CCP, XCP-on-CAN and KWP signals as
    /// namespace then name. These two-part paths must match the namespace and name keys of
    /// cfgSignalsCcp, cfgSignalsXcpCan and cfgSignalsKwp.
    /// </summary>
    private const string cfgDataset1Mdf411Timelog1SignalGroup2OtherSignals = "          <signal>\r\n" +
      "            name='A2L CCP'::'Voltage_1'\r\n" +
      "          </signal>\r\n" +
      "          <signal>\r\n" +
      "            name='A2L XCP CAN'::'Voltage_2'\r\n" +
      "          </signal>\r\n" +
      "          <signal>\r\n" +
      "            name='A2L KWP'::'Voltage_3'\r\n" +
      "          </signal>\r\n";
    /// <summary>
    /// Complete video stream group at eight spaces, with its own &lt;group&gt; tags, unlike the
    /// tagless signal-group bodies. It has samplerate=25 and one signal, 'Video signal 01'.
    /// </summary>
    private const string cfgDataset1Mdf411Timelog1VideoStream1 = "        <group>\r\n" +
      "          name='Video Stream 01 MDF 4.1 1 Timelog 1'\r\n" +
      "          samplerate=25\r\n" +
      "          <signal>\r\n" +
      "            name='VIDEO'::'Video signal 01'\r\n" +
      "          </signal>\r\n" +
      "        </group>\r\n";
    /// <summary>
    /// Second video stream group of timelog 1, recording 'Video signal 02'.
    /// </summary>
    private const string cfgDataset1Mdf411Timelog1VideoStream2 = "        <group>\r\n" +
      "          name='Video Stream 02 MDF 4.1 1 Timelog 1'\r\n" +
      "          samplerate=25\r\n" +
      "          <signal>\r\n" +
      "            name='VIDEO'::'Video signal 02'\r\n" +
      "          </signal>\r\n" +
      "        </group>\r\n";
    /// <summary>
    /// Body of the first trigger group of timelog 1, with the same sampling keys as the signal
    /// groups.
    /// </summary>
    private const string cfgDataset1Mdf411Timelog1TriggerGroup1Params = "          name='Trigger Group 01 MDF 4.1 1 Timelog 1'\r\n" +
      "          sampletype=periodic\r\n" +
      "          samplerate=1\r\n";
    /// <summary>
    /// Trigger entry at ten spaces for 'Cyclic trigger 01'.
    /// </summary>
    private const string cfgDataset1Mdf411Timelog1TriggerGroup1Trigger1 = "          <trigger>\r\n" +
      "            name='Cyclic trigger 01'\r\n" +
      "          </trigger>\r\n";
    /// <summary>
    /// Trigger entry for 'Trigger group 01'; a trigger group is listed the same way as a single
    /// trigger.
    /// </summary>
    private const string cfgDataset1Mdf411Timelog1TriggerGroup1Trigger2 = "          <trigger>\r\n" +
      "            name='Trigger group 01'\r\n" +
      "          </trigger>\r\n";
    /// <summary>
    /// Body of the second trigger group of timelog 1.
    /// </summary>
    private const string cfgDataset1Mdf411Timelog1TriggerGroup2Params = "          name='Trigger Group 02 MDF 4.1 1 Timelog 1'\r\n" +
      "          sampletype=periodic\r\n" +
      "          samplerate=1\r\n";
    /// <summary>
    /// Trigger entry for 'Cyclic trigger 02'.
    /// </summary>
    private const string cfgDataset1Mdf411Timelog1TriggerGroup2Trigger1 = "          <trigger>\r\n" +
      "            name='Cyclic trigger 02'\r\n" +
      "          </trigger>\r\n";
    /// <summary>
    /// Trigger entry for 'Trigger group 02'.
    /// </summary>
    private const string cfgDataset1Mdf411Timelog1TriggerGroup2Trigger2 = "          <trigger>\r\n" +
      "            name='Trigger group 02'\r\n" +
      "          </trigger>\r\n";
    /// <summary>
    /// Body of the first signal group of timelog 2.
    /// </summary>
    private const string cfgDataset1Mdf411Timelog2SignalGroup1Params = "          name='Signal Group 01 MDF 4.1 1 Timelog 2'\r\n" +
      "          sampletype=periodic\r\n" +
      "          samplerate=1\r\n";
    /// <summary>
    /// Entry for 'INTERNAL'::'Capacitator voltage', the signal defined in cfgSignalsUps1.
    /// </summary>
    private const string cfgDataset1Mdf411Timelog2SignalGroup1Signal1 = "          <signal>\r\n" +
      "            name='INTERNAL'::'Capacitator voltage'\r\n" +
      "          </signal>\r\n";
    /// <summary>
    /// Entry for the Sinus signal on CAN 06.
    /// </summary>
    private const string cfgDataset1Mdf411Timelog2SignalGroup1Signal2 = "          <signal>\r\n" +
      "            name='CAN 06'::'frmSimulationSinus'::'48'::'Sinus'\r\n" +
      "          </signal>\r\n";
    /// <summary>
    /// Body of the second signal group of timelog 2.
    /// </summary>
    private const string cfgDataset1Mdf411Timelog2SignalGroup2Params = "          name='Signal Group 02 MDF 4.1 1 Timelog 2'\r\n" +
      "          sampletype=periodic\r\n" +
      "          samplerate=1\r\n";
    /// <summary>
    /// Entry for U_Batt from the XCP-on-FlexRay station.
    /// </summary>
    private const string cfgDataset1Mdf411Timelog2SignalGroup2Signal1 = "          <signal>\r\n" +
      "            name='A2L XCP FlexRay'::'U_Batt'\r\n" +
      "          </signal>\r\n";
    /// <summary>
    /// Entry with a three-part path: the Ethernet statistic namespace plus the signal name from
    /// cfgSignalsBusStatisticEth2.
    /// </summary>
    private const string cfgDataset1Mdf411Timelog2SignalGroup2Signal2 = "          <signal>\r\n" +
      "            name='Internal'::'STATISTIC'::'Internal Number of error frames'\r\n" +
      "          </signal>\r\n";
    /// <summary>
    /// Video stream group recording 'Video signal 11', interface 2, channel 4.
    /// </summary>
    private const string cfgDataset1Mdf411Timelog2VideoStream1 = "        <group>\r\n" +
      "          name='Video Stream 01 MDF 4.1 1 Timelog 2'\r\n" +
      "          samplerate=25\r\n" +
      "          <signal>\r\n" +
      "            name='VIDEO'::'Video signal 11'\r\n" +
      "          </signal>\r\n" +
      "        </group>\r\n";
    /// <summary>
    /// Video stream group recording 'Video signal 12', the quad view of interface 2.
    /// </summary>
    private const string cfgDataset1Mdf411Timelog2VideoStream2 = "        <group>\r\n" +
      "          name='Video Stream 02 MDF 4.1 1 Timelog 2'\r\n" +
      "          samplerate=25\r\n" +
      "          <signal>\r\n" +
      "            name='VIDEO'::'Video signal 12'\r\n" +
      "          </signal>\r\n" +
      "        </group>\r\n";
    /// <summary>
    /// Body of the first trigger group of timelog 2.
    /// </summary>
    private const string cfgDataset1Mdf411Timelog2TriggerGroup1Params = "          name='Trigger Group 01 MDF 4.1 1 Timelog 2'\r\n" +
      "          sampletype=periodic\r\n" +
      "          samplerate=1\r\n";
    /// <summary>
    /// Entry naming the monitor 'Boolean 01', listed in a trigger group just like a trigger.
    /// </summary>
    private const string cfgDataset1Mdf411Timelog2TriggerGroup1Trigger1 = "          <trigger>\r\n" +
      "            name='Boolean 01'\r\n" +
      "          </trigger>\r\n";
    /// <summary>
    /// Entry naming the monitor 'Limit value 01'.
    /// </summary>
    private const string cfgDataset1Mdf411Timelog2TriggerGroup1Trigger2 = "          <trigger>\r\n" +
      "            name='Limit value 01'\r\n" +
      "          </trigger>\r\n";
    /// <summary>
    /// Body of the second trigger group of timelog 2.
    /// </summary>
    private const string cfgDataset1Mdf411Timelog2TriggerGroup2Params = "          name='Trigger Group 02 MDF 4.1 1 Timelog 2'\r\n" +
      "          sampletype=periodic\r\n" +
      "          samplerate=1\r\n";
    /// <summary>
    /// Entry naming the triggergroup 'Range 02'.
    /// </summary>
    private const string cfgDataset1Mdf411Timelog2TriggerGroup2Trigger1 = "          <trigger>\r\n" +
      "            name='Range 02'\r\n" +
      "          </trigger>\r\n";
    /// <summary>
    /// Entry naming the audio button trigger 'Red Button 02'.
    /// </summary>
    private const string cfgDataset1Mdf411Timelog2TriggerGroup2Trigger2 = "          <trigger>\r\n" +
      "            name='Red Button 02'\r\n" +
      "          </trigger>\r\n";
    /// <summary>
    /// Body of a second ATFX timelog, with the same keys as cfgDataset1Atfx1TimelogParams apart
    /// from name and alias.
    /// </summary>
    private const string cfgDataset1Atfx2TimelogParams = "        name='ATFX 2'\r\n" +
      "        alias='ATFX 2 Alias'\r\n" +
      "        datafileformat=atfx\r\n" +
      "        datafilecreation=ondatasetbegin\r\n" +
      "        datafilecreationonlimit=1\r\n" +
      "        datafilesize=2000000000\r\n" +
      "        datafiledataformat=float\r\n" +
      "        samplerate=1\r\n" +
      "        discardifempty=0\r\n";
    /// <summary>
    /// ATFX 2 signal entry for Temp2.
    /// </summary>
    private const string cfgDataset1Atfx2TimelogSignal1 = "        <signal>\r\n" +
      "          name='CAN 02'::'DemoMessage'::'353'::'Temp2'\r\n" +
      "        </signal>\r\n";
    /// <summary>
    /// ATFX 2 signal entry for Sinus on CAN 06.
    /// </summary>
    private const string cfgDataset1Atfx2TimelogSignal2 = "        <signal>\r\n" +
      "          name='CAN 06'::'frmSimulationSinus'::'48'::'Sinus'\r\n" +
      "        </signal>\r\n";
    /// <summary>
    /// ATFX 2 trigger entry for 'Standard trigger 02'.
    /// </summary>
    private const string cfgDataset1Atfx2TimelogTrigger1 = "        <trigger>\r\n" +
      "          name='Standard trigger 02'\r\n" +
      "        </trigger>\r\n";
    /// <summary>
    /// ATFX 2 trigger entry for 'Level trigger 02'.
    /// </summary>
    private const string cfgDataset1Atfx2TimelogTrigger2 = "        <trigger>\r\n" +
      "          name='Level trigger 02'\r\n" +
      "        </trigger>\r\n";
    /// <summary>
    /// Body of the timelog on 'MDF 4.1 2', with the same three keys as the first file's timelogs.
    /// </summary>
    private const string cfgDataset1Mdf412Timelog1Params = "        name='MDF 4.1 2 Timelog 1'\r\n" +
      "        alias='MDF 4.1 2 Timelog 1 Alias'\r\n" +
      "        datafile='MDF 4.1 2'\r\n";
    /// <summary>
    /// Body of the first signal group of the 'MDF 4.1 2' timelog.
    /// </summary>
    private const string cfgDataset1Mdf412Timelog1SignalGroup1Params = "          name='Signal Group 01 MDF 4.1 2 Timelog 1'\r\n" +
      "          sampletype=periodic\r\n" +
      "          samplerate=1\r\n";
    /// <summary>
    /// Entry for TPS_Volt under LIN 01, a four-part path that starts with the LIN channel alias.
    /// </summary>
    private const string cfgDataset1Mdf412Timelog1SignalGroup1Signal1 = "          <signal>\r\n" +
      "            name='LIN 01'::'SIM_51499999_ID_A'::'10'::'TPS_Volt'\r\n" +
      "          </signal>\r\n";
    /// <summary>
    /// Entry for U_Batt, which the second timelog of the first file also records.
    /// </summary>
    private const string cfgDataset1Mdf412Timelog1SignalGroup1Signal2 = "          <signal>\r\n" +
      "            name='A2L XCP FlexRay'::'U_Batt'\r\n" +
      "          </signal>\r\n";
    /// <summary>
    /// Body of the second signal group of the 'MDF 4.1 2' timelog.
    /// </summary>
    private const string cfgDataset1Mdf412Timelog1SignalGroup2Params = "          name='Signal Group 02 MDF 4.1 2 Timelog 1'\r\n" +
      "          sampletype=periodic\r\n" +
      "          samplerate=1\r\n";
    /// <summary>
    /// Entry for Front_left under the UDS namespace.
    /// </summary>
    private const string cfgDataset1Mdf412Timelog1SignalGroup2Signal1 = "          <signal>\r\n" +
      "            name='pdx UDS'::'513'::'Front_left'\r\n" +
      "          </signal>\r\n";
    /// <summary>
    /// Entry for Front_right under the UDS namespace.
    /// </summary>
    private const string cfgDataset1Mdf412Timelog1SignalGroup2Signal2 = "          <signal>\r\n" +
      "            name='pdx UDS'::'513'::'Front_right'\r\n" +
      "          </signal>\r\n";
    /// <summary>
    /// Video stream group for 'Video signal 01' in the second file's timelog.
    /// </summary>
    private const string cfgDataset1Mdf412Timelog1VideoStream1 = "        <group>\r\n" +
      "          name='Video Stream 01 MDF 4.1 2 Timelog 1'\r\n" +
      "          samplerate=25\r\n" +
      "          <signal>\r\n" +
      "            name='VIDEO'::'Video signal 01'\r\n" +
      "          </signal>\r\n" +
      "        </group>\r\n";
    /// <summary>
    /// Video stream group for 'Video signal 02' in the second file's timelog.
    /// </summary>
    private const string cfgDataset1Mdf412Timelog1VideoStream2 = "        <group>\r\n" +
      "          name='Video Stream 02 MDF 4.1 2 Timelog 1'\r\n" +
      "          samplerate=25\r\n" +
      "          <signal>\r\n" +
      "            name='VIDEO'::'Video signal 02'\r\n" +
      "          </signal>\r\n" +
      "        </group>\r\n";
    /// <summary>
    /// Body of the first trigger group of the 'MDF 4.1 2' timelog.
    /// </summary>
    private const string cfgDataset1Mdf412Timelog1TriggerGroup1Params = "          name='Trigger Group 01 MDF 4.1 2 Timelog 1'\r\n" +
      "          sampletype=periodic\r\n" +
      "          samplerate=1\r\n";
    /// <summary>
    /// Entry for the button trigger 'Red Button 01'.
    /// </summary>
    private const string cfgDataset1Mdf412Timelog1TriggerGroup1Trigger1 = "          <trigger>\r\n" +
      "            name='Red Button 01'\r\n" +
      "          </trigger>\r\n";
    /// <summary>
    /// Entry for the button trigger 'Microphone Button 01'.
    /// </summary>
    private const string cfgDataset1Mdf412Timelog1TriggerGroup1Trigger2 = "          <trigger>\r\n" +
      "            name='Microphone Button 01'\r\n" +
      "          </trigger>\r\n";
    /// <summary>
    /// Body of the second trigger group of the 'MDF 4.1 2' timelog.
    /// </summary>
    private const string cfgDataset1Mdf412Timelog1TriggerGroup2Params = "          name='Trigger Group 02 MDF 4.1 2 Timelog 1'\r\n" +
      "          sampletype=periodic\r\n" +
      "          samplerate=1\r\n";
    /// <summary>
    /// Entry for 'Standard trigger 01'.
    /// </summary>
    private const string cfgDataset1Mdf412Timelog1TriggerGroup2Trigger1 = "          <trigger>\r\n" +
      "            name='Standard trigger 01'\r\n" +
      "          </trigger>\r\n";
    /// <summary>
    /// Entry for 'Cyclic trigger 02'.
    /// </summary>
    private const string cfgDataset1Mdf412Timelog1TriggerGroup2Trigger2 = "          <trigger>\r\n" +
      "            name='Cyclic trigger 02'\r\n" +
      "          </trigger>\r\n";
    /// <summary>
    /// Body of a bus trace stored in 'MDF 4.1 2', with traceinternalevents=1. The bus templates
    /// below share its eight-space indent.
    /// </summary>
    private const string cfgDataset1Mdf412Trace1Params = "        name='MDF 4.1 2 Bus trace 1'\r\n" +
      "        alias='MDF 4.1 2 Bus trace 1 Alias'\r\n" +
      "        datafile='MDF 4.1 2'\r\n" +
      "        traceinternalevents=1\r\n";
    /// <summary>
    /// Second bus trace body in the same MDF file, with the same keys.
    /// </summary>
    private const string cfgDataset1Mdf412Trace2Params = "        name='MDF 4.1 2 Bus trace 2'\r\n" +
      "        alias='MDF 4.1 2 Bus trace 2 Alias'\r\n" +
      "        datafile='MDF 4.1 2'\r\n" +
      "        traceinternalevents=1\r\n";
    /// <summary>
    /// Body of a standalone trace in an ASCII trace format. It has its own file creation and size
    /// keys, tracealltriggers=1 and relative timestamps.
    /// </summary>
    private const string cfgDatasetTraceAscii1Params = "        name='Vector ASCII 1'\r\n" +
      "        alias='Vector ASCII 1 Alias'\r\n" +
      "        fileformat=vector_asc\r\n" +
      "        datafilecreation=ondatasetbegin\r\n" +
      "        datafilecreationonlimit=1\r\n" +
      "        datafilesize=2000000000\r\n" +
      "        traceinternalevents=1\r\n" +
      "        tracealltriggers=1\r\n" +
      "        timestampformat=relative\r\n" +
      "        discardifempty=0\r\n";
    /// <summary>
    /// Second standalone ASCII trace, identical apart from name and alias.
    /// </summary>
    private const string cfgDatasetTraceAscii2Params = "        name='Vector ASCII 2'\r\n" +
      "        alias='Vector ASCII 2 Alias'\r\n" +
      "        fileformat=vector_asc\r\n" +
      "        datafilecreation=ondatasetbegin\r\n" +
      "        datafilecreationonlimit=1\r\n" +
      "        datafilesize=2000000000\r\n" +
      "        traceinternalevents=1\r\n" +
      "        tracealltriggers=1\r\n" +
      "        timestampformat=relative\r\n" +
      "        discardifempty=0\r\n";
    /// <summary>
    /// Bus entry template for String.Format: {0} is replaced on the line after bustype=can, at
    /// ten-space indent. The literal holds no other braces, so it needs no escaping. An argument
    /// spanning several lines has to carry its own indentation for every line after the first.
    /// </summary>
    private const string cfgDatasetTraceCan = "        <bus>\r\n" +
      "          bustype=can\r\n" +
      "          {0}\r\n" +
      "        </bus>\r\n";
    /// <summary>
    /// LIN version of cfgDatasetTraceCan, with the placeholder in the same position.
    /// </summary>
    private const string cfgDatasetTraceLin = "        <bus>\r\n" +
      "          bustype=lin\r\n" +
      "          {0}\r\n" +
      "        </bus>\r\n";
    /// <summary>
    /// FlexRay version of the bus template.
    /// </summary>
    private const string cfgDatasetTraceFlexRay = "        <bus>\r\n" +
      "          bustype=flexray\r\n" +
      "          {0}\r\n" +
      "        </bus>\r\n";
    /// <summary>
    /// Ethernet version of the bus template.
    /// </summary>
    private const string cfgDatasetTraceEth = "        <bus>\r\n" +
      "          bustype=ethernet\r\n" +
      "          {0}\r\n" +
      "        </bus>\r\n";
    /// <summary>
    /// Trace trigger entry for 'Standard trigger 02' with writemode=0.
    /// </summary>
    private const string cfgDatasetTraceTriggerTraceTrigger1 = "        <tracetrigger>\r\n" +
      "          name='Standard trigger 02'\r\n" +
      "          writemode=0\r\n" +
      "        </tracetrigger>\r\n";
    /// <summary>
    /// Trace trigger entry for the monitor 'Limit value 01'.
    /// </summary>
    private const string cfgDatasetTraceTriggerTraceTrigger2 = "        <tracetrigger>\r\n" +
      "          name='Limit value 01'\r\n" +
      "          writemode=0\r\n" +
      "        </tracetrigger>\r\n";
    /// <summary>
    /// Body of a packet-capture trace, with the same creation and size keys as the ASCII traces but
    /// no trace or timestamp options.
    /// </summary>
    private const string cfgDatasetTracePcap1Params = "        name='PCAP 1'\r\n" +
      "        alias='PCAP 1 Alias'\r\n" +
      "        fileformat=pcap\r\n" +
      "        datafilecreation=ondatasetbegin\r\n" +
      "        datafilecreationonlimit=1\r\n" +
      "        datafilesize=2000000000\r\n" +
      "        discardifempty=0\r\n";
    /// <summary>
    /// AVI writer at six spaces with its own tags, samplerate=25 and one video signal, 'Video
    /// signal 01'.
    /// </summary>
    private const string cfgDataset1Avi = "      <video>\r\n" +
      "        name='AVI 01'\r\n" +
      "        alias='AVI 01 Alias'\r\n" +
      "        samplerate=25\r\n" +
      "        datafilecreation=ondatasetbegin\r\n" +
      "        datafilecreationonlimit=1\r\n" +
      "        datafilesize=2000000000\r\n" +
      "        fileformat=avi\r\n" +
      "        discardifempty=0\r\n" +
      "        <signal>\r\n" +
      "          name='VIDEO'::'Video signal 01'\r\n" +
      "        </signal>\r\n" +
      "      </video>\r\n";
    /// <summary>
    /// GPX writer with samplerate=4 and no signal list.
    /// </summary>
    private const string cfgDataset1Gpx1 = "      <gpx>\r\n" +
      "        name='GPX 1'\r\n" +
      "        alias='GPX 1 Alias'\r\n" +
      "        samplerate=4\r\n" +
      "      </gpx>\r\n";
    /// <summary>
    /// WAV writer whose audiodevice repeats the name key of cfgHeaderAudioCasm.
    /// </summary>
    private const string cfgDataset1Wav = "      <audio>\r\n" +
      "        name='WAV 1'\r\n" +
      "        alias='WAV 1 Alias'\r\n" +
      "        audiodevice='G.i.N. CASM2T3L'\r\n" +
      "      </audio>\r\n";
    /// <summary>
    /// Body of a min/max writer with binary fileformat and persistence=dataset; the three signal
    /// entries below share its indent.
    /// </summary>
    private const string cfgDataset1MinMax1Params = "        name='CTC BIN 1'\r\n" +
      "        alias='CTC BIN 1 Alias'\r\n" +
      "        fileformat=lantavio_bin\r\n" +
      "        samplerate=1\r\n" +
      "        persistence=dataset\r\n";
    /// <summary>
    /// Min/max signal entry for Temp1.
    /// </summary>
    private const string cfgDataset1MinMax1Signal1 = "        <signal>\r\n" +
      "          name='CAN 02'::'DemoMessage'::'353'::'Temp1'\r\n" +
      "        </signal>\r\n";
    /// <summary>
    /// Min/max signal entry for Temp2.
    /// </summary>
    private const string cfgDataset1MinMax1Signal2 = "        <signal>\r\n" +
      "          name='CAN 02'::'DemoMessage'::'353'::'Temp2'\r\n" +
      "        </signal>\r\n";
    /// <summary>
    /// Min/max signal entry for the CCP Voltage_1.
    /// </summary>
    private const string cfgDataset1MinMax1Signal3 = "        <signal>\r\n" +
      "          name='A2L CCP'::'Voltage_1'\r\n" +
      "        </signal>\r\n";
    /// <summary>
    /// Body of a classing writer of type peakvalue with method=peak and ASCII fileformat.
    /// </summary>
    private const string cfgDataset1Classing1Params = "        name='CTC ASCII 1'\r\n" +
      "        alias='CTC ASCII 1 Alias'\r\n" +
      "        type=peakvalue\r\n" +
      "        method=peak\r\n" +
      "        fileformat=lantavio_asc\r\n" +
      "        samplerate=1\r\n" +
      "        persistence=dataset\r\n";
    /// <summary>
    /// Classing signal entry that carries classes, start, end, hysteresis and reference besides the
    /// name. Classing entries are thus richer than plain signal entries.
    /// </summary>
    private const string cfgDataset1Classing1Signal = "        <signal>\r\n" +
      "          name='CAN 06'::'frmSimulationSinus'::'48'::'Sinus'\r\n" +
      "          classes=1\r\n" +
      "          start=0\r\n" +
      "          end=0\r\n" +
      "          hysteresis=0\r\n" +
      "          reference=0\r\n" +
      "        </signal>\r\n";
    /// <summary>
    /// Body of a second classing writer: type timeatlevel, method=spotsample, binary fileformat and
    /// openborderclasses=0.
    /// </summary>
    private const string cfgDataset1Classing2Params = "        name='CTC BIN 2'\r\n" +
      "        alias='CTC BIN 2 Alias'\r\n" +
      "        type=timeatlevel\r\n" +
      "        method=spotsample\r\n" +
      "        fileformat=lantavio_bin\r\n" +
      "        samplerate=1\r\n" +
      "        persistence=dataset\r\n" +
      "        openborderclasses=0\r\n";
    /// <summary>
    /// Classing entry for Temp1, without the reference key used in cfgDataset1Classing1Signal.
    /// </summary>
    private const string cfgDataset1Classing2Signal1 = "        <signal>\r\n" +
      "          name='CAN 02'::'DemoMessage'::'353'::'Temp1'\r\n" +
      "          classes=1\r\n" +
      "          start=0\r\n" +
      "          end=0\r\n" +
      "          hysteresis=0\r\n" +
      "        </signal>\r\n";
    /// <summary>
    /// Classing entry for Temp2, with the same keys.
    /// </summary>
    private const string cfgDataset1Classing2Signal2 = "        <signal>\r\n" +
      "          name='CAN 02'::'DemoMessage'::'353'::'Temp2'\r\n" +
      "          classes=1\r\n" +
      "          start=0\r\n" +
      "          end=0\r\n" +
      "          hysteresis=0\r\n" +
      "        </signal>\r\n";
    /// <summary>
    /// Classing entry for the CCP Voltage_1, with the same keys.
    /// </summary>
    private const string cfgDataset1Classing2Signal3 = "        <signal>\r\n" +
      "          name='A2L CCP'::'Voltage_1'\r\n" +
      "          classes=1\r\n" +
      "          start=0\r\n" +
      "          end=0\r\n" +
      "          hysteresis=0\r\n" +
      "        </signal>\r\n";
    /// <summary>
    /// J1939 DM1 log writer bound to station 'DBC J1939', the station the J1939 signals name.
    /// skiptimespan and writetimestamp are both 0.
    /// </summary>
    private const string cfgDataset1J1939Log1 = "      <j1939>\r\n" +
      "        name='J1939 DM1 Log 01'\r\n" +
      "        alias='J1939 DM1 Log 01 Alias'\r\n" +
      "        datafilecreation=ondatasetbegin\r\n" +
      "        datafilecreationonlimit=1\r\n" +
      "        datafilesize=2000000000\r\n" +
      "        station='DBC J1939'\r\n" +
      "        skiptimespan=0\r\n" +
      "        writetimestamp=0\r\n" +
      "        discardifempty=0\r\n" +
      "      </j1939>\r\n";
    /// <summary>
    /// DLT writer listing two station keys, one per DLT station fragment and in the same order; a
    /// repeated key is how several stations are given.
    /// </summary>
    private const string cfgDataset1Dlt1 = "      <dlt>\r\n" +
      "        name='DLT 1'\r\n" +
      "        alias='DLT 1 Alias'\r\n" +
      "        datafilecreation=ondatasetbegin\r\n" +
      "        datafilecreationonlimit=1\r\n" +
      "        datafilesize=2000000000\r\n" +
      "        station='DLT-Station 1'\r\n" +
      "        station='DLT-Station 2'\r\n" +
      "        discardifempty=0\r\n" +
      "      </dlt>\r\n";
    /// <summary>
    /// Event writer into 'MDF 4.1 2', with one event entry naming 'Standard trigger 01' and
    /// type=trigger.
    /// </summary>
    private const string cfgDataset1EventWriter1 = "      <eventwriter>\r\n" +
      "        name='MDF 4.1 2 Event Writer 1'\r\n" +
      "        datafile='MDF 4.1 2'\r\n" +
      "        <event>\r\n" +
      "          name='Standard trigger 01'\r\n" +
      "          type=trigger\r\n" +
      "        </event>\r\n" +
      "      </eventwriter>\r\n";
    /// <summary>
    /// Ringbuffer settings block. Compared with cfgDataset1Header, it adds endless=1 and drops
    /// span, logfilelocation, embeddedconfigfile and ziponclose. It comes without includes or
    /// header engines.
    /// </summary>
    private const string cfgRingbuffer1Header = "    <settings>\r\n" +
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
      "    </settings>\r\n";
    /// <summary>
    /// Body of a compressed ASCII trace in the ringbuffer. datafilemaxtotalsize is 20000000000, ten
    /// times the datafilesize of 2000000000. That total exceeds the signed 32-bit maximum of
    /// 2147483647, so whatever writes it needs a 64-bit value. snapshot=1 and snapshotnumfiles=0
    /// appear only in ringbuffer fragments.
    /// </summary>
    private const string cfgRingbufferTraceAsciiCompParams = "        name='Vector ASCII compressed 1'\r\n" +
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
    /// <summary>
    /// Ringbuffer packet-capture trace, with the same total-size and snapshot keys as
    /// cfgRingbufferTraceAsciiCompParams.
    /// </summary>
    private const string cfgRingbufferTracePcapParams = "        name='PCAP 2'\r\n" +
      "        alias='PCAP 2 Alias'\r\n" +
      "        fileformat=pcap\r\n" +
      "        datafilecreation=ondatasetbegin\r\n" +
      "        datafilecreationonlimit=1\r\n" +
      "        datafilesize=2000000000\r\n" +
      "        datafilemaxtotalsize=20000000000\r\n" +
      "        snapshot=1\r\n" +
      "        snapshotnumfiles=0\r\n" +
      "        discardifempty=0\r\n";
    /// <summary>
    /// Ringbuffer AVI writer at samplerate=30 for 'Video signal 08'. It adds the total-size and
    /// snapshot keys that the dataset AVI writer lacks.
    /// </summary>
    private const string cfgRingbuffer1Avi = "      <video>\r\n" +
      "        name='AVI 02'\r\n" +
      "        alias='AVI 02 Alias'\r\n" +
      "        samplerate=30\r\n" +
      "        datafilecreation=ondatasetbegin\r\n" +
      "        datafilecreationonlimit=1\r\n" +
      "        datafilesize=2000000000\r\n" +
      "        datafilemaxtotalsize=20000000000\r\n" +
      "        fileformat=avi\r\n" +
      "        snapshot=1\r\n" +
      "        snapshotnumfiles=0\r\n" +
      "        discardifempty=0\r\n" +
      "        <signal>\r\n" +
      "          name='VIDEO'::'Video signal 08'\r\n" +
      "        </signal>\r\n" +
      "      </video>\r\n";
    /// <summary>
    /// Display name as a single key line at four spaces; cfgDisplayParams and cfgDisplaySignals
    /// share that indent.
    /// </summary>
    private const string cfgDisplayName = "    name='LANTAVIO Display'\r\n";
    /// <summary>
    /// Display keys plus buscheck and signalcheck sub-blocks, each with violation_priority=9 and
    /// status_priority=8.
    /// </summary>
    private const string cfgDisplayParams = "    autoscrolldefault=1\r\n" +
      "    autoscrolldelay=7200\r\n" +
      "    <buscheck>\r\n" +
      "      violation_priority=9\r\n" +
      "      status_priority=8\r\n" +
      "    </buscheck>\r\n" +
      "    <signalcheck>\r\n" +
      "      violation_priority=9\r\n" +
      "      status_priority=8\r\n" +
      "    </signalcheck>\r\n";
    /// <summary>
    /// Display signal entry pairing the full CAN 01 path of Pressure_Abs with a shorter
    /// displayname.
    /// </summary>
    private const string cfgDisplaySignals = "    <signal>\r\n" +
      "      name='CAN 01'::'SIM_51499999_ID_A'::'10'::'Pressure_Abs'\r\n" +
      "      displayname='Pressure_Abs'\r\n" +
      "    </signal>\r\n";
    #endregion
  }
}
