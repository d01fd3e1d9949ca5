/*
 * Turns a string into UTF-8 bytes and back by XORing every byte with one fixed constant; because
 * XOR with the same value undoes itself, one routine serves both directions.
 */
using System.Text;

namespace Zenrovio.Framework.Encryption
{
    public class QuickCipher : IStringEncrypter
    {
		private const int Key = 0xC5;

		public byte[] Encrypt(string unencryptedString)
		{
			var bytes = Encoding.UTF8.GetBytes(unencryptedString);
			TransformArray(bytes);
			return bytes;
		}

		public string Decrypt(byte[] encryptedBytes)
		{
			// The array is cloned so that the in-place transform leaves the caller's bytes
			// unchanged.
			var bytes = (byte[])encryptedBytes.Clone();
			TransformArray(bytes);
            return Encoding.UTF8.GetString(bytes);
		}


		static void TransformArray(byte[] input)
		{
			for (int count = 0; count < input.Length; count++)
			{
				input[count] = (byte)(input[count] ^ Key);
			}
		}
    }   
}
