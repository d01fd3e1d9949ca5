/*
 * Encrypts and decrypts with a password over three shapes of data: byte arrays, streams returned
 * as results, and files named by path.
 */
using System.IO;

namespace Zenrovio.Framework.Encryption
{
    public interface IEncryptor
    {
        /// <summary>
        /// Reports which EncryptionType member an implementation stands for.
        /// </summary>
        EncryptionType EncryptionType { get; }
        byte[] Encrypt(byte[] input, string password);
        byte[] Decrypt(byte[] input, string password);
        Stream Encrypt(Stream input, string password);
        Stream Decrypt(Stream input, string password);
        void Encrypt(string inputFile, string outputFile, string password);
        void Decrypt(string inputFile, string outputFile, string password);
    }
}
