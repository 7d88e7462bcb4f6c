/*
 * Byte size units in increasing order, from Bytes = 0 to TBytes = 4.
 */
namespace  Pritarix.Standard.Models.Diagnostics
{
    public enum ByteUnit
    {
        Bytes,
        KBytes,
        MBytes,
        GBytes,
        TBytes,
    }
}
