using System;

namespace Identity.Product.Services.Impl.ServerUri
{
    /// <summary>
    /// The profile service's address: the OBSADEX_MYACCOUNT_URI environment variable when set
    /// (a run points it at a service of its own), else the product's service.
    /// </summary>
    public sealed class MyAccount
    {
        public const string SettingName = "OBSADEX_MYACCOUNT_URI";
        private const string ProductServiceUri = "https://myaccount.vendor.example/";

        public static MyAccount Instance { get; } = new MyAccount();

        private MyAccount()
        {
        }

        public Uri GetServerUriFromSettings() => new Uri(Environment.GetEnvironmentVariable(SettingName) ?? ProductServiceUri);
    }
}
