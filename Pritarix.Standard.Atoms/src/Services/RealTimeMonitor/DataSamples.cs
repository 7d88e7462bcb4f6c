/*
 * Keeps a sliding window of timestamped three-channel samples that holds at most MaxSamples
 * entries and drops the oldest when new ones arrive. The add methods append while there is room;
 * otherwise they hand off to a matching shift method, which moves existing entries left and writes
 * the new ones at the end. Both paths update FirstDataSample and LastDataSample. Shrinking
 * MaxSamples trims the list the same way and keeps the newest entries. EmptyDataSamples and the
 * bulk adds lock LockBuffer.
 */
using System;
using System.Collections.Generic;

namespace Pritarix.Standard.Atoms.Services.RealTimeMonitor
{
    public class DataSample
    {
        public DateTime DateTime;

        public double Channel1;

        public double Channel2;

        public double Channel3;

        public DataSample()
        {
            Channel1 = 0;
            Channel3 = 0;
            Channel3 = 0;
        }
    }

    public class DataSamples
    {
        public double MaxAbsRawValue;
        /// <summary>
        /// Lock object that callers can also reach; EmptyDataSamples and both AddSamples overloads
        /// take it, which also covers the private shifts those overloads call.
        /// </summary>
        public readonly object LockBuffer;
        public DataSample LastDataSample;
        public DataSample FirstDataSample;

        /// <summary>
        /// Both default to 4096; the constructor replaces _maxSamples, and _minSamples is the floor
        /// that the MaxSamples setter clamps to.
        /// </summary>
        private int _maxSamples = 2048 * 2;
        private int _minSamples = 2048 * 2;

        public List<DataSample> DataSampleList = new List<DataSample>();
        public DataSample MaxDataSampleInMv { get; set; } = new DataSample();
        public DataSample MinDataSampleInMv { get; set; } = new DataSample();
        public DataSample MaxAbsDataSampleInMv { get; set; } = new DataSample();

        public DataSamples(int maxSamples)
        {
            LockBuffer = new object();
            _maxSamples = maxSamples;

            // For each channel the max is seeded with double.MinValue and the min with
            // double.MaxValue, so any real reading is above the first seed and below the second.
            MaxDataSampleInMv.Channel1 = double.MinValue;
            MinDataSampleInMv.Channel1 = double.MaxValue;
            MaxAbsDataSampleInMv.Channel1 = 0;

            MaxDataSampleInMv.Channel2 = double.MinValue;
            MinDataSampleInMv.Channel2 = double.MaxValue;
            MaxAbsDataSampleInMv.Channel2 = 0;

            MaxDataSampleInMv.Channel3 = double.MinValue;
            MinDataSampleInMv.Channel3 = double.MaxValue;
            MaxAbsDataSampleInMv.Channel3 = 0;
        }

        public int MaxSamples {
            get => _maxSamples;
            set
            {
                var _MaxSamples = value;
                if (value < MinSamples)
                {
                    _MaxSamples = MinSamples;
                }

                // Example: 10 samples and a new limit of 6 give ExtraSamples 4; entries 4..9 move
                // to 0..5 and RemoveRange(6, 4) drops the tail, so the newest 6 remain.
                var ExtraSamples = DataSampleList.Count - _MaxSamples;
                if (ExtraSamples > 0)
                {
                    int c = 0;
                    for (int i = ExtraSamples; i< DataSampleList.Count; i++)
                    {
                        DataSampleList[c++] = DataSampleList[i];
                    }
                    DataSampleList.RemoveRange(_MaxSamples, ExtraSamples);
                    DataSampleList.TrimExcess();

                    FirstDataSample = DataSampleList[0];
                    LastDataSample = DataSampleList[_MaxSamples - 1];
                }

                _maxSamples = _MaxSamples;
            }
        }

        
        public int MinSamples {
            get => _minSamples;
            set => _minSamples = value;
        }

        public void EmptyDataSamples()
        {
            lock (LockBuffer)
            {
                DataSampleList.Clear();
            }
        }

        /// <summary>
        /// Add samples.
        /// </summary>
        /// <param name="dataSamples">dataSamples</param>
        /// <param name="totalSamples">totalSamples to add</param>
        public void AddSamples(DataSample[] dataSamples, int totalSamples)
        {
            lock (LockBuffer)
            {
                // Zero or negative counts change nothing; only the first totalSamples entries of
                // the array are read.
                if (totalSamples <= 0)
                {
                    return;
                }

                // Uses >= so that a batch which exactly fills the window also takes the shift
                // path.
                if ((DataSampleList.Count + totalSamples) >= MaxSamples)
                {
                    ShiftSamples(dataSamples, totalSamples);
                    return;
                }

                for (int i = 0; i < totalSamples; i++)
                {
                    DataSampleList.Add(dataSamples[i]);
                }

                // The list can equal the batch only when it was empty before, so this marks the
                // start of a fresh window.
                if (DataSampleList.Count == totalSamples)
                {
                    FirstDataSample = dataSamples[0];
                }

                LastDataSample = dataSamples[totalSamples - 1];
            }
        }

        private void ShiftSamples(DataSample[] dataSamples, int totalSamples)
        {
            // Pads the front with null slots so the list is exactly MaxSamples long; because this
            // path runs only when Count + totalSamples >= MaxSamples, the left shift by
            // totalSamples moves every padding slot out.
            if (DataSampleList.Count < MaxSamples)
            {
                DataSampleList.InsertRange(0, new DataSample[MaxSamples - DataSampleList.Count]);
            }

            for (int i = totalSamples; i < DataSampleList.Count; i++)
            {
                DataSampleList[i - totalSamples] = DataSampleList[i];
            }

            // ii is where the batch starts; a batch larger than the list gives a negative ii, and
            // skip then drops its oldest -ii samples. Example: MaxSamples 4, list [a,b], batch
            // [x,y,z]: padding gives [_,_,a,b], the shift gives [b,_,a,b], ii is 1, and the result
            // is [b,x,y,z].
            int ii = DataSampleList.Count - totalSamples;
            int skip = Math.Max(0, -ii);
            // Count is zero here only when MaxSamples is 0 and the list was empty; then the batch
            // is discarded and the references stay as they were.
            if (DataSampleList.Count > 0)
            {
                for (int i = skip; i < totalSamples; i++)
                {
                    DataSampleList[ii + i] = dataSamples[i];
                }

                FirstDataSample = DataSampleList[0];
                LastDataSample = dataSamples[totalSamples - 1];
            }
        }

        /// <summary>
        /// Add samples.
        /// </summary>
        /// <param name="dataSamples">dataSamples</param>
        public void AddSamples(List<DataSample> dataSamples)
        {
            lock (LockBuffer)
            {
                if (dataSamples.Count <= 0)
                {
                    return;
                }

                if ((DataSampleList.Count + dataSamples.Count) >= MaxSamples)
                {
                    ShiftSamples(dataSamples);
                    return;
                }

                foreach (var dataSample in dataSamples)
                {
                    DataSampleList.Add(dataSample);
                }

                if (DataSampleList.Count == dataSamples.Count)
                {
                    FirstDataSample = dataSamples[0];
                }

                LastDataSample = dataSamples[dataSamples.Count - 1];
            }
        }

        /// <summary>
        /// Same steps as the array overload, with dataSamples.Count as the batch size.
        /// </summary>
        private void ShiftSamples(List<DataSample> dataSamples)
        {
            if (DataSampleList.Count < MaxSamples)
            {
                DataSampleList.InsertRange(0, new DataSample[MaxSamples - DataSampleList.Count]);
            }

            for (var i = dataSamples.Count; i < DataSampleList.Count; i++)
            {
                DataSampleList[i - dataSamples.Count] = DataSampleList[i];
            }

            var ii = DataSampleList.Count - dataSamples.Count;
            var skip = Math.Max(0, -ii);
            if (DataSampleList.Count > 0)
            {
                for (var i = skip; i < dataSamples.Count; i++)
                {
                    DataSampleList[ii + i] = dataSamples[i];
                }

                FirstDataSample = DataSampleList[0];
                LastDataSample = dataSamples[dataSamples.Count - 1];
            }
        }

        /// <summary>
        /// Single-sample form of AddSamples; it does not take LockBuffer itself.
        /// </summary>
        public void AddSample(DataSample dataSample)
        {
            if ((DataSampleList.Count) >= MaxSamples)
            {
                ShiftSample(dataSample);
                return;
            }

            DataSampleList.Add(dataSample);

            if (DataSampleList.Count == 1)
            {
                FirstDataSample = dataSample;
            }

            LastDataSample = dataSample;
        }

        private void ShiftSample(DataSample dataSample)
        {
            // Drops the oldest entry by moving every entry one slot left, which frees the last
            // slot for the new sample.
            for (int i = 1; i < DataSampleList.Count; i++)
            {
                DataSampleList[i - 1] = DataSampleList[i];
            }

            // With one entry or none, the list and the First/Last references are left as they
            // were.
            if (DataSampleList.Count > 1)
            {
                FirstDataSample = DataSampleList[0];
                LastDataSample = dataSample;

                DataSampleList[DataSampleList.Count - 1] = dataSample;
            }
        }
    }
}
