/*
 * Declares a struct with no managed fields and a fixed size of 148 bytes, so it can only be
 * handled through pointers.
 */
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;


namespace lbxcore
{
    [NativeCppClass]
    [UnsafeValueType]
    [StructLayout(LayoutKind.Sequential, Size = 148)]
    internal struct _BitmapProperty
    {
    }
}
