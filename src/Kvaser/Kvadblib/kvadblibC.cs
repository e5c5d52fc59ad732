/*
 * Declares numbered enums and P/Invoke entry points for changing or deleting signal layouts,
 * messages, nodes, attribute definitions, attribute values and enum values in the native kvadblib
 * library. Each entry takes raw void* handles exactly as the native library handed them out, plus
 * plain values, and returns an int status; nothing here keeps state. Enum parameters are marshaled
 * as their underlying int, so what reaches native code is a member's number, not its name.
 */
namespace kvadblibC
{
    using System.Runtime.InteropServices;

    // Numbered as the casts in Kvadblib.cs require.
    internal enum KvaDbSignalEncoding
    {
        Intel = 0,
        Motorola = 1
    }
    internal enum KvaDbSignalType
    {
        /// <summary>
        /// Implicit numbering: Signed is 1, Unsigned 2, Float 3, Double 4, so reordering these
        /// would change what native code receives.
        /// </summary>
        Invalid = 0, Signed, Unsigned, Float, Double
    }
    internal enum KvaDbAttributeType
    {
        Invalid = 0,
        Integer = 1,
        /// <summary>
        /// No member is numbered 2, so casting 2 to this type gives an unnamed value.
        /// </summary>
        Float = 3,
        Enumeration = 4,
        String = 5
    }
    internal enum KvaDbAttributeOwner
    {
        /// <summary>
        /// By implicit numbering Db is 1, Message 2, Node 3, Signal 4, Env 5.
        /// </summary>
        Invalid = 0, Db, Message, Node, Signal, Env
    }

    /// <summary>
    /// The native library's calls that the wrappers in Kvadblib.cs make; each returns a status code.
    /// </summary>
    internal static unsafe class NativeMethods
    {
        /// <summary>
        /// Pointer parameters are all void*, so the declared types do not tell database, message,
        /// signal or node pointers apart.
        /// </summary>
        [DllImport("kvadblib")] internal static extern int kvaDbClose(void* dh);
        [DllImport("kvadblib")] internal static extern int kvaDbSetFlags(void* dh, uint flags);
        [DllImport("kvadblib")] internal static extern int kvaDbDeleteMsg(void* dh, void* mh);
        [DllImport("kvadblib")] internal static extern int kvaDbDeleteNode(void* dh, void* nh);
        [DllImport("kvadblib")] internal static extern int kvaDbDeleteSignal(void* mh, void* sh);
        /// <summary>
        /// Sets the identifier and the flags in one call, while the next entry sets only the
        /// identifier.
        /// </summary>
        [DllImport("kvadblib")] internal static extern int kvaDbSetMsgId(void* mh, uint id, uint flags);
        [DllImport("kvadblib")] internal static extern int kvaDbSetMsgIdEx(void* mh, uint id);
        [DllImport("kvadblib")] internal static extern int kvaDbSetMsgFlags(void* mh, uint flags);
        [DllImport("kvadblib")] internal static extern int kvaDbSetMsgDlc(void* mh, int dlc);
        [DllImport("kvadblib")] internal static extern int kvaDbSetMsgSendNode(void* mh, void* nh);
        /// <summary>
        /// The byte array is passed as a pointer to its elements, and dlc is the buffer length the
        /// native side is given; f and raw come back through out.
        /// </summary>
        [DllImport("kvadblib")] internal static extern int kvaDbRetrieveSignalValuePhys(void* sh, out double f, byte[] data, int dlc);
        [DllImport("kvadblib")] internal static extern int kvaDbRetrieveSignalValueRaw(void* sh, out ulong raw, byte[] data, int dlc);
        /// <summary>
        /// The value arrives as a 64-bit unsigned number, and only as many of its low bits as the
        /// field's length are written into data.
        /// </summary>
        [DllImport("kvadblib")] internal static extern int kvaDbStoreSignalValueRaw(void* sh, byte[] data, int dlc, ulong value);
        [DllImport("kvadblib")] internal static extern int kvaDbSetSignalValueLimits(void* sh, double minval, double maxval);
        [DllImport("kvadblib")] internal static extern int kvaDbSetSignalValueScaling(void* sh, double factor, double offset);
        [DllImport("kvadblib")] internal static extern int kvaDbSetSignalValueSize(void* sh, int startbit, int length);
        [DllImport("kvadblib")] internal static extern int kvaDbSetSignalEncoding(void* sh, KvaDbSignalEncoding e);
        [DllImport("kvadblib")] internal static extern int kvaDbSetSignalRepresentationType(void* sh, KvaDbSignalType t);
        [DllImport("kvadblib")] internal static extern int kvaDbSetSignalMode(void* sh, int mux);
        [DllImport("kvadblib")] internal static extern int kvaDbAddReceiveNodeToSignal(void* sh, void* nh);
        [DllImport("kvadblib")] internal static extern int kvaDbRemoveReceiveNodeFromSignal(void* sh, void* nh);
        [DllImport("kvadblib")] internal static extern int kvaDbSignalContainsReceiveNode(void* sh, void* nh);
        [DllImport("kvadblib")] internal static extern int kvaDbDeleteAttributeDefinition(void* dh, void* adh);
        [DllImport("kvadblib")] internal static extern int kvaDbSetAttributeDefinitionType(void* adh, KvaDbAttributeType adType);
        [DllImport("kvadblib")] internal static extern int kvaDbSetAttributeDefinitionOwner(void* adh, KvaDbAttributeOwner adOwner);
        [DllImport("kvadblib")] internal static extern int kvaDbSetAttributeDefinitionEnumDefault(void* adh, int dValue);
        [DllImport("kvadblib")] internal static extern int kvaDbSetAttributeDefinitionInt(void* adh, int def, int min, int max);
        /// <summary>
        /// Default, minimum and maximum are single-precision floats, unlike the double limits of
        /// signal values.
        /// </summary>
        [DllImport("kvadblib")] internal static extern int kvaDbSetAttributeDefinitionFloat(void* adh, float def, float min, float max);
        [DllImport("kvadblib")] internal static extern int kvaDbDeleteAttribute(void* dh, void* ah);
        [DllImport("kvadblib")] internal static extern int kvaDbDeleteMsgAttribute(void* mh, void* ah);
        [DllImport("kvadblib")] internal static extern int kvaDbDeleteSignalAttribute(void* sh, void* ah);
        [DllImport("kvadblib")] internal static extern int kvaDbDeleteNodeAttribute(void* nh, void* ah);
        [DllImport("kvadblib")] internal static extern int kvaDbSetAttributeValueInt(void* ah, int val);
        [DllImport("kvadblib")] internal static extern int kvaDbSetAttributeValueFloat(void* ah, float val);
        [DllImport("kvadblib")] internal static extern int kvaDbSetAttributeValueEnumeration(void* ah, int val);
        [DllImport("kvadblib")] internal static extern int kvaDbDeleteEnumValue(void* sh, void* eh);
    }
}
