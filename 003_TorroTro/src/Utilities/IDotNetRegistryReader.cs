using System;
using System.Collections.Generic;

namespace TorroTro.Utilities
{
	internal interface IDotNetRegistryReader
	{
		string GetHighestDotNetVersion();
		IEnumerable<Version> GetInstalledDotNetVersions();
	}
}
