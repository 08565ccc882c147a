// Stand-in for the Windows Search interop assembly (Microsoft.Search.Interop), which the
// package registry here does not serve: the COM declarations the library calls, in searchapi.h
// vtable order up to the last method used. On Windows they reach the real search service; under
// Mono, COM activation fails and the callers report indexing as unavailable.
using System.Runtime.InteropServices;

namespace Microsoft.Search.Interop
{
    public enum _CatalogStatus
    {
        CATALOG_STATUS_IDLE = 0,
        CATALOG_STATUS_PAUSED = 1,
        CATALOG_STATUS_RECOVERING = 2,
        CATALOG_STATUS_FULL_CRAWL = 3,
        CATALOG_STATUS_INCREMENTAL_CRAWL = 4,
        CATALOG_STATUS_PROCESSING_NOTIFICATIONS = 5,
        CATALOG_STATUS_SHUTTING_DOWN = 6
    }

    public enum _CatalogPausedReason
    {
        CATALOG_PAUSED_REASON_NONE = 0,
        CATALOG_PAUSED_REASON_HIGH_IO = 1,
        CATALOG_PAUSED_REASON_HIGH_CPU = 2,
        CATALOG_PAUSED_REASON_HIGH_NTF_RATE = 3,
        CATALOG_PAUSED_REASON_LOW_BATTERY = 4,
        CATALOG_PAUSED_REASON_LOW_MEMORY = 5,
        CATALOG_PAUSED_REASON_LOW_DISK = 6,
        CATALOG_PAUSED_REASON_DELAYED_RECOVERY = 7,
        CATALOG_PAUSED_REASON_USER_ACTIVE = 8,
        CATALOG_PAUSED_REASON_EXTERNAL = 9,
        CATALOG_PAUSED_REASON_UPGRADING = 10
    }

    [ComImport, Guid("AB310581-AC80-11D1-8DF3-00C04FB6EF69"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISearchManager
    {
        void GetIndexerVersionStr();
        void GetIndexerVersion();
        void GetParameter();
        void SetParameter();
        void get_ProxyName();
        void get_BypassList();
        void SetProxy();
        [return: MarshalAs(UnmanagedType.Interface)]
        ISearchCatalogManager GetCatalog([MarshalAs(UnmanagedType.LPWStr)] string pszCatalog);
    }

    [ComImport, Guid("AB310581-AC80-11D1-8DF3-00C04FB6EF69")]
    public interface CSearchManager : ISearchManager
    {
    }

    [ComImport, Guid("AB310581-AC80-11D1-8DF3-00C04FB6EF50"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISearchCatalogManager
    {
        void get_Name();
        void GetParameter();
        void SetParameter();
        void GetCatalogStatus(out _CatalogStatus pStatus, out _CatalogPausedReason pPausedReason);
        void Reset();
        void Reindex();
        void ReindexMatchingURLs();
        void ReindexSearchRoot();
        void put_ConnectTimeout();
        void get_ConnectTimeout();
        void put_DataTimeout();
        void get_DataTimeout();
        void NumberOfItems();
        void NumberOfItemsToIndex();
        void URLBeingIndexed();
        void GetURLIndexingState();
        void GetPersistentItemsChangedSink();
        void RegisterViewForNotification();
        void GetItemsChangedSink();
        void UnregisterViewForNotification();
        void SetExtensionClusion();
        void EnumerateExcludedExtensions();
        void GetQueryHelper();
        void put_DiacriticSensitivity();
        void get_DiacriticSensitivity();
        [return: MarshalAs(UnmanagedType.Interface)]
        ISearchCrawlScopeManager GetCrawlScopeManager();
    }

    [ComImport, Guid("AB310581-AC80-11D1-8DF3-00C04FB6EF55"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISearchCrawlScopeManager
    {
        void AddDefaultScopeRule();
        void AddRoot();
        void RemoveRoot();
        void EnumerateRoots();
        void AddHierarchicalScope();
        void AddUserScopeRule([MarshalAs(UnmanagedType.LPWStr)] string pszUrl, int fInclude, int fOverrideChildren, uint fFollowFlags);
        void RemoveScopeRule([MarshalAs(UnmanagedType.LPWStr)] string pszRule);
        void EnumerateScopeRules();
        void HasParentScopeRule();
        void HasChildScopeRule();
        int IncludedInCrawlScope([MarshalAs(UnmanagedType.LPWStr)] string pszURL);
        void IncludedInCrawlScopeEx();
        void RevertToDefaultScopes();
        void SaveAll();
    }
}
