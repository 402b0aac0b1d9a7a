/*
 * Checks EncDec by encrypting and decrypting strings, byte arrays and files, with the right key, a
 * wrong key and a default key. Hash is checked for repeatable salted hashes and one fixed plain
 * hash. The file checks also confirm that both files are closed after a failed decryption.
 */
using System.IO;
using System.Text;
using CaltaFen.Security.Cryptography;
using Xunit;

namespace EnterpriseApps.Tests
{
    public class SecurityTests
    {
        [Fact]
        public void EncDecRoundTripsStringsBytesAndFiles()
        {
            string cipher = EncDec.Encrypt("sa-password", "key1");
            Assert.NotEqual("sa-password", cipher);
            Assert.Equal("sa-password", EncDec.Decrypt(cipher, "key1"));
            Assert.NotEqual("sa-password", SafeDecrypt(cipher, "key2"));
            // The one-argument Encrypt must use the same key that Decrypt is given here.
            Assert.Equal("x", EncDec.Decrypt(EncDec.Encrypt("x"), "DEFAULT_PASSWORD_PLACEHOLDER"));

            byte[] data = Encoding.ASCII.GetBytes("abc");
            Assert.Equal(data, EncDec.Decrypt(EncDec.Encrypt(data, "k"), "k"));
            // DecryptASCII takes the base64 text of encrypted bytes and returns the plain text as
            // ASCII.
            Assert.Equal("abc", EncDec.DecryptASCII(System.Convert.ToBase64String(EncDec.Encrypt(data, "k")), "k"));

            string dir = ProgramRunner.NewFolder();
            string plain = Path.Combine(dir, "plain.txt"), enc = Path.Combine(dir, "enc.bin"), back = Path.Combine(dir, "back.txt");
            File.WriteAllText(plain, new string('z', 10000));
            File.WriteAllText(enc, new string('y', 30000));   // longer outputs from an earlier run are replaced
            File.WriteAllText(back, new string('y', 30000));
            // The arguments are the input path, the output path and the password.
            EncDec.Encrypt(plain, enc, "file-key");
            Assert.NotEqual(File.ReadAllBytes(plain), File.ReadAllBytes(enc));
            EncDec.Decrypt(enc, back, "file-key");
            Assert.Equal(File.ReadAllText(plain), File.ReadAllText(back));

            // a wrong password fails on the padding; both files are released all the same
            Assert.ThrowsAny<System.Security.Cryptography.CryptographicException>(() => EncDec.Decrypt(enc, back, "other-key"));
            Assert.True(ProgramRunner.IsReleased(enc));
            Assert.True(ProgramRunner.IsReleased(back));
        }

        /// <summary>
        /// A wrong key either throws on padding or yields other text. Mapping the exception to null
        /// lets one NotEqual cover both outcomes.
        /// </summary>
        private static string SafeDecrypt(string cipher, string password)
        {
            try { return EncDec.Decrypt(cipher, password); }
            catch (System.Security.Cryptography.CryptographicException) { return null; }
        }

        [Fact]
        public void HashSaltsAndRepeats()
        {
            // Element 0 is the salt and element 1 the hash. Passing the salt back must reproduce
            // the hash, a change of letter case must change it, and each call without a salt must
            // draw a new salt.
            string[] salted = Hash.HashSalt("secret");
            Assert.Equal(salted[1], Hash.HashSalt("secret", salted[0]));
            Assert.NotEqual(salted[1], Hash.HashSalt("Secret", salted[0]));
            Assert.NotEqual(salted[0], Hash.HashSalt("secret")[0]);
            // SHA1 of "a" in UTF-16LE
            Assert.Equal("CgS5cbA9pgfObEVRhAN7Zgyon3g=", Hash.GetHash("a"));
        }
    }
}
