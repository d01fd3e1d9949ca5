
namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Defines the various types of Soundclass Environments we support. 
    /// MUST be kept in exact agreement with the firmware definition of ClassifierSoundClass_t.
    /// </summary>
    //Keeping this in disagreement with TI/Soundclass is seriously flirting with disaster.
    //Obfuscation needs to be excluded
    [System.Reflection.ObfuscationAttribute(Exclude = true)] public enum EnvironmentType
    {
        /// <summary>
        /// Logged data indexes by these values, so a gap or shift would file percentages under the
        /// wrong class.
        /// </summary>
        NoiseOnly                   = 0,
        MachineNoise                = 1,
        NoiseManagement             = 2,
        Quiet                       = 3,
        Normal                      = 4,
        SpeechOnly                  = 5,
        WindNoise                   = 6,
        /// <summary>
        /// A new class needs the same value added in the firmware definition before it is used
        /// here.
        /// </summary>
        Music                       = 7,
        MusicNR = 1100,
    };    
}
