/*
 * Gives each hardware block parameter a named constant equal to the ParamIdentifier member of the
 * same name, so lookups still receive the plain identifier.
 */
namespace Zenrovio.Dormerex.Engineering.Firmware
{
    /// <summary>
    /// The hardware (calibration) parameters of the hardware memory block, by name.
    /// </summary>
    public static class HardwareParameters
    {
        public const ParamIdentifier artfctcancltnenbl = ParamIdentifier.artfctcancltnenbl;
        public const ParamIdentifier inptanlgtrim = ParamIdentifier.inptanlgtrim;
        public const ParamIdentifier mnlclbrtnenbl = ParamIdentifier.mnlclbrtnenbl;
        public const ParamIdentifier omni0mmcnstmag = ParamIdentifier.omni0mmcnstmag;
        public const ParamIdentifier omni1mmcnstmag = ParamIdentifier.omni1mmcnstmag;
        /// <summary>
        /// Holds the same identifier as FirmwareParameters.omnidualmemsmmenbl, so both constants
        /// name one parameter.
        /// </summary>
        public const ParamIdentifier omnidualmemsmmenbl = ParamIdentifier.omnidualmemsmmenbl;
        public const ParamIdentifier outsgnlgnstrim = ParamIdentifier.outsgnlgnstrim;
    }
}
