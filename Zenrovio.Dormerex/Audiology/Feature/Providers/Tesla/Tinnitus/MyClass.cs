/*
 * Declares an empty class with a constructor that does nothing and no state.
 */
namespace Zenrovio.Dormerex.Audiology.Feature.Providers.Tesla.Tinnitus
{
	public class MyClass
	{
		public MyClass()
		{
			
		}
	}
}
