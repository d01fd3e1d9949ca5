using Coachmarks.Core.Abstract;

namespace Coachmarks.Core
{
    /// <summary>
    /// Represents an image.
    /// </summary>
    public interface IGraphic : IElement
    {
		/// <summary>
		/// The file path to the image to display.
		/// </summary>
		string Filepath {get; }

		/// <summary>
		/// radians clockwise
		/// </summary>
		/// <value>The rotation.</value>
		int Rotation {get; }
    }
}
