/*
 * A positioned label made of several separately styled text pieces that share one background.
 */
using System.Collections.Generic;

using Coachmarks.Core.UI;

namespace Coachmarks.Core.Abstract
{
	public interface IMultiStringLabel : IElement
	{
		List<TextElementForMultilineLabel> textElements { get; }

		BackgroundOptions BackgroundOptions { get; }
	}
}
