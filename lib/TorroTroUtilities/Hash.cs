using System;
using System.IO;
using System.Security.Cryptography;

namespace TorroTroUtilities
{
    public static class Hash
    {
        /// <summary>
        /// The file's SHA-1 as uppercase hex without separators, the form the update service sends.
        /// </summary>
        public static string ComputeSHA1Hash(string path)
        {
            using (var hasher = new SHA1CryptoServiceProvider())
            using (var file = File.OpenRead(path))
            {
                return BitConverter.ToString(hasher.ComputeHash(file)).Replace("-", "");
            }
        }
    }
}
