/*
 * Creates a new SHA-1 HashAlgorithm on each call; callers own and dispose each instance.
 */
using System.Security.Cryptography;

namespace TorroTro.Utilities
{
	internal class SHA1HashAlgorithmFactory : IHashAlgorithmFactory
	{
        // ReSharper disable PossibleNullReferenceException
        public HashAlgorithm CreateHashAlgorithm()
		{
			return new SHA1CryptoServiceProvider();
		}
		// ReSharper restore PossibleNullReferenceException
	}
}
