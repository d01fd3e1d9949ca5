/*
 * Enumerates three states: one aid, or two aids that are either separate or close.
 */
namespace AndroidApp.Fragments.Settings {
	public enum FMHAMapState
	{
		OneAid,
		TwoAidsSeparate,
		TwoAidsClose
	}
}
