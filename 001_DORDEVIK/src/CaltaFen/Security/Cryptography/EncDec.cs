/*
 * Encrypts and decrypts bytes, strings and files with Rijndael, using a 32-byte key and 16-byte IV
 * that PasswordDeriveBytes derives from a password and the fixed Salt. The string and password
 * overloads funnel into the byte-array Encrypt or Decrypt, while the file overloads stream through
 * the same transform. String input is taken as UTF-16 (Encoding.Unicode), and ciphertext travels
 * as base64. Decryption works only with the same password, Salt and key-then-IV derivation order
 * used to encrypt; SQL calls Decrypt(string, string) for configured credentials.
 */
using System;
using System.IO;
using System.Data;
using System.Text;
using System.Security.Cryptography;

namespace CaltaFen.Security.Cryptography
{
	/// <summary>
	/// Summary description for EncDec.
	/// </summary>
	public class EncDec
	{
		/// <summary>
		/// Fixed salt used by every password overload; changing it makes all existing ciphertext
		/// undecryptable.
		/// </summary>
		private static readonly byte[] Salt = new byte[] {0x00, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0a, 0x0b, 0x0c};

		public static byte[] Encrypt(byte[] clearData, byte[] Key, byte[] IV)
		{
			MemoryStream ms = new MemoryStream();
			Rijndael alg = Rijndael.Create();
			alg.Key = Key;
			alg.IV = IV;
			CryptoStream cs = new CryptoStream(ms, alg.CreateEncryptor(), CryptoStreamMode.Write);
			cs.Write(clearData, 0, clearData.Length);
			// Closing the CryptoStream writes the final padded block, so ms.ToArray must come
			// after it or the output would lack that block.
			cs.Close();
			byte[] encryptedData = ms.ToArray();
			return encryptedData;
		}

		public static string Encrypt(string ClearText)
		{
			// Uses a fixed built-in password, so text from this overload decrypts only with that
			// same constant.
			return Encrypt(ClearText, "DEFAULT_PASSWORD_PLACEHOLDER");
		}

		public static string Encrypt(string clearText, string Password)
		{
			byte[] clearBytes = System.Text.Encoding.Unicode.GetBytes(clearText);
			PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password, Salt);
			// The key is drawn before the IV from the same PasswordDeriveBytes stream; swapping
			// the two GetBytes calls yields different values and breaks decryption of existing
			// data.
			byte[] encryptedData = Encrypt(clearBytes, pdb.GetBytes(32), pdb.GetBytes(16));
			return Convert.ToBase64String(encryptedData);
		}

		public static byte[] Encrypt(byte[] clearData, string Password)
		{
			PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password, Salt);
			return Encrypt(clearData, pdb.GetBytes(32), pdb.GetBytes(16));
		}

		public static void Encrypt(string fileIn, string fileOut, string Password)
		{ 
			using FileStream fsIn = new FileStream(fileIn, FileMode.Open, FileAccess.Read);
			using FileStream fsOut = new FileStream(fileOut, FileMode.Create, FileAccess.Write);
			PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password, Salt);
			Rijndael alg = Rijndael.Create();
			alg.Key = pdb.GetBytes(32);
			alg.IV = pdb.GetBytes(16);
			CryptoStream cs = new CryptoStream(fsOut, alg.CreateEncryptor(), CryptoStreamMode.Write);
			int bufferLen = 4096;
			byte[] buffer = new byte[bufferLen];
			int bytesRead;
			do
			{
				// Copies in 4096-byte chunks until Read returns 0; the last write of 0 bytes adds
				// nothing.
				bytesRead = fsIn.Read(buffer, 0, bufferLen);
				cs.Write(buffer, 0, bytesRead);
			} while(bytesRead!=0);
			// Close flushes the padded final block and also closes fsOut; the using declarations
			// then dispose both streams.
			cs.Close();
			fsIn.Close();
		}

		public static byte[] Decrypt(byte[] cipherData, byte[] Key, byte[] IV)
		{
			MemoryStream ms = new MemoryStream();
			Rijndael alg = Rijndael.Create();
			alg.Key = Key;
			alg.IV = IV;
			CryptoStream cs = new CryptoStream(ms, alg.CreateDecryptor(), CryptoStreamMode.Write);
			cs.Write(cipherData, 0, cipherData.Length);
			// A wrong password or corrupted data usually surfaces here as a CryptographicException
			// when the padding is checked.
			cs.Close();
			byte[] decryptedData = ms.ToArray();
			return decryptedData;
		}

		public static string Decrypt(string cipherText, string Password)
		{
			byte[] cipherBytes = Convert.FromBase64String(cipherText);
			PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password, Salt);
			byte[] decryptedData = Decrypt(cipherBytes, pdb.GetBytes(32), pdb.GetBytes(16));
			// Plaintext bytes are read as UTF-16, matching Encrypt(string, string); DecryptASCII
			// is for plaintext that was encrypted as ASCII bytes.
			return System.Text.Encoding.Unicode.GetString(decryptedData);
		}

		public static string DecryptASCII(string cipherText, string Password)
		{
			byte[] cipherBytes = Convert.FromBase64String(cipherText);
			PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password, Salt);
			byte[] decryptedData = Decrypt(cipherBytes, pdb.GetBytes(32), pdb.GetBytes(16));
			return System.Text.Encoding.ASCII.GetString(decryptedData);
		}


		public static byte[] Decrypt(byte[] cipherData, string Password)
		{
			PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password, Salt);
			return Decrypt(cipherData, pdb.GetBytes(32), pdb.GetBytes(16));
		}

		public static void Decrypt(string fileIn, string fileOut, string Password)
		{ 
			using FileStream fsIn = new FileStream(fileIn, FileMode.Open, FileAccess.Read);
			using FileStream fsOut = new FileStream(fileOut, FileMode.Create, FileAccess.Write);
			PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password, Salt);
			Rijndael alg = Rijndael.Create();
			alg.Key = pdb.GetBytes(32);
			alg.IV = pdb.GetBytes(16);
			CryptoStream cs = new CryptoStream(fsOut, alg.CreateDecryptor(), CryptoStreamMode.Write);
			int bufferLen = 4096;
			byte[] buffer = new byte[bufferLen];
			int bytesRead;
			do
			{
				bytesRead = fsIn.Read(buffer, 0, bufferLen);
				cs.Write(buffer, 0, bytesRead);
			} while(bytesRead!=0);
			cs.Close();
			fsIn.Close();
		}
	}
}
