/*
 * Hashes strings with SHA-1 over their UTF-16 bytes and returns the hash in base64.
 * HashSalt(input) creates a random 16-byte salt and returns {salt, hash}. Storing both and later
 * calling HashSalt(input, salt) reproduces the same hash for comparison. The salt is appended as
 * its base64 text, not as raw bytes, so both overloads rely on that form. GetHash hashes without
 * salt.
 */
using System;
using System.Data;
using System.Text;
using System.Security.Cryptography;

namespace CaltaFen.Security.Cryptography
{
	/// <summary>
	/// Summary description for Hash.
	/// </summary>
	public class Hash
	{
		public static string[] HashSalt(string inputStr) 
		{
			string[] HashValArr = new string[2];
			RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
			int saltSize = 16;
			byte[] saltBytes = new byte[saltSize];
			rng.GetBytes(saltBytes);
			string SaltStr = Convert.ToBase64String(saltBytes);
			HashValArr[0] = SaltStr ;
			// For example, input "pw" plus a 24-character base64 salt gives a 26-character string
			// to hash.
			string PasswordSaltStr = inputStr+SaltStr; //Add salt to the hash function
			UnicodeEncoding UE = new UnicodeEncoding();
			byte[] hashBytes = UE.GetBytes(PasswordSaltStr);			
			SHA1CryptoServiceProvider SHA1 = new SHA1CryptoServiceProvider();
			byte[] HashValue = SHA1.ComputeHash(hashBytes);
			HashValArr[1] = Convert.ToBase64String(HashValue);
			return HashValArr;
		}

		public static string HashSalt(string inputStr, string SaltStr) 
		{
			string PasswordSaltStr = inputStr+SaltStr; //Add salt to the hash function
			UnicodeEncoding UE = new UnicodeEncoding();
			byte[] hashBytes = UE.GetBytes(PasswordSaltStr);			
			SHA1CryptoServiceProvider SHA1 = new SHA1CryptoServiceProvider();
			byte[] HashValue = SHA1.ComputeHash(hashBytes);
			return Convert.ToBase64String(HashValue);
		}

        public static string GetHash(string inputStr)
        {
            string PasswordSaltStr = inputStr;
            UnicodeEncoding UE = new UnicodeEncoding();
            byte[] hashBytes = UE.GetBytes(PasswordSaltStr);
            SHA1CryptoServiceProvider SHA1 = new SHA1CryptoServiceProvider();
            byte[] HashValue = SHA1.ComputeHash(hashBytes);
            return Convert.ToBase64String(HashValue);
        }

    }
}
