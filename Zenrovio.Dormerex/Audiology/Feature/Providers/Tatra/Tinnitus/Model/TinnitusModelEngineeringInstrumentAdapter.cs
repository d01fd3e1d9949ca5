/*
 * Reads the Tatra instrument's engineering model data (the hybrid output and receiver sensitivity
 * value sets), wraps them as TatraTinnitusModelInputData, and builds a TinnitusModel over the
 * given frequency set. The two protected virtual steps let a subclass change where the input data
 * come from or which model type is built. CreateModel reads the data afresh on every call.
 */
namespace Zenrovio.Dormerex.Audiology.Feature.Providers.Tatra.Tinnitus.Model
{
    using System.Linq;
    using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100;
    using Zenrovio.Dormerex.Engineering;
    using Zenrovio.Dormerex.Engineering.Instrument;

    /// <summary>
    /// Builds a tinnitus model from an instrument's engineering model data.
    /// </summary>
    public class TinnitusModelEngineeringInstrumentAdapter
    {
        private readonly TatraInstrument m_instrument;
        private readonly IFrequencySetProvider m_frequencySetProvider;

        public TinnitusModelEngineeringInstrumentAdapter(TatraInstrument instrument, IFrequencySetProvider frequencySetProvider)
        {
            m_instrument = instrument;
            m_frequencySetProvider = frequencySetProvider;
        }

        /// <summary>
        /// A model of the instrument's current engineering model data.
        /// </summary>
        public TinnitusModel CreateModel()
        {
            // The model's constructor then validates the arrays against the frequency set and
            // throws ArgumentException when either is too short.
            return CreateTinnitusModel(GetTinnitusModelInputData((EngineeringInstrument)m_instrument), m_frequencySetProvider);
        }

        protected virtual ITinnitusModelInputData GetTinnitusModelInputData(EngineeringInstrument ei)
        {
            // ToArray copies each value set, so the model keeps a snapshot; after the model data
            // change, a new CreateModel call is needed to see them.
            double[] hybridOutputResponses = ei.Model.ModelData.GetValueSet(ModelDataComponent.HybridOutput).Values.ToArray();
            double[] receiverSensitivities = ei.Model.ModelData.GetValueSet(ModelDataComponent.ReceiverSensivity).Values.ToArray();
            return new TatraTinnitusModelInputData(hybridOutputResponses, receiverSensitivities);
        }

        protected virtual TinnitusModel CreateTinnitusModel(ITinnitusModelInputData tinnitusModelData, IFrequencySetProvider frequencySetProvider)
        {
            return new TinnitusModel(tinnitusModelData, frequencySetProvider);
        }
    }
}
