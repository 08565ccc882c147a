using System.Security.Cryptography;

namespace TorroTro.Utilities
{
	/// <summary>
	/// A factory for creating a hashing algorithm 
	/// </summary>
	internal class SHA256HashAlgorithmFactory : IHashAlgorithmFactory
	{
		/// <summary>
		/// Creates a SHA256CryptoServiceProvider
		/// </summary>
		/// <returns></returns>
		public HashAlgorithm CreateHashAlgorithm()
		{
			return new SHA256CryptoServiceProvider();
		}
	}
}
