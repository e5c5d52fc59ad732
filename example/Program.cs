// Stores raw values into a 12-bit signed Motorola signal and reads them back through Kvadblib.
using System;
using System.Runtime.InteropServices;
using static Kvaser.Kvadblib.Kvadblib;

// Each handle object carries a raw pointer field; the unsafe block below fills all four through
// out, and every later call takes the objects themselves.
var dh = new Hnd();
var mh = new MessageHnd();
var sh = new SignalHnd();
var nh = new NodeHnd();
unsafe
{
    // Only the native layer fills a handle.
    kvaDbOpen(out dh.handle);
    // The message is created under the database and the signal under that message, so these calls
    // must run in this order.
    kvaDbAddMsg(dh.handle, out mh.handle);
    kvaDbAddSignal(mh.handle, out sh.handle);
    kvaDbAddNode(dh.handle, out nh.handle);
}
// Start bit 7, length 12; with Motorola encoding and the signed type, storing -3 gives bytes FF D0
// and a physical value of -3 × 0.5 + 10 = 8.5.
SetSignalValueSize(sh, 7, 12);
SetSignalEncoding(sh, SignalEncoding.Motorola);
SetSignalRepresentationType(sh, SignalType.Signed);
SetSignalValueScaling(sh, 0.5, 10);
foreach (var arg in args.Length > 0 ? args : new[] { "-3", "100" })
{
    // A fresh zeroed buffer on each pass, so no bits from the previous value remain; int.Parse
    // throws on a non-integer argument.
    var data = new byte[8];
    var stored = StoreSignalValueRaw(sh, data, data.Length, int.Parse(arg));
    var integer = GetSignalValueInteger(sh, out int i, data, data.Length);
    var physical = GetSignalValueFloat(sh, out double f, data, data.Length);
    Console.WriteLine($"{arg}: {Convert.ToHexString(data)} ({stored}), integer {i} ({integer}), physical {f} ({physical})");
}
AddReceiveNodeToSignal(sh, nh);
Console.WriteLine($"receiver: {SignalContainsReceiveNode(sh, nh)}");
Console.WriteLine($"close: {Close(dh)}");

[DllImport("kvadblib")] static extern unsafe int kvaDbOpen(out void* dh);
[DllImport("kvadblib")] static extern unsafe int kvaDbAddMsg(void* dh, out void* mh);
[DllImport("kvadblib")] static extern unsafe int kvaDbAddSignal(void* mh, out void* sh);
[DllImport("kvadblib")] static extern unsafe int kvaDbAddNode(void* dh, out void* nh);
