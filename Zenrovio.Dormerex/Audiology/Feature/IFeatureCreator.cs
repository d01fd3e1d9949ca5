using System;

namespace Zenrovio.Dormerex.Audiology.Feature
{
	/// <summary>
	/// A discoverer that also creates its feature of type F, on first use.
	/// </summary>
	public interface IFeatureCreator<F> where F : IFeature
	{
		Lazy<F> Feature { get; }
	}
}
