/*
 * Holds the application's typed, read-only configuration, which here is a single
 * application-scoped string marked as a web service URL. Callers read it through the shared
 * Settings.Default instance. The value comes from the application's config file, and the
 * DefaultSettingValue applies when the config file gives none. Being application-scoped, the
 * setting has no setter and cannot be saved per user.
 */
namespace ValneRa.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.10.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        /// <summary>
        /// ApplicationSettingsBase.Synchronized wraps the new instance so that all callers share
        /// one thread-safe object, and Default hands out this same object every time.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default { get { return defaultInstance; } }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("https://updaterstage.vendor-host.example/update_deploy/Updates.asmx")]
        public string ValneRa_obsadex_torrotro_webservice_TorroTroWebService {
            get {
                // Reads the value by its own property name through the base class's indexer and
                // casts it to string; the name in the indexer must match the property name
                // exactly.
                return ((string)(this["ValneRa_obsadex_torrotro_webservice_TorroTroWebService"]));
            }
        }
    }
}
