using System;
using System.Collections.Generic;
using System.Linq;
using Zenrovio.Dormerex.Engineering.Firmware.Interfaces;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Engineering.Firmware
{
    /// <summary>
    /// Advanced real-ear responses held in a calibration block. Each response is one calibration
    /// parameter named like the property that holds it (Frequencies, MeasuredResponse_SoftLevel
    /// ...), one channel per frequency.
    /// </summary>
    public class AdvancedREMDataManager : IAdvancedREMDataManager
    {
        private static readonly string[] ResponseNames =
        {
            "Frequencies", "AidFrequencies",
            "MeasuredResponse_SoftLevel", "MeasuredResponse_MediumLevel", "MeasuredResponse_LoudLevel",
            "MeasuredResponse_SoftLevel_Aid", "MeasuredResponse_MediumLevel_Aid", "MeasuredResponse_LoudLevel_Aid",
            "ModelErrorResponseMedium", "ModelErrorResponseMedium_Aid"
        };

        private readonly Dictionary<string, double[]> _responses = new Dictionary<string, double[]>();

        private bool? _softLevelAvailable;
        private bool? _mediumLevelAvailable;
        private bool? _loudLevelAvailable;

        public bool AdvancedREMResponseDataAvailable
        {
            get { return HasValues(Get("Frequencies")) && (SoftLevelAvailableFlag || MediumLevelAvailableFlag || LoudLevelAvailableFlag); }
        }

        /// <summary>
        /// Whether the soft level response holds data: as set, else whether it holds values.
        /// </summary>
        public bool SoftLevelAvailableFlag
        {
            get { return _softLevelAvailable ?? HasValues(MeasuredResponse_SoftLevel); }
            set { _softLevelAvailable = value; }
        }

        /// <summary>
        /// Whether the medium level response holds data: as set, else whether it holds values.
        /// </summary>
        public bool MediumLevelAvailableFlag
        {
            get { return _mediumLevelAvailable ?? HasValues(MeasuredResponse_MediumLevel); }
            set { _mediumLevelAvailable = value; }
        }

        /// <summary>
        /// Whether the loud level response holds data: as set, else whether it holds values.
        /// </summary>
        public bool LoudLevelAvailableFlag
        {
            get { return _loudLevelAvailable ?? HasValues(MeasuredResponse_LoudLevel); }
            set { _loudLevelAvailable = value; }
        }

        public int[] Frequencies { get { return ToHertz(Get("Frequencies")); } set { Set("Frequencies", FromHertz(value)); } }

        public int[] AidFrequencies { get { return ToHertz(Get("AidFrequencies")); } set { Set("AidFrequencies", FromHertz(value)); } }

        public double[] MeasuredResponse_SoftLevel { get { return Get("MeasuredResponse_SoftLevel"); } set { Set("MeasuredResponse_SoftLevel", value); } }

        public double[] MeasuredResponse_MediumLevel { get { return Get("MeasuredResponse_MediumLevel"); } set { Set("MeasuredResponse_MediumLevel", value); } }

        public double[] MeasuredResponse_LoudLevel { get { return Get("MeasuredResponse_LoudLevel"); } set { Set("MeasuredResponse_LoudLevel", value); } }

        public double[] MeasuredResponse_SoftLevel_Aid { get { return Get("MeasuredResponse_SoftLevel_Aid"); } set { Set("MeasuredResponse_SoftLevel_Aid", value); } }

        public double[] MeasuredResponse_MediumLevel_Aid { get { return Get("MeasuredResponse_MediumLevel_Aid"); } set { Set("MeasuredResponse_MediumLevel_Aid", value); } }

        public double[] MeasuredResponse_LoudLevel_Aid { get { return Get("MeasuredResponse_LoudLevel_Aid"); } set { Set("MeasuredResponse_LoudLevel_Aid", value); } }

        public double[] ModelErrorResponseMedium { get { return Get("ModelErrorResponseMedium"); } set { Set("ModelErrorResponseMedium", value); } }

        public double[] ModelErrorResponseMedium_Aid { get { return Get("ModelErrorResponseMedium_Aid"); } set { Set("ModelErrorResponseMedium_Aid", value); } }

        /// <summary>
        /// Reads every response the block defines; responses it does not define stay as they are.
        /// The level flags follow the responses read.
        /// </summary>
        public void InitFromCalData(IParameterCollection calibrationParameters, MemoryTypeID memType, IParameterValues parameterValues)
        {
            if (calibrationParameters == null || parameterValues == null)
                return;
            // Read responses decide again which levels are available.
            _softLevelAvailable = _mediumLevelAvailable = _loudLevelAvailable = null;
            foreach (string name in ResponseNames)
            {
                List<IParamDefinition> channels = Channels(calibrationParameters, name);
                if (channels.Count == 0)
                    continue;
                double[] values = new double[channels.Max(d => (int)d.Channel) + 1];
                foreach (IParamDefinition definition in channels)
                {
                    values[definition.Channel] = parameterValues.GetParamValue(memType, definition.ParameterIdentifier, (int)definition.Channel);
                }
                _responses[name] = values;
            }
        }

        /// <summary>
        /// Writes every response held here into the channels the block defines for it.
        /// </summary>
        public void UpdateAdvancedREMData(IParameterCollection calibrationParameters, MemoryTypeID memType, IParameterValues parameterValues)
        {
            if (calibrationParameters == null || parameterValues == null)
                return;
            foreach (KeyValuePair<string, double[]> response in _responses)
            {
                if (response.Value == null)
                    continue;
                foreach (IParamDefinition definition in Channels(calibrationParameters, response.Key))
                {
                    if (definition.Channel < response.Value.Length)
                        parameterValues.SetParamValueOverrideReadOnly(memType, definition.ParameterIdentifier, (int)definition.Channel, response.Value[definition.Channel]);
                }
            }
        }

        private static List<IParamDefinition> Channels(IParameterCollection parameters, string name)
        {
            return parameters.ParameterDefinitionList.Where(d => d.ParameterName == name).ToList();
        }

        /// <summary>
        /// Frequencies are held like the responses, as parameter values; they are whole hertz.
        /// </summary>
        private static int[] ToHertz(double[] values)
        {
            return values == null ? null : values.Select(v => (int)Math.Round(v)).ToArray();
        }

        private static double[] FromHertz(int[] values)
        {
            return values == null ? null : values.Select(v => (double)v).ToArray();
        }

        private static bool HasValues(double[] values)
        {
            return values != null && values.Length > 0;
        }

        private double[] Get(string name)
        {
            double[] values;
            _responses.TryGetValue(name, out values);
            return values;
        }

        private void Set(string name, double[] values)
        {
            _responses[name] = values;
        }
    }
}
