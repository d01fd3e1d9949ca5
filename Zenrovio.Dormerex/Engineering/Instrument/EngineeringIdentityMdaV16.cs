using System.Reflection;

namespace Zenrovio.Dormerex.Engineering.Instrument
{
    /// <summary>
    /// Release 16 of the engineering identity, which firmware that supports it keeps: the layout
    /// of the manufacturable identity under its own release number.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class EngineeringIdentityMdaV16 : ManufacturableEngineeringIdentityMdaV1
    {
        protected override uint CurrentReleaseVersion
        {
            get { return 16; }
        }
    }
}
