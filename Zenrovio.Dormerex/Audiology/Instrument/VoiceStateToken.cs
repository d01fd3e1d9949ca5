/*
 * A tree of voice-state records. Each token pairs an adjustment name with the parameter values it
 * covers and may hold child tokens, and each ParameterToken fixes one value for a memory,
 * parameter and channel.
 */
using System.Collections.Generic;

using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;


namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public class VoiceStateToken
    {
        public VoiceStateToken(string adjustmentName, IEnumerable<ParameterToken> parameters)
        {
            AdjustmentName = adjustmentName;
            ParameterState = parameters;
        }

        public string AdjustmentName { get; private set; }

		readonly List<VoiceStateToken> _childTokens = new List<VoiceStateToken>();
		/// <summary>
		/// Callers get a read-only view of the live list. Children added later through
		/// AddChildToken show up in it, but nothing can be added through the view itself.
		/// </summary>
		public IEnumerable<VoiceStateToken> ChildTokens { get {return _childTokens.AsReadOnly();}}

        public IEnumerable<ParameterToken> ParameterState { get; }

        public void AddChildToken(VoiceStateToken childToken)
        {
            _childTokens.Add(childToken);
        }
    }

    /// <summary>
    /// Immutable: all four values are set in the constructor and have only getters.
    /// </summary>
    public struct ParameterToken
    {
        public ParameterToken(
            MemoryTypeID memory,
            ParamIdentifier paramIdentifier,
            int channel,
            double value)
        {
            Memory = memory;
            Parameter = paramIdentifier;
            Channel = channel;
            Value = value;
        }

        public MemoryTypeID Memory { get; }

        public ParamIdentifier Parameter { get; }

        public int Channel { get; }

        public double Value { get; }
    }
}
