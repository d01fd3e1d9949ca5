namespace Zenrovio.Dormerex.Audiology.Definition
{
    public enum FitDepth
    {
        /// <summary>
        /// Values 0 to 2 are explicit. Keep them unchanged, because the number is the identity of
        /// each depth.
        /// </summary>
        Aperture = 0,
        FirstBend = 1,
        SecondBend = 2,
        /// <summary>
        /// No depth given, and the full shell depth of other product lines.
        /// </summary>
        Unknown = -1,
        FullShell = 3
    }
}
