/*
 * Environment whose server URI is a local file, parsed once in the constructor. A null path
 * throws, and a malformed path fails inside the Uri constructor.
 */
using System;

namespace TorroTro.ServerEnvironmentInternals
{
    internal class Local : IServerEnvironment
    {
        private readonly Uri _localFile;

        internal Local(string filePath)
        {
            if (filePath == null)
            {
                throw new ArgumentNullException(nameof(filePath));
            }

            _localFile = new Uri(filePath);
        }

        Uri IServerEnvironment.GetServerUri()
        {
            return _localFile;
        }
    }
}
