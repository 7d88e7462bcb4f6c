// compile placeholder, replaced by the real monitor
namespace Pritarix.Standard.Atoms.Services.RealTimeMonitor
{
    public class AtomRealTimeMonitor
    {
        public AtomRealTimeMonitor(AtomSocket atomSocket)
        {
        }

        public int MaxSamples { get; set; } = 2048 * 2;
        public int RthNumberOfComponents { get; set; } = 1;
        public int RthSampleRateInMicroSeconds { get; set; } = 4000;
        public DataSamples DataSamples { get; } = new DataSamples(2048 * 2);

        public void RealTimeMonitorResponseHandlerWithNewFormat(byte[] buffer, int bytesReceived)
        {
        }

        public void EmptyDataBuffer()
        {
        }

        public void StopUploadToServer()
        {
        }
    }
}
