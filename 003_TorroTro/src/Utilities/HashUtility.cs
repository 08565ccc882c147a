using System;
using System.IO;

namespace TorroTro.Utilities
{
	/// <summary>
	/// Provides methods for handling file hashcodes.
	/// </summary>
	internal sealed class HashUtility : IHashUtility
	{
		private readonly IFile _file;
		private readonly IHashAlgorithmFactory _hashAlgorithmFactory;
		
		/// <summary>
		/// Both dependencies are required; null throws at construction.
		/// </summary>
		public HashUtility(IFile file, IHashAlgorithmFactory hashAlgorithmFactory)
		{
			_file = file ?? throw new ArgumentNullException("file");
			_hashAlgorithmFactory = hashAlgorithmFactory ?? throw new ArgumentNullException("hashAlgorithmFactory");
		}

		/// <summary>
		/// Compute the Hash of the argument file name, using the specified algorithm
		/// </summary>
		/// <param name="fileName"></param>
		/// <returns>The hash as a string</returns>
		public string ComputeHash(string fileName)
		{
			// The algorithm comes from the factory, so the hash length follows whatever it
			// returns.
			using (var hasher = _hashAlgorithmFactory.CreateHashAlgorithm())
			{
				if (fileName == null) throw new ArgumentNullException("fileName");
				using (Stream fileStream = _file.OpenRead(fileName))
				{
                    // String of hex values formatted like AB-CD-EF-12
					return BitConverter.ToString(hasher.ComputeHash(fileStream)).Replace("-", "");
				}
			}
		}

		/// <summary>
		/// Compare the argument file's Hash against the provided expected value.
		/// </summary>
		/// <param name="fileName"></param>
		/// <param name="expectedHash"></param>
		/// <exception cref="InvalidHashException">Thrown when file fails to verify</exception>
		public void AssertFileHasExpectedHash(string fileName, string expectedHash)
		{
			string actualHash = ComputeHash(fileName);
			// The case-insensitive compare accepts a lowercase expected hash. A null expected hash
			// never matches.
			if (string.Compare(expectedHash, actualHash, StringComparison.OrdinalIgnoreCase) != 0)
			{
				throw new InvalidHashException("The file at the path " + fileName + " did not have the expected Hash. Hash was "
					+ actualHash + ", but expected " + expectedHash + ".");
			}
		}
	}
}
