using System;

namespace TorroTro.CheckForUpdates
{
	/// <summary>
	/// Chooses an ICheckForUpdatesWrapper from the server URI.
	/// </summary>
	internal interface ICheckForUpdatesWrapperFactory
	{
		/// <summary>
		/// Creates a new ICheckForUpdatesWrapper instance.
		/// </summary>
		/// <param name="serverUri"></param>
		/// <returns></returns>
		ICheckForUpdatesWrapper Create(Uri serverUri);
    }
}
