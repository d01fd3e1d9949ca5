namespace Zenrovio.Dormerex.Audiology.Feature.SoundPoint.Implementation
{
	/// <summary>
	/// Marker of this namespace, named by the app so the linker keeps it; holds no state, like
	/// Providers.Tesla.Tinnitus.MyClass.
	/// </summary>
	public class DummyClass
	{
		public DummyClass()
		{
		}
	}
}
