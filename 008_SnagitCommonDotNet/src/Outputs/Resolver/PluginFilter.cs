using SnagitCommonDotNet.Outputs.Utilities;
using System.Collections.Generic;
using ObsaDex.ExtensibilityFramework.Composition.Catalogs;

namespace SnagitCommonDotNet.Outputs.Resolver
{
    internal sealed class PluginFilter : ICatalogFilter
    {
        public IEnumerable<string> FilterFiles(IEnumerable<string> filePaths)
        {
            try
            {
                // There appears to be a bug in TForge MEF catalog framework that is adding
                // two plugin dlls. Let's only use the dll with the Plugin Metadata attribute
                // which is what appears to be causing the issue with duplicated plugins showing up.
                var reader = new PluginMetadataReader(filePaths);
                // Keeps the first dll that defines a type deriving from ObsaDexPlugin, so the
                // catalog loads each plugin once.
                var dll = reader.GetMainPluginDllPath();
                return new string[] { dll };
            }
            catch
            {
                // Any failure, including no plugin dll among the paths, returns no files, so
                // nothing is loaded.
                return new List<string>();
            }
        }
    }
}
