/*
 * Reads and writes the ear-to-ear link settings for memory, volume, tinnitus and mute as
 * parameters in the active user memory of the instrument. A link counts as on only when its
 * parameter is defined there and has the value 1. Each setter writes 1 or 0 through the HIA
 * instrument and raises the matching base-class change event, except the mute setter, which raises
 * none. The memory link is always off for the Jaguar product family.
 */
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100
{
    public class TatraUserControlManager : UserControlManager
    {
        private const ParamIdentifier E2EMemoryParamId = (ParamIdentifier)8405;
        private const ParamIdentifier E2EVolumeParamId = (ParamIdentifier)8406;
        private const ParamIdentifier E2ETinnitusParamId = (ParamIdentifier)9247;
        private const ParamIdentifier E2EMuteParamId = (ParamIdentifier)8407;
        private const MemoryTypeID ActiveUserMemory = (MemoryTypeID)551;
        private HIAInstrument _hiaInstrument;

        public TatraUserControlManager(IAudiologyInstrument instrument)
            : base(instrument)
        {
            // Throws InvalidCastException if the instrument is not an HIAInstrument, so this
            // manager is only built for HIA-based instruments.
            _hiaInstrument = (HIAInstrument)instrument;
        }

        public override bool SidesLinkedForE2EMemoryControl
        {
            get
            {
                // Jaguar instruments report the memory link as off no matter what the parameter
                // holds, and the setter below ignores them.
                if (ProductFamilyExtensions.IsJaguarProductFamily(_instrument.Definition.AudiologyInstrumentConfig.ProductFamily))
                {
                    return false;
                }

                return ParamExists(E2EMemoryParamId) && ParamValue(E2EMemoryParamId) == 1;
            }

            set
            {
                if (ProductFamilyExtensions.IsJaguarProductFamily(_instrument.Definition.AudiologyInstrumentConfig.ProductFamily))
                {
                    return;
                }

                // Nothing is written when the value is unchanged or the parameter is undefined, so
                // no event is raised in those cases.
                if (this.SidesLinkedForE2EMemoryControl != value && this.ParamExists(E2EMemoryParamId))
                {
                    if (value == false)
                    {
                        // are we trying to make them unlinked. Then... if rocker e2e is active ignore this call.
                        if (this._instrument.Adjustments["GMRActiveE2E"] == null || this._instrument.Adjustments["GMRActiveE2E"].Position != 1)
                        {
                            this._hiaInstrument.SetParamValue(ActiveUserMemory, E2EMemoryParamId, 0);
                        }
                    }
                    else
                    {
                        this._hiaInstrument.SetParamValue(ActiveUserMemory, E2EMemoryParamId, 1);
                    }

                    RaiseMemoryE2ESidesLinkedChanged();
                }
            }
        }

        public override bool SidesLinkedForE2EVolumeControl
        {
            get { return ParamExists(E2EVolumeParamId) && ParamValue(E2EVolumeParamId) == 1; }

            set
            {
                // No equality check is made here, so every set writes the parameter, refreshes the
                // volume-control enabled state and raises the event.
                if (ParamExists(E2EVolumeParamId))
                {
                    this._hiaInstrument.SetParamValue(ActiveUserMemory, E2EVolumeParamId, value ? 1 : 0);
                    this._instrument.VolumeControlManager.RefreshIsAnyVolumeControlEnabled();
                    RaiseVolumeE2ESidesLinkedChanged();
                }
            }
        }

        public override bool SidesLinkedForE2ETinnitusControl
        {
            get { return ParamExists(E2ETinnitusParamId) && ParamValue(E2ETinnitusParamId) == 1; }

            set
            {
                if (SidesLinkedForE2ETinnitusControl != value && ParamExists(E2ETinnitusParamId))
                {
                    this._hiaInstrument.SetParamValue(ActiveUserMemory, E2ETinnitusParamId, value ? 1 : 0);
                    RaiseTinnitusE2ESidesLinkedChanged();
                }
            }
        }
        public override bool SidesLinkedForE2EMuteControl
        {
            get { return ParamExists(E2EMuteParamId) && ParamValue(E2EMuteParamId) == 1; }
            set
            {
                // Unlike the other setters, this one raises no change event.
                if (SidesLinkedForE2EMuteControl != value && ParamExists(E2EMuteParamId))
                {
                    this._hiaInstrument.SetParamValue(ActiveUserMemory, E2EMuteParamId, value ? 1 : 0);
                }
            }
        }

        private bool ParamExists(ParamIdentifier paramIdentifier)
        {
            // A parameter counts as present when it has a definition in the active user memory,
            // whatever its value.
            return this._hiaInstrument.GetParamDefinition(ActiveUserMemory, paramIdentifier, 0) != null;
        }

        private int ParamValue(ParamIdentifier paramIdentifier)
        {
            // The stored value is cast to int, so the getters compare against exactly 1 and treat
            // any other value as not linked.
            return (int)this._hiaInstrument.GetParamValue(ActiveUserMemory, paramIdentifier);
        }
    }
}
