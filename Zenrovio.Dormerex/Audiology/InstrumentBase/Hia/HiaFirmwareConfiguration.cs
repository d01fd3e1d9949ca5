using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Engineering.Firmware;
using System;
using System.Globalization;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia {
    /// <summary>
    /// Implementation of the IFirmwareConfiguration interface, using the Hia Firmware Specification driven Firmware Configuration object fairly directly.
    /// </summary>
    public class HiaFirmwareConfiguration : IFirmwareConfiguration, IComparable, IFirmwareFeatureSupport {

        /// holds the fw config from the FW Specification
        private readonly FirmwareConfig _firmwareConfig;

        public HiaFirmwareConfiguration(FirmwareConfig firmwareConfig) {
            _firmwareConfig = firmwareConfig;
        }

        /// <summary>
        /// print out the Firmware Id and General Version in a displayable string
        /// </summary>
        /// <returns>Platform Id, Platform Version, Firmware Id, Fitting Breaking Version, Fitting Compatible Version</returns>
        public override string ToString() {
            return string.Format(CultureInfo.InvariantCulture,
                "{0}.{1}.{2}.{3}.{4}",
                _firmwareConfig.PlatformID.ToString("D2", CultureInfo.InvariantCulture),
                _firmwareConfig.PlatformVersion.ToString("D2", CultureInfo.InvariantCulture),
                _firmwareConfig.FirmwareID.ToString("D2", CultureInfo.InvariantCulture),
                _firmwareConfig.FittingBreakingVersion.ToString("D2", CultureInfo.InvariantCulture),
                _firmwareConfig.FittingCompatibleVersion.ToString("D2", CultureInfo.InvariantCulture)
                );
        }

        /// <summary>
        /// We are determining if this instance of the fw config object is Compatible with the other FW config.
        /// </summary>
        /// <param name="otherFirmwareConfig">other fw config to compare to</param>
        /// <returns></returns>
        public bool IsCompatibleWith(IFirmwareConfiguration otherFirmwareConfig) {
            bool bReturn = false;
            // The cast throws InvalidCastException for any other IFirmwareConfiguration
            // implementation, and a null argument fails on the next member access.
            HiaFirmwareConfiguration HiaFwConfig2 = (HiaFirmwareConfiguration)otherFirmwareConfig;

            // Compatibility needs the same firmware ID, platform ID and platform version; only
            // then is a fitting-breaking version mismatch tolerated, and only for the listed
            // pairs.
            if (_firmwareConfig.FirmwareID == HiaFwConfig2.FirmwareConfig.FirmwareID
                && _firmwareConfig.PlatformID == HiaFwConfig2.FirmwareConfig.PlatformID
                && (_firmwareConfig.PlatformVersion == HiaFwConfig2.FirmwareConfig.PlatformVersion)) {
                if (_firmwareConfig.FittingBreakingVersion == HiaFwConfig2.FirmwareConfig.FittingBreakingVersion) {
                    bReturn = true;
                } else if (_firmwareConfig.PlatformID == 12 && _firmwareConfig.FirmwareID == 2) {
                    // Platform 12 firmware 2 treats breaking versions 3 and 5 as interchangeable
                    // in either direction, so 12.x.02.03 and 12.x.02.05 are compatible.
                    if ((_firmwareConfig.FittingBreakingVersion == 3 && HiaFwConfig2.FirmwareConfig.FittingBreakingVersion == 5)
                        || (_firmwareConfig.FittingBreakingVersion == 5 && HiaFwConfig2.FirmwareConfig.FittingBreakingVersion == 3)) {
                        bReturn = true;
                    }
                } else if (_firmwareConfig.PlatformID == 6
                    && ((_firmwareConfig.FittingBreakingVersion == 5 && HiaFwConfig2.FirmwareConfig.FittingBreakingVersion == 6)
                        || (_firmwareConfig.FittingBreakingVersion == 6 && HiaFwConfig2.FirmwareConfig.FittingBreakingVersion == 5))) {
                    bReturn = true;
                }
            } else if (_firmwareConfig.PlatformID == 5) {
                if (HiaFwConfig2.FirmwareConfig.FirmwareID <= _firmwareConfig.FirmwareID && _firmwareConfig.FirmwareID >= 3) {
                    bReturn = true;
                }
            } else if (_firmwareConfig.PlatformID == 6
                && _firmwareConfig.PlatformVersion == 1
                && HiaFwConfig2.FirmwareConfig.FirmwareID != 7
                && _firmwareConfig.FirmwareID != 7
                && HiaFwConfig2.FirmwareConfig.FirmwareID <= _firmwareConfig.FirmwareID
                && _firmwareConfig.FirmwareID <= 6) {
                bReturn = true;
            }

            return bReturn;
        }

        /// <summary>Return true if this firmware config and the other FW config are compatable for fitting together.</summary>
        /// <param name="otherFirmwareConfig">The other firmware config to compare to</param>
        /// <returns></returns>
        public bool IsCompatibleForFittingTogether(IFirmwareConfiguration otherFirmwareConfig) {
            bool okAfterUpgrade = false;

            return IsCompatibleForFittingTogether(otherFirmwareConfig, out okAfterUpgrade);
        }

        /// <summary>Return true if this firmware config and the other FW config are compatable for fitting together.</summary>
        /// <param name="otherFirmwareConfig">The other firmware config to compare to</param>
        /// <returns></returns>
        public bool IsCompatibleForFittingTogether(IFirmwareConfiguration otherFirmwareConfig, out bool okAfterUpgrade) {
            // okAfterUpgrade is only ever set when the answer is false, and it marks the one
            // pairing the caller may offer to resolve by upgrading.
            okAfterUpgrade = false;

            HiaFirmwareConfiguration HiaFwConfig2 = (HiaFirmwareConfiguration)otherFirmwareConfig;

            // Only platform 6 restricts joint fitting; every other platform, and platform 6
            // firmware IDs not listed, return true.
            switch (_firmwareConfig.PlatformID) {
                case 6:
                    switch (_firmwareConfig.FirmwareID) {
                        case 4:
                            if ( HiaFwConfig2.FirmwareConfig.FirmwareID != 4 ) {
                                // Firmware 4 pairs only with 4; a partner on 5 is reported as
                                // fixable by upgrade, anything else is not.
                                okAfterUpgrade = ( HiaFwConfig2.FirmwareConfig.FirmwareID == 5 );
                                return false;
                            }

                            break;

                        case 5:
                        case 6:
                        case 7:
                            // Firmware 5, 6 and 7 form one group that fits together; a partner on
                            // 4 is reported as fixable by upgrade.
                            if ( HiaFwConfig2.FirmwareConfig.FirmwareID < 5 ||
                                 HiaFwConfig2.FirmwareConfig.FirmwareID > 7 ) {
                                okAfterUpgrade = ( HiaFwConfig2.FirmwareConfig.FirmwareID == 4 );
                                return false;
                            }

                            break;

                        case 10:
                        case 11:
                            // Firmware 10 and 11 accept any partner at 10 or above, with no
                            // upgrade path for older ones.
                            if ( HiaFwConfig2.FirmwareConfig.FirmwareID < 10 ) {
                                return false;
                            }

                            break;
                    }

                    break;

                default:
                    break;
            }

            return true;
        }

        /// <summary>
        /// Compare the platform id of this object with another FirmwareConfig object.
        /// </summary>
        /// <param name="otherFirmwareConfig">Another FirmwareConfig object from the firmware spec</param>
        /// <returns></returns>
        public bool PlatformEqual(IFirmwareConfiguration otherFirmwareConfig) {
            HiaFirmwareConfiguration HiaFwConfig2 = (HiaFirmwareConfiguration)otherFirmwareConfig;

            return _firmwareConfig.PlatformEqual(HiaFwConfig2.FirmwareConfig);
        }

        public string Serialize() {
            return _firmwareConfig.Serialize();
        }

        #region Equals Operators and Comparisons

        /// <summary>
        /// Equals override, compare member values
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj) {
            // Equality follows the five version fields through operator ==, not the underlying
            // FirmwareConfig equality used by the typed Equals overload.
            if ((obj is HiaFirmwareConfiguration) && (this == (HiaFirmwareConfiguration)obj)) {
                return true;
            }

            return false;
        }

        public static bool operator ==(HiaFirmwareConfiguration config1, HiaFirmwareConfiguration config2) {
            // Compares all five version fields; null operands or unset configurations are equal
            // only when both sides are null.
            if (ReferenceEquals(config1, config2)) {
                return true;
            }

            if ((object)config1 == null || (object)config2 == null) {
                return false;
            }

            if ((object)config1._firmwareConfig == null || (object)config2._firmwareConfig == null) {
                return (object)config1._firmwareConfig == null && (object)config2._firmwareConfig == null;
            }

            if (config1._firmwareConfig.PlatformID == config2.FirmwareConfig.PlatformID &&
                config1._firmwareConfig.PlatformVersion == config2.FirmwareConfig.PlatformVersion &&
                config1._firmwareConfig.FirmwareID == config2.FirmwareConfig.FirmwareID &&
                config1._firmwareConfig.FittingBreakingVersion == config2.FirmwareConfig.FittingBreakingVersion &&
                config1._firmwareConfig.FittingCompatibleVersion == config2.FirmwareConfig.FittingCompatibleVersion) {
                return true;
            }

            return false;
        }

        public static bool operator !=(HiaFirmwareConfiguration config1, HiaFirmwareConfiguration config2) {
            return !(config1 == config2);
        }

        public static bool operator <(HiaFirmwareConfiguration config1, HiaFirmwareConfiguration config2) {
            return (config1.CompareTo(config2) < 0);
        }

        public static bool operator >(HiaFirmwareConfiguration config1, HiaFirmwareConfiguration config2) {
            return (config1.CompareTo(config2) > 0);
        }

        public static bool operator <=(HiaFirmwareConfiguration config1, HiaFirmwareConfiguration config2) {
            // Combines the five-field equality with CompareTo, which uses FirmwareConfig.Equals
            // and its < operator, so the two notions of equality must agree for these operators to
            // stay consistent.
            return (config1 == config2 || config1 < config2);
        }

        public static bool operator >=(HiaFirmwareConfiguration config1, HiaFirmwareConfiguration config2) {
            return (config1 == config2 || config1 > config2);
        }

        /// <summary>
        /// Returning -1 if this firmware config is less than obj
        /// Returning 0 if this firmware config is equal to obj
        /// Returning 1 if this firmware config is greater than obj
        /// </summary>
        /// <param name="obj">the HiaFirmwareConfiguration to be compared with</param>
        /// <returns></returns>
        public int CompareTo(object obj) {
            // Null also fails this type test, so comparing with null throws ArgumentException
            // rather than returning 1.
            if (!(obj is HiaFirmwareConfiguration)) {
                throw new ArgumentException("A HiaFirmwareConfiguration object is required for comparison.");
            }

            HiaFirmwareConfiguration HiaFwConfig2 = (HiaFirmwareConfiguration)obj;

            if (_firmwareConfig.Equals(HiaFwConfig2.FirmwareConfig)) {
                return 0;
            }

            // Any non-equal config that is not less sorts as greater, so the ordering rests
            // entirely on FirmwareConfig's < operator.
            if (_firmwareConfig < HiaFwConfig2.FirmwareConfig) {
                return -1;
            }

            return 1;
        }

        /// <summary>Determines whether the specified <see cref="HiaFirmwareConfiguration"/>, is equal to this instance.</summary>
        /// <param name="other">The <see cref="HiaFirmwareConfiguration"/> to compare with the current <see cref="HiaFirmwareConfiguration"/>.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="HiaFirmwareConfiguration"/> is equal to this instance; otherwise, <c>false</c>.</returns>
        public bool Equals(HiaFirmwareConfiguration other) {
            if ((object)other == null) {
                return false;
            }

            if (ReferenceEquals(this, other)) {
                return true;
            }

            return Object.Equals(other._firmwareConfig, _firmwareConfig);
        }

        /// <summary>Gets the hash code.</summary>
        /// <returns></returns>
        public override int GetHashCode() {
            // Hashes the wrapped config, while Equals(object) compares five fields; configs equal
            // by those fields must hash alike for dictionary use to work.
            return _firmwareConfig != null ? _firmwareConfig.GetHashCode() : 0;
        }
        #endregion

        /// <summary>
        /// determines if this firmware config is denver or duluth.
        /// </summary>
        /// <returns>true if the firmware config is a Tatra 2 config</returns>
        public bool IsDenverOrDuluthFirmware() {
            return _firmwareConfig.IsTatra2FWconfig();
        }

        /// <summary>
        /// Return true if the Firmware Compatibility Table config support the Tatra 1.2 features
        /// </summary>
        public bool SupportsTatra1_2Features {
            get {
                return ((FirmwareConfig.PlatformID == 5) || (FirmwareConfig.PlatformID == 6))
                    && (FirmwareConfig.FirmwareID >= 3);
            }
        }

        /// <summary>Returns true if the Firmware supports the Evanston features</summary>
        public bool SupportsEvanstonFeatures {
            get {
                // Firmware ID 31 is excluded even though it passes the ">= 5" test.
                return (FirmwareConfig.PlatformID == 5 || FirmwareConfig.PlatformID == 6)
                    && (FirmwareConfig.FirmwareID >= 5)
                    && (FirmwareConfig.FirmwareID != 31);
            }
        }

        /// <summary>
        /// return true if the Firmware Compatibility Table config supports Florence features.
        /// Does not return the correct value in all cases; use the SupportsFlorenceFeatures() extension method on AudiologyInstrumentDefinition instead.
        /// </summary>
        [Obsolete("SupportsFlorenceFeatures is obsolete and will not return the correct value in all cases (The Hawk product).  The correct functionality can be found in the SupportsFlorenceFeatures() extension method on the AudiologyInstrumentDefinition")]
        public bool SupportsFlorenceFeatures {
            get {
                return (FirmwareConfig.PlatformID == 5 && FirmwareConfig.FirmwareID >= 9 && FirmwareConfig.FirmwareID != 31)
                    || (FirmwareConfig.PlatformID == 6 && FirmwareConfig.FirmwareID >= 10 && FirmwareConfig.FirmwareID != 31);
            }
        }

        /// <summary> Return true if the Firmware Compatibility Table config supports the Orela 2 round antenna
        /// features </summary>
        public bool SupportsOrela2_5Features {
            get {
                // Compares against a firmware definition version rather than IDs; any version at
                // or after ORELA2_1_1_01 counts as supporting the features.
                return FirmwareConfig.CompareFWDefVersion(Zenrovio.Dormerex.Engineering.Firmware.FWDefVersion.ORELA2_1_1_01) >= 0;
            }
        }

        /// <summary>returns hia firmware configuration</summary>
        public FirmwareConfig FirmwareConfig {
            get {
                return _firmwareConfig;
            }
        }

        /// <summary>
        /// FirmwareID property, implementation of IFirmwareConfiguration interface.
        /// </summary>
        public int FirmwareID {
            get {
                return FirmwareConfig.FirmwareID;
            }
        }

        /// <summary>
        /// PlatformID property, implementation of IFirmwareConfiguration interface.
        /// </summary>
        public int PlatformID {
            get {
                return FirmwareConfig.PlatformID;
            }
        }

        /// <summary>
        /// Determines whether or not the firmware supports SaSSI.
        /// </summary>
        public bool IsSaSSI {
            get {
                return FirmwareConfig.IsSaSSI;
            }
        }
    }
}
