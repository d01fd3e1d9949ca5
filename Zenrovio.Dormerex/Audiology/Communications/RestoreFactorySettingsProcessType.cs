/*
 * Kinds of restore factory settings run; ReceiverGainChange, value 0, is the default.
 */
namespace Zenrovio.Dormerex.Audiology.Communications
{
    public enum RestoreFactorySettingsProcessType
    {
        ReceiverGainChange,
        SetToShipSettings,
        Normal
    }  
}
