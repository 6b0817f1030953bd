/*
 * Keeps one process-wide ISystemInfo behind a static singleton. SystemInfo stays null until
 * Initialize runs. Initialize creates the object through the factory, initialises it and records
 * its binary version in VersionNumbers, and Deinitialize releases it.
 */
using Minotec.BenchmarkUtility;

namespace UICore.Code
{
    public class SystemInfoHolder
    {
        static readonly SystemInfoHolder systemInfoHolder = new SystemInfoHolder();

        public ISystemInfo systemInfo = null;

        public static SystemInfoHolder Instance
        {
            get
            {
                return systemInfoHolder;
            }
        }

        public static ISystemInfo SystemInfo
        {
            get 
            {
                return systemInfoHolder.systemInfo;
            }
        }

        public void Deinitialize()
        {
            // The field is cleared before Deinit runs, so a second call finds null and does
            // nothing.
            ISystemInfo toBeDeleted = systemInfo;
            systemInfo = null;

            if (toBeDeleted != null)
            {
                toBeDeleted.Deinit();
            }
        }

        public void Initialize()
        {
            systemInfo = BenchmarkUtilityFactory.CreateSystemInfo();
            systemInfo.Init();
            VersionNumbers.Instance.SystemInfoVersion = systemInfo.GetBinaryVersion();
        }

    }

}
