/*
 * Four unsigned 32-bit values laid out in declaration order for interop.
 */
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
internal struct SwrveABCDStruct
{
    public UInt32 A;
    public UInt32 B;
    public UInt32 C;
    public UInt32 D;
}
