/*
 * Builds the argument string passed to the installer. Each instance is an immutable, space-joined
 * string of flags. None, Quiet and Interactive are presets, Custom builds a string from scratch,
 * and AppendOptions extends an existing instance. Updater passes ToString() as the process
 * arguments.
 */
namespace TorroTro
{
    public class InstallOptions
    {
        private readonly string _options;

        public static InstallOptions Custom(params string[] options)
        {
            // Custom() with no arguments yields the same empty argument string as None.
            return new InstallOptions(options);
        }

        public static InstallOptions AppendOptions(InstallOptions options, params string[] newOptions)
        {
            // Joins with a space, so appending "/log x" to Quiet yields "/q /norestart
            // SOLVOFEN_INSTALLED_BY_UPDATER=1 /log x".
            return new InstallOptions(options.ToString(), string.Join(" ", newOptions));
        }

        private InstallOptions(params string[] options)
        {
            // Example: ("/q", "/norestart") becomes "/q /norestart".
            _options = string.Join(" ", options);
        }

        public override string ToString()
        {
            return _options;
        }

        private const string _quietFlag = "/q";
        private const string _noRestartFlag = "/norestart";
        private const string _installedByUpdaterVariable = "SOLVOFEN_INSTALLED_BY_UPDATER=1";
        public static InstallOptions None { get; } = new InstallOptions();
        public static InstallOptions Quiet { get; } = new InstallOptions(_quietFlag, _noRestartFlag, _installedByUpdaterVariable);
        /// <summary>
        /// Interactive is Quiet without the quiet flag, so the installer shows its interface but
        /// still gets the no-restart flag and the updater variable.
        /// </summary>
        public static InstallOptions Interactive { get; } = new InstallOptions(_noRestartFlag, _installedByUpdaterVariable);
    }
}
