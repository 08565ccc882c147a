using System;

namespace TorroTro
{
    public class ProductInfo
    {
        public string Product { get; }
        public Version CurrentVersion { get; }

        public IServerEnvironment ServerEnvironment { get; }

        /// <summary>
        /// Constructs ProductInfo object for the updater.
        /// </summary>
        /// <param name="product">
        /// Name of the product. Must not be null or whitespace.
        /// </param>
        /// <param name="currentVersion">
        /// Version of the product. Must not be null.
        /// </param>
        public ProductInfo(string product, Version currentVersion) : this(product, currentVersion, TorroTro.ServerEnvironment.Live())
        {
        }

        /// <summary>
        /// Constructs ProductInfo object for the updater.
        /// </summary>
        /// <param name="product">
        /// Name of the product. Must not be null or whitespace.
        /// </param>
        /// <param name="currentVersion">
        /// Version of the product. Must not be null.
        /// </param>
        /// <param name="serverEnvironment">
        /// The server environment. Must not be null.
        /// </param>
        public ProductInfo(string product, Version currentVersion, IServerEnvironment serverEnvironment)
        {
            // Whitespace-only names are rejected as well, so the later null coalescing on product
            // can never be reached.
            if (string.IsNullOrWhiteSpace(product))
            {
                throw new ArgumentException(nameof(product));
            }

            Product = product ?? throw new ArgumentNullException(nameof(product));
            CurrentVersion = currentVersion ?? throw new ArgumentNullException(nameof(currentVersion));
            // serverEnvironment is stored without a null check; a null value will only fail later,
            // when CheckForUpdatesAsync calls GetServerUri.
            ServerEnvironment = serverEnvironment;
        }
    }
}
