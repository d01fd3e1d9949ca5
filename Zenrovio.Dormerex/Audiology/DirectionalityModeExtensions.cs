/*
 * Sorts DirectionalityMode values by the microphone behaviours they involve. Omni and Directional
 * are fixed modes. The two automatic modes count as both omni-active and directional-active, and
 * only AutomaticAdaptive adds null steering.
 */
using Zenrovio.Dormerex.Audiology;

namespace Zenrovio.Dormerex.Audiology
{
    public static class DirectionalityModeExtensions
    {
        public static bool IsFixed(this DirectionalityMode mode)
        {
		    return mode == DirectionalityMode.Omni || mode == DirectionalityMode.Directional;
        }

        public static bool HasNullSteering(this DirectionalityMode mode)
        {
    		return mode == DirectionalityMode.AutomaticAdaptive;
        }

        public static bool IsOmniActive(this DirectionalityMode mode)
        {
		    // AutomaticAdaptive is the only value that returns true from IsOmniActive,
		    // IsDirectionalActive and HasNullSteering alike.
		    return mode == DirectionalityMode.Omni ||
                   mode == DirectionalityMode.AutomaticDirectional ||
                   mode == DirectionalityMode.AutomaticAdaptive;
        }

        public static bool IsDirectionalActive(this DirectionalityMode mode)
        {
		    return mode == DirectionalityMode.Directional ||
                   mode == DirectionalityMode.AutomaticDirectional ||
                   mode == DirectionalityMode.AutomaticAdaptive;
        }
    }
}
