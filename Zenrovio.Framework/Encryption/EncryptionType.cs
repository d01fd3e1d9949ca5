/*
 * Names encryption kinds; Unknown is zero, the enum's default value.
 */
namespace Zenrovio.Framework.Encryption
{
    public enum EncryptionType
    {
        Unknown,
        PlainText,
        Rijndael,
        CompressedRijndael,
        DES,
        CompressedDES
    }
}
