using System.Security.Cryptography;

namespace TorroTro.Utilities
{
	internal interface IHashAlgorithmFactory
	{
		HashAlgorithm CreateHashAlgorithm();
	}
}
