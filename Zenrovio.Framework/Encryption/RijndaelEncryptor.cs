/*
 * Encrypts and decrypts streams, byte arrays and files with Rijndael. Output is the 16-byte
 * Rijndael header, written in clear through DataEncryptor, followed by the ciphertext; decryption
 * skips those 16 bytes. The key and IV are derived from the password with PasswordDeriveBytes,
 * salted with the decimal digits of the password's length. As a result, the same password always
 * regenerates the same 32-byte key and 16-byte IV.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Globalization;
using System.Data;

namespace Zenrovio.Framework.Encryption
{
    class RijndaelEncryptor : IEncryptor
    {
        #region Properties

        public EncryptionType EncryptionType
        {
            get
            {
                return EncryptionType.Rijndael;
            }
        }

        #endregion


        #region Methods

        #region Streams

        /// <summary>
        /// Rewinds the stream and reads all of it into memory first, so the stream must be
        /// seekable. The returned MemoryStream is a new copy positioned at 0.
        /// </summary>
        public Stream Encrypt(Stream input, string password)
        {
            input.Flush();
            input.Seek(0, SeekOrigin.Begin);
            var bytes = new byte[input.Length];
            input.Read(bytes, 0, bytes.Length);
            CryptoStream encStream = null;
            MemoryStream mStream = null;

            try
            {
                var rijndael = Rijndael.Create();
                // For example, a password of length 12 gives the salt bytes of the text '12'.
                var passwordSalt = Encoding.ASCII.GetBytes(password.Length.ToString
                    (CultureInfo.InvariantCulture));
                var passwordDerive = new PasswordDeriveBytes(password, passwordSalt);
                // 32 bytes gives a 256-bit key, and 16 bytes matches the 128-bit block size that
                // Rijndael.Create uses by default. The IV is drawn after the key from the same
                // deriver, so the order of these two calls is part of the data format.
                rijndael.Key = passwordDerive.GetBytes(32);
                rijndael.IV = passwordDerive.GetBytes(16);

                mStream = new MemoryStream();
                // The header is written before the CryptoStream wraps mStream, so it is not
                // encrypted and detection can read it.
                new DataEncryptor().WriteEncryptionType(mStream, EncryptionType.Rijndael);

                encStream = new CryptoStream(mStream, rijndael.CreateEncryptor(),
                    CryptoStreamMode.Write);

                encStream.Write(bytes, 0, bytes.Length);
                // Close, not Flush, writes the last padded block. encStream is then set to null so
                // that the finally block skips it.
                encStream.Close();

                encStream = null;

                // Copies the bytes out after the close, which MemoryStream allows; the caller gets
                // a stream that is independent of mStream.
                return new MemoryStream(mStream.ToArray());
            }
            finally
            {
                if (encStream != null)
                {
                    encStream.Close();
                }
                if (mStream != null)
                {
                    mStream.Close();
                }
            }
        }

        /// <summary>
        /// Same as the stream overload, but it works on the caller's array directly and returns the
        /// header and ciphertext as a new array.
        /// </summary>
        public byte[] Encrypt(byte[] input, string password)
        {
            CryptoStream encStream = null;
            MemoryStream mStream = null;

            try
            {
                var rijndael = Rijndael.Create();
                var passwordSalt = Encoding.ASCII.GetBytes(password.Length.ToString
                    (CultureInfo.InvariantCulture));
                var passwordDerive = new PasswordDeriveBytes(password, passwordSalt);
                rijndael.Key = passwordDerive.GetBytes(32);
                rijndael.IV = passwordDerive.GetBytes(16);

                mStream = new MemoryStream();
                new DataEncryptor().WriteEncryptionType(mStream, EncryptionType.Rijndael);

                encStream = new CryptoStream(mStream, rijndael.CreateEncryptor(),
                    CryptoStreamMode.Write);

                encStream.Write(input, 0, input.Length);
                encStream.Close();

                encStream = null;

                return mStream.ToArray();
            }
            finally
            {
                if (encStream != null)
                {
                    encStream.Close();
                }
                if (mStream != null)
                {
                    mStream.Close();
                }
            }
        }

        /// <summary>
        /// Positions input just after the header and wraps it for reading. Decryption runs as the
        /// caller reads, and disposing the returned stream also closes input.
        /// </summary>
        public Stream Decrypt(Stream input, string password)
        {
            var rijndael = Rijndael.Create();
            var passwordSalt = Encoding.ASCII.GetBytes(password.Length.ToString
                (CultureInfo.InvariantCulture));
            var passwordDerive = new PasswordDeriveBytes(password, passwordSalt);
            var prependBytes = new DataEncryptor().GetEncryptionTypeSize();
            rijndael.Key = passwordDerive.GetBytes(32);
            rijndael.IV = passwordDerive.GetBytes(16);
            input.Seek(new DataEncryptor().GetEncryptionTypeSize(), SeekOrigin.Begin);
            return new CryptoStream(input, rijndael.CreateDecryptor(),
                CryptoStreamMode.Read);
        }

        public byte[] Decrypt(byte[] input, string password)
        {
            CryptoStream decStream = null;
            MemoryStream mStream = null;

            try
            {
                var rijndael = Rijndael.Create();
                var passwordSalt = Encoding.ASCII.GetBytes(password.Length.ToString
                    (CultureInfo.InvariantCulture));
                var passwordDerive = new PasswordDeriveBytes(password, passwordSalt);
                var prependBytes = new DataEncryptor().GetEncryptionTypeSize();
                rijndael.Key = passwordDerive.GetBytes(32);
                rijndael.IV = passwordDerive.GetBytes(16);

                mStream = new MemoryStream();

                decStream = new CryptoStream(mStream, rijndael.CreateDecryptor(),
                    CryptoStreamMode.Write);

                // Starts 16 bytes in, so the header is not decrypted. An input under 16 bytes
                // gives a negative count, and Write throws.
                decStream.Write(input, prependBytes, input.Length - prependBytes);
                decStream.Close();

                decStream = null;

                return mStream.ToArray();
            }
            finally
            {
                if (decStream != null)
                {
                    decStream.Close();
                }
                if (mStream != null)
                {
                    mStream.Close();
                }
            }
        }

        #endregion

        #region Files

        /// <summary>
        /// Encrypts in 1024-byte chunks, so large files are not held in memory. An existing output
        /// file is replaced.
        /// </summary>
        public void Encrypt(string inputFile, string outputFile, string password)
        {
            const int bufferSize = 1024;
            var buffer = new byte[bufferSize];
            FileStream input = null;
            FileStream output = null;
            CryptoStream outStream = null;

            try
            {
                var rijndael = Rijndael.Create();
                var passwordSalt = Encoding.ASCII.GetBytes(password.Length.ToString
                    (CultureInfo.InvariantCulture));
                var passwordDerive = new PasswordDeriveBytes(password, passwordSalt);
                rijndael.Key = passwordDerive.GetBytes(32);
                rijndael.IV = passwordDerive.GetBytes(16);
                input = new FileStream(inputFile, FileMode.Open,
                    FileAccess.Read);
                output = new FileStream(outputFile, FileMode.Create,
                    FileAccess.Write);
                // The header goes straight onto the file before the CryptoStream wraps it, so it
                // is stored in clear.
                new DataEncryptor().WriteEncryptionType(output, EncryptionType.Rijndael);

                outStream = new CryptoStream(output, rijndael.CreateEncryptor(),
                    CryptoStreamMode.Write);

                int l;
                do
                {
                    l = input.Read(buffer, 0, buffer.Length);
                    if (l > 0)
                    {
                        outStream.Write(buffer, 0, l);
                    }
                } while (l > 0);
            }
            finally
            {
                if (input != null)
                {
                    input.Close();
                }
                // outStream is closed before output so that its final padded block reaches the
                // file; closing output first would cut that block off.
                if (outStream != null)
                {
                    outStream.Close();
                }
                if (output != null)
                {
                    output.Close();
                }
            }
        }

        public void Decrypt(string inputFile, string outputFile, string password)
        {
            const int bufferSize = 1024;
            var buffer = new byte[bufferSize];
            FileStream input = null;
            FileStream output = null;
            CryptoStream outStream = null;

            try
            {
                var rijndael = Rijndael.Create();
                var passwordSalt = Encoding.ASCII.GetBytes(password.Length.ToString
                    (CultureInfo.InvariantCulture));
                var passwordDerive = new PasswordDeriveBytes(password, passwordSalt);
                rijndael.Key = passwordDerive.GetBytes(32);
                rijndael.IV = passwordDerive.GetBytes(16);
                input = new FileStream(inputFile, FileMode.Open,
                    FileAccess.Read);
                output = new FileStream(outputFile, FileMode.Create,
                    FileAccess.Write);
                // Skips the header so only ciphertext is decrypted into the output file.
                input.Seek(new DataEncryptor().GetEncryptionTypeSize(), SeekOrigin.Begin);

                outStream = new CryptoStream(output, rijndael.CreateDecryptor(),
                    CryptoStreamMode.Write);

                int l;
                do
                {
                    l = input.Read(buffer, 0, buffer.Length);
                    if (l > 0)
                    {
                        outStream.Write(buffer, 0, l);
                    }
                } while (l > 0);
            }
            finally
            {
                if (input != null)
                {
                    input.Close();
                }
                if (outStream != null)
                {
                    outStream.Close();
                }
                if (output != null)
                {
                    output.Close();
                }
            }
        }

        #endregion

        #endregion
    }
}
