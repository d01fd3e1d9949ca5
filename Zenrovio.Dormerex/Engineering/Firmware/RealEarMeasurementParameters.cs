namespace Zenrovio.Dormerex.Engineering.Firmware
{
    /// <summary>
    /// The parameters of the real ear measurement memory block, by name.
    /// </summary>
    public static class RealEarMeasurementParameters
    {
        public const ParamIdentifier domenable_grp0 = ParamIdentifier.domenable_grp0;
    }
}
