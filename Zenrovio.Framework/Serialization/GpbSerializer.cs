using System;

namespace Zenrovio.Framework.Serialization
{
    /// <summary>
    /// Turns an IGpbSerializable into protocol buffer bytes and back.
    /// </summary>
    public static class GpbSerializer
    {
        /// <summary>
        /// Writes the object into an array of the size it computes for itself. Throws
        /// CodedOutputStream.OutOfSpaceException when it writes more than that.
        /// </summary>
        public static byte[] Serialize(IGpbSerializable value)
        {
            byte[] buffer = new byte[value.ComputeSize()];
            CodedOutputStream stream = new CodedOutputStream(buffer);
            value.Serialize(stream);
            if (stream.Position == buffer.Length)
                return buffer;
            byte[] written = new byte[stream.Position];
            Array.Copy(buffer, written, written.Length);
            return written;
        }

        /// <summary>
        /// Reads the data into the given instance and returns it.
        /// </summary>
        public static T Deserialize<T>(byte[] data, T value) where T : IGpbSerializable
        {
            CodedInputStream stream = new CodedInputStream(data);
            value.BeginDeserialize(stream);
            value.EndDeserialize();
            return value;
        }
    }
}
