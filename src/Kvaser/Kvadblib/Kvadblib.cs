/*
 * Exposes the native CAN database library to managed callers as static methods that each unwrap
 * typed handle objects to their raw pointers, call the matching kvadblibC.NativeMethods entry
 * point and cast its integer result to Status. Handle classes only carry a pointer, and the enums
 * mirror the native numbering so that values cross by plain casts. Signal reads and stores all go
 * through the 64-bit raw and the physical native calls, and the narrower overloads convert to and
 * from that raw value. No method checks its arguments, so a null wrapper or buffer throws before
 * native code runs.
 */
namespace Kvaser.Kvadblib
{
    using System;
    using System.ComponentModel.Design;
    using System.Runtime.InteropServices;
    using System.Security.Permissions;

    public unsafe partial class Kvadblib
    {
        /// <summary>
        /// Each handle kind is its own class holding one native pointer that starts null, so the
        /// compiler rejects passing, for example, a SignalHnd where a MessageHnd is expected; the
        /// methods below read the field without checking it.
        /// </summary>
        public class Hnd
        {
            public unsafe void* handle = null;
        }
        public class MessageHnd
        {
            public unsafe void* handle = null;
        }
        public class SignalHnd
        {
            public unsafe void* handle = null;
        }
        public class AttributeHnd
        {
            public unsafe void* handle = null;
        }
        public class AttributeDefHnd
        {
            public unsafe void* handle = null;
        }
        public class NodeHnd
        {
            public unsafe void* handle = null;
        }
        public class EnumValueHnd
        {
            public unsafe void* handle = null;
        }

        /// <summary>
        /// Members take implicit values 0 to 5 in declaration order, and
        /// SetAttributeDefinitionOwner casts by number, so reordering them changes what the native
        /// side receives.
        /// </summary>
        public enum AttributeOwner
        {
            AttributeOwnerInvalid,
            AttributeOwnerDb,
            AttributeOwnerMessage,
            AttributeOwnerNode,
            AttributeOwnerSignal,
            AttributeOwnerEnv
        }

        /// <summary>
        /// Value 2 is skipped; the explicit numbers must match the native attribute type enum
        /// because the cast does not translate them.
        /// </summary>
        public enum AttributeType
        {
            AttributeInvalid = 0,
            AttributeInteger = 1,
            AttributeFloat = 3,
            AttributeEnumeration = 4,
            AttributeString = 5
        }
        /// <summary>
        /// Values are the native return codes; casting an int to this enum never fails, so a code
        /// not listed here arrives as an unnamed Status value rather than as an exception.
        /// </summary>
        public enum Status
        {
            OK = 0,
            Err_Fail = -1,
            Err_NoDatabase = -2,
            Err_Param = -3,
            Err_NoMsg = -4,
            Err_NoSignal = -5,
            Err_Internal = -6,
            Err_DbFileOpen = -7,
            Err_DatabaseInternal = -8,
            Err_NoNode = -9,
            Err_NoAttrib = -10,
            Err_OnlyOneAllowed = -11,
            kvaDbErr_WrongOwner = -12
        }

        /// <summary>
        /// Invalid is 0 and Double is 4; SetSignalRepresentationType converts to the native type by
        /// numeric cast, so the declaration order matters.
        /// </summary>
        public enum SignalType
        {
            Invalid, Signed, Unsigned, Float, Double
        }
        /// <summary>
        /// Intel is 0 and Motorola is 1, passed by numeric cast in SetSignalEncoding.
        /// </summary>
        public enum SignalEncoding
        {
            Intel, Motorola
        }
        [Flags]
        public enum SIGNAL_MUX
        {
            MUX = -2,
            NO_MUX = -1
        }

        [Flags]
        public enum DATABASE
        {
            NONE = 0,
            J1939 = 1
        }

        /// <summary>
        /// The uint base type is needed because EXT sets bit 31, 0x80000000, which is larger than
        /// int.MaxValue; flags combine with bitwise or and reach native code as their uint value.
        /// </summary>
        [Flags]
        public enum MESSAGE : uint
        {
            EXT = 0x80000000,  // extended message
            J1939 = 0x00000001,
            WAKEUP = 0x00000002
        }

        /// <summary>
        /// A null dh throws NullReferenceException when its handle is read, before any native call;
        /// the same holds for every handle parameter below.
        /// </summary>
        public static Status Close(Hnd dh)
        {
            return (Status)kvadblibC.NativeMethods.kvaDbClose(dh.handle);
        }
        public static Status SetFlags(Hnd dh, DATABASE flags)
        {
            return (Status)kvadblibC.NativeMethods.kvaDbSetFlags(dh.handle, (uint)flags);
        }
        public static Status DeleteMsg(Hnd dh, MessageHnd mh)
        {
            return (Status)kvadblibC.NativeMethods.kvaDbDeleteMsg(dh.handle, mh.handle);
        }
        public static Status DeleteNode(Hnd dh, NodeHnd nh)
        {
            return (Status)kvadblibC.NativeMethods.kvaDbDeleteNode(dh.handle, nh.handle);
        }
        public static Status DeleteSignal(MessageHnd mh, SignalHnd sh)
        {
            return (Status)kvadblibC.NativeMethods.kvaDbDeleteSignal(mh.handle, sh.handle);
        }
        /// <summary>
        /// id is cast to uint, so -1 becomes 0xFFFFFFFF; flags such as EXT travel as a separate
        /// argument instead of being folded into id.
        /// </summary>
        public static Status SetMsgId(MessageHnd mh, int id, MESSAGE flags)
        {
            return (Status)kvadblibC.NativeMethods.kvaDbSetMsgId(mh.handle, (uint)id, (uint)flags);
        }
        public static Status SetMsgIdEx(MessageHnd mh, int id)
        {
            return (Status)kvadblibC.NativeMethods.kvaDbSetMsgIdEx(mh.handle, (uint)id);
        }
        public static Status SetMsgFlags(MessageHnd mh, MESSAGE flags)
        {
            return (Status)kvadblibC.NativeMethods.kvaDbSetMsgFlags(mh.handle, (uint)flags);
        }
        public static Status SetMsgDlc(MessageHnd mh, int dlc)
        {
            return (Status)kvadblibC.NativeMethods.kvaDbSetMsgDlc(mh.handle, dlc);
        }
        public static Status SetMsgSendNode(MessageHnd mh, NodeHnd nh)
        {
            return (Status)kvadblibC.NativeMethods.kvaDbSetMsgSendNode(mh.handle, nh.handle);
        }
        /// <summary>
        /// The physical value comes from RetrieveSignalValuePhys, which passes data.Length as the
        /// buffer size, so the whole array is offered to the native read.
        /// </summary>
        public static Status GetSignalValueFloat(SignalHnd sh, out double f, byte[] data, int dlc)
        {
            return RetrieveSignalValuePhys(sh, out f, data);
        }
        public static Status GetSignalValueInteger(SignalHnd sh, out int i, byte[] data, int dlc)
        {
            Status status;
            ulong raw;
            // Assigning 0 first satisfies the out rule on every path and leaves 0 when the read
            // fails.
            i = 0;
            // The out ulong argument makes overload resolution pick the 64-bit
            // RetrieveSignalValueRaw, because out parameters need an exact type match; the cast
            // keeps the low 32 bits, so a raw 0xFFFFFFFF yields -1.
            if ((status = RetrieveSignalValueRaw(sh, out raw, data)) == Status.OK)
                i = (int)raw;
            return status;
        }
        /// <summary>
        /// Narrows in the same way as GetSignalValueInteger; it does not call itself, because its
        /// out int parameter cannot bind to the out ulong used inside.
        /// </summary>
        public static Status RetrieveSignalValueRaw(SignalHnd sh, out int i, byte[] data)
        {
            Status status;
            ulong raw;
            i = 0;
            if ((status = RetrieveSignalValueRaw(sh, out raw, data)) == Status.OK)
                i = (int)raw;
            return status;
        }
        /// <summary>
        /// A null data throws on data.Length before the native call.
        /// </summary>
        public static Status RetrieveSignalValuePhys(SignalHnd sh, out double f, byte[] data)
        {
            return (Status)kvadblibC.NativeMethods.kvaDbRetrieveSignalValuePhys(sh.handle, out f, data, data.Length);
        }
        public static Status RetrieveSignalValueRaw(SignalHnd sh, out ulong raw, byte[] data)
        {
            return (Status)kvadblibC.NativeMethods.kvaDbRetrieveSignalValueRaw(sh.handle, out raw, data, data.Length);
        }
        /// <summary>
        /// can_data.Length sets the buffer size handed to the native store.
        /// </summary>
        public static Status StoreSignalValueRaw(SignalHnd sh, byte[] can_data, ulong value)
        {
            return (Status)kvadblibC.NativeMethods.kvaDbStoreSignalValueRaw(sh.handle, can_data, can_data.Length, value);
        }
        public static Status StoreSignalValueRaw(SignalHnd sh,
                                                 [Out] byte[] can_data, int dlc, int value)
        {
            // Converting an int to ulong sign-extends, so a value of -1 is stored as raw
            // 0xFFFFFFFFFFFFFFFF.
            return StoreSignalValueRaw(sh, can_data, (ulong)value);
        }
        public static Status SetSignalValueLimits(SignalHnd sh,
                                                  double minval, double maxval)
        {
            return (Status)kvadblibC.NativeMethods.kvaDbSetSignalValueLimits(sh.handle, minval, maxval);
        }
        public static Status SetSignalValueScaling(SignalHnd sh,
                                                   double factor, double offset)
        {
            return (Status)kvadblibC.NativeMethods.kvaDbSetSignalValueScaling(sh.handle, factor, offset);
        }
        public static Status SetSignalValueSize(SignalHnd sh,
                                                int startbit, int length)
        {
            return (Status)kvadblibC.NativeMethods.kvaDbSetSignalValueSize(sh.handle, startbit, length);
        }
        public static Status SetSignalEncoding(SignalHnd sh,
                                               SignalEncoding e)
        {
            return (Status)kvadblibC.NativeMethods.kvaDbSetSignalEncoding(sh.handle, (kvadblibC.KvaDbSignalEncoding)e);
        }
        public static Status SetSignalRepresentationType(SignalHnd sh,
                                                         SignalType t)
        {
            return (Status)kvadblibC.NativeMethods.kvaDbSetSignalRepresentationType(sh.handle, (kvadblibC.KvaDbSignalType)t);
        }
        public static Status AddReceiveNodeToSignal(SignalHnd sh, NodeHnd nh)
        {
            return (Status)kvadblibC.NativeMethods.kvaDbAddReceiveNodeToSignal(sh.handle, nh.handle);
        }
        public static Status RemoveReceiveNodeFromSignal(SignalHnd sh, NodeHnd nh)
        {
            return (Status)kvadblibC.NativeMethods.kvaDbRemoveReceiveNodeFromSignal(sh.handle, nh.handle);
        }
        public static Status SignalContainsReceiveNode(SignalHnd sh, NodeHnd nh)
        {
            return (Status)kvadblibC.NativeMethods.kvaDbSignalContainsReceiveNode(sh.handle, nh.handle);
        }
        public static Status DeleteAttributeDefinition(Hnd dh, AttributeDefHnd adh)
        {
            return (Status)kvadblibC.NativeMethods.kvaDbDeleteAttributeDefinition(dh.handle, adh.handle);
        }
        public static Status SetAttributeDefinitionType(AttributeDefHnd adh, AttributeType adType)
        {
            return (Status)kvadblibC.NativeMethods.kvaDbSetAttributeDefinitionType(adh.handle, (kvadblibC.KvaDbAttributeType)adType);
        }
        public static Status SetAttributeDefinitionOwner(AttributeDefHnd adh, AttributeOwner adOwner)
        {
            return (Status)kvadblibC.NativeMethods.kvaDbSetAttributeDefinitionOwner(adh.handle, (kvadblibC.KvaDbAttributeOwner)adOwner);
        }
        public static Status SetAttributeDefinitionEnumDefault(AttributeDefHnd adh, int dValue)
        {
            return (Status)kvadblibC.NativeMethods.kvaDbSetAttributeDefinitionEnumDefault(adh.handle, dValue);
        }
        /// <summary>
        /// def, min and max are passed in that order without being compared here.
        /// </summary>
        public static Status SetAttributeDefinitionInt(AttributeDefHnd adh, int def, int min, int max)
        {
            return (Status)kvadblibC.NativeMethods.kvaDbSetAttributeDefinitionInt(adh.handle, def, min, max);
        }
        /// <summary>
        /// Takes float rather than double, so a double argument must be cast by the caller and
        /// keeps only about seven significant digits.
        /// </summary>
        public static Status SetAttributeDefinitionFloat(AttributeDefHnd adh, float def, float min, float max)
        {
            return (Status)kvadblibC.NativeMethods.kvaDbSetAttributeDefinitionFloat(adh.handle, def, min, max);
        }
        public static Status DeleteAttribute(Hnd dh, AttributeHnd ah)
        {
            return (Status)kvadblibC.NativeMethods.kvaDbDeleteAttribute(dh.handle, ah.handle);
        }
        public static Status DeleteMsgAttribute(MessageHnd mh, AttributeHnd ah)
        {
            return (Status)kvadblibC.NativeMethods.kvaDbDeleteMsgAttribute(mh.handle, ah.handle);
        }
        public static Status DeleteSignalAttribute(SignalHnd sh, AttributeHnd ah)
        {
            return (Status)kvadblibC.NativeMethods.kvaDbDeleteSignalAttribute(sh.handle, ah.handle);
        }
        public static Status DeleteNodeAttribute(NodeHnd nh, AttributeHnd ah)
        {
            return (Status)kvadblibC.NativeMethods.kvaDbDeleteNodeAttribute(nh.handle, ah.handle);
        }
        public static Status SetAttributeValueInt(AttributeHnd ah, int val)
        {
            return (Status)kvadblibC.NativeMethods.kvaDbSetAttributeValueInt(ah.handle, val);
        }
        public static Status SetAttributeValueFloat(AttributeHnd ah, float val)
        {
            return (Status)kvadblibC.NativeMethods.kvaDbSetAttributeValueFloat(ah.handle, val);
        }
        public static Status SetAttributeValueEnumeration(AttributeHnd ah, int val)
        {
            return (Status)kvadblibC.NativeMethods.kvaDbSetAttributeValueEnumeration(ah.handle, val);
        }
        public static Status DeleteEnumValue(SignalHnd sh, EnumValueHnd eh)
        {
            return (Status)kvadblibC.NativeMethods.kvaDbDeleteEnumValue(sh.handle, eh.handle);
        }
        /// <summary>
        /// mux is cast to int, so MUX arrives as -2 and NO_MUX as -1; any other int cast into
        /// SIGNAL_MUX passes through unchanged.
        /// </summary>
        public static Status SetSignalMode(SignalHnd sh, SIGNAL_MUX mux)
        {
            return (Status)kvadblibC.NativeMethods.kvaDbSetSignalMode(sh.handle, (int)mux);
        }

    }
}
