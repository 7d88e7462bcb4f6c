/*
 * Real-time monitor of one Atom. While real-time monitoring is on (after "Cmd:030000" and
 * "Cmd:028000") the Atom streams its signal, and the TCP receiver hands every chunk it reads to
 * RealTimeMonitorResponseHandlerWithNewFormat; the samples land in DataSamples, in mV.
 *
 * Frame format: frames of 544 bytes, numbers big-endian. A read may end anywhere in a frame, so
 * the bytes are gathered here until the frame is whole.
 *   0-1    number of samples in the frame (unsigned 16 bits)
 *   2-3    number of components: 1 (one channel) or 3 (three channels)
 *   4-7    sample period in microseconds (unsigned 32 bits)
 *   8-15   time of the first sample in microseconds since 1970-01-01 UTC (64 bits)
 *   16-543 the samples, signed 32 bits in microvolts, the channels of one sample side by side
 *          (ch1, or ch1 ch2 ch3): at most 132 one-channel or 44 three-channel samples, zero after.
 * Sample n was taken at the first time + n x the period; its values are stored as microvolts / 1000.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Pritarix.Standard.Atoms.Services.RealTimeMonitor
{
    public class AtomRealTimeMonitor
    {
        private const int FrameSize = 544;
        private const int HeaderSize = 16;
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private readonly byte[] _frame = new byte[FrameSize];
        private int _frameLength;

        public AtomRealTimeMonitor(AtomSocket atomSocket)
        {
            DataSamples = new DataSamples(2048 * 2);

            float sampleRateInMilliSeconds = atomSocket?.Atom?.SampleRate?.InMilliSeconds ?? 0;
            RthSampleRateInMicroSeconds = sampleRateInMilliSeconds > 0 ? (int)(sampleRateInMilliSeconds * 1000) : 4000;
        }

        public DataSamples DataSamples { get; }

        public int MaxSamples
        {
            get => DataSamples.MaxSamples;
            set => DataSamples.MaxSamples = value;
        }

        public int RthNumberOfComponents { get; private set; } = 1;

        public int RthSampleRateInMicroSeconds { get; private set; }

        public void RealTimeMonitorResponseHandlerWithNewFormat(byte[] buffer, int bytesReceived)
        {
            int index = 0;
            while (index < bytesReceived)
            {
                int count = Math.Min(FrameSize - _frameLength, bytesReceived - index);
                Array.Copy(buffer, index, _frame, _frameLength, count);
                _frameLength += count;
                index += count;

                if (_frameLength == FrameSize)
                {
                    _frameLength = 0;
                    AddFrame();
                }
            }
        }

        private void AddFrame()
        {
            TwoBytesOrUnsignedShort sampleCount = new TwoBytesOrUnsignedShort { byte1 = _frame[0], byte0 = _frame[1] };

            using (BinaryReaderBigIndian reader = new BinaryReaderBigIndian(new MemoryStream(_frame, 2, FrameSize - 2)))
            {
                int components = reader.ReadInt16();
                uint periodInMicroSeconds = reader.ReadUInt32();
                long firstSampleInMicroSeconds = reader.ReadInt64();

                if ((components != 1 && components != 3) || periodInMicroSeconds == 0 ||
                    sampleCount.unsignedShort * components * 4 > FrameSize - HeaderSize)
                {
                    return;
                }

                RthNumberOfComponents = components;
                RthSampleRateInMicroSeconds = (int)periodInMicroSeconds;

                List<DataSample> samples = new List<DataSample>(sampleCount.unsignedShort);
                lock (DataSamples.LockBuffer)
                {
                    for (int n = 0; n < sampleCount.unsignedShort; n++)
                    {
                        DataSample sample = new DataSample
                        {
                            DateTime = UnixEpoch.AddTicks((firstSampleInMicroSeconds + n * (long)periodInMicroSeconds) * 10)
                        };

                        sample.Channel1 = ReadChannelInMv(reader, ref DataSamples.MaxDataSampleInMv.Channel1, ref DataSamples.MinDataSampleInMv.Channel1, ref DataSamples.MaxAbsDataSampleInMv.Channel1);
                        if (components == 3)
                        {
                            sample.Channel2 = ReadChannelInMv(reader, ref DataSamples.MaxDataSampleInMv.Channel2, ref DataSamples.MinDataSampleInMv.Channel2, ref DataSamples.MaxAbsDataSampleInMv.Channel2);
                            sample.Channel3 = ReadChannelInMv(reader, ref DataSamples.MaxDataSampleInMv.Channel3, ref DataSamples.MinDataSampleInMv.Channel3, ref DataSamples.MaxAbsDataSampleInMv.Channel3);
                        }

                        samples.Add(sample);
                    }

                    DataSamples.AddSamples(samples);
                }
            }
        }

        private double ReadChannelInMv(BinaryReaderBigIndian reader, ref double max, ref double min, ref double maxAbs)
        {
            int raw = reader.ReadInt32();
            DataSamples.MaxAbsRawValue = Math.Max(DataSamples.MaxAbsRawValue, Math.Abs((double)raw));

            double valueInMv = raw / 1000.0;
            max = Math.Max(max, valueInMv);
            min = Math.Min(min, valueInMv);
            maxAbs = Math.Max(maxAbs, Math.Abs(valueInMv));
            return valueInMv;
        }

        public void EmptyDataBuffer()
        {
            _frameLength = 0;
            DataSamples.EmptyDataSamples();
        }

        /// <summary>
        /// Called when the TCP receiver exits: the stream has ended, so a partly received frame is
        /// dropped (nothing in this tree uploads the samples anywhere).
        /// </summary>
        public void StopUploadToServer()
        {
            _frameLength = 0;
        }
    }
}
