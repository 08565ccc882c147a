namespace TorroTro.Utilities
{
	internal interface IHashUtility
	{
		string ComputeHash(string fileName);

		/// <summary>
		/// Throws InvalidHashException when the file's hash differs from the expected one.
		/// </summary>
		void AssertFileHasExpectedHash(string fileName, string expectedHash);
	}
}
