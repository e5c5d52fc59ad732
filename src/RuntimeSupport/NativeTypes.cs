/*
 * Declares opaque value types for native interfaces and structures, each with a byte size fixed by
 * StructLayout, so managed code can hold or point to them without knowing their layout.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

[StructLayout(LayoutKind.Sequential, Size=8), NativeCppClass]
internal struct ICLRRuntimeHost
{
    private long storage;
}

[StructLayout(LayoutKind.Sequential, Size=8), NativeCppClass]
internal struct ICorRuntimeHost
{
    private long storage;
}

[NativeCppClass, StructLayout(LayoutKind.Sequential, Size=8)]
internal struct IUnknown
{
    private long storage;
}

[StructLayout(LayoutKind.Sequential, Size=16), NativeCppClass]
internal struct _EXCEPTION_POINTERS
{
    private long storage;
}

/// <summary>
/// Size=0x10 makes the struct 16 bytes even though its one field is a 4-byte int; the extra bytes
/// exist only through the declared size.
/// </summary>
[NativeCppClass, UnsafeValueType, StructLayout(LayoutKind.Sequential, Size=0x10)]
internal struct _GUID
{
    private int storage;
}

[NativeCppClass, UnsafeValueType, StructLayout(LayoutKind.Sequential, Size=0x10)]
internal struct __s_GUID
{
    private int storage;
}

[NativeCppClass, StructLayout(LayoutKind.Sequential, Size=8)]
internal struct OpaqueNativeClass
{
    private long storage;
}

namespace RuntimeSupport
{
    [StructLayout(LayoutKind.Sequential, Size=8), NativeCppClass]
    internal struct LanguageSupport
    {
        private long storage;
    }
}
