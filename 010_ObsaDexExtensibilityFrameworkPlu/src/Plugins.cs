using System;
using System.Collections.Generic;
using System.Drawing;
using ObsaDex.ExtensibilityFramework.Plugins.Output;

namespace ObsaDex.ExtensibilityFramework.Plugins
{
    /// <summary>Marks a plug-in's class with the plug-in's id.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PluginMetadataAttribute : Attribute
    {
        public PluginMetadataAttribute(string id)
        {
            Id = id;
        }

        public string Id { get; }
    }

    /// <summary>Marks a feature with the framework version it was built for (CurrentVersion.ArchitectureVersion).</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class FeatureMetadataAttribute : Attribute
    {
        public FeatureMetadataAttribute(string architectureVersion)
        {
            ArchitectureVersion = architectureVersion;
        }

        public string ArchitectureVersion { get; }
    }

    /// <summary>The base of a plug-in's main class; the host finds a plug-in's main assembly by it.</summary>
    public abstract class ObsaDexPlugin
    {
    }

    /// <summary>The host's plug-in services (handed in by the host).</summary>
    public interface IPluginContext
    {
    }

    /// <summary>The host's custom protocol handling (handed in by the host).</summary>
    public interface IProtocolContext
    {
    }

    /// <summary>The host's sign-in for plug-ins (handed in by the host).</summary>
    public interface ISignInContext<T>
    {
    }

    public class OAuthAuthenticationInfo
    {
    }

    public class OAuthCredentials
    {
        public string OAuthClientID { get; set; }
        public string OAuthClientSecret { get; set; }
        public List<string> Scopes { get; set; }
    }

    /// <summary>Hands plug-ins the OAuth client they sign in with.</summary>
    public interface IClientInfoContext
    {
        OAuthCredentials GetPluginCredentials(string pluginId);
    }
}

namespace ObsaDex.ExtensibilityFramework.Plugins.Output
{
    public interface IOutputMenuItem
    {
    }

    /// <summary>A share destination a plug-in adds.</summary>
    public abstract class ObsaDexOutput : IFeatureModule
    {
        public abstract string Id { get; }
        public abstract string PluginId { get; }
        public abstract string Name { get; }
        public virtual Icon PluginIcon => null;
        public virtual bool CanShowOptions => false;
        public virtual bool HasMenu => false;
        public virtual bool SupportsImages => true;
        public virtual bool SupportsVideos => false;
        public virtual bool SupportsAnimatedGifs => false;
        public virtual bool CanOutputMultiple => false;
        public virtual IEnumerable<IOutputMenuItem> GetMenu() => new IOutputMenuItem[0];
    }
}
