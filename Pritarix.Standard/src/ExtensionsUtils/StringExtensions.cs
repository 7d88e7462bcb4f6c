/*
 * Converts between byte arrays and strings through one shared single-byte encoding, so each byte
 * 0–255 becomes the char with the same code and back, which lets raw packet bytes pass through
 * string APIs unchanged. The encoding is chosen once in the static constructor and kept in the
 * public PacketEncoding field, which every BytesToString and StringToBytes call reads, so
 * assigning it changes all of them. The conversions log failures through LogManager.WriteAll and
 * return null, while the hex formatters, built on BitConverter.ToString's "0A-FF" form, return ""
 * on any exception. TestEncoding and TestEncoding2 throw when a round trip alters any byte, and
 * Left and Right cut a string at either end.
 */
using Pritarix.Standard.Models.Diagnostics;
using System;
using System.Linq;
using System.Text;

namespace Pritarix.Standard.ExtensionsUtils
{
    public static class StringExtensions
    {
        /// <summary>
        /// By default, HTTP is encoded using 7-bit ASCII,
        /// except for the actual data in a POST or PUT body
        /// this makes proper converting when proper encoding is 
        /// issued
        /// </summary>
        public static Encoding PacketEncoding;

        /// <summary>
        /// Runs once before the class is first used, so PacketEncoding is set before any conversion
        /// reads it.
        /// </summary>
        static StringExtensions()
        {
            // With Latin1 encoding you can convert bytes to string and 
            // keep the character order that is from 0 to 255 the same

            try
            {
                PacketEncoding = Encoding.GetEncoding("ISO-8859-1");
            }
            catch (Exception)
            {
                // UTF-8 breaks the one-to-one mapping: byte 0x80 decodes to U+FFFD and re-encodes
                // as EF BF BD, so both test methods would throw.
                PacketEncoding = Encoding.UTF8;
            }
        }

        /// <summary>
        /// Checks both directions with the bytes 0 to 255 and throws at the first byte whose value
        /// differs from its index.
        /// </summary>
        public static void TestEncoding()
        {
            var bytes = Enumerable.Range(0, 256).Select(i => (byte)i).ToArray();
            // Casting each byte straight to char gives the expected string without using any
            // encoding, as a reference for the encoding side.
            var utfString = new string(bytes.Select(c => (char)c).ToArray());
            var ans = BytesToString(bytes);
            var utfStringBytes = StringToBytes(utfString);
            var Ans = StringToBytes(ans);

            // The loop runs over the encoded length, so a multi-byte encoding fails at the first
            // char above 127: char 128 encodes to 0xC2 under UTF-8, and 0xC2 is not 128.
            for (int i = 0; i < utfStringBytes.Length; i++)
            {
                if (utfStringBytes[i] != i)
                {
                    throw new Exception("Encoder is useless. Some characters got their value changed after encoding");
                }
            }

            // Covers the decode-then-encode path that packet handling uses.
            for (int i = 0; i < Ans.Length; i++)
            {
                if (Ans[i] != i)
                {
                    throw new Exception("Encoder is useless. Some characters got their value changed after encoding");
                }
            }
        }


        /// <summary>
        /// Checks only the decode-then-encode round trip, using the same 0 to 255 byte pattern.
        /// </summary>
        public static void TestEncoding2()
        {
            byte[] bytes = new byte[256];

            for (int i = 0; i <= 255; i++)
                bytes[i] = (byte)i;

            var ans = BytesToString(bytes);
            byte[] b = StringToBytes(ans);

            var len = b.Length;

            for (int i = 0; i < b.Length; i++)
            {
                if (b[i] != i)
                {
                    throw new Exception("Encoder is useless. Some characters got their value changed after encoding");
                }
            }
        }

        /// <summary>
        /// Example: "48-69" becomes "Hi". Each piece is parsed as base-16 and cast to char, keeping
        /// its low 16 bits. Any piece Convert cannot parse, or a null str, makes the whole result
        /// "" through the catch.
        /// </summary>
        public static string HexStringToChar(this string str, char hexSeparator = '-')
        {
            try
            {
                string[] ss = str.Split(hexSeparator);
                StringBuilder sb = new StringBuilder(ss.Length + 1);

                if (ss == null || ss.Length == 0)
                    return "";

                foreach (string s in ss)
                {
                    if (s != null)
                    {
                        int i = Convert.ToInt32(s, 16);
                        char c = (char)i;

                        sb.Append(c);
                    }
                }

                return sb.ToString();
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// Gives uppercase pairs joined by '-', for example "0A-FF". A null array gives "" through
        /// the catch.
        /// </summary>
        public static string BytesToHexString(this byte[] bytes)
        {
            try
            {
                return BitConverter.ToString(bytes);
            }
            catch
            {
                return "";
            }
        }
        public static string BytesToHexString(this byte[] bytes, int startIndex, int length)
        {
            try
            {
                // An out-of-range start or a non-positive length returns "" without raising an
                // exception.
                if (startIndex < 0 ||        // < 0 or out of range
                    startIndex >= bytes.Length || // out of range
                    length <= 0)    // no data supplied, return empty string
                    return "";

                // Example: with a 5-byte array, startIndex 3 and length 10, the length is clamped
                // to 2, so only bytes 3 and 4 are formatted.
                length = Math.Min(length, bytes.Length - startIndex);

                return BitConverter.ToString(bytes, startIndex, length);
            }
            catch
            {
                return "";
            }

        }
        public static string BytesToHexString(this byte[] bytes, char hexSeparator)
        {
            try
            {
                string s;

                // Hex digits never contain '-', so the Replace touches only separators: with ':',
                // {0x0A, 0xFF} becomes "0A:FF".
                if (hexSeparator == '-')
                    s = BitConverter.ToString(bytes);
                else
                    s = BitConverter.ToString(bytes).Replace('-', hexSeparator);

                return s;
            }
            catch
            {
                return "";
            }
        }
        public static string BytesToHexString(this byte[] bytes, int startIndex, int length, char hexSeparator)
        {
            try
            {
                string s;

                if (hexSeparator == '-')
                    s = BytesToHexString(bytes, startIndex, length);
                else
                    s = BytesToHexString(bytes, startIndex, length)?.Replace('-', hexSeparator);

                return s;
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// Splits the output into lines of rowSize bytes joined by Environment.NewLine, with no
        /// newline after the last line.
        /// </summary>
        public static string BytesToHexString(this byte[] bytes, char hexSeparator, int rowSize = int.MaxValue)
        {
            try
            {
                int i;
                string s;
                StringBuilder sb = new StringBuilder(bytes.Length * 3 + 10);

                // Writes only rows that have bytes after them. With 10 bytes and rowSize 4: row
                // 0–3 (0<6), row 4–7 (4<6), then the loop stops at 8 and bytes 8–9 are written
                // after it. The default int.MaxValue makes the bound negative, so everything lands
                // on one line.
                for (i = 0; i < bytes.Length - rowSize; i += rowSize)
                {
                    if (hexSeparator == '-')
                        s = BitConverter.ToString(bytes, i, rowSize);
                    else
                        s = BitConverter.ToString(bytes, i, rowSize).Replace('-', hexSeparator);

                    sb.Append(s).Append(Environment.NewLine);
                }

                if (hexSeparator == '-')
                    s = BitConverter.ToString(bytes, i);
                else
                    s = BitConverter.ToString(bytes, i).Replace('-', hexSeparator);

                sb.Append(s);

                return sb.ToString();
            }
            catch
            {
                return "";
            }

        }
        public static string BytesToHexString(this byte[] bytes, int startIndex, int length, char hexSeparator, int rowSize = int.MaxValue)
        {
            try
            {
                if (startIndex < 0 ||        // < 0 or out of range
                    startIndex >= bytes.Length || // out of range
                    length <= 0)    // no data supplied, return empty string
                    return "";

                // After clamping, the range [startIndex, end) always lies inside the array.
                length = Math.Min(length, bytes.Length - startIndex);
                int end = startIndex + length;
                int i;
                string s;
                StringBuilder sb = new StringBuilder(length * 3 + 10);

                // Example: with 10 bytes, start 2, length 5 and rowSize 3, end is 7; the loop
                // writes row 2–4, stops at i=5 because 5 is not below 4, and bytes 5–6 form the
                // last row.
                for (i = startIndex; i < end - rowSize; i += rowSize)
                {
                    if (hexSeparator == '-')
                        s = BitConverter.ToString(bytes, i, rowSize);
                    else
                        s = BitConverter.ToString(bytes, i, rowSize).Replace('-', hexSeparator);

                    sb.Append(s).Append(Environment.NewLine);
                }

                // end - i is between 1 and rowSize here, so the last row is never empty.
                if (hexSeparator == '-')
                    s = BitConverter.ToString(bytes, i, end - i);
                else
                    s = BitConverter.ToString(bytes, i, end - i).Replace('-', hexSeparator);

                sb.Append(s);

                return sb.ToString();
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Convert byte array to string included char from 0 to 255 based on encoding 
        /// Default encoding is Latin1
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static string BytesToString(this byte[] bytes)
        {
            try
            {
                // A null array is logged and gives null. Latin1 decoding accepts every byte value,
                // so with the default encoding the content itself cannot make this fail.
                return PacketEncoding.GetString(bytes);
            }
            catch (ArgumentNullException ex)
            {
                LogManager.WriteAll(ex.Message, ex.StackTrace);
                return null;
            }
            catch (DecoderFallbackException ex)
            {
                LogManager.WriteAll(ex.Message, ex.StackTrace);
                return null;
            }
            catch (ArgumentException ex)
            {
                LogManager.WriteAll(ex.Message, ex.StackTrace);
                return null;
            }
            catch (Exception ex)
            {
                LogManager.WriteAll(ex.Message, ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// Convert byte array to string included char from 0 to 255 based on encoding 
        /// Default encoding is Latin1
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="bytesReceived"></param>
        /// <returns></returns>
        public static string BytesToString(this byte[] bytes, int bytesReceived)
        {
            try
            {
                // Decodes only the first bytesReceived bytes, such as the count returned by a
                // socket read; a count larger than the array raises ArgumentOutOfRangeException
                // and gives null.
                return PacketEncoding.GetString(bytes, 0, bytesReceived);
            }
            catch (ArgumentNullException ex)
            {
                LogManager.WriteAll(ex.Message, ex.StackTrace);
                return null;
            }
            catch (ArgumentOutOfRangeException ex)
            {
                LogManager.WriteAll(ex.Message, ex.StackTrace);
                return null;
            }
            catch (DecoderFallbackException ex)
            {
                LogManager.WriteAll(ex.Message, ex.StackTrace);
                return null;
            }
            catch (ArgumentException ex)
            {
                LogManager.WriteAll(ex.Message, ex.StackTrace);
                return null;
            }
            catch (Exception ex)
            {
                LogManager.WriteAll(ex.Message, ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// Convert byte array to string included char from 0 to 255 based on encoding 
        /// Default encoding is Latin1
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="index"></param>
        /// <param name="bytesReceived"></param>
        /// <returns></returns>
        public static string BytesToString(this byte[] bytes, int index, int bytesReceived)
        {
            try
            {
                // Decodes bytesReceived bytes starting at index; a range outside the array is
                // logged and gives null.
                return PacketEncoding.GetString(bytes, index, bytesReceived);
            }
            catch (ArgumentNullException ex)
            {
                LogManager.WriteAll(ex.Message, ex.StackTrace);
                return null;
            }
            catch (ArgumentOutOfRangeException ex)
            {
                LogManager.WriteAll(ex.Message, ex.StackTrace);
                return null;
            }
            catch (DecoderFallbackException ex)
            {
                LogManager.WriteAll(ex.Message, ex.StackTrace);
                return null;
            }
            catch (ArgumentException ex)
            {
                LogManager.WriteAll(ex.Message, ex.StackTrace);
                return null;
            }
            catch (Exception ex)
            {
                LogManager.WriteAll(ex.Message, ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// Convert byte array to string included char from 0 to 255 based on encoding 
        /// Default encoding is Latin1
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static byte[] StringToBytes(this string str)
        {
            try
            {
                // With Latin1 each char becomes one byte, so a 256-char string gives 256 bytes; a
                // null string is logged and gives null.
                return PacketEncoding.GetBytes(str);
            }
            catch (ArgumentNullException ex)
            {
                LogManager.WriteAll(ex.Message, ex.StackTrace);
                return null;
            }
            catch (EncoderFallbackException ex)
            {
                LogManager.WriteAll(ex.Message, ex.StackTrace);
                return null;
            }
            catch (Exception ex)
            {
                LogManager.WriteAll(ex.Message, ex.StackTrace);
                return null;
            }
        }
        /// <summary>
        /// "abcdef".Left(3) gives "abc", and Left(10) gives the whole string. A negative length
        /// makes Substring throw, which returns str unchanged, and a null str returns null.
        /// </summary>
        public static string Left(this string str, int length)
        {
            try
            {
                return str.Substring(0, Math.Min(length, str.Length));
            }
            catch
            {
                return str;
            }
        }
        /// <summary>
        /// "abcdef".Right(2) gives Substring(4), which is "ef". A length of -1 makes the start 7,
        /// past the end, so Substring throws and the original string is returned.
        /// </summary>
        public static string Right(this string str, int length)
        {
            try
            {
                return str.Substring(str.Length - Math.Min(length, str.Length));
            }
            catch
            {
                return str;
            }
        }
    }
}
