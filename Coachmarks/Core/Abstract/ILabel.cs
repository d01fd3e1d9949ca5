/*
 * A positioned single-text element with background and text styling.
 */
namespace Coachmarks.Core.Abstract
{
	public interface ILabel : IElement
	{
		string Text { get; }

		BackgroundOptions BackgroundOptions { get; }

		TextOptions TextOptions { get; }
	}
}
