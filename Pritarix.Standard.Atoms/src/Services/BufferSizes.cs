namespace Pritarix.Standard.Atoms.Services
{
    /// <summary>
    /// Read sizes of the Atom TCP receiver: one network packet (MTU 1460) for commands, 544 bytes while the real-time monitor runs.
    /// </summary>
    public static class BufferSizes
    {
        public const int TcpBufferSize = 1460;
        public const int TcpBufferSize_544 = 544;
        public const int MaxHexStringPacketLength = TcpBufferSize;
    }
}
