using System.Collections.Generic;

namespace evlaLio.Logic
{
	/// <summary>
	/// Describes a random access buffer which allows reading and writing of data at arbitary locations.
	/// <seealso cref="AddressRange"/>
	/// </summary>

	public interface IRandomAccessBuffer
	{
		/// <summary>
		/// Total size in bytes; decoders use it as the read limit.
		/// </summary>
		int ByteCount { get; }

		byte[] Read (AddressRange rangeToRead);

		byte[] Read (IEnumerable<AddressRange> rangesToRead);

		byte[] ReadToEnd (int startByteIndex = 0);

		/// <summary>
		/// A sourceLength of -1 copies the rest of the source from sourceOffset.
		/// </summary>
		void SetBytes (byte[] data, int destinationByteOffset = 0, int sourceOffset = 0, int sourceLength = -1);

		void SetData (IEnumerable<IBufferSegment> segmentsToCopy);

		void SetData (IBufferSegment segmentToCopy);
	}
}
