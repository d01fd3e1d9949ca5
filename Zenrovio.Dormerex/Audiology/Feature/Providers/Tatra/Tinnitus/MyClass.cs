namespace Zenrovio.Dormerex.Audiology.Feature.Providers.Tatra.Tinnitus
{
	/// <summary>
	/// Marker of this namespace, named by the app so the linker keeps it; holds no state, like
	/// Providers.Tesla.Tinnitus.MyClass.
	/// </summary>
	public class MyClass
	{
		public MyClass()
		{
		}
	}
}
