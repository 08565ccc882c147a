/*
 * Runs a MEF composition over one directory through a filtered directory catalog and returns the
 * IFeature exports it finds. The catalog and container are disposed before the method returns, and
 * an empty list is returned when nothing was imported.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using ObsaDex.ExtensibilityFramework;
using ObsaDex.ExtensibilityFramework.Composition.Catalogs;

namespace SnagitCommonDotNet.Outputs.Resolver
{
    internal sealed class MefWrapper
    {
        /// <summary>
        /// Filled by ComposeParts through the ImportMany attribute; no code assigns it.
        /// </summary>
        [ImportMany(typeof(IFeature))]
        #pragma warning disable 0649 // Field is never assigned
        private IEnumerable<IFeature> _features;
        #pragma warning restore 0649

        public IEnumerable<IFeature> ResolveFeaturesInDirectory(string directory)
        {
            using (var catalog = new FilteredDirectoryCatalog(directory, new PluginFilter()))
            using (var container = new CompositionContainer(catalog))
            {
                // Each call composes a new container and catalog, and ThreadSafeFeatureProvider
                // creates a new wrapper for every directory.
                container.ComposeParts(this);

                return _features ?? new List<IFeature>();
            }
        }
    }
}
