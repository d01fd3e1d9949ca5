/*
 * Maps a shell code to its product type: ITE, ITC and CIC are Custom, BTE, OTE and RIC are
 * Standard, and MLD is EarMold.
 */
namespace Zenrovio.Dormerex.Audiology.Definition
{
    using System;
    using System.Globalization;

    public static class ShellCodeExtensions
    {
        public static ProductType ConvertToProductType(this ShellCode shellcode)
        {
            switch (shellcode)
            {
                case ShellCode.ITE:
                case ShellCode.ITC:
                case ShellCode.CIC:
                    return ProductType.Custom;

                case ShellCode.BTE:
                case ShellCode.OTE:
                case ShellCode.RIC:
                    return ProductType.Standard;

                case ShellCode.MLD:
                    return ProductType.EarMold;

                default:
                    // Any other value, including one cast from an undefined number, throws
                    // ArgumentException and names the value in invariant general format.
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "ShellCode {0} cannot be converted to a ProductType.", shellcode.ToString("g")));
            }
        }
    }
}
