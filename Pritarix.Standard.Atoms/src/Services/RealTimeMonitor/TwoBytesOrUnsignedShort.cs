/*
 * Overlays two bytes on one ushort, so writing either view changes the other; byte0 is the
 * low-order byte on little-endian hardware.
 */
using System.Runtime.InteropServices;

namespace Pritarix.Standard.Atoms.Services.RealTimeMonitor {
    [StructLayout(LayoutKind.Explicit)]
    public struct TwoBytesOrUnsignedShort {
        [FieldOffset(0)]
        public byte byte0;
        [FieldOffset(1)]
        public byte byte1;
        [FieldOffset(0)]
        public ushort unsignedShort;
    }
}
