using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Library.Crawl;
using Library.WindowsSearch.Interfaces;
using Microsoft.Search.Interop;
using SnagitCommonDotNet.Utilities.Wrappers;
using ObsaDex.DependencyInjection;
using Application = System.Windows.Application;
using Task = System.Threading.Tasks.Task;

namespace Library.WindowsSearch
{
    /// <summary>
    /// This class watches MS Search and the crawl scope to determine if we are going to work for the view model.
    /// In the event any of these fail the libraryStore should be placed in a Disabled/Failed/Alert mode by this class.
    /// </summary>
    internal class WindowsSearchStatusWatcher : ILibraryStoreStatusWatcher, IDisposable
    {
        /// <summary>
        /// Interface to MS windows search.
        /// </summary>
        private ISearchCatalogManager _searchCatalogManager;

        /// <summary>
        /// Timer that causes the periodic check of status
        /// </summary>
        private System.Windows.Threading.DispatcherTimer _timer;

        /// <summary>
        /// This is captured from the UI thread but not used by the code shown here.
        /// </summary>
        private Dispatcher _uiThreadDispatcher;
        private Thread _backgroundThread;
        private PowerStatus _powerStatus;

        /// <summary>
        /// Normal polling period; Refresh shortens the next tick to 100 ms and the tick then
        /// restores this value.
        /// </summary>
        private const int WindowsSearchStatusCheckPeriodInSeconds = 20;

        //We want to do our first check shortly after install so we set our initial period to a small number
        private bool _quickRefresh = true;

        private readonly ILibraryStore _libraryStore;

        /// <summary>
        /// Currently these are the three options we can offer out of caption, extending could get all types in SnagX
        /// </summary>
        private List<FileType> _fileTypesToCheck = FileType.All.ToList();

        private readonly IDirectory _directory;

        /// <summary>
        /// This class watches MS Search and the crawl scope
        /// </summary>
        /// <param name="libraryStore">The store that will be updated as ms search changy</param>
        /// <param name="directory"></param>
        public WindowsSearchStatusWatcher(ILibraryStore libraryStore, IDirectory directory = null)
        {
            _libraryStore = libraryStore;
            _powerStatus = new PowerStatus();
            _directory = directory ?? Dependency.DependencyContainer.Resolve<IDirectory>();
        }

        /// <summary>
        /// Called to start the watcher, it will peridocially check to see if search is valid and 
        /// update the search status of the store.
        /// </summary>
        public void Start()
        {
            StartBackgroundThread();
        }

        /// <summary>
        /// ResetShortTimer to do another quick check of the search status.
        /// </summary>
        public void Refresh()
        {
            //Set to quick check
            _quickRefresh = true;

            //Change the timer period to shortest time and test the timer has been created
            if (_timer != null)
            {
                // The timer belongs to the background dispatcher, and this interval is set from
                // whatever thread calls Refresh.
                _timer.Interval = TimeSpan.FromMilliseconds(100);
            }
        }

        /// <summary>
        /// Starts a thread in which our dispatched timer runs.  This allows us to run a timer in the background which doesn't
        /// use the ui thrad as we must have a UI thread for dispatchTimer.
        /// </summary>
        private void StartBackgroundThread()
        {
            try
            {
                //We need the uiThreadDispatcher for the main UI thread, this gets marshalled
                //for the actual timer loop on the background thread
                _uiThreadDispatcher = Application.Current.Dispatcher;

                // A DispatcherTimer ticks on the dispatcher of the thread that created it, so
                // creating it here keeps the status checks off the UI thread.
                _backgroundThread = new Thread(() =>
                {
                    //Timer set on the background thread.  
                    _timer = new System.Windows.Threading.DispatcherTimer();
                    //When it ticks, we run test
                    _timer.Tick += _timer_Tick;
                    //Set period of test.
                    _timer.Interval = _quickRefresh ? TimeSpan.FromMilliseconds(100) : TimeSpan.FromSeconds(WindowsSearchStatusCheckPeriodInSeconds);
                    //Start the timer 
                    _timer.Start();
                    //And start background timer pump
                    System.Windows.Threading.Dispatcher.Run();
                });

                // STA is set for the COM search interfaces and for the WPF dispatcher running on
                // this thread.
                _backgroundThread.SetApartmentState(ApartmentState.STA);
                // As a background thread it does not keep the process alive if Dispose is never
                // called.
                _backgroundThread.IsBackground = true;
                _backgroundThread.Start();
            }
            catch (Exception)
            {
                //This is unlikely to fail.  Don't know if the dispatcher is started perhaps
            }
        }

        /// <summary>
        /// Called to shutdown the thread.
        /// </summary>
        private void StopBackgroundThread()
        {
            //Clean up timer that test windows search
            _timer?.Stop();

            if (_backgroundThread != null)
            {
                // Dispatcher.FromThread returns null if the thread has not started its dispatcher
                // yet, and in that case no shutdown is queued.
                Dispatcher dispatcher = Dispatcher.FromThread(_backgroundThread);
                dispatcher?.BeginInvokeShutdown(DispatcherPriority.Normal);
            }
        }

        /// <summary>
        /// Test that the searchManager exists, if it doesn't attempt to recreate it in a very gentle way.
        /// Failure sets searchManager null so we can test again later.
        /// Failure here puts the library in an ALERT like state.
        /// </summary>
        /// <returns>true if exists</returns>
        private bool EnsureSearchManagerExists()
        {
            if (WindowsSearchService.IsRunning())
            {
                if (_searchCatalogManager is null)
                {
                    // The catalog is created only while the service is running, and a failed
                    // GetCatalog leaves the field null so the next tick tries again.
                    var searchManager = (CSearchManager)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("7D096C5F-AC08-4F1F-BEB7-5C22C517CE39")));

                    try
                    {
                        _searchCatalogManager = searchManager.GetCatalog("SYSTEMINDEX");
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }
                else
                {
                    return true;
                }
            }
            else
            {
                // A stopped service drops the cached catalog, so it is created fresh once the
                // service returns.
                InvalidateSearchManager();
                return false;
            }
            return _searchCatalogManager != null;
        }

        /// <summary>
        /// Invalidated the search manager so it can be recreated.
        /// </summary>
        private void InvalidateSearchManager()
        {
            _searchCatalogManager = null;
        }



        /// <summary>
        /// Runs on the background thread; every path either sets a status or leaves it alone when
        /// status watching is disabled.
        /// </summary>
        private void _timer_Tick(object sender, EventArgs e)
        {
            //Restore the regular interval if we just ran the faster test.
            try
            {
                if (_quickRefresh)
                {
                    _quickRefresh = false;
                    _timer.Interval = TimeSpan.FromSeconds(WindowsSearchStatusCheckPeriodInSeconds);
                }

                //If we haven't made the library then we default to good to go.  This happens when the user has accept
                //onboarding and we are waiting for library management to create the library..
                if (!_libraryStore.IsInitialized)
                {
                    // An uninitialized store is always reported as fully enabled, without asking
                    // the search service.
                    _libraryStore.ChangeStatus(LibraryStoreStatus.EnabledFullFunctionality, LibraryStoreStatusDetail.EnabledFullFeatures);
                    return;
                }

                //Try to get the search catalog manager
                if (EnsureSearchManagerExists())
                {
                    //Test that our crawl-scope manager (xml) is valid and includes our directory
                    //We want to reuse the --Scope-- which is currently lacking an interface, when the --Scope-- has an interface
                    //we can migrate to this so we can test this.
                    var crawlScopeManager = new WindowsSearchCrawlScopeManager();
                    var isFolderInIndex = crawlScopeManager.IsFolderInIndex(_libraryStore.LibraryDirectory);
                    var isNetworkPath = SnagitCommonDotNet.Utilities.Directory.PathIsNetworkPath(_libraryStore.LibraryDirectory);

                    // These COM calls can throw when the service goes away, and the catch below
                    // then invalidates the catalog.
                    _searchCatalogManager.GetCatalogStatus(out var currentCatalogStatus, out var currentCatalogPausedReason);

                    CatalogStatusToStoreStatus(currentCatalogStatus, currentCatalogPausedReason, isFolderInIndex, isNetworkPath, _powerStatus.BatterySaverModeEnabled,
                            out var newStatus, out var newStatusDetail);

                    // Even a clean catalog status is downgraded when real files of a type exist
                    // but the index returns no records for them.
                    OverrideStoreStatusCatchAll(ref newStatus, ref newStatusDetail);

                    //We change the status out to our libraryStore if and only if we are enabled, if we aren't enabled, current status should equal the new status
                    if (_libraryStore.EnableStatusWatching)
                    {
                        _libraryStore.ChangeStatus(newStatus, newStatusDetail);
                        // Status is only pushed when watching is enabled, and the list of types to
                        // check is only reset then as well.
                        ResetStoreStatusCatchAll(newStatus, newStatusDetail);
                    }
                    return;
                }
            }
            catch (Exception)
            {
                //Couldn't communicate with the service.  We will just try again later
                InvalidateSearchManager();
            }

            //If the user has chosen the 'off' or 'hidden' option then EnableStatusWatching will be false.  Don't change status when the user has disabled it.
            if (_libraryStore.EnableStatusWatching)
            {
                // Reached when the catalog cannot be obtained or any step throws; the service is
                // then reported as disabled.
                _libraryStore.ChangeStatus(LibraryStoreStatus.IndexingUnavailable, LibraryStoreStatusDetail.DisabledService);
                ResetStoreStatusCatchAll(LibraryStoreStatus.IndexingUnavailable, LibraryStoreStatusDetail.DisabledService);
            }
        }
        
        internal void OverrideStoreStatusCatchAll(ref LibraryStoreStatus newStatus, ref LibraryStoreStatusDetail newStatusDetail)
        {
            var shouldCheckFileTypes = (newStatus == LibraryStoreStatus.EnabledFullFunctionality) &&
                                     (newStatusDetail == LibraryStoreStatusDetail.EnabledFullFeatures) &&
                                     _fileTypesToCheck.Any();
            if (shouldCheckFileTypes)
            {
                // A default token is never cancelled, so WaitAll blocks until every query
                // finishes.
                var cancellationToken = new CancellationToken();

                var libraryQuery = _libraryStore.CreateLibraryQuery();
                // Only types that have at least one file on disk are checked, so an empty folder
                // never downgrades the status.
                var checkTypesWithCount = _fileTypesToCheck
                    .Where(type => _directory.Enumerate(_libraryStore.LibraryDirectory, "*" + type.Extension).Any())
                    .Select(type => new Tuple<FileType, Task<bool>>(type, libraryQuery.GetLibraryHasRecordsAsync("", new MediaTypeSearchCriteria(type), cancellationToken, true)))
                    .ToArray();
                var tasks = checkTypesWithCount.Select(t => t.Item2).ToArray();
                Task.WaitAll(tasks, cancellationToken);
                // A faulted query task makes Result throw here, and the tick's catch then reports
                // the service as disabled.
                var failed = checkTypesWithCount.Any(item => !item.Item2.Result);
                if (failed)
                {
                    newStatusDetail = LibraryStoreStatusDetail.IndeterminateOther;
                    newStatus = LibraryStoreStatus.Indeterminate;
                }

                // Types confirmed in the index are dropped and not queried again until a non-full
                // status resets the list.
                foreach ((var type, _) in checkTypesWithCount.Where(item => item.Item2.Result))
                {
                    _fileTypesToCheck.Remove(type);
                }
            }
        }

        private void ResetStoreStatusCatchAll(LibraryStoreStatus status, LibraryStoreStatusDetail statusDetail)
        {
            if ((status != LibraryStoreStatus.EnabledFullFunctionality) || (statusDetail != LibraryStoreStatusDetail.EnabledFullFeatures))
            {
                _fileTypesToCheck = FileType.All.ToList();
            }
        }

        /// <summary>
        /// Converts CatalogStatus to something we care about for the view model.
        /// </summary>
        /// <param name="newCatalogStatus"></param>
        /// <param name="newCatalogPausedReason"></param>
        /// <param name="directoryIndexed"></param>
        /// <param name="directoryNetwork"></param>
        /// <param name="newStatus"></param>
        /// <param name="newStatusDetail"></param>
        private void CatalogStatusToStoreStatus(_CatalogStatus newCatalogStatus, _CatalogPausedReason newCatalogPausedReason,
            bool directoryIndexed, bool directoryNetwork, bool batterySaver, out LibraryStoreStatus newStatus, out LibraryStoreStatusDetail newStatusDetail)
        {
            // The default is full functionality; catalog states without a case here, such as idle,
            // keep it.
            newStatus = LibraryStoreStatus.EnabledFullFunctionality;
            newStatusDetail = LibraryStoreStatusDetail.EnabledFullFeatures;

            //Special directory cases. Network shouldn't be an Alert, but everything else now is.
            if (directoryNetwork)
            {
                newStatus = LibraryStoreStatus.IndexingUnavailable;
                newStatusDetail = LibraryStoreStatusDetail.EnabledNetwork;
            }
            else if (!directoryIndexed)
            {
                newStatus = LibraryStoreStatus.IndexingUnavailable;
                newStatusDetail = LibraryStoreStatusDetail.DisabledFolderNotIndexed;
            }
            else
            {
                switch (newCatalogStatus)
                {
                    case _CatalogStatus.CATALOG_STATUS_SHUTTING_DOWN:
                        newStatus = LibraryStoreStatus.IndexingUnavailable;
                        newStatusDetail = LibraryStoreStatusDetail.DisabledService;
                        break;
                    case _CatalogStatus.CATALOG_STATUS_PAUSED:
                        // A paused reason without a case here leaves the full-functionality
                        // default in place.
                        switch (newCatalogPausedReason)
                        {
                            case _CatalogPausedReason.CATALOG_PAUSED_REASON_EXTERNAL:
                                newStatus = LibraryStoreStatus.Indeterminate;
                                // An external pause is attributed to the battery only when the
                                // battery saver is on.
                                if (batterySaver)
                                {
                                    newStatusDetail = LibraryStoreStatusDetail.IndeterminatePausedBattery;
                                }
                                else
                                {
                                    newStatusDetail = LibraryStoreStatusDetail.IndeterminatePausedOther;
                                }
                                break;
                            case _CatalogPausedReason.CATALOG_PAUSED_REASON_LOW_BATTERY:
                                newStatus = LibraryStoreStatus.Indeterminate;
                                newStatusDetail = LibraryStoreStatusDetail.IndeterminatePausedBattery;
                                break;
                            case _CatalogPausedReason.CATALOG_PAUSED_REASON_HIGH_CPU:
                            case _CatalogPausedReason.CATALOG_PAUSED_REASON_HIGH_IO:
                            case _CatalogPausedReason.CATALOG_PAUSED_REASON_HIGH_NTF_RATE:
                                newStatus = LibraryStoreStatus.Indeterminate;
                                newStatusDetail = LibraryStoreStatusDetail.IndeterminatePausedOther;
                                break;
                        }
                        break;
                    case _CatalogStatus.CATALOG_STATUS_FULL_CRAWL:
                        newStatus = LibraryStoreStatus.Indeterminate;
                        newStatusDetail = LibraryStoreStatusDetail.IndeterminateFullReindexing;
                        break;
                }
            }

        }

        #region Dispose

        public void Dispose()
        {
            // Dispose of unmanaged resources.
            Dispose(true);
            // Suppress finalization
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            //Double Dispose safe, called from Dispose.
            if (disposing)
            {
                //Need to stop the background thread on dispose
                StopBackgroundThread();
            }
        }
        #endregion Dispose
    }
}
