using System;
using System.Collections.Generic;
using System.Collections;

namespace evlaLio.Logic
{
	/// <summary>
	/// Describes a piece of data and its location using AddressRange. 
	/// <seealso cref="AddressRange"/>
	/// </summary>
	public interface IBufferSegment : IComparable<IBufferSegment>, IEquatable<IBufferSegment>
	{
		AddressRange Location { get; }

		byte[] Data { get; }

		IBufferSegment Add (IBufferSegment other);

		/// <summary>
		/// May return several segments when the range falls in the middle of this one.
		/// </summary>
		IEnumerable<IBufferSegment> Subtract (AddressRange addressRange);

		IBufferSegment Intersect (AddressRange addressRange);
	}
}
