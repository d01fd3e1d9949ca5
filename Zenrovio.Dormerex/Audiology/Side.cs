using System;

namespace Zenrovio.Dormerex.Audiology
{
	/// <summary>
	/// The ear (instrument) a value belongs to. Left and Right are single sides; Both, also named
	/// Binaural, is the two of them together, and None is no side.
	/// </summary>
	[Flags]
	public enum Side
	{
		None = 0,
		Left = 1,
		Right = 2,
		Both = Left | Right,
		Binaural = Both,
		EitherSide = None
	}
}
