/*
 * Callback shape for handling one numbered field read from a CodedInputStream.
 */
namespace Zenrovio.Framework.Serialization
{
    public delegate void DeserializeFieldHandler(int fieldNumber, CodedInputStream stream);
}
