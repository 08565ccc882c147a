/*
 * Checks and changes which folders the Windows Search system index crawls, through the search COM
 * interop. Each public call first fetches a fresh crawl scope manager from the SystemIndex
 * catalog, and only while the search service is running. Any failure makes the call return false
 * rather than throw. Adding and removing work folder by folder, skip folders already in the wanted
 * state and call SaveAll at most once after the loop.
 */
using System;
using System.Runtime.InteropServices;

namespace Library.WindowsSearch
{
    internal class WindowsSearchCrawlScopeManager : ILibraryStoreCrawlScopeManager
    {
        /// <summary>
        /// Only FF_INDEXCOMPLEXURLS is used, as the follow flags of each new user scope rule.
        /// </summary>
        private enum _FOLLOW_FLAGS : Int32
        {
            FF_INDEXCOMPLEXURLS = 0x00000001,

            FF_SUPPRESSINDEXING = 0x00000002
        }

        /// <summary>
        /// Replaced on each successful RefreshCrawlScopeManager call; callers use it only after
        /// that call returns true.
        /// </summary>
        private Microsoft.Search.Interop.ISearchCrawlScopeManager _crawlScopeManager;

        private bool RefreshCrawlScopeManager()
        {
            if (WindowsSearchService.IsRunning())
            {
                // The search manager is created from its COM class id and cast to the interop
                // type. GetCatalog and GetCrawlScopeManager can throw, and the catch turns that
                // into false.
                var searchManager = (Microsoft.Search.Interop.CSearchManager)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("7D096C5F-AC08-4F1F-BEB7-5C22C517CE39")));
                try
                {
                    var catalog = searchManager.GetCatalog("SystemIndex");
                    _crawlScopeManager = catalog.GetCrawlScopeManager();
                    return _crawlScopeManager != null;
                }
                catch (Exception)
                {
                }
            }
            return false;
        }

        public bool IsFolderInIndex(string folder)
        {
            try
            {
                if (RefreshCrawlScopeManager())
                {
                    // IncludedInCrawlScope returns nonzero for a crawled folder, so zero means the
                    // folder is not in the index.
                    return _crawlScopeManager.IncludedInCrawlScope(folder) != 0;
                }
            }
            catch (System.Exception)
            {
            }
            return false;
        }

        public bool AddFoldersToIndex(params string[] folders)
        {
            try
            {

                if (RefreshCrawlScopeManager())
                {
                    var changed = false;
                    foreach (var folder in folders)
                    {
                        // A failure for one folder is caught inside the loop, so the remaining
                        // folders are still tried.
                        try
                        {
                            if (_crawlScopeManager.IncludedInCrawlScope(folder) == 0)
                            {
                                _crawlScopeManager.AddUserScopeRule(folder, 1, 1, (uint)_FOLLOW_FLAGS.FF_INDEXCOMPLEXURLS);
                                changed = true;
                            }
                        }
                        catch (Exception)
                        {

                        }
                    }

                    if (changed)
                    {
                        _crawlScopeManager.SaveAll();
                    }
                    // true means the manager was reached, even when no folder needed adding or
                    // every addition failed.
                    return true;
                }
            }

            catch (Exception)
            {
            }
            return false;
        }

        public bool RemoveFoldersFromIndex(params string[] folders)
        {
            try
            {


                if (RefreshCrawlScopeManager())
                {
                    var changed = false;
                    foreach (var folder in folders)
                    {
                        try
                        {
                            if (_crawlScopeManager.IncludedInCrawlScope(folder) != 0)
                            {
                                _crawlScopeManager.RemoveScopeRule(folder);
                            }
                            // changed is set for each folder handled without an exception,
                            // including one that was not in scope. SaveAll therefore runs, and the
                            // method returns true, whenever at least one folder got through.
                            changed = true;
                        }
                        catch (Exception)
                        {
                        }
                    }

                    if (changed)
                    {
                        _crawlScopeManager.SaveAll();
                        return true;
                    }
                }
            }
            catch (Exception)
            {
            }
            return false;
        }
    }

}
