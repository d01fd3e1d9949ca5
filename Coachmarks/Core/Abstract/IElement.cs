/*
 * Base contract for any element placed on a view: only its position.
 */
namespace Coachmarks.Core.Abstract
{
	public interface IElement
	{
		ElementPosition Position { get; }
	}
}
