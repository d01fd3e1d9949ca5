/*
 * Compresses with Deflate and then encrypts with DES, and reverses that on decrypt, for streams,
 * byte arrays and files. Each public method checks the password the same way. Each one then
 * derives the DES key and IV from the password itself, because the salt is the password's first 8
 * characters, so no salt is stored in the output. Encrypted output starts with a plain
 * encryption-type header written through DataEncryptor, and decryption seeks past
 * GetEncryptionTypeSize() bytes before it starts the CryptoStream. Stream Decrypt is lazy, while
 * the array and file methods finish all their work before returning.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;

namespace Zenrovio.Framework.Encryption
{
    class CompressedDesEncryptor : IEncryptor
    {
        /// <summary>
        /// Chunk size for the file copy loops and the array decrypt loop. It does not change the
        /// output format.
        /// </summary>
        private static readonly int m_bufferSize = 4096;
        /// <summary>
        /// Besides setting a floor for the password, this guarantees that Substring(0, 8) for the
        /// salt cannot throw. It also makes the salt 8 bytes, the minimum Rfc2898DeriveBytes
        /// accepts.
        /// </summary>
        private static readonly int m_minPasswordLength = 8;

        /// <summary>
        /// The same value is written as the header of every output, so a reader can tell the
        /// format.
        /// </summary>
        public EncryptionType EncryptionType { get { return EncryptionType.CompressedDES; } }

        public Stream Encrypt(Stream input, string password)
        {
            // Both null and "" are rejected with ArgumentNullException. Shorter non-empty
            // passwords get ArgumentOutOfRangeException.
            if (string.IsNullOrEmpty(password))
                throw new ArgumentNullException("password");

            if (password.Length < m_minPasswordLength)
                throw new ArgumentOutOfRangeException("password",
                                                      string.Format(CultureInfo.InvariantCulture,
                                                                    "password must be {0} characters or more",
                                                                    m_minPasswordLength));

            // Make sure we start at the beginning.
            input.Flush();
            // Needs a seekable stream, otherwise NotSupportedException. The Flush before it pushes
            // any buffered writes so Length counts them.
            input.Seek(0, SeekOrigin.Begin);
            // The whole input is buffered in memory.
            byte[] data = new byte[input.Length];
            int offset = 0;
            int read;
            // Read may return fewer bytes than asked, so this gathers until the array is full. If
            // the stream ends early, the rest of the array stays zero and is still compressed.
            while (offset < data.Length && (read = input.Read(data, offset, data.Length - offset)) > 0)
                offset += read;

            DES key = new DESCryptoServiceProvider();
            // Encoding.ASCII turns each non-ASCII character into '?'. For example, "abcdefgh123"
            // gives the salt bytes of "abcdefgh", so Decrypt can derive the same salt from the
            // password alone.
            byte[] salt = Encoding.ASCII.GetBytes(password.Substring(0, 8));
            Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(password, salt);
            // DES KeySize is 64 bits, so this takes 8 bytes, and BlockSize is 64, so the IV is the
            // next 8 bytes. Key must be taken before IV from the same derive stream, and every
            // Decrypt keeps that order.
            key.Key = pdb.GetBytes(key.KeySize / 8);
            key.IV = pdb.GetBytes(key.BlockSize / 8);

            MemoryStream result = new MemoryStream();
            // The header goes straight into the MemoryStream before CryptoStream wraps it, so it
            // stays unencrypted and can be skipped by seeking.
            new DataEncryptor().WriteEncryptionType(result, EncryptionType.CompressedDES);

            // Data is compressed first, then encrypted. Disposing the inner DeflateStream flushes
            // its tail into the CryptoStream. Disposing the CryptoStream then writes the final
            // padded block and closes result.
            using (CryptoStream cs = new CryptoStream(result, key.CreateEncryptor(), CryptoStreamMode.Write))
            {
                using (DeflateStream dstream = new DeflateStream(cs, CompressionMode.Compress))
                {
                    dstream.Write(data, 0, data.Length);
                }
            }

            // result is closed at this point, but MemoryStream.ToArray still works after Close.
            // The returned copy is open and positioned at 0.
            return new MemoryStream(result.ToArray());
        }

        /// <summary>
        /// Same pipeline as the stream overload but over an array, with no buffering step. A null
        /// input throws at input.Length.
        /// </summary>
        public byte[] Encrypt(byte[] input, string password)
        {
            if (string.IsNullOrEmpty(password))
                throw new ArgumentNullException("password");

            if (password.Length < m_minPasswordLength)
                throw new ArgumentOutOfRangeException("password",
                                                      string.Format(CultureInfo.InvariantCulture,
                                                                    "password must be {0} characters or more",
                                                                    m_minPasswordLength));
            byte[] result;
            DES key = new DESCryptoServiceProvider();
            byte[] salt = Encoding.ASCII.GetBytes(password.Substring(0, 8));
            Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(password, salt);
            key.Key = pdb.GetBytes(key.KeySize / 8);
            key.IV = pdb.GetBytes(key.BlockSize / 8);

            using (MemoryStream ms = new MemoryStream())
            {
                new DataEncryptor().WriteEncryptionType(ms, EncryptionType.CompressedDES);

                using (CryptoStream cs = new CryptoStream(ms, key.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    using (DeflateStream deflateStream = new DeflateStream(cs, CompressionMode.Compress))
                    {
                        deflateStream.Write(input, 0, input.Length);
                    }
                }


                // Taken only after both inner streams are disposed, so the final padded cipher
                // block is included.
                result = ms.ToArray();
            }

            return result;
        }

        /// <summary>
        /// Nothing is decrypted here: the caller gets a DeflateStream over a CryptoStream over
        /// input and decrypts by reading it. input must be seekable and stay open while reading.
        /// Disposing the returned stream also disposes the wrapped CryptoStream, which closes
        /// input.
        /// </summary>
        public Stream Decrypt(Stream input, string password)
        {
            if (string.IsNullOrEmpty(password))
                throw new ArgumentNullException("password");

            if (password.Length < m_minPasswordLength)
                throw new ArgumentOutOfRangeException("password",
                                                      string.Format(CultureInfo.InvariantCulture,
                                                                    "password must be {0} characters or more",
                                                                    m_minPasswordLength));

            DES key = new DESCryptoServiceProvider();

            byte[] salt = Encoding.ASCII.GetBytes(password.Substring(0, 8));
            Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(password, salt);
            // Decryption only lines up if this count equals the number of bytes
            // WriteEncryptionType wrote.
            int encryptionTypeSize = new DataEncryptor().GetEncryptionTypeSize();

            key.Key = pdb.GetBytes(key.KeySize / 8);
            key.IV = pdb.GetBytes(key.BlockSize / 8);

            // Absolute seek from the start, so it works whatever the caller's current position is.
            input.Seek(encryptionTypeSize, SeekOrigin.Begin);

            DeflateStream decompress =
                new DeflateStream(
                    new CryptoStream(input, key.CreateDecryptor(), CryptoStreamMode.Read), CompressionMode.Decompress);

            return decompress;
        }

        /// <summary>
        /// Mirror of the array Encrypt: it skips the header, decrypts, decompresses and collects
        /// everything into a new array.
        /// </summary>
        public byte[] Decrypt(byte[] input, string password)
        {
            if (string.IsNullOrEmpty(password))
                throw new ArgumentNullException("password");

            if (password.Length < m_minPasswordLength)
                throw new ArgumentOutOfRangeException("password",
                                                      string.Format(CultureInfo.InvariantCulture,
                                                                    "password must be {0} characters or more",
                                                                    m_minPasswordLength));

            byte[] result;
            DES key = new DESCryptoServiceProvider();

            byte[] salt = Encoding.ASCII.GetBytes(password.Substring(0, 8));
            Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(password, salt);

            key.Key = pdb.GetBytes(key.KeySize / 8);
            key.IV = pdb.GetBytes(key.BlockSize / 8);


            using (MemoryStream sourceMs = new MemoryStream(input))
            {
                // Skips the unencrypted type header so the CryptoStream sees only cipher bytes.
                sourceMs.Seek(new DataEncryptor().GetEncryptionTypeSize(), SeekOrigin.Begin);

                using (MemoryStream resultMs = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(sourceMs, key.CreateDecryptor(), CryptoStreamMode.Read))
                    {
                        using (DeflateStream decompressionStream = new DeflateStream(cs, CompressionMode.Decompress))
                        {
                            byte[] buffer = new byte[m_bufferSize];
                            int count;

                            // Reads until Read returns 0, which is the end of the decompressed
                            // data. Each chunk is at most 4096 bytes.
                            do
                            {
                                count = decompressionStream.Read(buffer, 0, buffer.Length);

                                if (count > 0)
                                {
                                    resultMs.Write(buffer, 0, count);
                                }
                            } while (count > 0);
                        }
                    }


                    // Copied out inside the using block, before resultMs is disposed.
                    result = resultMs.ToArray();
                }
            }


            return result;
        }

        /// <summary>
        /// Streams the file in chunks instead of loading it all, so file size is not limited by
        /// memory.
        /// </summary>
        public void Encrypt(string inputFile, string outputFile, string password)
        {
            if (string.IsNullOrEmpty(password))
                throw new ArgumentNullException("password");

            if (password.Length < m_minPasswordLength)
                throw new ArgumentOutOfRangeException("password",
                                                      string.Format(CultureInfo.InvariantCulture,
                                                                    "password must be {0} characters or more",
                                                                    m_minPasswordLength));

            byte[] buffer = new byte[m_bufferSize];

            DES key = new DESCryptoServiceProvider();
            byte[] salt = Encoding.ASCII.GetBytes(password.Substring(0, 8));
            Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(password, salt);
            key.Key = pdb.GetBytes(key.KeySize / 8);
            key.IV = pdb.GetBytes(key.BlockSize / 8);

            // The input file must exist. FileMode.Create overwrites an existing output file, even
            // if a later step throws.
            using (FileStream fsIn = new FileStream(inputFile, FileMode.Open, FileAccess.Read))
            using (FileStream fsOut = new FileStream(outputFile, FileMode.Create, FileAccess.Write))
            {
                // Header first, in plain bytes, before the CryptoStream takes over fsOut.
                new DataEncryptor().WriteEncryptionType(fsOut, EncryptionType.CompressedDES);

                using (CryptoStream cs = new CryptoStream(fsOut, key.CreateEncryptor(), CryptoStreamMode.Write))
                using (DeflateStream compress = new DeflateStream(cs, CompressionMode.Compress))
                {
                    int count;
                    // For example, a 10000-byte file is read as 4096, 4096 and 1808 bytes, and
                    // then a read of 0 ends the loop.
                    do
                    {
                        count = fsIn.Read(buffer, 0, buffer.Length);
                        if (count > 0)
                        {
                            compress.Write(buffer, 0, count);
                        }
                    } while (count > 0);
                }
            }
        }

        /// <summary>
        /// Reverse of the file Encrypt: it skips the header and writes the decompressed bytes to
        /// outputFile chunk by chunk.
        /// </summary>
        public void Decrypt(string inputFile, string outputFile, string password)
        {
            if (string.IsNullOrEmpty(password))
                throw new ArgumentNullException("password");

            if (password.Length < m_minPasswordLength)
                throw new ArgumentOutOfRangeException("password",
                                                      string.Format(CultureInfo.InvariantCulture,
                                                                    "password must be {0} characters or more",
                                                                    m_minPasswordLength));

            byte[] buffer = new byte[m_bufferSize];

            DES key = new DESCryptoServiceProvider();
            byte[] salt = Encoding.ASCII.GetBytes(password.Substring(0, 8));
            Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(password, salt);
            key.Key = pdb.GetBytes(key.KeySize / 8);
            key.IV = pdb.GetBytes(key.BlockSize / 8);

            using (FileStream fsIn = new FileStream(inputFile, FileMode.Open, FileAccess.Read))
            using (FileStream fsOut = new FileStream(outputFile, FileMode.Create, FileAccess.Write))
            {
                // Positions fsIn past the header before the CryptoStream reads, so its first block
                // is cipher text.
                fsIn.Seek(new DataEncryptor().GetEncryptionTypeSize(), SeekOrigin.Begin);

                using (CryptoStream cs = new CryptoStream(fsIn, key.CreateDecryptor(), CryptoStreamMode.Read))
                using (DeflateStream decompress = new DeflateStream(cs, CompressionMode.Decompress))
                {
                    int count;
                    do
                    {
                        // A wrong password or damaged data surfaces here, as an exception from the
                        // decryptor or the decompressor.
                        count = decompress.Read(buffer, 0, buffer.Length);
                        if (count > 0)
                        {
                            fsOut.Write(buffer, 0, count);
                        }
                    } while (count > 0);
                }
            }
        }
    }
}
