namespace Zenrovio.Dormerex.Audiology.Feature.Providers.Tatra.Tinnitus.Model
{
    /// <summary>
    /// The responses a tinnitus model reads, one value per modelled response frequency of the
    /// product's frequency set.
    /// </summary>
    public interface ITinnitusModelInputData
    {
        /// <summary>
        /// Combined response (dB) of the noise path at one modelled response frequency index.
        /// </summary>
        double CombinedInputResponse(int index);

        /// <summary>
        /// Throws when the data do not cover every modelled response frequency of the set.
        /// </summary>
        void ValidateData(IFrequencySetProvider frequencySetProvider);
    }
}
