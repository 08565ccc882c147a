using System.Security.Cryptography;

namespace SnagitCommonDotNet.Utilities
{
    /// <summary>
    /// An interface for a cryptography engine.
    /// </summary>
    public interface ICryptographyEngine
    {
        /// <summary>
        /// Encrypts the plaintext
        /// </summary>
        /// <param name="plainText">the string to encrypt</param>
        /// <returns>the encrypted string</returns>
        string Encrypt(string plainText);

        /// <summary>
        /// Decrypts the encrypted text.
        /// </summary>
        /// <param name="encryptedText">the string to decrypt</param>
        /// <returns>the plain text string</returns>
        string Decrypt(string encryptedText);
    }
}
