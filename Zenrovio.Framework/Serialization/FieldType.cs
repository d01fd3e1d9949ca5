/*
 * Internal enum numbering serialized field kinds with explicit values 0 through 16, one value per
 * member.
 */
namespace Zenrovio.Framework.Serialization
{
    internal enum FieldType
    {
        Double = 0,
        Float = 1,
        Int64 = 2,
        UInt64 = 3,
        Int32 = 4,
        Fixed64 = 5,
        Fixed32 = 6,
        Bool = 7,
        String = 8,
        Message = 9,
        Bytes = 10,
        UInt32 = 11,
        SFixed32 = 12,
        SFixed64 = 13,
        SInt32 = 14,
        SInt64 = 15,
        Enum = 16
    }
}
