using System;
using System.Collections.Generic;
using System.Linq;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Framework;

namespace Zenrovio.Dormerex.Engineering.Instrument
{
    /// <summary>
    /// The engineering model of an instrument with a given number of memories. A change of the
    /// model data that all memories share (the acoustic plumbing item) raises ModelChanged once
    /// for every memory, in memory order.
    /// </summary>
    public class EngineeringModel : IModel
    {
        private readonly ModelData m_modelData;
        private readonly int m_memoryCount;
        private readonly ModelCurveCache m_modelCurveCache = new ModelCurveCache();

        public event EventHandler<ModelChangedEventArgs> ModelChanged;

        public EngineeringModel(ModelData modelData, int memoryCount)
        {
            if (modelData == null)
            {
                throw new ArgumentNullException("modelData");
            }
            m_modelData = modelData;
            m_memoryCount = memoryCount;
            m_modelData.AcousticPlumbingItemChanged += OnModelDataChanged;
        }

        public ModelData ModelData
        {
            get { return m_modelData; }
        }

        /// <summary>
        /// The number of memories of the instrument.
        /// </summary>
        public int MemoryCount
        {
            get { return m_memoryCount; }
        }

        public double GetResultValue(ModelCalculationType calculationType, MemoryTypeID memoryType, int frequency)
        {
            return Calculate(calculationType, frequency);
        }

        public ModelElement CalculateResponsePoint(ModelCalculationType calculationType, int memoryIndex, ModelElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            return new ModelElement(element.Frequency, Calculate(calculationType, (int)Math.Round(element.Frequency)));
        }

        public ModelCurveCache ModelCurveCache
        {
            get { return m_modelCurveCache; }
        }

        /// <summary>
        /// The gain (dB) a memory's signal path (by memory index) sets at each band of an input
        /// spectrum (dB SPL), relative to maximum gain, which the instrument's audiology model
        /// hands in (the engineering model knows no channel layout).
        /// </summary>
        public Func<int, SortedList<int, double>, SortedList<int, double>> PathGain { get; set; }

        /// <summary>
        /// The Ear calculation: the level in the ear at every band of the input, the input plus the
        /// output path's response at maximum gain plus the gain the memory's signal path sets. The
        /// other calculations: the calculation at every frequency of the input; the offsets of the
        /// output path hold for any memory, stimulus and level. The curve goes into the model curve
        /// cache while it runs.
        /// </summary>
        public SortedList<int, double> CalculateResponse(ModelCalculationType calculationType, StimulisMode stimulisMode, int memoryIndex,
            SortedList<int, double> input, int inputLevel = 0, bool cacheResult = false)
        {
            if (input == null)
            {
                throw new ArgumentNullException("input");
            }
            var result = new SortedList<int, double>(input.Count);
            if (calculationType == ModelCalculationType.Ear)
            {
                if (PathGain == null)
                {
                    throw new EngineeringException("EngineeringModel: no Ear calculation.");
                }
                SortedList<int, double> gain = PathGain(memoryIndex, input);
                foreach (KeyValuePair<int, double> point in input)
                {
                    result.Add(point.Key, point.Value + Calculate(ModelCalculationType.MaxGainFreqResponseOffset, point.Key) + gain[point.Key]);
                }
            }
            else
            {
                foreach (int frequency in input.Keys)
                {
                    result.Add(frequency, Calculate(calculationType, frequency));
                }
            }
            m_modelCurveCache.Add(new CurveInformation(calculationType.ToString(), result, "dB", AnalysisBandwidth.Undefined));
            return result;
        }

        /// <summary>
        /// The input level at each of the input's frequencies plus the calculation's offset at
        /// that frequency.
        /// </summary>
        public SortedList<int, double> CalculateResponse(ModelCalculationType calculationType, StimulisMode stimulusMode, int memoryIndex, SortedList<int, double> input)
        {
            if (input == null)
            {
                throw new ArgumentNullException("input");
            }
            SortedList<int, double> response = new SortedList<int, double>(input.Count);
            foreach (KeyValuePair<int, double> point in input)
            {
                response.Add(point.Key, point.Value + Calculate(calculationType, point.Key));
            }
            return response;
        }

        /// <summary>
        /// The frequency response offsets of the output path, which no memory setting changes: at
        /// maximum gain the receiver sensitivity, at maximum power the maximum output offset, each
        /// with the response of the fitted acoustic filter added. Values between the measured
        /// frequencies are interpolated on log frequency; outside them the end value holds.
        /// </summary>
        private double Calculate(ModelCalculationType calculationType, int frequency)
        {
            ModelDataComponent component;
            switch (calculationType)
            {
                case ModelCalculationType.MaxGainFreqResponseOffset:
                    component = ModelDataComponent.ReceiverSensivity;
                    break;
                case ModelCalculationType.MaxPowerFreqResponseOffset:
                    component = ModelDataComponent.MaxOutputOffset;
                    break;
                default:
                    throw new EngineeringException("EngineeringModel: no " + calculationType + " calculation.");
            }

            double value = ValueAt(component, frequency);
            if (m_modelData.Contains(ModelDataComponent.Filter))
            {
                value += ValueAt(ModelDataComponent.Filter, frequency);
            }
            return value;
        }

        private double ValueAt(ModelDataComponent component, int frequency)
        {
            SortedList<int, double> valueSet = m_modelData.GetValueSet(component);
            if (valueSet.Count == 0)
            {
                throw new EngineeringException("EngineeringModel: the " + component + " data holds no values.");
            }
            return SpectralConverter.ConvertFrequencySet(valueSet.Keys.ToArray(), valueSet.Values.ToArray(), new[] { frequency })[0];
        }

        /// <summary>
        /// Raises ModelChanged for one memory.
        /// </summary>
        public void OnModelChanged(int memoryIndex)
        {
            EventHandler<ModelChangedEventArgs> handler = ModelChanged;
            if (handler != null)
            {
                handler(this, new ModelChangedEventArgs(memoryIndex));
            }
        }

        private void OnModelDataChanged(object sender, EventArgs e)
        {
            for (int memoryIndex = 0; memoryIndex < m_memoryCount; memoryIndex++)
            {
                OnModelChanged(memoryIndex);
            }
        }
    }
}
