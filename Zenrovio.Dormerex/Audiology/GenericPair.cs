using System;

namespace Zenrovio.Dormerex.Audiology
{
	/// <summary>
	/// Holds one value per side (left and right).
	/// </summary>
	public class GenericPair<T>
	{
		private T left;
		private T right;

		public GenericPair(T left, T right)
		{
			this.left = left;
			this.right = right;
		}

		/// <summary>
		/// The value of one side; any side other than Left or Right throws.
		/// </summary>
		public T GetValue(Side side)
		{
			switch (side)
			{
				case Side.Left:
					return left;
				case Side.Right:
					return right;
				default:
					throw new ArgumentException("Invalid side: " + side, "side");
			}
		}

		/// <summary>
		/// True when the predicate holds for either side (left first, then right).
		/// </summary>
		public bool Either(Func<T, Side, bool> predicate)
		{
			return predicate(left, Side.Left) || predicate(right, Side.Right);
		}
	}
}
