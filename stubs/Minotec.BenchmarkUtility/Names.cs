// Stand-in for the maker's benchmark utility library: the server choices and the names of
// infos and settings that the library shares with its callers.
using System;

namespace Minotec.BenchmarkUtility
{
    public enum ServerChoice
    {
        Auto,
        Dev,
        Professional,
        Public,
        SERVICE,
        DEV,
        LOCAL
    }

    public static class ApplicationInfoName
    {
        public const string ApplicationName = "application_name";
        public const string ApplicationVersion = "application_version";
        public const string UpgradeKey = "upgrade_key";
        public const string ResultId = "result_id";
        public const string InstallId = "install_id";
        public const string BenchmarkFinishTime = "benchmark_finish_time";
    }

    public static class SettingName
    {
        public const string BaseLogPath = "base_log_path";
        public const string EnableSystemInfoCollect = "enable_system_info_collect";
        public const string EnableSystemInfoMonitor = "enable_system_info_monitor";
    }

    public static class Identifier
    {
        /// <summary>
        /// A new GUID string at each call.
        /// </summary>
        public static string RandomId
        {
            get { return Guid.NewGuid().ToString(); }
        }
    }
}
