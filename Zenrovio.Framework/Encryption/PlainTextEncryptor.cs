/*
 * Implements the encryptor interface as a pass-through for data without a recognised header. The
 * password is ignored. Stream methods flush and rewind the same stream and return it, array
 * methods return the same array, and file methods copy the file, overwriting the output.
 */
using System.IO;

namespace Zenrovio.Framework.Encryption
{
    class PlainTextEncryptor : IEncryptor
    {
        #region Properties

        public EncryptionType EncryptionType
        {
            get
            {
                return EncryptionType.PlainText;
            }
        }

        #endregion

        #region Methods

        #region Streams

        /// <summary>
        /// Returns the caller's own stream, not a copy, so closing the result also closes the
        /// input.
        /// </summary>
        public Stream Encrypt(Stream input, string password)
        {
            input.Flush();
            input.Seek(0, SeekOrigin.Begin);
            return input;
        }

        public byte[] Encrypt(byte[] input, string password)
        {
            return input;
        }

        public Stream Decrypt(Stream input, string password)
        {
            input.Flush();
            input.Seek(0, SeekOrigin.Begin);
            return input;
        }

        public byte[] Decrypt(byte[] input, string password)
        {
            return input;
        }

        #endregion

        #region Files

        public void Encrypt(string inputFile, string outputFile, string password)
        {
            File.Copy(inputFile, outputFile, true);
        }

        public void Decrypt(string inputFile, string outputFile, string password)
        {
            File.Copy(inputFile, outputFile, true);
        }

        #endregion

        #endregion
    }
}
