/*
 * A surface that takes elements one at a time.
 */
namespace Coachmarks.Core.Abstract
{
	public interface IView
	{
		void AddElement(IElement element);
	}
}
