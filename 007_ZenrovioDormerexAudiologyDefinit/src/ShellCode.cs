using System.Reflection;

namespace Zenrovio.Dormerex.Audiology.Definition
{
    [Obfuscation(Exclude = true)]
    public enum ShellCode
    {
        /// <summary>
        /// These codes start at 98 and skip 102, so they are not usable as array indexes.
        /// </summary>
        ITE = 98,
        ITC = 99,
        CIC = 100,
        BTE = 101,
        OTE = 103,
        MLD = 104,
        RIC = 105
    }
}
