/*
 * Builds the importer object model through the factory stub, the way a description-file importer
 * would: an ECU in an ECU list under a bus connector, protocols as the ECU's children, and message
 * lists, messages, PDUs and signals nested below. Two helpers build the common parts.
 * EcuOnBusConnector builds the ECU chain, and CanSignal creates a signal and attaches it to a
 * given message. The tests check that adding, removing and moving children keeps each container's
 * child list and each child's Parent in step. They also check that factory lookups hand back
 * existing objects, and they check the rules on names, editable properties and cloned entries.
 */
using System;
using System.Linq;
using CALVETIX.Acquisition.Model;
using CALVETIX.Shared.Types;
using NUnit.Framework;
using OpenIpeMotionImportApp.IPEmotionStubs;

namespace EldeLio.Tests.Importer
{
    /// <summary>
    /// The plug-in's importer object model, filled through AcquisitionFactoryStub as a description-file importer fills it.
    /// </summary>
    public class ImporterModelTests
    {
        /// <summary>
        /// The factory is shared by both helpers and all tests, but each test builds its own fresh
        /// objects from it.
        /// </summary>
        private readonly AcquisitionFactoryStub factory = new AcquisitionFactoryStub();

        /// <summary>
        /// Builds the chain connector, ECU list, CAN ECU and returns the ECU. The XCP-on-CAN test
        /// shows that some protocol creators return null when no bus connector sits above the ECU,
        /// so tests that need protocols start here.
        /// </summary>
        private EcuStub EcuOnBusConnector()
        {
            var connector = new BusConnectorStub();
            var ecuList = (EcuConfigurationStub)factory.CreateEcuList();
            // The list is attached to the connector before the ECU is added, so the ECU is already
            // linked to a connector when callers create protocols on it.
            connector.AddChild(ecuList);
            var ecu = (EcuStub)factory.CreateEcu(ProtocolTypes.CAN);
            ecuList.AddEcu(ecu);
            return ecu;
        }

        /// <summary>
        /// Creates a CAN database signal and adds it to the message, which makes the message the
        /// signal's Parent. The signal is returned so tests can compare identities.
        /// </summary>
        private CanDBSignalStub CanSignal(CanMessageStub message)
        {
            var signal = (CanDBSignalStub)factory.CreateCanDBSignal();
            message.AddSignal(signal);
            return signal;
        }

        [Test]
        public void FactoryCreatesEveryProtocolFamilyAsAProtocolOfTheEcu()
        {
            var ecu = EcuOnBusConnector();
            // Twenty creators, one per protocol family, each given the same ECU.
            var protocols = new object[]
            {
                factory.CreateFreeRunningProtocol(ecu), factory.CreateJ1939Protocol(ecu), factory.CreateLinProtocol(ecu),
                factory.CreateCcpProtocol(ecu), factory.CreateXcpProtocolCan(ecu), factory.CreateXcpProtocolCanFd(ecu),
                factory.CreateXcpProtocolUdp(ecu), factory.CreateXcpProtocolTcp(ecu), factory.CreateXcpProtocolIxxatFlexRay(ecu),
                factory.CreateXcpProtocolFlexRay(ecu), factory.CreateKocProtocol(ecu), factory.CreateUdsProtocol(ecu),
                factory.CreateUdsProtocolCanFd(ecu), factory.CreateUdsProtocolEth(ecu), factory.CreateFlexRayProtocol(ecu),
                factory.CreateGmLanProtocol(ecu), factory.CreateSomeIpProtocol(ecu), factory.CreatePduProtocol(ecu),
                factory.CreateDltProtocolUdp(ecu), factory.CreateDltProtocolTcp(ecu),
            };
            // The protocols are added explicitly. The check below compares element by element, so
            // Protocols must hold exactly these twenty in insertion order. Had a creator already
            // attached its protocol, the duplicate would fail the check.
            foreach (var protocol in protocols)
            {
                ecu.AddChild(protocol);
            }

            Assert.That(ecu.Protocols, Is.EqualTo(protocols));
            // An XCP protocol created on a transport layer is the protocol of that layer, for each XCP family.
            foreach (var xcp in protocols.OfType<IXcpProtocolTransLayer>())
            {
                // For an existing transport-layer XCP object, CreateXcpProtocol must return that
                // very instance (reference identity), not a new protocol.
                Assert.That(factory.CreateXcpProtocol(ecu, xcp), Is.SameAs(xcp));
            }
        }

        [Test]
        public void XcpOnCanNeedsAnEcuOnABusConnector()
        {
            // Unlike EcuOnBusConnector, the ECU list here is never attached to a bus connector.
            var ecu = (EcuStub)factory.CreateEcu(ProtocolTypes.XCP_ON_CAN);
            ((EcuConfigurationStub)factory.CreateEcuList()).AddEcu(ecu);

            // Without a connector above the list, the CAN and CAN FD XCP creators return null
            // instead of a protocol.
            Assert.That(factory.CreateXcpProtocolCan(ecu), Is.Null);
            Assert.That(factory.CreateXcpProtocolCanFd(ecu), Is.Null);
        }

        [Test]
        public void ListsKeepTheirChildrenAndTheChildrensParent()
        {
            var can = (FreeRunningProtocolStub)factory.CreateFreeRunningProtocol(EcuOnBusConnector());
            var messages = (CanMessageListStub)factory.CreateCanMessageList();
            can.AddCanMsgList(messages);
            var message = (CanMessageStub)factory.CreateCanMessage();
            messages.AddCanMsg(message);
            var first = CanSignal(message);
            var second = CanSignal(message);

            Assert.That(can.CanMessageList, Is.SameAs(messages));
            // GetSignalList on the protocol reaches through its message list and message, giving
            // the signals in the order they were added.
            Assert.That(can.GetSignalList(), Is.EqualTo(new[] { first, second }));
            Assert.That(first.Parent, Is.SameAs(message));

            // Removal works both ways: the message's child count drops from 2 to 1, and the
            // removed signal's Parent becomes null.
            message.RemoveSignal(first);

            Assert.That(message.GetChildCount(), Is.EqualTo(1));
            Assert.That(first.Parent, Is.Null);
        }

        [Test]
        public void SignalNamesEditablePropertiesAndSampleRatesFollowTheirRules()
        {
            var signal = (CanDBSignalStub)factory.CreateCanDBSignal();

            // A 33-character name is rejected by the setter with ApplicationException.
            Assert.That(() => signal.Name = new string('x', 33), Throws.InstanceOf<ApplicationException>());
            Assert.That(signal.IsPropertyEditable("Comment"), Is.True);
            Assert.That(signal.IsPropertyEditable("CanId"), Is.False);
            // An unknown property name throws rather than answering false.
            Assert.That(() => signal.IsPropertyEditable("NoSuchProperty"), Throws.InstanceOf<NotImplementedException>());

            // An XCP signal samples at the rate of the DAQ list that holds it.
            var daq = (XcpDaqListStub)factory.CreateXcpDaqCan();
            // With a sample period of 10 on the DAQ list, the signal added to it must report a
            // sampling rate of 100.
            daq.SetSamplePeriod(10);
            var xcpSignal = (XcpSignalStub)factory.CreateXcpSignal();
            daq.AddSignal(xcpSignal, false);

            Assert.That(xcpSignal.SamplingRate, Is.EqualTo(100));
        }

        [Test]
        public void MessagesMoveSignalsToPdusAndToOtherMessages()
        {
            var engine = (CanMessageStub)factory.CreateCanMessage();
            var gearbox = (CanMessageStub)factory.CreateCanMessage();
            var pdu = (PduStub)factory.CreatePdu();
            // The PDU is added before the signal is created, so it is the message's first child
            // and the signal its second.
            engine.AddPdu(pdu);
            var gear = CanSignal(engine);

            // Moving to the PDU takes the signal out of the message's own child list, leaving only
            // the PDU, and makes the PDU its Parent.
            engine.MoveSignalToPdu(gear, pdu);

            Assert.That(engine.GetChildList(), Is.EqualTo(new[] { pdu }));
            Assert.That(gear.Parent, Is.SameAs(pdu));

            // Called on the engine message although the signal now sits in the engine's PDU. The
            // PDU is emptied and gearbox becomes the signal's Parent.
            engine.MoveSignalToMessage(gear, gearbox);

            Assert.That(pdu.GetChildCount(), Is.EqualTo(0));
            Assert.That(gearbox.GetChildList(), Is.EqualTo(new[] { gear }));
            Assert.That(gear.Parent, Is.SameAs(gearbox));
        }

        [Test]
        public void DltSizeDefinitionCloneCopiesTheSource()
        {
            var definitions = (DltSignalSizeDefinitionsStub)((DltMessageStub)factory.CreateDltMessage()).SignalSizeDefinitions;
            // CreateNewEntry also stores the entry, since the count is 2 after one clone. The
            // source is entry 0 and the clone is appended as entry 1.
            var source = (DltSignalSizeDefinitionStub)definitions.CreateNewEntry();
            source.BitCount = 32;
            source.PrefixedLengthBits = 16;
            source.StringEncoding = StringEncodingType.Ascii;
            source.StringMaxLength = 64;

            // The clone gets copies of all four fields. Setting its BitCount to 8 must leave the
            // source at 32, so the two are separate objects.
            var clone = (DltSignalSizeDefinitionStub)definitions.AddEntryClone(source);
            clone.BitCount = 8;

            Assert.That(definitions.GetEntryCount(), Is.EqualTo(2));
            Assert.That(definitions.GetEntry(1), Is.SameAs(clone));
            Assert.That(new object[] { clone.PrefixedLengthBits, clone.StringEncoding, clone.StringMaxLength }, Is.EqualTo(new object[] { 16, StringEncodingType.Ascii, 64u }));
            Assert.That(source.BitCount, Is.EqualTo(32));
        }
    }
}
