using System.IO;

namespace TorroTro.Utilities
{
	internal interface IFile
	{
		Stream OpenRead(string fileName);
		string ReadAllText(string fileName);
		bool Exists(string path);
	}
}
