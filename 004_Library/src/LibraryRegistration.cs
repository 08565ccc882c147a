using Library.LibraryLocation;
using Library.LibraryRestore;
using Library.Moving;
using Library.UI.LibraryLocation;
using Library.WindowsSearch;
using Library.WindowsSearch.Interfaces;
using ObsaDex.DependencyInjection;
using SnagitCommonDotNet.Utilities;
using Unity.Lifetime;

namespace Library
{
    /// <summary>
    /// Registers the library's classes in the application's container. The host calls it after
    /// SnagitCommonDotNet's registration and its own services (parent window, message boxes,
    /// redirects, analytics, open documents).
    /// </summary>
    public static class LibraryRegistration
    {
        public static void Register(IDependencyContainer container)
        {
            // One store, index connection and status watcher serve the whole application.
            container.RegisterType<IDatabase, WindowsSearchDatabase>(new ContainerControlledLifetimeManager());
            container.RegisterType<ILibraryStore, LibraryStore>(new ContainerControlledLifetimeManager());
            container.RegisterType<ILibraryStoreStatusWatcher, WindowsSearchStatusWatcher>(new ContainerControlledLifetimeManager());
            container.RegisterType<ILibraryStoreCrawlScopeManager, WindowsSearchCrawlScopeManager>();
            container.RegisterType<ILibraryQuery, LibraryQuery>();
            container.RegisterType<IMediaTypeQuery, MediaTypeQuery>();
            container.RegisterType<ITagsQuery, TagsQuery>();
            container.RegisterType<ITagIconCache, TagIconCache>(new ContainerControlledLifetimeManager());
            container.RegisterType<ICloudLibraryDetector, CloudLibraryDetector>();
            container.RegisterType<ICloudIconProvider, CloudIconProvider>();
            container.RegisterType<ILibraryLocationFactory, LibraryLocationFactory>();
            container.RegisterType<ILibraryLocationUI, LibraryLocationUI>();
            container.RegisterType<ILibraryLocation, LibraryLocationHandler>();
            container.RegisterType<ILibraryRestore, LibraryRestoreHandler>();
            container.RegisterType<IFileOperationWrapperFactory, FileOperationWrapperFactory>();
            container.RegisterType<ILibraryMover, LibraryMover>();
        }
    }
}
