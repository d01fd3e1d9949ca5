/*
 * Maps an instrument style to a shell code, and through ShellCodeExtensions to a product type,
 * rejecting a fixed set of styles and treating every unlisted style as RIC.
 */
namespace Zenrovio.Dormerex.Audiology.Definition
{
    using System;
    using System.Globalization;

    public static class StyleExtensions
    {
        public static ShellCode StyleToShellCode(this Style styleToCovert)
        {
            switch (styleToCovert)
            {
                case Style.ITE:
                case Style.LowProfile:
                    return ShellCode.ITE;

                case Style.ITC:
                case Style.MiniITC:
                case Style.HalfShell:
                    return ShellCode.ITC;

                case Style.IIC:
                case Style.CIC:
                    return ShellCode.CIC;

                case Style.BTE675:
                case Style.BTE312:
                case Style.BTE13:
                case Style.Davinci675:
                case Style.Davinci13:
                    return ShellCode.BTE;

                case Style.OTE10:
                case Style.OTE312:
                    return ShellCode.OTE;

                // These styles have no shell code and throw ArgumentException, naming the style in
                // general format.
                case Style.TwinRetro:
                case Style.Kiss:
                case Style.Petite:
                case Style.Petite12:
                case Style.Unknown:
                case Style.Undefined:
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Style {0} cannot be converted to a ProductType.", styleToCovert.ToString("g")));

                // Any style not listed above, including an unnamed numeric value, maps to RIC.
                default:
                    return ShellCode.RIC;
           }
        }

        /// <summary>
        /// No style maps to MLD, so this returns only Custom or Standard, or throws for the
        /// rejected styles; Davinci13, for example, gives BTE and then Standard.
        /// </summary>
        public static ProductType ConvertToProductType(this Style style)
        {
            return StyleToShellCode(style).ConvertToProductType();
        }
    }
}
