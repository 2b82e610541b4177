/*
 * Two-field struct laid out sequentially, with item1 before item2.
 */
using System.Runtime.InteropServices;

namespace BRARIMEX
{
    [StructLayout(LayoutKind.Sequential)]
    public struct Tuple<T1, T2>
    {
        public T1 item1;
        public T2 item2;
    }
}
