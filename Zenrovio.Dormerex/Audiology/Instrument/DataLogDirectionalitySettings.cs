namespace Zenrovio.Dormerex.Audiology.Instrument
{
    using System;
    using Zenrovio.Dormerex.Audiology.Definition;

    /// <summary>
    /// This class implements the logic to determine the omni and directional settings from a set of
    /// recorded datalog percentages.
    /// </summary>
    public class DataLogDirectionalitySettings
    {
        /// <summary>
        /// Initializes a new instance of the DataLogDirectionalitySettings class.
        /// </summary>
        /// <param name="omniPercentage">Omni percentage followed in the datalog.</param>
        /// <param name="dirPercentage">Directional percentage followed in the datalog.</param>
        /// <param name="instrument">Audiology Instrument object which receives recommendation.</param>
        /// <param name="memoryIndex">Memory index of memory to change.</param>
        public DataLogDirectionalitySettings(double omniPercentage, double dirPercentage, IAudiologyInstrument instrument, int memoryIndex)
        {
            // Fractions become whole percentages, rounded to nearest even at the midpoint: 0.735
            // gives 74 and 0.005 gives 0.
            var omniPct = Convert.ToInt32(omniPercentage * 100);
            var dirPct = Convert.ToInt32(dirPercentage * 100);

            // Both zero means nothing was logged; the branches below still overwrite these values.
            if (omniPct == 0 && dirPct == 0)
            {
                this.Omni = 0;
                this.Directional = 0;
            }

            // Is DualMic
            if (instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.MPower) &&
                instrument.Definition.SupportsCircuitFeature(CircuitFeatures.DualMicrophone) &&
                !instrument.IsFixedDirectional)
            {
                var memory = instrument.GetMemory(memoryIndex);

                // Fixed positions ignore the log: Directional always gives 0/100, and
                // Omnidirectional or AutoMic on TrueFit or Destiny gives 100/0.
                switch (memory.Adjustments["Directionality"].Position)
                {
                    case DirectionalityTypes.Omnidirectional:
                    case DirectionalityTypes.AutoMic:
                        if (instrument.Definition.AudiologyInstrumentConfig.ProductFamilyGroup == ProductFamilyGroup.TrueFit || instrument.Definition.AudiologyInstrumentConfig.ProductFamilyGroup == ProductFamilyGroup.Destiny)
                        {
                            this.Omni = 100;
                            this.Directional = 0;
                        }
                        else
                        {
                            this.Omni = omniPct;
                            this.Directional = dirPct;
                        }

                        break;

                    case DirectionalityTypes.Directional:
                        this.Omni = 0;
                        this.Directional = 100;
                        break;
                    
                    // Only the automatic modes pass the logged percentages through.
                    case DirectionalityTypes.AutoDir: 
                        this.Omni = omniPct;
                        this.Directional = dirPct;
                        break;
                    
                    default:
                        // Any other position throws, so new DirectionalityTypes values need a case
                        // here.
                        throw new ArgumentException("Unsupported 'Directionality' adjustment position: " + instrument.GetMemory(memoryIndex).Adjustments["Directionality"].Position);
                }
            }
            else
            {
                // Instruments that are not dual-mic or are fixed directional always report 100%
                // omni.
                this.Omni = 100;
                this.Directional = 0;
            }
        }      

        /// <summary>
        /// This property returns the Omni setting.
        /// </summary>
        public virtual int Omni { get; protected set; }

        /// <summary>
        /// This property returns the Directional setting.
        /// </summary>
        public virtual int Directional { get; protected set; }
    }
}
