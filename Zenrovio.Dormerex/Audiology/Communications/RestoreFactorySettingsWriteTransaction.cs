/*
 * Pairs one instrument write transaction with the integer progress ID reported for it.
 */
namespace Zenrovio.Dormerex.Audiology.Communications
{
    public struct RestoreFactorySettingsWriteTransaction
    {
        public IInstrumentWriteTransaction writeTransaction;
        public int progressID;
    }
}
