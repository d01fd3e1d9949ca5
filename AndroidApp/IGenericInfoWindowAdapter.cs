using System;

namespace AndroidApp
{
	/// <summary>
	/// Supplies the info windows of a map's markers; SetId binds a marker id to the annotation
	/// shown for it.
	/// </summary>
	public interface IGenericInfoWindowAdapter : IDisposable
	{
		void SetId(string id, IMapAnnotation annotation);
	}
}
