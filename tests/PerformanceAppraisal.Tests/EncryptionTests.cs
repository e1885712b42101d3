using System;
using PerformanceAppraisal;
using Xunit;

namespace PerformanceAppraisal.Tests
{
    public class EncryptionTests
    {
        // login.xaml.cs decrypts the stored password with Encryption.pass and compares it with what was typed
        [Fact]
        public void PasswordDecryptsOnlyWithItsPassphrase()
        {
            string stored = Encryption.Encrypt("s3cret", Encryption.pass);
            Assert.Equal("s3cret", Encryption.Decrypt(stored, Encryption.pass));
            // A wrong passphrase may throw or yield other text; both count as failure.
            Assert.False(Decrypts(() => Encryption.Decrypt(stored, "another passphrase"), "s3cret"));
        }

        // the forms save answers, scores and comments with DataEncrypt.pass and read them back with it
        [Fact]
        public void FormDataDecryptsOnlyWithItsPassphrase()
        {
            // The apostrophe checks that quote characters survive the round trip.
            string stored = DataEncrypt.Encrypt("don't", DataEncrypt.pass);
            Assert.Equal("don't", DataEncrypt.Decrypt(stored, DataEncrypt.pass));
            Assert.False(Decrypts(() => DataEncrypt.Decrypt(stored, "another passphrase"), "don't"));
        }

        /// <summary>
        /// True only when decryption returns exactly the plaintext; any exception means false.
        /// </summary>
        static bool Decrypts(Func<string> decrypt, string plain)
        {
            try { return decrypt() == plain; }
            catch (Exception) { return false; }
        }
    }
}
