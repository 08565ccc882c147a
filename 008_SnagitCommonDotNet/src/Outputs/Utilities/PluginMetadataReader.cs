/*
 * Reads a plugin's DLLs as metadata with Mono.Cecil to find its plugin ID, its architecture
 * version and the DLL that holds the plugin class. The DLL list is fixed at construction, either
 * from the top level of a directory or from given paths, and each lookup scans it in order and
 * takes the first match. Every lookup throws InvalidPluginException when nothing matches.
 * VerifyPluginPackage throws IncompatiblePluginException when Snagit cannot use the architecture
 * version.
 */
using SnagitCommonDotNet.Outputs.Installer;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Mono.Cecil;
using static ObsaDex.DependencyInjection.Dependency;
using ObsaDex.ExtensibilityFramework;
using ObsaDex.ExtensibilityFramework.Plugins;

namespace SnagitCommonDotNet.Outputs.Utilities
{
    internal class PluginMetadataReader : IPluginMetadataReader
    {
        private readonly string[] _dlls;

        public PluginMetadataReader(string outputDirectory)
        {
            _dlls = Directory.GetFiles(outputDirectory, "*.dll", SearchOption.TopDirectoryOnly);
        }

        public PluginMetadataReader(IEnumerable<string> filePaths)
        {
            // EndsWith here is case-sensitive, so a path ending in .DLL is dropped.
            _dlls = filePaths.Where(filePath => filePath.EndsWith(".dll")).ToArray();
        }

        public void VerifyPluginPackage()
        {
            var fileArchitectureVersion = GetPluginArchitectureVersion();
            bool pluginIsNewer;
            // pluginIsNewer is passed to the exception to say whether the plugin is newer than
            // Snagit.
            if (!DependencyContainer.Resolve<IObsaDexOutputUtils>().SnagitCanUseThisArchitectureVersion(fileArchitectureVersion, out pluginIsNewer))
            {
                throw new IncompatiblePluginException(pluginIsNewer);
            }
        }

        public string GetPluginId()
        {
            foreach (var dllPath in _dlls)
            {
                // Takes the first constructor argument of the first PluginMetadataAttribute found.
                // A DLL without one returns empty, and the scan moves on.
                var pluginId = GetAttributeConstructorParameterIfExists(dllPath, typeof(PluginMetadataAttribute), 0);
                if (!string.IsNullOrEmpty(pluginId))
                {
                    return pluginId;
                }
            }
            throw new InvalidPluginException();
        }

        private Version GetPluginArchitectureVersion()
        {
            foreach (var dllPath in _dlls)
            {
                // A DLL whose FeatureMetadataAttribute first argument is missing or is not a
                // version string is passed over.
                var architectureVersion = GetAttributeConstructorParameterIfExists(dllPath, typeof(FeatureMetadataAttribute), 0); 
                Version version;
                if (!string.IsNullOrEmpty(architectureVersion) && Version.TryParse(architectureVersion, out version))
                {
                    return version;
                }
            }
            
            throw new InvalidPluginException();
        }

        public string GetMainPluginDllPath()
        {
            foreach (var dllPath in _dlls)
            {
                using (var assemblyDef = AssemblyDefinition.ReadAssembly(dllPath))
                {
                    var types = assemblyDef?.MainModule?.GetTypes();
                    // Only a direct base type named ObsaDexPlugin counts. A class two levels below
                    // ObsaDexPlugin does not mark its DLL as the main one.
                    if (types != null && types.Any(x => x?.BaseType?.Name == "ObsaDexPlugin"))
                    {
                        return dllPath;
                    }
                }
            }
            throw new InvalidPluginException();
        }

        public string[] GetAllPluginDllPaths()
        {
            return _dlls;
        }

        private static string GetAttributeConstructorParameterIfExists(string filePath, Type attributeType, int parameterConstructorIdx)
        {
            using (var assemblyDef = AssemblyDefinition.ReadAssembly(filePath))
            {
                var types = assemblyDef?.MainModule?.GetTypes();
                if (types == null)
                {
                    return string.Empty;
                }

                foreach (var typeDef in types)
                {
                    if (typeDef?.CustomAttributes != null)
                    {
                        // Cecil attribute types are metadata references rather than runtime Type
                        // objects, so they are compared by full name.
                        foreach (var customAttr in typeDef.CustomAttributes.Where(x => x?.AttributeType?.FullName == attributeType.FullName))
                        {
                            try
                            {
                                if (customAttr?.ConstructorArguments != null)
                                {
                                    // An index past the attribute's constructor arguments gives an
                                    // empty string instead of an exception.
                                    return (string)customAttr.ConstructorArguments[parameterConstructorIdx].Value;
                                }
                            }
                            catch (ArgumentOutOfRangeException)
                            {
                                // TSO-2454
                                return string.Empty;
                            }
                        }
                    }
                }
                return string.Empty;
            }
        }
    }
}
