/*
 * Reads and writes a list of maintenance cache entries under one fixed JSON file name through an
 * injected settings serializer, and swallows any exception in either direction.
 */
using System.Collections.Generic;
using SnagitCommonDotNet.Utilities;

namespace SnagitCommonDotNet.Licensing
{
    public class SubscriptionInfoCache : IMaintenanceInfoCache
    {
        private const string MaintenanceInfoCacheFileName = "MaintenanceInfoCache.json";

        private readonly ISettingsSerializer<List<MaintenanceCacheData>> _maintenanceSerializer;

        public SubscriptionInfoCache(ISettingsSerializer<List<MaintenanceCacheData>> maintenanceSerializer)
        {
            _maintenanceSerializer = maintenanceSerializer;
        }

        public List<MaintenanceCacheData> DeserializeInfo()
        {
            try
            {
                return _maintenanceSerializer.DeserializeWithoutMigrating(MaintenanceInfoCacheFileName);
            }
            catch { }

            // Reached only when deserialization throws, so callers get null instead of an
            // exception and must treat null as no cached data.
            return null;
        }

        public void SerializeInfo(List<MaintenanceCacheData> data)
        {
            try
            {
                // A failed write is dropped without notice, so callers cannot tell whether the
                // cache was saved.
                _maintenanceSerializer.Serialize(MaintenanceInfoCacheFileName, data);
            }
            catch { }
        }
    }
}
