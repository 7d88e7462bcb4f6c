/*
 * Reads big-endian (most significant byte first) Int16, Int32, Int64 and UInt32 values: each
 * override reads the raw bytes, reverses them and converts them with BitConverter, while other
 * reads keep BinaryReader's behaviour.
 */
using System;
using System.IO;

namespace Pritarix.Standard.Atoms.Services.RealTimeMonitor
{
    public class BinaryReaderBigIndian : BinaryReader
    {
        public BinaryReaderBigIndian(Stream stream) : base(stream)
        {
        }

        public override Int32 ReadInt32()
        {
            // Example: bytes 00 00 01 02 become 02 01 00 00, which a little-endian host reads as
            // 258.
            byte[] bytes = base.ReadBytes(4);
            Array.Reverse(bytes);
            return BitConverter.ToInt32(bytes, 0);
        }

        public override Int16 ReadInt16()
        {
            byte[] bytes = base.ReadBytes(2);
            Array.Reverse(bytes);
            return BitConverter.ToInt16(bytes, 0);
        }

        public override Int64 ReadInt64()
        {
            byte[] bytes = base.ReadBytes(8);
            Array.Reverse(bytes);
            return BitConverter.ToInt64(bytes, 0);
        }

        public override UInt32 ReadUInt32()
        {
            byte[] bytes = base.ReadBytes(4);
            Array.Reverse(bytes);
            return BitConverter.ToUInt32(bytes, 0);
        }
    }
}
