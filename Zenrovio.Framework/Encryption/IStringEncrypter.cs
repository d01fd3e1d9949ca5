/*
 * Turns a string into encrypted bytes and those bytes back into a string.
 */
namespace Zenrovio.Framework.Encryption
{
    public interface IStringEncrypter
    {
        byte[] Encrypt(string unencryptedString);
        string Decrypt(byte[] encryptedBytes);
    }
}
