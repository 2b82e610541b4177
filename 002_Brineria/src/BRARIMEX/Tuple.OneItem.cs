/*
 * Single-field struct laid out sequentially, in declaration order.
 */
using System.Runtime.InteropServices;

namespace BRARIMEX
{
    [StructLayout(LayoutKind.Sequential)]
    public struct Tuple<T1>
    {
        public T1 item1;
    }
}
