using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.IO;
using System.Linq;
using ObsaDex.ExtensibilityFramework.Composition;

namespace ObsaDex.ExtensibilityFramework
{
    /// <summary>Something a feature adds to the host, e.g. an output.</summary>
    public interface IFeatureModule
    {
    }

    /// <summary>
    /// A plug-in's feature, exported to MEF as IFeature; the host initializes it with its
    /// contexts and then asks for its modules.
    /// </summary>
    public interface IFeature
    {
        bool IsEnabled { get; }
        void Initialize(IAppContextProvider appContextProvider);
        IEnumerable<IFeatureModule> GetModules();
    }
}

namespace ObsaDex.ExtensibilityFramework.Composition
{
    /// <summary>The host's services a feature may use, by type.</summary>
    public interface IAppContextProvider
    {
        T GetContext<T>() where T : class;
    }

    public class AppContextProvider : IAppContextProvider
    {
        private readonly Dictionary<Type, object> _contexts = new Dictionary<Type, object>();

        public void Add<T>(T context) => _contexts[typeof(T)] = context;

        public T GetContext<T>() where T : class => _contexts.TryGetValue(typeof(T), out var context) ? (T)context : null;
    }
}

namespace ObsaDex.ExtensibilityFramework.Composition.Catalogs
{
    /// <summary>Picks, from a folder's files, those to load parts from.</summary>
    public interface ICatalogFilter
    {
        IEnumerable<string> FilterFiles(IEnumerable<string> filePaths);
    }

    /// <summary>
    /// The MEF parts of the assemblies in a folder that the filter lets through.
    /// </summary>
    public class FilteredDirectoryCatalog : ComposablePartCatalog
    {
        private readonly AggregateCatalog _catalog = new AggregateCatalog();

        public FilteredDirectoryCatalog(string directory, ICatalogFilter filter)
        {
            foreach (var file in filter.FilterFiles(Directory.GetFiles(directory)))
            {
                _catalog.Catalogs.Add(new AssemblyCatalog(file));
            }
        }

        public override IQueryable<ComposablePartDefinition> Parts => _catalog.Parts;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _catalog.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
