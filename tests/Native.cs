/*
 * Declares the native creation calls the tests use; each returns an int status and hands the new
 * object's pointer out, and the tests write it straight into a handle object's handle field.
 */
namespace Kvaser.Kvadblib.Tests
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The stand-in's creation calls: only the native layer fills a handle.
    /// </summary>
    internal static unsafe class Native
    {
        [DllImport("kvadblib")] internal static extern int kvaDbOpen(out void* dh);
        [DllImport("kvadblib")] internal static extern int kvaDbAddMsg(void* dh, out void* mh);
        [DllImport("kvadblib")] internal static extern int kvaDbAddNode(void* dh, out void* nh);
        [DllImport("kvadblib")] internal static extern int kvaDbAddSignal(void* mh, out void* sh);
        [DllImport("kvadblib")] internal static extern int kvaDbAddAttributeDefinition(void* dh, out void* adh);
        /// <summary>
        /// owner is the pointer of whichever object owns the attribute: database, message, signal
        /// or node in these tests.
        /// </summary>
        [DllImport("kvadblib")] internal static extern int kvaDbAddAttribute(void* owner, void* adh, out void* ah);
        [DllImport("kvadblib")] internal static extern int kvaDbAddEnumValue(void* sh, int value, out void* eh);
    }
}
