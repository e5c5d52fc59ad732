/*
 * Exercises the Kvadblib wrappers against the native library, checking the Status each call
 * returns and, for signals, the exact bytes written and the values read back. xUnit builds a new
 * instance for each test, so the constructor gives every test its own database with one message,
 * one signal under it and one node. Other objects are created through the raw native creation
 * calls, whose pointers go straight into handle objects. AddAttribute bundles defining an
 * attribute and attaching it to an owner.
 */
namespace Kvaser.Kvadblib.Tests
{
    using System;
    using Xunit;
    using static Kvaser.Kvadblib.Kvadblib;
    using static Native;

    public unsafe class KvadblibTests
    {
        private readonly Hnd dh = new Hnd();
        private readonly MessageHnd mh = new MessageHnd();
        private readonly SignalHnd sh = new SignalHnd();
        private readonly NodeHnd nh = new NodeHnd();

        public KvadblibTests()
        {
            kvaDbOpen(out dh.handle);
            // Order matters: the message needs the database pointer filled first, and the signal
            // needs the message pointer.
            kvaDbAddMsg(dh.handle, out mh.handle);
            kvaDbAddSignal(mh.handle, out sh.handle);
            kvaDbAddNode(dh.handle, out nh.handle);
        }

        /// <summary>
        /// Sets type and owner first, then both an integer range of 0 to 10 and a float range of 0
        /// to 1 whatever the type. It returns the native status of attaching as a plain int, not a
        /// Status.
        /// </summary>
        private int AddAttribute(void* owner, AttributeOwner o, AttributeType t, out AttributeHnd ah)
        {
            var adh = new AttributeDefHnd();
            ah = new AttributeHnd();
            kvaDbAddAttributeDefinition(dh.handle, out adh.handle);
            SetAttributeDefinitionType(adh, t);
            SetAttributeDefinitionOwner(adh, o);
            SetAttributeDefinitionInt(adh, 0, 0, 10);
            SetAttributeDefinitionFloat(adh, 0, 0, 1);
            return kvaDbAddAttribute(owner, adh.handle, out ah.handle);
        }

        [Fact]
        public void Database()
        {
            Assert.Equal(Status.OK, SetFlags(dh, DATABASE.J1939));
            Assert.Equal(Status.OK, Close(dh));
        }

        [Fact]
        public void Messages()
        {
            Assert.Equal(Status.OK, SetMsgId(mh, 0x123, MESSAGE.EXT));
            Assert.Equal(Status.OK, SetMsgIdEx(mh, -1));
            Assert.Equal(Status.OK, SetMsgFlags(mh, MESSAGE.WAKEUP));
            Assert.Equal(Status.OK, SetMsgDlc(mh, 8));
            Assert.Equal(Status.OK, SetMsgSendNode(mh, nh));
            Assert.Equal(Status.OK, DeleteMsg(dh, mh));
            // Deleting the same message again is answered with Err_NoMsg.
            Assert.Equal(Status.Err_NoMsg, DeleteMsg(dh, mh));
        }

        [Fact]
        public void SignalLayout()
        {
            var data = new byte[8];
            Assert.Equal(Status.OK, SetSignalValueSize(sh, 7, 12));
            Assert.Equal(Status.OK, SetSignalEncoding(sh, SignalEncoding.Motorola));
            Assert.Equal(Status.OK, SetSignalRepresentationType(sh, SignalType.Signed));
            Assert.Equal(Status.OK, SetSignalValueScaling(sh, 0.5, 10));
            Assert.Equal(Status.OK, SetSignalValueLimits(sh, -100, 100));
            Assert.Equal(Status.OK, SetSignalMode(sh, SIGNAL_MUX.MUX));
            // -3 in 12 bits is 0xFFD; Motorola from start bit 7 puts its top eight bits in byte 0
            // and nibble D in the top of byte 1, and the physical value is -3 × 0.5 + 10 = 8.5.
            StoreSignalValueRaw(sh, data, 8, -3);
            Assert.Equal(new byte[] { 0xFF, 0xD0, 0, 0, 0, 0, 0, 0 }, data);
            Assert.Equal(Status.OK, GetSignalValueFloat(sh, out double f, data, 8));
            Assert.Equal(8.5, f);
            Assert.Equal(Status.OK, DeleteSignal(mh, sh));
            Assert.Equal(Status.Err_NoSignal, DeleteSignal(mh, sh));
        }

        [Fact]
        public void SignalValues()
        {
            var data = new byte[8];
            // These bits lie outside the field at bits 4 to 15, so the asserts below show that
            // stores keep them: byte 0 keeps 5 in its low half.
            data[0] = 0x05;
            SetSignalValueSize(sh, 4, 12);
            Assert.Equal(Status.OK, StoreSignalValueRaw(sh, data, 0xABCUL));
            // 0xABC fills bits 4 to 15 low end first: nibble C lands in the upper half of byte 0
            // and AB in byte 1.
            Assert.Equal(new byte[] { 0xC5, 0xAB, 0, 0, 0, 0, 0, 0 }, data);
            Assert.Equal(Status.OK, RetrieveSignalValueRaw(sh, out ulong u, data));
            Assert.Equal(0xABCUL, u);
            Assert.Equal(Status.OK, RetrieveSignalValueRaw(sh, out int i, data));
            Assert.Equal(0xABC, i);
            Assert.Equal(Status.OK, RetrieveSignalValuePhys(sh, out double f, data));
            // 2748 is 0xABC unchanged, since this test sets no scaling.
            Assert.Equal(2748.0, f);
            // The int overload with an explicit length: 0x123 gives 0x35 and 0x12, again keeping
            // the 5.
            Assert.Equal(Status.OK, StoreSignalValueRaw(sh, data, 8, 0x123));
            Assert.Equal(new byte[] { 0x35, 0x12, 0, 0, 0, 0, 0, 0 }, data);
            Assert.Equal(Status.OK, GetSignalValueInteger(sh, out i, data, 8));
            Assert.Equal(0x123, i);
            Assert.Equal(Status.OK, GetSignalValueFloat(sh, out f, data, 8));
            Assert.Equal(291.0, f);
        }

        [Fact]
        public void ReceiveNodes()
        {
            Assert.Equal(Status.OK, AddReceiveNodeToSignal(sh, nh));
            Assert.Equal(Status.OK, SignalContainsReceiveNode(sh, nh));
            Assert.Equal(Status.OK, RemoveReceiveNodeFromSignal(sh, nh));
            // Err_NoNode both after removing the node from the signal and, below, after deleting
            // the node from the database.
            Assert.Equal(Status.Err_NoNode, SignalContainsReceiveNode(sh, nh));
            AddReceiveNodeToSignal(sh, nh);
            Assert.Equal(Status.OK, DeleteNode(dh, nh));
            Assert.Equal(Status.Err_NoNode, SignalContainsReceiveNode(sh, nh));
        }

        [Fact]
        public void AttributeDefinitions()
        {
            var adh = new AttributeDefHnd();
            var ah = new AttributeHnd();
            kvaDbAddAttributeDefinition(dh.handle, out adh.handle);
            Assert.Equal(Status.OK, SetAttributeDefinitionType(adh, AttributeType.AttributeEnumeration));
            Assert.Equal(Status.OK, SetAttributeDefinitionOwner(adh, AttributeOwner.AttributeOwnerSignal));
            Assert.Equal(Status.OK, SetAttributeDefinitionEnumDefault(adh, 2));
            // An enumeration-type definition still accepts integer and float ranges with OK.
            Assert.Equal(Status.OK, SetAttributeDefinitionInt(adh, 1, 0, 10));
            Assert.Equal(Status.OK, SetAttributeDefinitionFloat(adh, 0.5f, 0, 1));
            Assert.Equal(0, kvaDbAddAttribute(sh.handle, adh.handle, out ah.handle));
            Assert.Equal(Status.OK, DeleteAttributeDefinition(dh, adh));
            // Its attributes go with it.
            Assert.Equal(Status.Err_NoAttrib, DeleteSignalAttribute(sh, ah));
        }

        [Fact]
        public void Attributes()
        {
            // One attribute per owner kind; di is deleted without ever being given a value.
            AddAttribute(mh.handle, AttributeOwner.AttributeOwnerMessage, AttributeType.AttributeInteger, out var mi);
            AddAttribute(sh.handle, AttributeOwner.AttributeOwnerSignal, AttributeType.AttributeFloat, out var sf);
            AddAttribute(nh.handle, AttributeOwner.AttributeOwnerNode, AttributeType.AttributeEnumeration, out var ne);
            AddAttribute(dh.handle, AttributeOwner.AttributeOwnerDb, AttributeType.AttributeInteger, out var di);
            Assert.Equal(Status.OK, SetAttributeValueInt(mi, 10));
            Assert.Equal(Status.OK, SetAttributeValueFloat(sf, 0.5f));
            Assert.Equal(Status.OK, SetAttributeValueEnumeration(ne, 3));
            Assert.Equal(Status.OK, DeleteMsgAttribute(mh, mi));
            Assert.Equal(Status.OK, DeleteSignalAttribute(sh, sf));
            Assert.Equal(Status.OK, DeleteNodeAttribute(nh, ne));
            Assert.Equal(Status.OK, DeleteAttribute(dh, di));
            // A second delete of the same database attribute gives Err_NoAttrib.
            Assert.Equal(Status.Err_NoAttrib, DeleteAttribute(dh, di));
        }

        [Fact]
        public void EnumValues()
        {
            var eh = new EnumValueHnd();
            kvaDbAddEnumValue(sh.handle, 1, out eh.handle);
            Assert.Equal(Status.OK, DeleteEnumValue(sh, eh));
            // A second delete gives Err_Param rather than a kind-specific error.
            Assert.Equal(Status.Err_Param, DeleteEnumValue(sh, eh));
        }

        [Fact]
        public void NullHandleObjectThrowsWhileUnsetPointerGivesItsKindsStatus()
        {
            // A null handle object throws, while objects whose pointer was never set get the error
            // status of their kind.
            Assert.Throws<NullReferenceException>(() => Close(null));
            Assert.Equal(Status.Err_NoDatabase, Close(new Hnd()));
            Assert.Equal(Status.Err_NoMsg, SetMsgDlc(new MessageHnd(), 8));
            // A message handle holding a signal pointer is still answered with Err_NoMsg.
            Assert.Equal(Status.Err_NoMsg, SetMsgDlc(new MessageHnd { handle = sh.handle }, 8));
            Assert.Equal(Status.Err_NoSignal, SetSignalMode(new SignalHnd(), SIGNAL_MUX.NO_MUX));
            Assert.Equal(Status.Err_NoNode, DeleteNode(dh, new NodeHnd()));
            Assert.Equal(Status.Err_NoAttrib, SetAttributeValueInt(new AttributeHnd(), 1));
            Assert.Equal(Status.Err_Param, DeleteEnumValue(sh, new EnumValueHnd()));
        }

        [Fact]
        public void RawValuesKeepLow32BitsAndSignExtend()
        {
            var data = new byte[8];
            SetSignalValueSize(sh, 0, 40);
            StoreSignalValueRaw(sh, data, 0x1_0000_0005UL);
            Assert.Equal(Status.OK, GetSignalValueInteger(sh, out int i, data, 8));
            // 0x1_0000_0005 reads back as 5 because the integer read keeps only the low 32 bits.
            Assert.Equal(5, i);
            StoreSignalValueRaw(sh, data, 0xFFFFFFFFUL);
            GetSignalValueInteger(sh, out i, data, 8);
            // 0xFFFFFFFF reads as -1, its low 32 bits taken as a signed int.
            Assert.Equal(-1, i);
            // A 2-byte buffer cannot hold a 40-bit field, so the result is Err_Param and the out
            // value is 0.
            Assert.Equal(Status.Err_Param, GetSignalValueInteger(sh, out i, new byte[2], 2));
            Assert.Equal(0, i);
            StoreSignalValueRaw(sh, data, 8, -1);
            RetrieveSignalValueRaw(sh, out ulong u, data);
            // Storing int -1 sets all 40 field bits, so the retrieved raw value is 0xFF_FFFF_FFFF.
            Assert.Equal(0xFF_FFFF_FFFFUL, u);
        }

        [Fact]
        public void RepresentationTypesReachNativeByNumber()
        {
            var data = BitConverter.GetBytes(2.25);
            // The field covers all eight bytes, and reading them as 2.25 works only if the enum's
            // number selects the double representation.
            SetSignalValueSize(sh, 0, 64);
            SetSignalRepresentationType(sh, SignalType.Double);
            RetrieveSignalValuePhys(sh, out double f, data);
            Assert.Equal(2.25, f);
            SetSignalValueSize(sh, 0, 32);
            SetSignalRepresentationType(sh, SignalType.Float);
            // A 32-bit field read as single precision gives 1.5, which is exact, widened to
            // double.
            RetrieveSignalValuePhys(sh, out f, BitConverter.GetBytes(1.5f));
            Assert.Equal(1.5, f);
        }

        [Fact]
        public void NativeErrorsComeBackAsStatus()
        {
            var data = new byte[8];
            var second = new SignalHnd();
            kvaDbAddSignal(mh.handle, out second.handle);
            // Start bit 60 with length 8 reaches bit 67, past an 8-byte buffer, so the store gives
            // Err_Param and data stays all zero.
            SetSignalValueSize(sh, 60, 8);
            Assert.Equal(Status.Err_Param, StoreSignalValueRaw(sh, data, 0xFFUL));
            Assert.Equal(new byte[8], data);
            SetSignalMode(sh, SIGNAL_MUX.MUX);
            // Only one signal of this message may be the multiplexer.
            Assert.Equal(Status.Err_OnlyOneAllowed, SetSignalMode(second, SIGNAL_MUX.MUX));
            // A message-owned definition attached to a signal is refused; the helper returns an
            // int, hence the cast.
            Assert.Equal((int)Status.kvaDbErr_WrongOwner, AddAttribute(sh.handle, AttributeOwner.AttributeOwnerMessage, AttributeType.AttributeInteger, out _));
            AddAttribute(mh.handle, AttributeOwner.AttributeOwnerMessage, AttributeType.AttributeInteger, out var ah);
            // A float value is refused on an integer attribute, and 11 is above the helper's
            // maximum of 10.
            Assert.Equal(Status.Err_Param, SetAttributeValueFloat(ah, 0.5f));
            Assert.Equal(Status.Err_Param, SetAttributeValueInt(ah, 11));
        }
    }
}
