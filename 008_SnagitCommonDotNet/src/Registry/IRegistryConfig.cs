namespace SnagitCommonDotNet.Registry
{
    /// <summary>
    /// Wrapper for the Registry which uses enums to control access and naming conventions.
    /// 
    /// Adding a new key involves an addition to the given enum and the possibility of a new RegistryKeyPath which is also an enum.
    /// 
    /// Accessing the reg val can be done as follows:
    /// 
    /// reg.GetValue(BoolItem.DataStoreNoMoveHKLM);
    /// </summary>
    /// 
    /// Note that this class does not do any string localization, so do not use Resources.String...
    public interface IRegistryConfig
    {
        //======================
        // Getters and setters
        //======================
        bool GetValue(BoolItem item);
        /// <summary>
        /// Each setting type has its own enum, so the overload picks the value's type at compile
        /// time.
        /// </summary>
        int GetValue(IntItem item);
        long GetValue(LongItem item);
        string GetValue(StringItem item);

        void SetValue(BoolItem item, bool value);
        void SetValue(IntItem item, int value);
        void SetValue(LongItem item, long value);
        void SetValue(StringItem item, string value);

        //============
        // Utilities
        //============
        bool KeyExists(RegistryKeyPath keyPath, RegistryKeyRoot keyRoot);

        /// <summary>
        /// The return value reports whether the export succeeded.
        /// </summary>
        bool Export(RegistryKeyPath keyPath, string filePath);

        /// <summary>
        /// This removes the whole key for the path, with every value under it, not a single
        /// setting.
        /// </summary>
        void Delete(RegistryKeyPath keyPath);

        /// <summary>
        /// This gives the full registry path text for a key path.
        /// </summary>
        string GetRegistryPath(RegistryKeyPath keyPath);
    }
}
