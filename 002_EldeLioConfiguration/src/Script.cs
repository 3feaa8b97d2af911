/*
 * Builds the menu tree that the script editor offers for this script language. The root
 * configuration holds nested submenus, and their leaves are snippets. Each snippet has a Click
 * function that yields text. GetMenuConfiguration creates every node, labels it from
 * ScriptEditorResources (or, for some operators, the operator symbol itself), attaches it to its
 * parent's MenuItems collection, and returns the root. The Click functions are stored lambdas, so
 * none of them runs while the tree is built. All but two return constant template text with
 * angle-bracket placeholders. Those two open a selection dialog over the active channels of the
 * script's MalNode and build the text from the channel the user picks.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using EldeLio.Configuration.Properties;
using CALVETIX.Acquisition.Model;
using CALVETIX.Acquisition.UserInterface.Explorer.Decorations;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.IPEmotion.Acquisition.MalApiEx;
using CALVETIX.Shared.Base;
using CALVETIX.Shared.Types;
using CALVETIX.Shared.Types.Configuration;

namespace EldeLio
{
    /// <summary>
    ///     Type definition of a generic mal script
    /// </summary>
    public partial class Script : LoggerObject, ILicensedFeature, ISupportSubConfig, IPatchAfterLoad
        { 
  #region Methods

        /// <summary>
        /// Takes no input and keeps no state between calls, so every call allocates a new tree
        /// rather than returning a shared one. ExcludeFromCodeCoverage keeps the method out of
        /// coverage measurement. The body repeats one pattern: create a node, set Click on leaves,
        /// then Add it to a parent. A node is reachable from the root only once its parent is
        /// itself on the chain up to root.
        /// </summary>
        [ExcludeFromCodeCoverage]
        private IMalScriptMenuConfiguration GetMenuConfiguration()
        {
            // root is the only value returned. Its MenuItems receive seven entries in this order:
            // the Event, special-functions, Signal, Misc and Trigger submenus, then the gateway
            // snippet and the user-defined-function snippet.
            var root = new MalScriptMenuConfiguration();

            // Every template reached through this submenu starts with "ON EVENT <EventName>". A
            // keyword then selects the event kind (CYCLE, FREE, SET, RESET, RECEIVE, TIMEOUT,
            // TIMER, TRIGGER, UPDATE, SYSTEM or HID_KEY), followed by its arguments and a braced
            // statement body.
            var menuEvent = new MalScriptSubMenuItem {Name = ScriptEditorResources.Menu_Event};
            root.MenuItems.Add(menuEvent);

            var snippetCyclic = new MalScriptMenuSnippet {Name = ScriptEditorResources.Menu_Event_CyclicEvent};
            // The angle-bracket parts, such as <Time [int]>, are plain characters in the returned
            // string. The square-bracketed suffix names the type the user should type there.
            // Nothing in this method fills them in.
            snippetCyclic.Click = () => "ON EVENT <EventName> CYCLE (<Time [int]>) { <Statement> }";

            // Click is assigned before the Add, but the order of the two steps does not matter.
            // The lambda is only stored here and runs later, when the item is invoked.
            menuEvent.MenuItems.Add(snippetCyclic);

            // The FREE form differs from CYCLE only in its argument: a bool expression instead of
            // an int time.
            var snippetFree = new MalScriptMenuSnippet {Name = ScriptEditorResources.Menu_Event_FreeEvent};
            snippetFree.Click = () => "ON EVENT <EventName> FREE (<Expression [bool]>) { <Statement> }";

            menuEvent.MenuItems.Add(snippetFree);

            // This submenu nests inside Event, so SET and RESET are reached as Event, then state
            // change, then the item. That is one level deeper than the cyclic and free snippets
            // added above.
            var menuStateChange = new MalScriptSubMenuItem {Name = ScriptEditorResources.Menu_Event_StateChange};
            menuEvent.MenuItems.Add(menuStateChange);

            var snippetSet = new MalScriptMenuSnippet {Name = ScriptEditorResources.Menu_Event_StateChange_Set};
            // SET and RESET share the same argument shape, a single bool expression. Only the
            // keyword differs.
            snippetSet.Click = () => "ON EVENT <EventName> SET (<Expression [bool]>) { <Statement> }";

            menuStateChange.MenuItems.Add(snippetSet);

            var snippetReset = new MalScriptMenuSnippet {Name = ScriptEditorResources.Menu_Event_StateChange_Reset};
            snippetReset.Click = () => "ON EVENT <EventName> RESET (<Expression [bool]>) { <Statement> }";

            menuStateChange.MenuItems.Add(snippetReset);

            // The receive submenu holds three RECEIVE forms that differ only in their single
            // argument: a signal name, a bus type or a bus alias.
            var menuReceive = new MalScriptSubMenuItem {Name = ScriptEditorResources.Menu_Event_ReceiveEvent};
            menuEvent.MenuItems.Add(menuReceive);

            var snippetSignalNameReceive = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_Event_ReceiveEvent_SignalName
            };

            // In this form the parentheses hold a signal name alone. The per-bus variants that
            // follow add ID arguments after a bus alias.
            snippetSignalNameReceive.Click = () => "ON EVENT <EventName> RECEIVE (<SignalName>) { <Statement> }";

            menuReceive.MenuItems.Add(snippetSignalNameReceive);

            var snippetBusTypeReceive = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_Event_ReceiveEvent_BusType
            };

            snippetBusTypeReceive.Click = () => "ON EVENT <EventName> RECEIVE (<BusType>) { <Statement> }";

            menuReceive.MenuItems.Add(snippetBusTypeReceive);

            var snippetBusAliasReceive = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_Event_ReceiveEvent_BusAlias
            };

            snippetBusAliasReceive.Click = () => "ON EVENT <EventName> RECEIVE (<BusAlias>) { <Statement> }";

            menuReceive.MenuItems.Add(snippetBusAliasReceive);

            // This CAN bus-alias submenu is added to menuEvent, not menuReceive, so it sits beside
            // the receive submenu at the Event level. The LIN and FlexRay submenus below are
            // attached the same way.
            var menuBusAliasCanReceive = new MalScriptSubMenuItem
            {
                Name = ScriptEditorResources.Menu_Event_ReceiveEvent_BusAlias_Can
            };

            menuEvent.MenuItems.Add(menuBusAliasCanReceive);

            var snippetBusAliasCanStaticReceive = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_Event_ReceiveEvent_BusAlias_Can_StaticId
            };

            // The static-ID form takes an extended-ID flag and one <ID>. The boundary form below
            // keeps the flag and replaces <ID> with the pair <ID1>, <ID2>.
            snippetBusAliasCanStaticReceive.Click = () =>
                "ON EVENT <EventName> RECEIVE (<CANBusAlias>, <ext. ID>, <ID>) { <Statement> }";

            menuBusAliasCanReceive.MenuItems.Add(snippetBusAliasCanStaticReceive);

            var snippetBusAliasCanBoundReceive = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_Event_ReceiveEvent_BusAlias_Can_Boundary
            };

            // Identical to the static form except for the ID pair, so both items share the CAN
            // bus-alias submenu.
            snippetBusAliasCanBoundReceive.Click = () =>
                "ON EVENT <EventName> RECEIVE (<CANBusAlias>, <ext. ID>, <ID1>, <ID2>) { <Statement> }";

            menuBusAliasCanReceive.MenuItems.Add(snippetBusAliasCanBoundReceive);

            var menuBusAliasLinReceive = new MalScriptSubMenuItem
            {
                Name = ScriptEditorResources.Menu_Event_ReceiveEvent_BusAlias_Lin
            };

            // The LIN forms have no extended-ID argument, unlike CAN. Static takes one <ID> and
            // boundary takes <ID1>, <ID2>.
            menuEvent.MenuItems.Add(menuBusAliasLinReceive);

            var snippetBusAliasLinStaticReceive = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_Event_ReceiveEvent_BusAlias_Lin_StaticId
            };

            snippetBusAliasLinStaticReceive.Click = () =>
                "ON EVENT <EventName> RECEIVE (<LINBusAlias>, <ID>) { <Statement> }";

            menuBusAliasLinReceive.MenuItems.Add(snippetBusAliasLinStaticReceive);

            var snippetBusAliasLinBoundReceive = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_Event_ReceiveEvent_BusAlias_Lin_Boundary
            };

            snippetBusAliasLinBoundReceive.Click = () =>
                "ON EVENT <EventName> RECEIVE (<LINBusAlias>, <ID1>, <ID2>) { <Statement> }";

            menuBusAliasLinReceive.MenuItems.Add(snippetBusAliasLinBoundReceive);

            var menuBusAliasFlexRayReceive = new MalScriptSubMenuItem
            {
                Name = ScriptEditorResources.Menu_Event_ReceiveEvent_BusAlias_FlexRay
            };

            // The FlexRay forms append <CycleDiv> and <CycleMod> after the ID or the ID pair. The
            // same pair reappears in the FlexRay TIMEOUT, UPDATE and CHECKALIVE templates.
            menuEvent.MenuItems.Add(menuBusAliasFlexRayReceive);

            var snippetBusAliasFlexRayStaticReceive = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_Event_ReceiveEvent_BusAlias_FlexRay_StaticId
            };

            snippetBusAliasFlexRayStaticReceive.Click = () =>
                "ON EVENT <EventName> RECEIVE (<FlexRayBusAlias>, <ID>, <CycleDiv>, <CycleMod>) { <Statement> }";

            menuBusAliasFlexRayReceive.MenuItems.Add(snippetBusAliasFlexRayStaticReceive);

            var snippetBusAliasFlexRayBoundReceive = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_Event_ReceiveEvent_BusAlias_FlexRay_Boundary
            };

            snippetBusAliasFlexRayBoundReceive.Click = () =>
                "ON EVENT <EventName> RECEIVE (<FlexRayBusAlias>, <ID1>, <ID2>, <CycleDiv>, <CycleMod>) { <Statement> }";

            menuBusAliasFlexRayReceive.MenuItems.Add(snippetBusAliasFlexRayBoundReceive);

            // Each timeout template puts <Time [int]> first, then the bus selector. The CAN, LIN
            // and FlexRay variants repeat, after the time, the argument lists of the matching
            // static-ID RECEIVE forms.
            var menuTimeout = new MalScriptSubMenuItem {Name = ScriptEditorResources.Menu_Event_Timeout};

            menuEvent.MenuItems.Add(menuTimeout);

            var snippetBusTypeTimeout = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_Event_Timeout_BusType
            };

            snippetBusTypeTimeout.Click = () =>
                "ON EVENT <EventName> TIMEOUT (<Time [int]>, <Bustyp>) { <Statement> }";

            menuTimeout.MenuItems.Add(snippetBusTypeTimeout);

            var snippetBusAliasTimeout = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_Event_Timeout_BusAlias
            };

            snippetBusAliasTimeout.Click = () =>
                "ON EVENT <EventName> TIMEOUT (<Time [int]>, <Busalias>) { <Statement> }";

            menuTimeout.MenuItems.Add(snippetBusAliasTimeout);

            // Unlike under RECEIVE, the per-bus timeout variants get no submenus of their own.
            // They are added straight to menuTimeout next to the bus-type and bus-alias forms,
            // giving five items in one list.
            var snippetBusAliasCanTimeout = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_Event_Timeout_BusAlias_Can
            };

            snippetBusAliasCanTimeout.Click = () =>
                "ON EVENT <EventName> TIMEOUT (<Time [int]>, <CANBusAlias>, <ext. ID>, <ID>) { <Statement> }";

            menuTimeout.MenuItems.Add(snippetBusAliasCanTimeout);

            var snippetBusAliasLinTimeout = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_Event_Timeout_BusAlias_Lin
            };

            snippetBusAliasLinTimeout.Click = () =>
                "ON EVENT <EventName> TIMEOUT (<Time [int]>, <LINBusAlias>, <ID>) { <Statement> }";

            menuTimeout.MenuItems.Add(snippetBusAliasLinTimeout);

            var snippetBusAliasFlexRayTimeout = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_Event_Timeout_BusAlias_FlexRay
            };

            snippetBusAliasFlexRayTimeout.Click = () =>
                "ON EVENT <EventName> TIMEOUT (<Time [int]>, <FlexRayBusAlias>, <ID>, <CycleDiv>, <CycleMod>) { <Statement> }";

            menuTimeout.MenuItems.Add(snippetBusAliasFlexRayTimeout);

            // The timer submenu has two entries. The automatic form takes a bool condition and a
            // time. The manual form takes only a time and lays out .start and .stop lines for the
            // event.
            var menuTimer = new MalScriptSubMenuItem {Name = ScriptEditorResources.Menu_Event_Timer};

            menuEvent.MenuItems.Add(menuTimer);

            var snippetTimerAutomatic = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_Event_Timer_Automatic
            };

            snippetTimerAutomatic.Click = () =>
                "ON EVENT <EventName> TIMER (<Expressions [bool]>, <Time [int]>); { <Statement> }";

            menuTimer.MenuItems.Add(snippetTimerAutomatic);

            var snippetTimerManual = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_Event_Timer_Manual
            };

            // The \r\n escapes split this template into three lines with CR LF endings. The
            // system-time, trigger and gateway templates use the same escapes for their layout.
            snippetTimerManual.Click = () =>
                "ON EVENT <EventName> TIMER (<Time [int]>);\r\n<EventName>.start\r\n<EventName>.stop { <Statement> }";

            menuTimer.MenuItems.Add(snippetTimerManual);

            var snippetTriggerTrigger = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_Event_Timer_TriggerEvent
            };

            // Although its resource key sits under the timer entries, this TRIGGER snippet is
            // added straight to menuEvent. It therefore appears as a direct Event item after the
            // timer submenu, not inside it.
            snippetTriggerTrigger.Click = () => "ON EVENT <EventName> TRIGGER (<TriggerName>) { <Statement> }";

            menuEvent.MenuItems.Add(snippetTriggerTrigger);

            // The UPDATE templates follow the static-ID RECEIVE argument lists: signal name, CAN
            // alias with ext. ID and ID, LIN alias with ID, and FlexRay alias with ID and the
            // cycle pair. This submenu has no bus-type form.
            var menuValueChange = new MalScriptSubMenuItem
            {
                Name = ScriptEditorResources.Menu_Event_ValueChange
            };

            menuEvent.MenuItems.Add(menuValueChange);

            var snippetSignalNameValueChange = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_Event_ValueChange_SignalName
            };

            snippetSignalNameValueChange.Click = () => "ON EVENT <EventName> UPDATE (<SignalName>) { <Statement> }";

            menuValueChange.MenuItems.Add(snippetSignalNameValueChange);

            var snippetBusAliasCanValueChange = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_Event_ValueChange_BusAlias_Can
            };

            snippetBusAliasCanValueChange.Click = () => "ON EVENT <EventName> UPDATE (<CANBusAlias>, <ext. ID>, <ID>) { <Statement> }";

            menuValueChange.MenuItems.Add(snippetBusAliasCanValueChange);

            var snippetBusAliasLinValueChange = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_Event_ValueChange_BusAlias_Lin
            };

            snippetBusAliasLinValueChange.Click = () => "ON EVENT <EventName> UPDATE (<LINBusAlias>, <ID>) { <Statement> }";

            menuValueChange.MenuItems.Add(snippetBusAliasLinValueChange);

            var snippetBusAliasFlexRayValueChange = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_Event_ValueChange_BusAlias_FlexRay
            };

            snippetBusAliasFlexRayValueChange.Click = () =>
                "ON EVENT <EventName> UPDATE (<FlexRayBusAlias>, <ID>, <CycleDiv>, <CycleMod>) { <Statement> }";

            menuValueChange.MenuItems.Add(snippetBusAliasFlexRayValueChange);

            // The system-event submenu holds eight snippets. Each passes one fixed keyword to
            // SYSTEM: STARTUP, SHUTDOWN, MEASBEGIN, MEASEND, RECORDINGBEGIN, RECORDINGEND,
            // USBPLUGGED or USBUNPLUGGED.
            var menuSystemEvent = new MalScriptSubMenuItem {Name = ScriptEditorResources.Menu_Event_SystemEvent};

            menuEvent.MenuItems.Add(menuSystemEvent);

            var snippetSystemEventStart = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_Event_SystemEvent_SystemStart
            };

            snippetSystemEventStart.Click = () => "ON EVENT <EventName> SYSTEM (STARTUP) { <Statement> }";

            menuSystemEvent.MenuItems.Add(snippetSystemEventStart);

            var snippetSystemEventEnd = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_Event_SystemEvent_Shutdown
            };

            snippetSystemEventEnd.Click = () => "ON EVENT <EventName> SYSTEM (SHUTDOWN) { <Statement> }";

            menuSystemEvent.MenuItems.Add(snippetSystemEventEnd);

            var snippetSystemEventMeasurementStart = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_Event_SystemEvent_MeasurementStart
            };

            snippetSystemEventMeasurementStart.Click = () => "ON EVENT <EventName> SYSTEM (MEASBEGIN) { <Statement> }";

            menuSystemEvent.MenuItems.Add(snippetSystemEventMeasurementStart);

            var snippetSystemEventMeasurementEnd = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_Event_SystemEvent_MeasurementEnd
            };

            snippetSystemEventMeasurementEnd.Click = () => "ON EVENT <EventName> SYSTEM (MEASEND) { <Statement> }";

            menuSystemEvent.MenuItems.Add(snippetSystemEventMeasurementEnd);

            var snippetSystemEventRecordingStart = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_Event_SystemEvent_RecordingStart
            };

            snippetSystemEventRecordingStart.Click = () => "ON EVENT <event name> SYSTEM (RECORDINGBEGIN) { <Statement> }";

            menuSystemEvent.MenuItems.Add(snippetSystemEventRecordingStart);

            var snippetSystemEventRecordingEnd = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_Event_SystemEvent_RecordingEnd
            };

            snippetSystemEventRecordingEnd.Click = () => "ON EVENT <event name> SYSTEM (RECORDINGEND) { <Statement> }";

            menuSystemEvent.MenuItems.Add(snippetSystemEventRecordingEnd);

            var snippetSystemEventUsbPlugged = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_Event_SystemEvent_UsbPlugged
            };

            snippetSystemEventUsbPlugged.Click = () => "ON EVENT <event name> SYSTEM (USBPLUGGED) { <Statement> }";

            menuSystemEvent.MenuItems.Add(snippetSystemEventUsbPlugged);

            var snippetSystemEventUsbUnplugged = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_Event_SystemEvent_UsbUnplugged
            };

            snippetSystemEventUsbUnplugged.Click = () => "ON EVENT <event name> SYSTEM (USBUNPLUGGED) { <Statement> }";

            menuSystemEvent.MenuItems.Add(snippetSystemEventUsbUnplugged);

            // There are two HID_KEY templates. The one-device form leads with <DeviceID [int]>.
            // The all-devices form drops that argument and keeps key code, key event and time, in
            // the same order.
            var menuAbkEvent = new MalScriptSubMenuItem {Name = ScriptEditorResources.Menu_Event_AbkKeyEvent};

            menuEvent.MenuItems.Add(menuAbkEvent);

            var snippetAbkKeyOne = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_Event_AbkKeyEvent_OneDevice
            };

            snippetAbkKeyOne.Click = () => "ON EVENT <EventName> HID_KEY (<DeviceID [int]>, <KeyCode [string]>, <KeyEvent [string]>, <Time [int]> ) { <Statement> }";

            menuAbkEvent.MenuItems.Add(snippetAbkKeyOne);

            var snippetAbkKeyAll = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_Event_AbkKeyEvent_AllDevices
            };

            snippetAbkKeyAll.Click = () => "ON EVENT <EventName> HID_KEY (<KeyCode [string]>, <KeyEvent [string]>, <Time [int]> ) { <Statement> }";

            menuAbkEvent.MenuItems.Add(snippetAbkKeyAll);

            var snippetEventAssistant = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_Event_EventAssistant
            };

            snippetEventAssistant.Click = () => "";

            // Second top-level entry. It gathers call-style templates for sending on buses,
            // checking buses, device and power control, validity checks, displays, data-file
            // attachments and shutdown handling.
            var menuSpecialFunc = new MalScriptSubMenuItem {Name = ScriptEditorResources.Menu_SpecialFunc};

            root.MenuItems.Add(menuSpecialFunc);

            // The send submenu first holds the MESSAGE declaration template, then a nested
            // send-on-bus submenu with the call templates.
            var menuSend = new MalScriptSubMenuItem {Name = ScriptEditorResources.Menu_SpecialFunc_Send};

            menuSpecialFunc.MenuItems.Add(menuSend);

            var snippetBusMessageSend = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_SpecialFunc_Send_BusMessage
            };

            // A MESSAGE declaration takes a DLC and a braced block of sources. The bus-alias send
            // calls below take a <Message> as their first argument.
            snippetBusMessageSend.Click = () => "MESSAGE <MessageName> (<DLC [int]>) { <Sources> }";

            menuSend.MenuItems.Add(snippetBusMessageSend);

            var menuSendOnBus = new MalScriptSubMenuItem
            {
                Name = ScriptEditorResources.Menu_SpecialFunc_Send_SendOnBus
            };

            menuSend.MenuItems.Add(menuSendOnBus);

            var snippetSendMessageBusAliasCan = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_SpecialFunc_Send_SendOnBus_BusAlias_Can
            };

            // The doubled brackets [[ ... ]] mark trailing arguments as optional in the displayed
            // text. The CAN send, send-text and bus-alias send-number templates, and CAN display
            // creation, use this notation for FDF and BRS.
            snippetSendMessageBusAliasCan.Click = () => "send(<Message>, <CANBusAlias>, <ext. ID>, <ID> [[, <FDF (bool)>, <BRS (bool>]]);";

            menuSendOnBus.MenuItems.Add(snippetSendMessageBusAliasCan);

            var snippetSendMessageChannelNumCan = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_SpecialFunc_Send_SendOnBus_ChannelNumber_Can
            };

            // The channel-number forms replace the bus alias with a literal bus keyword (CAN or
            // FlexRay) followed by <ChannelNumber>. They also take <Data [int]> in place of a
            // named message.
            snippetSendMessageChannelNumCan.Click = () => "send(<Data [int]>, CAN, <ChannelNumber>, <ext. ID>, <ID> [[, <FDF (bool)>, <BRS (bool>]]);";

            menuSendOnBus.MenuItems.Add(snippetSendMessageChannelNumCan);

            var snippetSendMessageBusAliasFlexRay = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_SpecialFunc_Send_SendOnBus_BusAlias_FlexRay
            };

            // The FlexRay send forms carry no FDF or BRS arguments, unlike their CAN counterparts.
            snippetSendMessageBusAliasFlexRay.Click = () => "send(<Message>, <FlexRayBusAlias>, <ext. ID>, <ID>);";

            menuSendOnBus.MenuItems.Add(snippetSendMessageBusAliasFlexRay);

            var snippetSendMessageChannelNumFlexRay = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_SpecialFunc_Send_SendOnBus_ChannelNumber_FlexRay
            };

            snippetSendMessageChannelNumFlexRay.Click = () => "send(<Data [int]>, FlexRay, <ChannelNumber>, <ext. ID>, <ID>);";

            menuSendOnBus.MenuItems.Add(snippetSendMessageChannelNumFlexRay);

            var snippetSendTextCanBusAlias = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_SpecialFunc_Send_SendTextToCan_BusAlias
            };

            // send_text_to_can and send_number_to_can take a <delay> after the ID, which the plain
            // send calls lack. Their CAN-only scope is why only bus-alias and CAN channel-number
            // variants exist.
            snippetSendTextCanBusAlias.Click = () => "send_text_to_can(<string>, <CAN bus alias>, <ext. ID>, <ID>, <delay> [[, <FDF(bool)>, <BRS (bool)>]]);";

            menuSendOnBus.MenuItems.Add(snippetSendTextCanBusAlias);

            var snippetSendTextCanNum = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_SpecialFunc_Send_SendTextToCan_ChannelNumber
            };

            snippetSendTextCanNum.Click = () => "send_text_to_can(<string>, CAN, <channelnumber>, <ext. ID>, <ID>, <delay> [[, <FDF(bool)>, <BRS (bool)>]]);";

            menuSendOnBus.MenuItems.Add(snippetSendTextCanNum);

            var snippetSendNumberCanBusAlias = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_SpecialFunc_Send_SendNumberToCan_BusAlias
            };

            snippetSendNumberCanBusAlias.Click = () => "send_number_to_can(<bus message>, <CAN busalias>, <ext.ID>, <ID>, <delay> [[, <FDF(bool)>, <BRS(bool)>]]);";

            menuSendOnBus.MenuItems.Add(snippetSendNumberCanBusAlias);

            var snippetSendNumberCanNum = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_SpecialFunc_Send_SendNumberToCan_ChannelNumber
            };

            // This channel-number form writes FDF and BRS as ordinary arguments without the [[ ]]
            // notation, and its text ends with a space after the semicolon.
            snippetSendNumberCanNum.Click = () => "send_number_to_can(<data [int]>, CAN, <channel number>, <ext.ID>, <ID>, <delay>, <FDF(bool)>, <BRS(bool)>); ";

            menuSendOnBus.MenuItems.Add(snippetSendNumberCanNum);

            // Although the variable is called menuTest, its label comes from the check-timeout
            // resource. It holds two check_bus forms, each taking a time, then a bus type or
            // alias, then a channel number.
            var menuTest = new MalScriptSubMenuItem {Name = ScriptEditorResources.Menu_SpecialFunc_CheckTimeout};

            menuSpecialFunc.MenuItems.Add(menuTest);

            var snippetBusTypeTest = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_SpecialFunc_CheckTimeout_BusType
            };

            snippetBusTypeTest.Click = () => "check_bus(<Time [int]>, <BusType>, <ChannelNumber>);";

            menuTest.MenuItems.Add(snippetBusTypeTest);

            var snippetBusAliasTest = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_SpecialFunc_CheckTimeout_BusAlias
            };

            snippetBusAliasTest.Click = () => "check_bus(<Time [int]>, <Busalias>, <ChannelNumber>);";

            menuTest.MenuItems.Add(snippetBusAliasTest);

            var snippetUserEvent = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_SpecialFunc_UserFunc
            };

            // userevent, toChar, shutdown_system and hid_SetBacklight are leaves directly on the
            // special-functions submenu. In insertion order they come after the check-timeout
            // submenu and before the power-out submenu.
            snippetUserEvent.Click = () => "userevent(<Name [string]>, <Value>);";

            menuSpecialFunc.MenuItems.Add(snippetUserEvent);

            var snippetConvertAscii = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_SpecialFunc_Conversion_Ascii
            };

            snippetConvertAscii.Click = () => "toChar(<ASCIIValue [int]>);";

            menuSpecialFunc.MenuItems.Add(snippetConvertAscii);

            var snippetShutdown = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_SpecialFunc_ShutdownSystem
            };

            snippetShutdown.Click = () => "shutdown_system();";

            menuSpecialFunc.MenuItems.Add(snippetShutdown);

            var snippetAbkLighting = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_SpecialFunc_AbkLighting
            };

            // The brightness placeholder states both unit and type: a float percentage.
            snippetAbkLighting.Click = () => "hid_SetBacklight(<Brightness (in %) [float]>);";

            menuSpecialFunc.MenuItems.Add(snippetAbkLighting);

            var menuBusPowerOut = new MalScriptSubMenuItem
            {
                Name = ScriptEditorResources.Menu_SpecialFunc_PowerOut
            };

            menuSpecialFunc.MenuItems.Add(menuBusPowerOut);

            var snippetBusTypePowerOut = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_SpecialFunc_PowerOut_BusType
            };

            // The bus-type form takes a type and a channel number before the state. The alias form
            // takes the alias alone. Both end with a bool state.
            snippetBusTypePowerOut.Click = () => "set_bus_power(<BusType>, <ChannelNumber>, <State [bool]>);";

            menuBusPowerOut.MenuItems.Add(snippetBusTypePowerOut);

            var snippetBusAliasPowerOut = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_SpecialFunc_PowerOut_BusAlias
            };

            snippetBusAliasPowerOut.Click = () => "set_bus_power(<BusAlias>, <State [bool]>);";

            menuBusPowerOut.MenuItems.Add(snippetBusAliasPowerOut);

            // The validity submenu holds three checks, each taking one string: a signal name, a
            // method name or a data file name.
            var menuValidity = new MalScriptSubMenuItem
            {
                Name = ScriptEditorResources.Menu_SpecialFunc_Validity
            };

            menuSpecialFunc.MenuItems.Add(menuValidity);

            var snippetValidity = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_SpecialFunc_Validity_SignalName
            };

            snippetValidity.Click = () => "isValidSignal(<SignalName [string]>);";

            menuValidity.MenuItems.Add(snippetValidity);

            var snippetValidateMethod = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_SpecialFunc_Validity_MethodName
            };

            snippetValidateMethod.Click = () => "isValidMethod(<MethodName [string]>);";

            menuValidity.MenuItems.Add(snippetValidateMethod);

            var snippetValidateDataFile = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_SpecialFunc_Validity_DataFileName
            };

            snippetValidateDataFile.Click = () => "isValidDatafile(<datafile name [string]>);";

            menuValidity.MenuItems.Add(snippetValidateDataFile);

            // Labelled from the Displays_Can resource key. It holds display creation by bus alias,
            // display creation by CAN channel number, and a property setter keyed by display ID.
            var menuDisplays = new MalScriptSubMenuItem {Name = ScriptEditorResources.Menu_SpecialFunc_Displays_Can};

            menuSpecialFunc.MenuItems.Add(menuDisplays);

            var snippetCreateDisplayBusAliasCan = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_SpecialFunc_Displays_Can_BusAlias
            };

            snippetCreateDisplayBusAliasCan.Click = () => "createCanDisplay(<DisplayID>, <DisplayName>, <BusAlias>,<ExtID>, <CANID> [[, <FDF (bool)>, <BRS (bool>]]);";

            menuDisplays.MenuItems.Add(snippetCreateDisplayBusAliasCan);

            var snippetCreateDisplayChannelNumCan = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_SpecialFunc_Displays_Can_ChannelNumber
            };

            // The channel-number form inserts the literal CAN and <BusChannelNum> between the
            // display name and <ExtID>, where the alias form has <BusAlias>.
            snippetCreateDisplayChannelNumCan.Click = () => "createCanDisplay(<DisplayID>, <DisplayName>, CAN, <BusChannelNum>, <ExtID>, <CANID>, [[, <FDF (bool)>, <BRS (bool>]]);";

            menuDisplays.MenuItems.Add(snippetCreateDisplayChannelNumCan);

            var snippetSetDisplayPropertyCan = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_SpecialFunc_Displays_Can_SetProperty
            };

            // The property-name placeholder lists the three accepted names as quoted alternatives
            // separated by |. The escaped \" sequences put real double-quote characters into the
            // returned text.
            snippetSetDisplayPropertyCan.Click = () => "setCanDisplayProperty(<DisplayID>, <PropertyName [\"min_send_cycle\" | \"decimal_symbol\" | \"no_value_fill_character\"]>, <PropertyValue>);";

            menuDisplays.MenuItems.Add(snippetSetDisplayPropertyCan);

            // The attachment submenu has two forms. The text form takes a data file name, its
            // timestamp and the text. The data form takes four strings: name and timestamp of the
            // base data file, then of the attachment data file.
            var menuAddAttachmentToDataFile = new MalScriptSubMenuItem
            {
                Name = ScriptEditorResources.Menu_SpecialFunc_AddAttachmentToDatafile
            };

            menuSpecialFunc.MenuItems.Add(menuAddAttachmentToDataFile);

            var snippetAddTextAttachmentToDataFile = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_SpecialFunc_AddAttachmentToDatafile_Text
            };

            snippetAddTextAttachmentToDataFile.Click = () => "addTextAttachmentToDataFile(<datafile name [string]>, <datafile timestamp [string]>, <text [string]>);";

            menuAddAttachmentToDataFile.MenuItems.Add(snippetAddTextAttachmentToDataFile);

            var snippetAddDataAttachmentToDataFile = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_SpecialFunc_AddAttachmentToDatafile_Data
            };

            snippetAddDataAttachmentToDataFile.Click = () => "addDataAttachmentToDataFile(<base datafile name [string]>, <base datafile timestamp [string]>, <attachment datafile name [string]>, <attachment datafile timestamp [string]>);";

            menuAddAttachmentToDataFile.MenuItems.Add(snippetAddDataAttachmentToDataFile);

            var snippetDatasetComment = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_SpecialFunc_DatasetComment
            };

            // datasetcomment and specialtagvalue share one shape: a string key or tag, then a
            // dataset name. They sit directly on the special-functions submenu.
            snippetDatasetComment.Click = () => "datasetcomment(<comment key [string ]>, <dataset name[string]>)";

            menuSpecialFunc.MenuItems.Add(snippetDatasetComment);
            
            var snippetSpecialtagvalue = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_SpecialFunc_SpecialTagValue
            };

            snippetSpecialtagvalue.Click = () => "specialtagvalue(<tag [string]>, <dataset name[string]>)";

            menuSpecialFunc.MenuItems.Add(snippetSpecialtagvalue);

            var snippetPreventShutdownForSeconds = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_SpecialFunc_PreventShutdownForSeconds
            };

            // Last item of the special-functions submenu. It takes a single int, given as a number
            // or a variable.
            snippetPreventShutdownForSeconds.Click = () => "preventShutdownForSeconds(<number / variable[int]>);";

            menuSpecialFunc.MenuItems.Add(snippetPreventShutdownForSeconds);

            // Third top-level entry. It holds a script-signal submenu, a digital-output template
            // and two dynamic items that insert a signal name chosen at click time.
            var menuSignal = new MalScriptSubMenuItem {Name = ScriptEditorResources.Menu_Signal};

            root.MenuItems.Add(menuSignal);

            var menuSignalScriptSignal = new MalScriptSubMenuItem
            {
                Name = ScriptEditorResources.Menu_Signal_ScriptSignal
            };

            menuSignal.MenuItems.Add(menuSignalScriptSignal);

            var snippetScriptSignalSampleRate = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_Signal_ScriptSignal_Samplerate
            };

            // The two SIGNAL forms differ only in the leading <Unit [string]>. Sample rate and
            // expression follow in both.
            snippetScriptSignalSampleRate.Click = () => "SIGNAL <SignalName> (<SampleRate [int]>, <Expression>);";

            menuSignalScriptSignal.MenuItems.Add(snippetScriptSignalSampleRate);

            var snippetScriptSignalUnit = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_Signal_ScriptSignal_Unit
            };

            snippetScriptSignalUnit.Click = () => "SIGNAL <SignalName> (<Unit [string]>, <SampleRate [int]>, <Expression>);";

            menuSignalScriptSignal.MenuItems.Add(snippetScriptSignalUnit);

            var snippetDigitalScriptSignal = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_Signal_DigitalSourceSignal
            };

            // DIGITAL_OUT is added straight to menuSignal, next to the script-signal submenu
            // rather than inside it. It takes a channel number before sample rate and expression.
            snippetDigitalScriptSignal.Click = () => "DIGITAL_OUT <SignalName> (<ChannelNumber [int]>, <SampleRate [int]>, <Expression> );";

            menuSignal.MenuItems.Add(snippetDigitalScriptSignal);

            var snippetSignalChooseSignalName = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_Signal_InsertSignalName
            };

            // Unlike the constant snippets, this Click does real work each time it runs. It reads
            // MalNode when invoked, so the offered channels reflect the system at click time, not
            // at menu-build time.
            snippetSignalChooseSignalName.Click = () =>
            {
                // Keeps only active channels whose Extension is a SignalNamespace. ToList
                // evaluates the filter once before the dialog receives it. For example, if three
                // channels are active and two carry a SignalNamespace extension, the dialog is
                // offered two.
                var channels = MalNode.MalSystem.GetActiveChannelList().Where(x => x.Extension is SignalNamespace).ToList();
                // The dialog receives this script's MalNode as its only node, null as its second
                // argument, the filtered channels and the signal dialog title. A null result is
                // handled on the next line as no selection.
                var result = ShowSelectionDialog(new IMalNode[] { this.MalNode }, null, channels, Resources.DialogTitle_Signal);
                // Picking a channel named Speed returns 'Speed' in single quotes. A null result
                // returns "", so Click always yields a string.
                return result != null ? $"'{result.Name}'" : "";
            };
            menuSignal.MenuItems.Add(snippetSignalChooseSignalName);

            var snippetSignalChooseSignalNameWithNamespace = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_Signal_InsertSignalNameWithNamespace
            };

            // Uses the same channel filter and dialog as the item above. The difference is that a
            // selected channel's namespace path, when present, is prefixed to the quoted name.
            snippetSignalChooseSignalNameWithNamespace.Click = () =>
            {
                var channels = MalNode.MalSystem.GetActiveChannelList().Where(x => x.Extension is SignalNamespace).ToList();
                var result = ShowSelectionDialog(new IMalNode[] { this.MalNode }, null, channels, Resources.DialogTitle_Signal);

                if (result != null)
                {
                    // The as cast yields null instead of throwing when Extension is not a
                    // SignalNamespace. namespacePath then stays empty and the plain quoted name is
                    // returned.
                    var signalNamespace = result.Extension as SignalNamespace;
                    var namespacePath = string.Empty;
                    if (signalNamespace != null)
                    {
                        namespacePath = signalNamespace.NamespacePath;
                    }
                    // Example: path Engine and name Rpm give Engine::'Rpm'. A null or empty path
                    // gives 'Rpm', the same output as the plain insert item. Only the name is
                    // quoted, never the path.
                    return string.IsNullOrEmpty(namespacePath) ? $"'{result.Name}'" : $"{namespacePath}::'{result.Name}'";
                }
                else
                {
                    // With no selection nothing is inserted: string.Empty, matching the ""
                    // returned by the plain insert item.
                    return string.Empty;
                }

            };
            menuSignal.MenuItems.Add(snippetSignalChooseSignalNameWithNamespace);


            // Fourth top-level entry. It holds variable declaration, mailboxes, control
            // structures, operators, math and system functions, alive counters and state access.
            var menuMisc = new MalScriptSubMenuItem {Name = ScriptEditorResources.Menu_Misc};

            root.MenuItems.Add(menuMisc);

            var snippetVariable = new MalScriptMenuSnippet {Name = ScriptEditorResources.Menu_Misc_Variable};

            // The template lists persistence choices and data types as quoted alternatives
            // separated by |. The variable name, an equals sign and a value follow.
            snippetVariable.Click = () =>
                "<Persistence [\"\" | \"P_DATASET\" | \"P_TRANSFER\" | \"P_CONFIG\" | \"P_EVER\"]> <DataType [\"int\" | \"long\" | \"float\" | \"double\" | \"string\" | \"bool\"]> <VariableName> = <Value>;";

            menuMisc.MenuItems.Add(snippetVariable);

            var menuMailboxes = new MalScriptSubMenuItem {Name = ScriptEditorResources.Menu_Misc_Mailboxes};

            menuMisc.MenuItems.Add(menuMailboxes);

            var snippetAbkMailbox = new MalScriptMenuSnippet {Name = ScriptEditorResources.Menu_Misc_Mailboxes_Abk};

            // The mailbox template offers three data types, double, string and bool, then the
            // mailbox name.
            snippetAbkMailbox.Click = () =>
                "ABKMAILBOX <DataType [\"double\" | \"string\" | \"bool\"]> <MailboxName>;";

            menuMailboxes.MenuItems.Add(snippetAbkMailbox);

            // The control-structure items cover if, if-else, while, do-while and for. Each shows a
            // bool condition placeholder and statement placeholders, in C-like syntax.
            var menuControlStructures = new MalScriptSubMenuItem
                {Name = ScriptEditorResources.Menu_Misc_ControlStructures};

            menuMisc.MenuItems.Add(menuControlStructures);

            var snippetIf = new MalScriptMenuSnippet {Name = ScriptEditorResources.Menu_Misc_ControlStructures_If};
            snippetIf.Click = () => "if (<Condition [bool]>) <Statement>;";

            menuControlStructures.MenuItems.Add(snippetIf);

            var snippetIfElse = new MalScriptMenuSnippet
                {Name = ScriptEditorResources.Menu_Misc_ControlStructures_IfElse};

            snippetIfElse.Click = () => "if (<Condition [bool]>) <Statement>; else <Statement>;";

            menuControlStructures.MenuItems.Add(snippetIfElse);

            var snippetWhile = new MalScriptMenuSnippet
                {Name = ScriptEditorResources.Menu_Misc_ControlStructures_While};

            snippetWhile.Click = () => "while (<Condition [bool]>) <Statement>;";

            menuControlStructures.MenuItems.Add(snippetWhile);

            var snippetDoWhile = new MalScriptMenuSnippet
                {Name = ScriptEditorResources.Menu_Misc_ControlStructures_DoWhile};

            snippetDoWhile.Click = () => "do <Statement> while (<Condition [bool]>);";

            menuControlStructures.MenuItems.Add(snippetDoWhile);

            var snippetFor = new MalScriptMenuSnippet
                {Name = ScriptEditorResources.Menu_Misc_ControlStructures_For};

            snippetFor.Click = () => "for (<Expression>; <Condition [bool]>; <Expression>) <Statement>;";

            menuControlStructures.MenuItems.Add(snippetFor);

            // The operators submenu has four child submenus: arithmetic, comparison, logical and
            // bitwise, added in that order.
            var menuOperators = new MalScriptSubMenuItem {Name = ScriptEditorResources.Menu_Misc_Operators};

            menuMisc.MenuItems.Add(menuOperators);

            var menuOperatorsArithmetic = new MalScriptSubMenuItem
                {Name = ScriptEditorResources.Menu_Misc_Operators_Arithmetic};

            menuOperators.MenuItems.Add(menuOperatorsArithmetic);

            // Arithmetic and comparison labels are the symbol literals, not ScriptEditorResources
            // entries, so they read the same under any resource set. For each of these, Name and
            // Click text are identical.
            var snippetPlus = new MalScriptMenuSnippet {Name = "+"};

            snippetPlus.Click = () => "+";

            menuOperatorsArithmetic.MenuItems.Add(snippetPlus);

            var snippetMinus = new MalScriptMenuSnippet {Name = "-"};

            snippetMinus.Click = () => "-";

            menuOperatorsArithmetic.MenuItems.Add(snippetMinus);

            var snippetTimes = new MalScriptMenuSnippet {Name = "*"};

            snippetTimes.Click = () => "*";

            menuOperatorsArithmetic.MenuItems.Add(snippetTimes);

            var snippetDivide = new MalScriptMenuSnippet {Name = "/"};

            snippetDivide.Click = () => "/";

            menuOperatorsArithmetic.MenuItems.Add(snippetDivide);

            var menuOperatorsComparison = new MalScriptSubMenuItem
                {Name = ScriptEditorResources.Menu_Misc_Operators_Comparison};

            menuOperators.MenuItems.Add(menuOperatorsComparison);

            var snippetEqual = new MalScriptMenuSnippet {Name = "=="};

            snippetEqual.Click = () => "==";

            menuOperatorsComparison.MenuItems.Add(snippetEqual);

            var snippetNotEqual = new MalScriptMenuSnippet {Name = "!="};

            snippetNotEqual.Click = () => "!=";

            menuOperatorsComparison.MenuItems.Add(snippetNotEqual);

            var snippetLesser = new MalScriptMenuSnippet {Name = "<"};

            snippetLesser.Click = () => "<";

            menuOperatorsComparison.MenuItems.Add(snippetLesser);

            var snippetGreater = new MalScriptMenuSnippet {Name = ">"};

            snippetGreater.Click = () => ">";

            menuOperatorsComparison.MenuItems.Add(snippetGreater);

            var snippetLesserEqual = new MalScriptMenuSnippet {Name = "<="};

            snippetLesserEqual.Click = () => "<=";

            menuOperatorsComparison.MenuItems.Add(snippetLesserEqual);

            var snippetGreaterEqual = new MalScriptMenuSnippet {Name = ">="};

            snippetGreaterEqual.Click = () => ">=";

            menuOperatorsComparison.MenuItems.Add(snippetGreaterEqual);

            var menuOperatorsLogical = new MalScriptSubMenuItem
                {Name = ScriptEditorResources.Menu_Misc_Operators_Logical};

            menuOperators.MenuItems.Add(menuOperatorsLogical);

            // Logical and bitwise labels come from resources even though their Click returns a
            // symbol. Logical exclusive-or returns the word XOR, while bitwise exclusive-or
            // returns ^.
            var snippetLogicalAnd = new MalScriptMenuSnippet
                {Name = ScriptEditorResources.Menu_Misc_Operators_Logical_And};

            snippetLogicalAnd.Click = () => "&&";

            menuOperatorsLogical.MenuItems.Add(snippetLogicalAnd);

            var snippetLogicalOr = new MalScriptMenuSnippet
                {Name = ScriptEditorResources.Menu_Misc_Operators_Logical_Or};

            snippetLogicalOr.Click = () => "||";

            menuOperatorsLogical.MenuItems.Add(snippetLogicalOr);

            var snippetLogicalXor = new MalScriptMenuSnippet
                {Name = ScriptEditorResources.Menu_Misc_Operators_Logical_Xor};

            // Returned as the keyword XOR, not a symbol, so it needs surrounding spaces when used
            // between operands.
            snippetLogicalXor.Click = () => "XOR";

            menuOperatorsLogical.MenuItems.Add(snippetLogicalXor);

            var snippetLogicalNot = new MalScriptMenuSnippet
                {Name = ScriptEditorResources.Menu_Misc_Operators_Logical_Not};

            snippetLogicalNot.Click = () => "!";

            menuOperatorsLogical.MenuItems.Add(snippetLogicalNot);

            var menuOperatorsBitwise = new MalScriptSubMenuItem
                {Name = ScriptEditorResources.Menu_Misc_Operators_Bitwise};

            menuOperators.MenuItems.Add(menuOperatorsBitwise);

            var snippetBitwiseAnd = new MalScriptMenuSnippet
                {Name = ScriptEditorResources.Menu_Misc_Operators_Bitwise_And};

            snippetBitwiseAnd.Click = () => "&";

            menuOperatorsBitwise.MenuItems.Add(snippetBitwiseAnd);

            var snippetBitwiseOr = new MalScriptMenuSnippet
                {Name = ScriptEditorResources.Menu_Misc_Operators_Bitwise_Or};

            snippetBitwiseOr.Click = () => "|";

            menuOperatorsBitwise.MenuItems.Add(snippetBitwiseOr);

            var snippetBitwiseXor = new MalScriptMenuSnippet
                {Name = ScriptEditorResources.Menu_Misc_Operators_Bitwise_Xor};

            snippetBitwiseXor.Click = () => "^";

            menuOperatorsBitwise.MenuItems.Add(snippetBitwiseXor);

            var snippetBitwiseNot = new MalScriptMenuSnippet
                {Name = ScriptEditorResources.Menu_Misc_Operators_Bitwise_Not};

            snippetBitwiseNot.Click = () => "~";

            menuOperatorsBitwise.MenuItems.Add(snippetBitwiseNot);

            // Most math items return just the function name with empty parentheses for the user to
            // fill. pow returns a comma between its parentheses for its two arguments. movingmin
            // and movingmax carry full placeholders for value and sample count.
            var menuMath = new MalScriptSubMenuItem {Name = ScriptEditorResources.Menu_Misc_MathFunc};

            menuMisc.MenuItems.Add(menuMath);

            var snippetSin = new MalScriptMenuSnippet {Name = ScriptEditorResources.Menu_Misc_MathFunc_Sine};

            snippetSin.Click = () => "sin()";

            menuMath.MenuItems.Add(snippetSin);

            var snippetCos = new MalScriptMenuSnippet {Name = ScriptEditorResources.Menu_Misc_MathFunc_Cosine};

            snippetCos.Click = () => "cos()";

            menuMath.MenuItems.Add(snippetCos);

            var snippetTan = new MalScriptMenuSnippet {Name = ScriptEditorResources.Menu_Misc_MathFunc_Tangent};

            snippetTan.Click = () => "tan()";

            menuMath.MenuItems.Add(snippetTan);

            var snippetSinArc = new MalScriptMenuSnippet {Name = ScriptEditorResources.Menu_Misc_MathFunc_Sine_Arc};

            snippetSinArc.Click = () => "asin()";

            menuMath.MenuItems.Add(snippetSinArc);

            var snippetCosArc = new MalScriptMenuSnippet
                {Name = ScriptEditorResources.Menu_Misc_MathFunc_Cosine_Arc};

            snippetCosArc.Click = () => "acos()";

            menuMath.MenuItems.Add(snippetCosArc);

            var snippetTanArc = new MalScriptMenuSnippet
                {Name = ScriptEditorResources.Menu_Misc_MathFunc_Tangent_Arc};

            snippetTanArc.Click = () => "atan()";

            menuMath.MenuItems.Add(snippetTanArc);

            var snippetSinHyp = new MalScriptMenuSnippet
                {Name = ScriptEditorResources.Menu_Misc_MathFunc_Sine_Hyp};

            snippetSinHyp.Click = () => "sinh()";

            menuMath.MenuItems.Add(snippetSinHyp);

            var snippetCosHyp = new MalScriptMenuSnippet
                {Name = ScriptEditorResources.Menu_Misc_MathFunc_Cosine_Hyp};

            snippetCosHyp.Click = () => "cosh()";

            menuMath.MenuItems.Add(snippetCosHyp);

            var snippetTanHyp = new MalScriptMenuSnippet
                {Name = ScriptEditorResources.Menu_Misc_MathFunc_Tangent_Hyp};

            snippetTanHyp.Click = () => "tanh()";

            menuMath.MenuItems.Add(snippetTanHyp);

            var snippetExponential = new MalScriptMenuSnippet
                {Name = ScriptEditorResources.Menu_Misc_MathFunc_Exponential};

            snippetExponential.Click = () => "exp()";

            menuMath.MenuItems.Add(snippetExponential);

            var snippetLogarithm = new MalScriptMenuSnippet
                {Name = ScriptEditorResources.Menu_Misc_MathFunc_Logarithm};

            snippetLogarithm.Click = () => "log()";

            menuMath.MenuItems.Add(snippetLogarithm);

            var snippetLogarithmNatural = new MalScriptMenuSnippet
                {Name = ScriptEditorResources.Menu_Misc_MathFunc_Logarithm_Natural};

            snippetLogarithmNatural.Click = () => "ln()";

            menuMath.MenuItems.Add(snippetLogarithmNatural);

            var snippetPower = new MalScriptMenuSnippet {Name = ScriptEditorResources.Menu_Misc_MathFunc_Power};

            // The lone comma marks where the two pow arguments go.
            snippetPower.Click = () => "pow(,)";

            menuMath.MenuItems.Add(snippetPower);

            var snippetSquareRoot = new MalScriptMenuSnippet
                {Name = ScriptEditorResources.Menu_Misc_MathFunc_SquareRoot};

            snippetSquareRoot.Click = () => "sqrt()";

            menuMath.MenuItems.Add(snippetSquareRoot);

            var snippetCeiling = new MalScriptMenuSnippet {Name = ScriptEditorResources.Menu_Misc_MathFunc_Ceiling};

            snippetCeiling.Click = () => "ceil()";

            menuMath.MenuItems.Add(snippetCeiling);

            var snippetFloor = new MalScriptMenuSnippet {Name = ScriptEditorResources.Menu_Misc_MathFunc_Floor};

            snippetFloor.Click = () => "floor()";

            menuMath.MenuItems.Add(snippetFloor);

            var snippetAbsolute = new MalScriptMenuSnippet
                {Name = ScriptEditorResources.Menu_Misc_MathFunc_Absolute};

            snippetAbsolute.Click = () => "abs()";

            menuMath.MenuItems.Add(snippetAbsolute);

            var snippetMovingMin = new MalScriptMenuSnippet
                {Name = ScriptEditorResources.Menu_Misc_MathFunc_MovingMin};

            snippetMovingMin.Click = () => "movingmin(<value [float]>, <num samples [int]>)";

            menuMath.MenuItems.Add(snippetMovingMin);

            var snippetMovingMax = new MalScriptMenuSnippet
                {Name = ScriptEditorResources.Menu_Misc_MathFunc_MovingMax};

            snippetMovingMax.Click = () => "movingmax(<value [float]>, <num samples [int]>)";

            menuMath.MenuItems.Add(snippetMovingMax);

            // The system-functions submenu holds print to standard output, printf with the LOGFILE
            // target, and a two-line system-time template.
            var menuSystem = new MalScriptSubMenuItem {Name = ScriptEditorResources.Menu_Misc_SystemFunc};

            menuMisc.MenuItems.Add(menuSystem);

            var snippetWriteConsole = new MalScriptMenuSnippet
                {Name = ScriptEditorResources.Menu_Misc_SystemFunc_WriteStdOut};

            snippetWriteConsole.Click = () => "print (<Expression [string]>);";

            menuSystem.MenuItems.Add(snippetWriteConsole);

            var snippetWriteLog = new MalScriptMenuSnippet
                {Name = ScriptEditorResources.Menu_Misc_SystemFunc_WriteLog};

            snippetWriteLog.Click = () => "printf (LOGFILE, <Expression [string]>);";

            menuSystem.MenuItems.Add(snippetWriteLog);

            var snippetSystemTimNum = new MalScriptMenuSnippet
                {Name = ScriptEditorResources.Menu_Misc_SystemFunc_InsertSystemTime};

            // The first line declares an int from systemtime(). The second shows member access on
            // that same variable to read a unit of time.
            snippetSystemTimNum.Click =
                () => "int <VariableName> = systemtime();\r\n<VariableName>.<UnitOfTime>";

            menuSystem.MenuItems.Add(snippetSystemTimNum);

            // The alive-counter submenu holds four CHECKALIVE forms. The three bus forms open with
            // the literal bus name and a channel number, then use the same ID arguments as the
            // matching RECEIVE forms.
            var menuAlive = new MalScriptSubMenuItem {Name = ScriptEditorResources.Menu_Misc_AliveCounter};

            menuMisc.MenuItems.Add(menuAlive);

            var snippetAliveCounterCan = new MalScriptMenuSnippet
                {Name = ScriptEditorResources.Menu_Misc_AliveCounter_Can};

            // After the ID, the CAN form lists offset, scale, bit offset and bit length, then data
            // format, CAN format, and the counter's start, end and error values and timeout.
            snippetAliveCounterCan.Click =
                () =>
                    "CHECKALIVE <Name> (CAN, <ChannelNumber>, <ext. ID>, <ID [int]>, <Offset [float]>, <Scale [float]>, <BitOffset [int]>, <BitLength [int]>, <DataFormat>, <CANFormat>, <StartValue [int]>, <EndValue [int]>, <ErrorValue [int]>, <Timeout [int]>);";

            menuAlive.MenuItems.Add(snippetAliveCounterCan);

            var snippetAliveCounterLin = new MalScriptMenuSnippet
                {Name = ScriptEditorResources.Menu_Misc_AliveCounter_Lin};

            snippetAliveCounterLin.Click =
                () =>
                    "CHECKALIVE <Name> (LIN, <ChannelNumber>, <ID [int]>, <Offset [float]>, <Scale [float]>, <BitOffset [int]>, <BitLength [int]>, <DataFormat>, <LINFormat>, <StartValue[int]>, <EndValue [int]>, <ErrorValue [int]>, <Timeout [int]>);";

            menuAlive.MenuItems.Add(snippetAliveCounterLin);

            var snippetAliveCounterFlexRay = new MalScriptMenuSnippet
            {
                Name = ScriptEditorResources.Menu_Misc_AliveCounter_FlexRay
            };

            // Identical in layout to the CAN form except for FlexRay's <CycleDiv> and <CycleMod>
            // after the ID, FlexRayFormat in place of CANFormat, and no ext. ID.
            snippetAliveCounterFlexRay.Click =
                () =>
                    "CHECKALIVE <Name> (FlexRay, <ChannelNumber>, <ID [int]>, <CycleDiv [int]>, <CycleMod [int]>, <Offset [float]>, <Scale [float]>, <BitOffset [int]>, <BitLength [int]>, <DataFormat>, <FlexRayFormat>, <StartValue [int]>, <EndValue [int]>, <ErrorValue [int]>, <Timeout [int]>);";

            menuAlive.MenuItems.Add(snippetAliveCounterFlexRay);

            var snippetAliveCounterSignalName = new MalScriptMenuSnippet
                {Name = ScriptEditorResources.Menu_Misc_AliveCounter_SignalName};

            // The signal-name form takes only start, end and error values, with the timeout
            // optional inside [[ ]].
            snippetAliveCounterSignalName.Click =
                () =>
                    "CHECKALIVE <Name> (<SignalName>, <StartValue [int]>, <EndValue [int]>, <ErrorValue [int]> [[, <Timeout [int]> ]] );";

            menuAlive.MenuItems.Add(snippetAliveCounterSignalName);

            // The state-access items return member-access expressions such as <station
            // name>.connected, with no trailing semicolon, so they can be placed inside a larger
            // expression.
            var menuAccessStates = new MalScriptSubMenuItem {Name = ScriptEditorResources.Menu_Misc_AccessingStates};

            menuMisc.MenuItems.Add(menuAccessStates);

            var snippetStartListConfigured = new MalScriptMenuSnippet
                {Name = ScriptEditorResources.Menu_Misc_DaqListConfigured};

            // Variables named snippetStartList... use DaqList resource keys. Both read a property
            // of a DAQ list on a station: configured or started.
            snippetStartListConfigured.Click = () => "<station name>.<daq list name>.configured";

            menuAccessStates.MenuItems.Add(snippetStartListConfigured);

            var snippetStartListStarted = new MalScriptMenuSnippet
                {Name = ScriptEditorResources.Menu_Misc_DaqListStarted};

            snippetStartListStarted.Click = () => "<station name>.<daq list name>.started";

            menuAccessStates.MenuItems.Add(snippetStartListStarted);

            var snippetDeviceAvailable = new MalScriptMenuSnippet
                {Name = ScriptEditorResources.Menu_Misc_StationConnected};

            snippetDeviceAvailable.Click = () => "<station name>.connected";

            menuAccessStates.MenuItems.Add(snippetDeviceAvailable);

            var snippetDeviceCheckStateType = new MalScriptMenuSnippet
                {Name = ScriptEditorResources.Menu_Misc_StationVersionCheckResult};

            snippetDeviceCheckStateType.Click = () => "<station name>.versioncheck_result";

            menuAccessStates.MenuItems.Add(snippetDeviceCheckStateType);

            var snippetDeviceCheckStateVersion = new MalScriptMenuSnippet
                {Name = ScriptEditorResources.Menu_Misc_StationVersionCheckVersion};

            snippetDeviceCheckStateVersion.Click = () => "<station name>.versioncheck_version";

            menuAccessStates.MenuItems.Add(snippetDeviceCheckStateVersion);

            // The partition items use a <label> prefix. The used-percent item returns .used, while
            // the megabytes item returns .used_mb.
            var snippetACPartitionTotal = new MalScriptMenuSnippet
                {Name = ScriptEditorResources.Menu_Misc_PartitionTotal};

            snippetACPartitionTotal.Click = () => "<label>.total";

            menuAccessStates.MenuItems.Add(snippetACPartitionTotal);

            var snippetACPartitionUsedNum = new MalScriptMenuSnippet
                {Name = ScriptEditorResources.Menu_Misc_PartitionUsedMb};

            snippetACPartitionUsedNum.Click = () => "<label>.used_mb";

            menuAccessStates.MenuItems.Add(snippetACPartitionUsedNum);

            var snippetACPartitionUsedPerc = new MalScriptMenuSnippet
                {Name = ScriptEditorResources.Menu_Misc_PartitionUsedPercent};

            snippetACPartitionUsedPerc.Click = () => "<label>.used";

            menuAccessStates.MenuItems.Add(snippetACPartitionUsedPerc);

            // Fifth top-level entry. Menu_Trigger labels both this submenu and its first snippet,
            // so the same text appears twice, one level apart.
            var menuTrigger = new MalScriptSubMenuItem {Name = ScriptEditorResources.Menu_Trigger};

            root.MenuItems.Add(menuTrigger);

            var snippetTrigger = new MalScriptMenuSnippet {Name = ScriptEditorResources.Menu_Trigger};

            // Returns a multi-line TRIGGER block with eight-space indented lines for TERM,
            // CONTINUITY, TIMEOUT, PRETIME, POSTTIME and GROUPS. The group names use the same
            // <GroupName> placeholder as the TRIGGER_GROUP templates.
            snippetTrigger.Click = () =>
                "TRIGGER <TriggerName> (<ActiveState [\"true\" | \"false\"]>) {\r\n        TERM = (<Term>);\r\n        CONTINUITY = <Continuity [int]>;\r\n        TIMEOUT = <Timeout [int]>;\r\n        PRETIME = <Pretime [int]>;\r\n        POSTTIME = <Posttime [int]>;\r\n        GROUPS (<GroupName1>, <GroupName2> ... <GroupNameN>);\r\n}";

            menuTrigger.MenuItems.Add(snippetTrigger);

            var menuTriggerGroup = new MalScriptSubMenuItem
                {Name = ScriptEditorResources.Menu_Trigger_TriggerGroup};

            menuTrigger.MenuItems.Add(menuTriggerGroup);

            var snippetTriggerAnd = new MalScriptMenuSnippet
                {Name = ScriptEditorResources.Menu_Trigger_TriggerGroup_ModeAnd};

            // The two TRIGGER_GROUP templates differ only in the trailing bare word and or or.
            snippetTriggerAnd.Click = () => "TRIGGER_GROUP (<GroupName>, and);";

            menuTriggerGroup.MenuItems.Add(snippetTriggerAnd);

            var snippetTriggerOr = new MalScriptMenuSnippet
                {Name = ScriptEditorResources.Menu_Trigger_TriggerGroup_ModeOr};

            snippetTriggerOr.Click = () => "TRIGGER_GROUP (<GroupName>, or);";

            menuTriggerGroup.MenuItems.Add(snippetTriggerOr);

            // The gateway is a leaf added straight to root, with no submenu. Its template nests a
            // SOURCE block holding one FILTERRULE, then a TARGET line.
            var snippetGateway = new MalScriptMenuSnippet {Name = ScriptEditorResources.Menu_Gateway};

            // FILTERRULE lists include or exclude as its mode, and 0 or 1 for the extended-ID
            // flag, before the start and end ID.
            snippetGateway.Click =
                () =>
                    "GATEWAY <GatewayName> {\r\n   SOURCE (<SourceBus>)) {\r\n       FILTERRULE (<FilterMode [\"include\" | \"exclude\"]>, <ExtendedId [\"0\" | \"1\"]>, <StartId [int]>, <EndId [int]>);\r\n   }\r\n   TARGET (<TargetBus>);\r\n}";

            root.MenuItems.Add(snippetGateway);

            var snippetMethod = new MalScriptMenuSnippet {Name = ScriptEditorResources.Menu_UserDefinedFunc};

            // The user-defined-function template is the last root item. It shows a return type, a
            // name, a parameter list and a braced body.
            snippetMethod.Click = () => "<ReturnType> <FunctionName> ( <Parameter1>, ..., <ParameterN> ) { <Statement>; }";

            root.MenuItems.Add(snippetMethod);

            // Returns the fully built root. Nothing is stored on the instance, so each call hands
            // back an independent tree.
            return root;
        }

#endregion
    }
}
