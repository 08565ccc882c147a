using System;

namespace TorroTro
{
    /// <summary>
    /// An interface for retrieving the server environment for Check For Updates.
    /// </summary>
    public interface IServerEnvironment
    {
	    /// <summary>
		/// Retrieves the server URI for Check For Updates.
	    /// </summary>
	    /// <returns></returns>
        internal Uri GetServerUri();
    }
}
