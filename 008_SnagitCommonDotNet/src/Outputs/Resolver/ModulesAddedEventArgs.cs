/*
 * Event data carrying the modules collected from the features that initialized successfully in one
 * AddFeatures call.
 */
using System;
using System.Collections.Generic;
using ObsaDex.ExtensibilityFramework;

namespace SnagitCommonDotNet.Outputs.Resolver
{
    public class ModulesAddedEventArgs : EventArgs
    {
        public ModulesAddedEventArgs(List<IFeatureModule> modules)
        {
            Modules = modules;
        }

        public List<IFeatureModule> Modules { get; }
    }
}
