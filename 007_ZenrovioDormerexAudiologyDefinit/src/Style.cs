using System.Reflection;

namespace Zenrovio.Dormerex.Audiology.Definition
{
    [Obfuscation(Exclude = true)]
    public enum Style
    {
        /// <summary>
        /// Undefined and Unknown are no catalog style; StyleToShellCode rejects them.
        /// </summary>
        Undefined = -1,
        Unknown = 0,
        /// <summary>
        /// The codes have gaps: 6, 9 to 12, and 19 to 32 are unused.
        /// </summary>
        ITE = 1, 
        ITC = 2, 
        MiniITC = 3, 
        CIC = 4, 
        LowProfile = 5, 
        HalfShell = 7, 
        IIC = 8, 
        /// <summary>
        /// The style numbers are separate from the ShellCode values, so the two must not be cast to
        /// each other.
        /// </summary>
        BTE675 = 13, 
        BTE312 = 14,
        BTE13 = 15, 
        OTE10 = 16, 
        Davinci675 = 17, 
        Davinci13 = 18, 
        OTE312 = 33,
        RIC10 = 34,
        RIC312 = 35,
        RIC13 = 36,
        /// <summary>
        /// Styles with no shell code; StyleToShellCode rejects them.
        /// </summary>
        TwinRetro = 37,
        Kiss = 38,
        Petite = 39,
        Petite12 = 40
    }
}
