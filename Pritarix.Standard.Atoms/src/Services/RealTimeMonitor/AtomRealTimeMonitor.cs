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
 *
 * While the Atom's SaveRealTimeData is on, the samples received are also written to a text file in
 * PC.AtomRealTimeDataDirectoryInPC, one per monitoring session, named <serial>_<yyyy-MM-dd__HH-mm-ss>.txt
 * after the Atom and the local time of its first saved frame; one line per sample: the UTC time
 * (yyyy-MM-dd HH:mm:ss.ffffff) and the channel values in mV, tab-separated. Stopping the monitor or
 * the end of the stream closes the file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.Models.Diagnostics;

namespace Pritarix.Standard.Atoms.Services.RealTimeMonitor
{
    public class AtomRealTimeMonitor
    {
        private const int FrameSize = 544;
        private const int HeaderSize = 16;
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private readonly byte[] _frame = new byte[FrameSize];
        private int _frameLength;
        private readonly Atom _atom;
        private StreamWriter _realTimeDataWriter;

        public AtomRealTimeMonitor(AtomSocket atomSocket)
        {
            _atom = atomSocket?.Atom;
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
                    SaveSamples(samples, components);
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

        private void SaveSamples(List<DataSample> samples, int components)
        {
            if (_atom?.SaveRealTimeData != true || PC.AtomRealTimeDataDirectoryInPC == null)
            {
                return;
            }

            try
            {
                _realTimeDataWriter ??= File.AppendText(LogFileCreator.BuildLogFullFileName(PC.AtomRealTimeDataDirectoryInPC, _atom.SerialNumber, "txt"));
                foreach (DataSample sample in samples)
                {
                    string line = sample.DateTime.ToString("yyyy-MM-dd HH:mm:ss.ffffff", CultureInfo.InvariantCulture) + "\t" + sample.Channel1.ToString(CultureInfo.InvariantCulture);
                    if (components == 3)
                    {
                        line += "\t" + sample.Channel2.ToString(CultureInfo.InvariantCulture) + "\t" + sample.Channel3.ToString(CultureInfo.InvariantCulture);
                    }
                    _realTimeDataWriter.WriteLine(line);
                }
            }
            catch (Exception e)
            {
                LogManager.WriteAll(e.Message, e.StackTrace, LogMessageType.Error);
            }
        }

        private void CloseRealTimeDataFile()
        {
            lock (DataSamples.LockBuffer)
            {
                _realTimeDataWriter?.Dispose();
                _realTimeDataWriter = null;
            }
        }

        public void EmptyDataBuffer()
        {
            _frameLength = 0;
            DataSamples.EmptyDataSamples();
            CloseRealTimeDataFile();
        }

        /// <summary>
        /// Called when the TCP receiver exits: the stream has ended, so a partly received frame is
        /// dropped and the session's file closed (nothing in this tree uploads the samples anywhere).
        /// </summary>
        public void StopUploadToServer()
        {
            _frameLength = 0;
            CloseRealTimeDataFile();
        }
    }
}
