using System;
using SnagitCommonDotNet.Localization;
using SnagitCommonDotNet.ObsaDexServerEnvironment;

namespace SnagitCommonDotNet.Redirect
{
    /// <summary>The product's redirect targets.</summary>
    public enum Redirects
    {
        IdentityMyAccount,
        OutputUpdateManifest,
        HelpLibraryLocation
    }

    /// <summary>Resolves and opens the product's redirect links (the host supplies it).</summary>
    public interface IRedirect
    {
        string ResolveRedirectToUrl(Redirects redirect);
        void LaunchRedirect(string target);
        void LaunchHelpRedirect(Redirects redirect);
    }

    /// <summary>
    /// The redirect service's link for a target, in the user's language and for the server
    /// environment in use.
    /// </summary>
    public class RedirectUrl
    {
        private readonly ISupportedLanguageProvider _languageProvider;
        private readonly IServerEnvironmentManager _environmentManager;

        public RedirectUrl(ISupportedLanguageProvider languageProvider, IServerEnvironmentManager environmentManager)
        {
            _languageProvider = languageProvider;
            _environmentManager = environmentManager;
        }

        public Uri FromTarget(Redirects target)
        {
            var host = _environmentManager.GetServerEnvironment() == ServerEnvironment.Live ? "www.vendor.example" : "www-stage.vendor.example";
            return new Uri($"https://{host}/redirect.asp?target={target.ToString().ToLowerInvariant()}&lang={_languageProvider.GetLanguage()}");
        }
    }
}

namespace SnagitCommonDotNet.Localization
{
    public interface ISupportedLanguageProvider
    {
        /// <summary>The product's language key, e.g. ENU.</summary>
        string GetLanguage();
    }
}

namespace SnagitCommonDotNet.ObsaDexServerEnvironment
{
    public enum ServerEnvironment
    {
        Live,
        Stage,
        Development
    }

    public interface IServerEnvironmentManager
    {
        ServerEnvironment GetServerEnvironment();
    }
}

namespace SnagitCommonDotNet.FeatureSwitch
{
    /// <summary>Features that can be switched on and off (none yet).</summary>
    public enum SwitchedFeature
    {
    }

    public interface IFeatureSwitch
    {
        bool IsFeatureEnabled(SwitchedFeature feature);
    }
}

namespace SnagitCommonDotNet.Trackerbird
{
    /// <summary>The product's usage analytics (the host supplies it).</summary>
    public interface ITrackerbirdController
    {
        void TrackEventUnderGroup(TrackerGroup group, TrackerEvent trackerEvent);
        void TrackEventUnderGroupText(TrackerGroup group, TrackerEvent trackerEvent, string text);
    }
}

namespace SnagitCommonDotNet.Updater
{
    /// <summary>The window that shows an update's release notes.</summary>
    public class ReleaseNotesDialog : SnagitCommonDotNet.Controls.CommonWindow
    {
    }
}
