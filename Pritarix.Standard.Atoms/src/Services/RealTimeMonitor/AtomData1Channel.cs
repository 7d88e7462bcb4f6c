/*
 * Converts one 32-bit channel sample to and from a 4-byte little-endian array using BinaryWriter
 * and BinaryReader.
 */
using System;
using System.Linq;

namespace Pritarix.Standard.Atoms.Services.RealTimeMonitor
{
    public struct AtomData1Channel
    {
        public Int32 Channel1;

        public byte[] ToArray()
        {
            System.IO.MemoryStream l_oMemoryStream = new System.IO.MemoryStream();
            System.IO.BinaryWriter l_oBinaryWriter = new System.IO.BinaryWriter(l_oMemoryStream);

            l_oBinaryWriter.Write(Channel1);

            return l_oMemoryStream.ToArray();
        }

        /// <summary>
        /// Reads only the first four bytes: extra bytes are ignored, and fewer than four throw
        /// EndOfStreamException.
        /// </summary>
        public static AtomData1Channel FromArray(byte[] bytes)
        {
            System.IO.MemoryStream l_oMemoryStream = new System.IO.MemoryStream(bytes);
            System.IO.BinaryReader l_oBinaryReader = new System.IO.BinaryReader(l_oMemoryStream);

            AtomData1Channel result = new AtomData1Channel
            {
                Channel1 = l_oBinaryReader.ReadInt32()
            };
            return result;
        }
    }
}
