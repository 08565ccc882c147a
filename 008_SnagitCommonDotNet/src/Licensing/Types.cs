/*
 * Holds cached maintenance details per subscription. An IMaintenanceInfoCache implementation
 * writes the list with SerializeInfo and reads it back with DeserializeInfo.
 */
using System;
using System.Collections.Generic;

namespace SnagitCommonDotNet.Licensing
{
    /// <summary>What is known of a subscription's maintenance, kept between runs.</summary>
    public class MaintenanceCacheData
    {
        public string Identifier { get; set; }
        public DateTime ExpirationDate { get; set; }
        public string InfoUrl { get; set; }
        public bool IsAutoRenewing { get; set; }
    }

    public interface IMaintenanceInfoCache
    {
        List<MaintenanceCacheData> DeserializeInfo();
        void SerializeInfo(List<MaintenanceCacheData> data);
    }
}
