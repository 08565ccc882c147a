/*
 * Plain data holder for the license details that ProfileViewModel reads to choose labels,
 * expiration text and the subscription message URL.
 */
using System;

namespace Identity.Product.UI.Impl
{
    public class SimpleLicenseInfo
    {
        public LicenseType LicenseType { get; set; }
        public bool IsBusinessLicense { get; set; }
        public bool HasMaintenance { get; set; }
        public DateTime ExpirationDate { get; set; }
        public string SubscriptionWebViewUrl { get; set; }
    }
}
