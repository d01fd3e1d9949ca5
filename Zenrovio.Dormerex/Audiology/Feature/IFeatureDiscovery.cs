using System;

namespace Zenrovio.Dormerex.Audiology.Feature
{
	/// <summary>
	/// A discoverer that a feature builder composes to learn whether its feature is supported and
	/// usable on the instrument. T marks the kind of feature (long or short running).
	/// </summary>
	public interface IFeatureDiscovery<out T>
	{
		bool IsFeatureSupported { get; }

		bool IsFeatureUsable { get; }

		/// <summary>
		/// Set while a long-running feature is to live with the instrument; null otherwise.
		/// </summary>
		IDisposable Lifetime { get; }
	}
}
