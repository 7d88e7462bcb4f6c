/*
 * Converts a three-channel 32-bit sample to and from a 12-byte little-endian array, written and
 * read in the order Channel1, Channel2, Channel3.
 */
using System;
using System.Linq;

namespace Pritarix.Standard.Atoms.Services.RealTimeMonitor
{
    public struct AtomData3Channels
    {
        public Int32 Channel1;
        public Int32 Channel2;
        public Int32 Channel3;

        public byte[] ToArray()
        {
            System.IO.MemoryStream l_oMemoryStream = new System.IO.MemoryStream();
            System.IO.BinaryWriter l_oBinaryWriter = new System.IO.BinaryWriter(l_oMemoryStream);

            l_oBinaryWriter.Write(Channel1);
            l_oBinaryWriter.Write(Channel2);
            l_oBinaryWriter.Write(Channel3);

            return l_oMemoryStream.ToArray();
        }

        /// <summary>
        /// Field order must match ToArray; for example, bytes 01 00 00 00 02 00 00 00 03 00 00 00
        /// give channels 1, 2 and 3, and arrays shorter than 12 bytes throw EndOfStreamException.
        /// </summary>
        public static AtomData3Channels FromArray(byte[] bytes)
        {
            System.IO.MemoryStream l_oMemoryStream = new System.IO.MemoryStream(bytes);
            System.IO.BinaryReader l_oBinaryReader = new System.IO.BinaryReader(l_oMemoryStream);

            AtomData3Channels result = new AtomData3Channels
            {
                Channel1 = l_oBinaryReader.ReadInt32(),
                Channel2 = l_oBinaryReader.ReadInt32(),
                Channel3 = l_oBinaryReader.ReadInt32()
            };
            return result;
        }
    }
}
