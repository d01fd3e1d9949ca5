/*
 * Base for a fitting of a left and a right hearing aid. It holds one instrument and three feature
 * providers per side in Pair containers that subclasses fill, and turns per-side requests into
 * calls on those providers. Requests for FittingSide.Both are applied to every provider when
 * setting a value; when reading one, the right side or the larger value is used. Created and
 * CreatedSides track which sides are ready, and device reads and writes are left to abstract and
 * virtual members that subclasses override, while SoundPoint is a lazily built facade over this
 * fitting.
 */
using System;
using System.Threading;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Data.SQLite;
using Zenrovio.Dormerex.Engineering.Data.SQLite;
using Zenrovio.Dormerex.Audiology.Instrument.Lion;
using Zenrovio.Dormerex.Audiology.Instrument.Opal;
using Zenrovio.Dormerex.Audiology.Instrument.Topaz;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100;
using Zenrovio.Dormerex;
using Zenrovio.Dormerex.Audiology;
using evlaLio.Common;

namespace evlaLio.Audiology
{
    public abstract class FittingBase : IFitting
    {
        /// <summary>
        /// Guards only the lazy creation of _SoundPoint.
        /// </summary>
        private object _lock = new object();
        private bool _created;

        /// <summary>
        /// Each pair is indexed by FittingSide; the subclasses shown set a side's instrument and
        /// its three providers together.
        /// </summary>
        protected Pair<IAudiologyInstrument> _fittingAids = new Pair<IAudiologyInstrument>();
        protected Pair<FirmwareMemoryParameterProvider> _firmwareMemoryParameterProvider = new Pair<FirmwareMemoryParameterProvider>();
        protected Pair<ITinnitusSpeedControlProvider> _tinnitusSpeedControlProvider = new Pair<ITinnitusSpeedControlProvider>();
        protected Pair<INoiseManagementFeatureProvider> _noiseManagementFeatureProvider = new Pair<INoiseManagementFeatureProvider>();

        private ISoundpoint _SoundPoint;

        public abstract void PushCustomMemory(CancellationToken cancellationToken);
        public abstract void PushCustomStreamingMemory(CancellationToken cancellationToken, FittingSide side);
        public abstract void ToggleAutoStreamState(bool enable);
        public abstract AutoStreamState AutoStreamEnabledState(FittingSide side);
        public abstract double GetPowerOnGainPercentage(FittingSide side);
        public abstract string GetHearingAidStyle(FittingSide side);
        public abstract void DoSubjectiveSpaceWrite(CancellationTokenSource cancellationTokenSource);
        public abstract bool ReadForCSMWriteInitialization(FittingSide side);
        public abstract void ReadForSoundPoint(int memoryIndex);
        public abstract void PlayTone(FittingSide side, IndicatorTone tone, bool playRepeat = false);

        public FittingBase()
        {
                // CreatedSides starts with every bit set; subclasses then add each side as it is
                // created.
                CreatedSides = (FittingSide)~0;

                // The below statements are here to specifically reference these classes that would otherwise be stripped when
                //  building the release version of the apps.
                var nonsense = typeof(TatraAutomaticBeepTonesLevelChangeEnabledAdjustment).FullName;
                nonsense = typeof(Tatra3GainControlMemory).FullName;
                nonsense = typeof(SQLiteAudiologyAdapterData).FullName;
                nonsense = typeof(SQLiteEngineeringBuilderData).FullName;
                nonsense = typeof(AdvancedREMDataManager).FullName;
                nonsense = typeof(Opal12InstrumentBuilder).FullName;
                nonsense = typeof(Topaz12InstrumentBuilder).FullName;
                nonsense = typeof(Zenrovio.Dormerex.Audiology.Feature.SoundPoint.Implementation.DummyClass).FullName;
                nonsense = typeof(Zenrovio.Dormerex.Audiology.Feature.Providers.Tatra.DummyClass).FullName;
                nonsense = typeof(LionFlagshipInstrumentBuilder).FullName;
                nonsense = typeof(Zenrovio.Dormerex.Audiology.Feature.TinnitusUserControl.Implementation.MyClass).FullName;
                nonsense = typeof(Zenrovio.Dormerex.Audiology.Feature.Providers.Tatra.TinnitusReserveOutput.MyClass).FullName;
                nonsense = typeof(Zenrovio.Dormerex.Audiology.Feature.Providers.Lion.MyClass).FullName;
                nonsense = typeof(Zenrovio.Dormerex.Audiology.Feature.Tinnitus.Implementation.MyClass).FullName;
                nonsense = typeof(Zenrovio.Dormerex.Audiology.Feature.Providers.Tesla.Tinnitus.MyClass).FullName;
                nonsense = typeof(Zenrovio.Dormerex.Audiology.Feature.Providers.Tatra.Tinnitus.MyClass).FullName;
                nonsense = typeof(Zenrovio.Dormerex.Audiology.FeatureNotification.MyClass).FullName;
                nonsense = typeof(Zenrovio.Dormerex.Audiology.Feature.Providers.Tatra.DummyClass).FullName;
        }

        public bool Created
        {
            get
            {
                return this._created;
            }

            set
            {
                this._created = value;
                // OnCreated fires every time Created is set to true, even when it was already
                // true; setting false raises nothing.
                if (_created && this.OnCreated != null)
                {
                    OnCreated(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler OnCreated;
        public FittingSide CreatedSides { get; protected set; }

        public IAudiologyInstrument Instrument(FittingSide side)
        {
            // Returns whatever the pair holds for the side, which can be null before that side is
            // bound or created.
            return _fittingAids[side];
        }

        public void WriteCustomMemory(string footprint, int parentIndex, FittingSide side)
        {
            _firmwareMemoryParameterProvider[side].LoadFootprintInCustomMemory(footprint, parentIndex);
        }

        public void WriteCustomStreamingMemory(string footprint, int parentIndex, FittingSide side)
        {
            this._firmwareMemoryParameterProvider[side].LoadFootprintInRAMActiveMemory(footprint, parentIndex);
        }

        internal void PrintSSParameters(FittingSide side)
        {
            Console.WriteLine("SSParameters to write");
            // The cast to HIAInstrument throws for any other instrument type; each register
            // parameter is printed once per channel, from 0 to MaxChannels - 1, read from the
            // provider's RegisterMemoryType.
            var aid = (HIAInstrument)_fittingAids[side];
            foreach (var kvp in _firmwareMemoryParameterProvider[side].RegisterParameters)
            {
                var reg = kvp.RegisterParameter;
                for (int channel = 0; channel < _firmwareMemoryParameterProvider[side].MaxChannels; channel++)
                {
                    var regval = aid.GetParamValue(_firmwareMemoryParameterProvider[side].RegisterMemoryType, reg, channel);
                    Console.WriteLine(reg.ToString() + " " + channel.ToString() + " " + regval.ToString());
                }
            }
        }

        internal void PrintMem5Parameters(FittingSide side)
        {
            Console.WriteLine("Memory 5 Parameters");
            var aid = (HIAInstrument)_fittingAids[side];
            foreach (var kvp in _firmwareMemoryParameterProvider[side].RegisterParameters)
            {
                // Same loop as PrintSSParameters, but it reads each entry's MemoryParameter from
                // Memory5 instead of its RegisterParameter.
                var reg = kvp.MemoryParameter;
                for (int channel = 0; channel < _firmwareMemoryParameterProvider[side].MaxChannels; channel++)
                {
                    var regval = aid.GetParamValue(Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID.Memory5, reg, channel);
                    Console.WriteLine(reg.ToString() + " " + channel.ToString() + " " + regval.ToString());
                }
            }
        }

        /// <summary>
        /// Empty by default; BluetoothFitting overrides both of these to pass the calls to its
        /// writer.
        /// </summary>
        internal virtual void StartLudicrousSpeed()
        {
        }

        internal virtual void EndLudicrousSpeed()
        {
        }

        public int GetTinnitusSelectedSpeed(FittingSide side, int memoryIndex)
        {
            return _tinnitusSpeedControlProvider[side].GetSelectedSpeed(memoryIndex);
        }

        public void SetTinnitusSelectedSpeed(FittingSide side, int memoryIndex, int speed)
        {
            if (side == FittingSide.Both)
            {
                // Both applies the same speed to each provider in the pair; any other side sets
                // only that side's provider.
                this._tinnitusSpeedControlProvider.ForEach(s => s.SetSelectedSpeed(memoryIndex, speed));
            }
            else
            {
                _tinnitusSpeedControlProvider[side].SetSelectedSpeed(memoryIndex, speed);
            }
        }

        public void SetTinnitusEnabledForCustomMemoryWrite(FittingSide side, bool enable)
        {
            if (side == FittingSide.Both)
            {
                this._tinnitusSpeedControlProvider.ForEach(s => s.SetTinnitusStimulusEnabledForCustomMemory(enable));
            }
            else
            {
                _tinnitusSpeedControlProvider[side].SetTinnitusStimulusEnabledForCustomMemory(enable);
            }
        }

        /// <summary>
        /// Empty here, so only an override sends the speed to an instrument.
        /// </summary>
        public virtual void WriteTinnitusSpeed(FittingSide side, int memoryIndex)
        {
        }

        public virtual void EnableANCSNotifications(bool enable)
        {
            // Each side's provider gets the instrument of the same side, picked by the side that
            // ForEach passes in.
            _firmwareMemoryParameterProvider.ForEach((s, fittingside) => s.EnableANCSNotifications(_fittingAids[fittingside], enable));
        }

        public virtual bool IsANCSNotificationsEnabled()
        {
            // Right is checked first, and a false there ends the check; otherwise the left result
            // decides, and a side with no provider is skipped. Examples: right true and left false
            // gives false; only right present and true gives true; no providers gives false.
            bool isEnabled = false;
            FirmwareMemoryParameterProvider provider = _firmwareMemoryParameterProvider[FittingSide.Right];

            //Check right side
            if(provider != null)
            {
                isEnabled = provider.IsANCSNotificationsEnabled(_fittingAids[FittingSide.Right]);
                if(isEnabled == false)
                {
                    return isEnabled;
                }
            }

            provider = _firmwareMemoryParameterProvider[FittingSide.Left];

            //Check left side
            if(provider != null)
            {
                isEnabled = provider.IsANCSNotificationsEnabled(_fittingAids[FittingSide.Left]);
            }

            return isEnabled;
        }

        public virtual void SetNoiseManagementAdjustment(FittingSide side, NoiseManagementType type, int memoryIndex, int position)
        {
            if (side == FittingSide.Both)
            {
                // Both sends the same type, memory and position to every provider; the lambda's
                // side argument is unused.
                this._noiseManagementFeatureProvider.ForEach((s, fittingside) => s.SetNoiseManagementAdjustment(type, memoryIndex, position));
            }
            else
            {
                this._noiseManagementFeatureProvider[side].SetNoiseManagementAdjustment(type, memoryIndex, position);
            }
        }
        public virtual void WriteNoiseManagementAdjustment(FittingSide side, int memoryIndex)
        {
        }

        public virtual int GetNoiseManagementAdjustment(FittingSide side, NoiseManagementType type, int memoryIndex)
        {
            if (FittingSide.Both == side)
            {
                if (_noiseManagementFeatureProvider[FittingSide.Right] != null && _noiseManagementFeatureProvider[FittingSide.Left] != null)
                {
                    // Both reports the larger of the two sides, for example right 2 and left 3
                    // gives 3; with one provider its value is used, and with none the result is 0.
                    int rightVal = _noiseManagementFeatureProvider[FittingSide.Right].GetNoiseManagementAdjustment(type, memoryIndex);
                    int leftVal = _noiseManagementFeatureProvider[FittingSide.Left].GetNoiseManagementAdjustment(type, memoryIndex);

                    //Display the greater value of left and right.
                    return (rightVal > leftVal) ? rightVal : leftVal;
                }
                else if (_noiseManagementFeatureProvider[FittingSide.Right] != null)
                {
                    return _noiseManagementFeatureProvider[FittingSide.Right].GetNoiseManagementAdjustment(type, memoryIndex);
                }
                else if (_noiseManagementFeatureProvider[FittingSide.Left] != null)
                {
                    return _noiseManagementFeatureProvider[FittingSide.Left].GetNoiseManagementAdjustment(type, memoryIndex);
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                return _noiseManagementFeatureProvider[side].GetNoiseManagementAdjustment(type, memoryIndex);
            }
        }

        public virtual int GetNoiseManagementAdjustmentMaxPosition(FittingSide side, NoiseManagementType type, int memoryIndex)
        {
            if (FittingSide.Both == side)
            {
                // Unlike the value, the maximum for Both comes from right alone when right has a
                // provider, otherwise from left, otherwise 0.
                if (_noiseManagementFeatureProvider[FittingSide.Right] != null)
                {
                    return _noiseManagementFeatureProvider[FittingSide.Right].GetNoiseManagementAdjustmentMaxPosition(type, memoryIndex);
                }
                else if (_noiseManagementFeatureProvider[FittingSide.Left] != null)
                {
                    return _noiseManagementFeatureProvider[FittingSide.Left].GetNoiseManagementAdjustmentMaxPosition(type, memoryIndex);
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                return _noiseManagementFeatureProvider[side].GetNoiseManagementAdjustmentMaxPosition(type, memoryIndex);
            }
        }

        internal string GetCustomMemorySerialization(FittingSide side)
        {
            // DeserializeParameters hands such a string back to the same side's provider to
            // restore the previous custom memory.
            return _firmwareMemoryParameterProvider[side].GetCustomMemorySerializationForUndo();
        }

        internal void DeserializeParameters(FittingSide side, string serializedParameters)
        {
            _firmwareMemoryParameterProvider[side].RestorePreviousCustomMemory(serializedParameters);
        }

        internal virtual void WriteRAMActiveForSoundspaceFeatures(FittingSide side)
        {
        }

        public string GetMemoryFootprint(FittingSide side, int presetMemoryIndex)
        {
            // Uses the provider alone; the comparison variant below also passes the instrument and
            // a parent memory index.
            return _firmwareMemoryParameterProvider[side].GetMemoryFootprint(presetMemoryIndex);
        }

        public string GetMemoryFootprintFromParameterComparison(FittingSide side, int presetMemoryIndex, int parentMemoryIndex)
        {
            return _firmwareMemoryParameterProvider[side].GetMemoryFootprintFromParameterComparison(_fittingAids[side], presetMemoryIndex, parentMemoryIndex);
        }

        public int FindParentIndex(FittingSide side, string footprint)
        {
            // A null footprint returns -1 without calling the provider.
            if (footprint == null)
                return -1;

            return _firmwareMemoryParameterProvider[side].FindParentIndex(footprint);
        }

        public ISoundpoint SoundPoint
        {
            get
            {
                // Double-checked creation: the unlocked test skips the lock once the facade
                // exists, and the test inside the lock stops two threads that both saw null from
                // building two facades.
                if (_SoundPoint == null)
                {
                    lock (_lock)
                    {
                        if (_SoundPoint == null)
                        {
                            _SoundPoint = new SoundPointFacade(this);
                        }
                    }
                }

                return _SoundPoint;
            }
        }

        public void InitializeSoundPointIsAvailable(bool autostreamMemoryAvailable)
        {
            // Creates the facade if needed and passes CreatedSides as it stands at this call.
            SoundPoint.InitializeSoundPointIsAvailable(CreatedSides, autostreamMemoryAvailable);
        }
    }
}
