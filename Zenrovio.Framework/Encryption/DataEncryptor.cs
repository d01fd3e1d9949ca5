/*
 * Chooses one of several password-based encryptors and sends stream, byte-array and file requests
 * to it. Encryption uses the EncryptionType the caller passes. Decryption instead reads the first
 * 16 bytes of the data, trims the space padding and matches the text against the four header
 * strings. It falls back to plain text when the data is shorter than that or the header is not
 * recognised. Each encryptor is created on first use and reused for the life of this instance. The
 * encryptors create a DataEncryptor themselves to write the header and to learn its size, so the
 * header layout is defined in this class.
 */
using System;
using System.IO;
using System.Text;

namespace Zenrovio.Framework.Encryption
{
    public class DataEncryptor
    {
        #region Constants

        /// <summary>
        /// Fixed width of the type header at the start of encrypted data. Every header string below
        /// must fit in it; the longest, the compressed Rijndael one, takes 13 bytes, and the rest
        /// of the width is padded with spaces.
        /// </summary>
        private const int ENCRYPTOR_TYPE_SIZE = 16;
        /// <summary>
        /// The header strings are ASCII, so each one's UTF-8 byte count equals its character count,
        /// which WriteEncryptionType relies on when it copies them.
        /// </summary>
        private const string DES_ENCRYPTOR_TYPE = "{{DES}}";
        private const string RIJNDAEL_ENCRYPTOR_TYPE = "{{Rijndael}}";
        private const string COMPRESSED_DES_ENCRYPTOR_TYPE = "{{CDES}}";
        private const string COMPRESSED_RIJNDAEL_ENCRYPTOR_TYPE = "{{CRijndael}}";

        #endregion

        #region Encryptors

        private IEncryptor _plainTextEncryptor;
        /// <summary>
        /// Created on the first access and cached, so later detections on this instance get the
        /// same encryptor object; the other encryptor properties follow the same pattern.
        /// </summary>
        public IEncryptor PlainTextEncryptor
        {
            get
            {
                if (_plainTextEncryptor == null)
                {
                    _plainTextEncryptor = new PlainTextEncryptor();
                }
                return _plainTextEncryptor;
            }
        }

        private IEncryptor _rijndaelEncryptor;
        public IEncryptor RijndaelEncryptor
        {
            get
            {
                if (_rijndaelEncryptor == null)
                {
                    _rijndaelEncryptor = new RijndaelEncryptor();
                }
                return _rijndaelEncryptor;
            }
        }

        private IEncryptor _compressedRijndaelEncryptor = null;

        public IEncryptor CompressedRijndaelEncryptor
        {
            get
            {
                if (_compressedRijndaelEncryptor == null)
                {
                    _compressedRijndaelEncryptor = new CompressedRijndaelEncryptor();
                }
                return _compressedRijndaelEncryptor;
            }
        }

        private IEncryptor _desEncryptor;
        public IEncryptor DesEncryptor
        {
            get
            {
                if (_desEncryptor == null)
                {
                    _desEncryptor = new DesEncryptor();
                }
                return _desEncryptor;
            }
        }

        private IEncryptor _compressedDesEncryptor;
        public IEncryptor CompressedDesEncryptor
        {
            get
            {
                if (_compressedDesEncryptor == null)
                {
                    _compressedDesEncryptor = new CompressedDesEncryptor();
                }
                return _compressedDesEncryptor;
            }
        }

        #endregion


        #region Methods

        /// <summary>
        /// Opens the file read-only only to inspect its header and closes it before returning, so
        /// the chosen encryptor must reopen the file by name.
        /// </summary>
        private IEncryptor GetEncryptor(string fileName)
        {
            FileStream fs = null;
            try
            {
                fs = new FileStream(fileName, FileMode.Open,
                    FileAccess.Read);

                return GetEncryptor(fs);
            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                }
            }
        }

        /// <summary>
        /// Flushes and rewinds the stream, then reads its first 16 bytes. The stream is left
        /// positioned after them; DES and Rijndael decryption seek to offset 16 themselves, and
        /// plain text rewinds to 0.
        /// </summary>
        private IEncryptor GetEncryptor(Stream input)
        {
            // A stream shorter than the header cannot carry one, so it is treated as plain text.
            if (input.Length < ENCRYPTOR_TYPE_SIZE)
            {
                return PlainTextEncryptor;
            }

            var typeBytes = new byte[ENCRYPTOR_TYPE_SIZE];
            input.Flush();
            input.Seek(0, SeekOrigin.Begin);
            input.Read(typeBytes, 0, ENCRYPTOR_TYPE_SIZE);
            return GetEncryptor(typeBytes);
        }

        private IEncryptor GetEncryptor(byte[] input)
        {
            // Arrays under 16 bytes cannot hold a header, so they go to the plain-text encryptor
            // and come back unchanged.
            if (input.Length < ENCRYPTOR_TYPE_SIZE)
            {
                return PlainTextEncryptor;
            }

            // Decodes exactly 16 bytes and trims the padding. For example, '{{DES}}' followed by
            // nine spaces becomes '{{DES}}' and selects DES. Any other text, including ordinary
            // unencrypted content, falls to plain text.
            switch (Encoding.UTF8.GetString(input, 0, ENCRYPTOR_TYPE_SIZE).Trim())
            {
                case DES_ENCRYPTOR_TYPE:
                    return DesEncryptor;
                case COMPRESSED_DES_ENCRYPTOR_TYPE:
                    return CompressedDesEncryptor;
                case RIJNDAEL_ENCRYPTOR_TYPE:
                    return RijndaelEncryptor;
                case COMPRESSED_RIJNDAEL_ENCRYPTOR_TYPE:
                    return CompressedRijndaelEncryptor;
                default:
                    return PlainTextEncryptor;
            }
        }

        /// <summary>
        /// Maps the requested type to its encryptor. Unknown, or any value without a case, throws
        /// rather than falling back to plain text.
        /// </summary>
        private IEncryptor GetEncryptor(EncryptionType type)
        {
            switch (type)
            {
                case EncryptionType.DES:
                    return DesEncryptor;
                case EncryptionType.CompressedDES:
                    return CompressedDesEncryptor;
                case EncryptionType.Rijndael:
                    return RijndaelEncryptor;
                case EncryptionType.CompressedRijndael:
                    return CompressedRijndaelEncryptor;
                case EncryptionType.PlainText:
                    return PlainTextEncryptor;
                default:
                    throw new ApplicationException("Unable to perform "
                        + type + " encryption type.");
            }
        }

        /// <summary>
        /// Lets the encryptors skip the header when decrypting, either by seeking past it or by
        /// offsetting into an array.
        /// </summary>
        internal int GetEncryptionTypeSize()
        {
            return ENCRYPTOR_TYPE_SIZE;
        }

        /// <summary>
        /// Writes the 16-byte header at the stream's current position. Plain text gets no header,
        /// so plain output is the input byte for byte. A value with no case, such as Unknown, keeps
        /// the empty string and writes sixteen spaces; detection later trims those to empty and
        /// reads the data as plain text.
        /// </summary>
        internal void WriteEncryptionType(Stream stream, EncryptionType type)
        {
            string typeString = string.Empty;

            switch (type)
            {
                case EncryptionType.DES:
                    typeString = DES_ENCRYPTOR_TYPE;
                    break;
                case EncryptionType.CompressedDES:
                    typeString = COMPRESSED_DES_ENCRYPTOR_TYPE;
                    break;
                case EncryptionType.Rijndael:
                    typeString = RIJNDAEL_ENCRYPTOR_TYPE;
                    break;
                case EncryptionType.CompressedRijndael:
                    typeString = COMPRESSED_RIJNDAEL_ENCRYPTOR_TYPE;
                    break;
                case EncryptionType.PlainText:
                    return;
            }

            var typeBytes = new byte[ENCRYPTOR_TYPE_SIZE];
            var typeStringBytes = Encoding.UTF8.GetBytes(typeString);

            // Copies one byte per character. For example, '{{DES}}' fills bytes 0 to 6.
            for (var i = 0; i < typeString.Length; i++)
            {
                typeBytes[i] = typeStringBytes[i];
            }

            // In that example, bytes 7 to 15 become spaces, which detection trims off again.
            for (var i = typeString.Length; i < ENCRYPTOR_TYPE_SIZE; i++)
            {
                typeBytes[i] = (byte)' ';
            }

            stream.Write(typeBytes, 0, ENCRYPTOR_TYPE_SIZE);
        }


        #region Streams

        /// <summary>
        /// Encryption never looks at the input; the type argument alone picks the algorithm and the
        /// header that is written.
        /// </summary>
        public Stream Encrypt(Stream input, string password, EncryptionType type)
        {
            return GetEncryptor(type).Encrypt(input, password);
        }

        public byte[] Encrypt(byte[] input, string password, EncryptionType type)
        {
            return GetEncryptor(type).Encrypt(input, password);
        }

        /// <summary>
        /// Decrypt an encrypted stream.  NOTE: This assumes the 
        /// encryption type is embedded within the stream.  If it is not,
        /// it will assume that it is plaintext so whatever image you get
        /// may be garbage. To learn the detected encryption type, see overload with
        /// parameter "ref EncryptionType type"
        /// </summary>
        /// <param name="input"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public Stream Decrypt(Stream input, string password)
        {
            var type = EncryptionType.Unknown;
            return Decrypt(input, password, ref type);
        }

        /// <summary>
        /// type is overwritten with the detected encryptor's type. PlainText here means that no
        /// known header was found, not that the data was checked.
        /// </summary>
        public Stream Decrypt(Stream input, string password, ref EncryptionType type)
        {
            var encryptor = GetEncryptor(input);
            type = encryptor.EncryptionType;
            return encryptor.Decrypt(input, password);
        }

        /// <summary>
        /// Decrypt an encrypted array.  NOTE: This assumes the 
        /// encryption type is embedded within the array.  If it is not,
        /// it will assume that it is plaintext so whatever image you get
        /// may be garbage. To learn the detected encryption type, see overload with
        /// parameter "ref EncryptionType type"
        /// </summary>
        /// <param name="input"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public byte[] Decrypt(byte[] input, string password)
        {
            var type = EncryptionType.Unknown;
            return Decrypt(input, password, ref type);
        }

        /// <summary>
        /// The whole array, header included, is passed on, and the encryptor skips the header
        /// itself.
        /// </summary>
        public byte[] Decrypt(byte[] input, string password, ref EncryptionType type)
        {
            var encryptor = GetEncryptor(input);
            type = encryptor.EncryptionType;
            return encryptor.Decrypt(input, password);
        }

        #endregion


        #region Files

        public void Encrypt(string inputFile, string outputFile, string password,
            EncryptionType type)
        {
            GetEncryptor(type).Encrypt(inputFile, outputFile, password);
        }

        /// <summary>
        /// Decrypt an encrypted file.  NOTE: This assumes the 
        /// encryption type is embedded within the file.  If it is not,
        /// it will assume that it is plaintext so whatever image you get
        /// may be garbage. To learn the detected encryption type, see overload with
        /// parameter "ref EncryptionType type"
        /// </summary>
        /// <param name="inputFile"></param>
        /// <param name="outputFile"></param>
        /// <param name="password"></param>
        public void Decrypt(string inputFile, string outputFile, string password)
        {
            // The input file is opened once for detection and again for decryption, so it must
            // stay in place between the two.
            var encryptor = GetEncryptor(inputFile);
            encryptor.Decrypt(inputFile, outputFile, password);
        }

        public void Decrypt(string inputFile, string outputFile, string password,
            ref EncryptionType type)
        {
            var encryptor = GetEncryptor(inputFile);
            type = encryptor.EncryptionType;
            encryptor.Decrypt(inputFile, outputFile, password);
        }

        #endregion

        #endregion

    }
}
