// Stand-in for the maker's benchmark utility library: the factory that hands out its parts.
namespace Minotec.BenchmarkUtility
{
    public static class BenchmarkUtilityFactory
    {
        public static IOnlineMessenger CreateOnlineMessenger()
        {
            return new OnlineMessenger();
        }

        public static IResultPackage CreateResultPackage()
        {
            return new ResultPackage();
        }

        public static IResultExporter CreateResultExporter()
        {
            return new ResultExporter();
        }

        public static IApplicationInfoBuilder CreateApplicationInfoBuilder()
        {
            return new ApplicationInfoBuilder();
        }

        public static ISystemInfo CreateSystemInfo()
        {
            return new SystemInfo();
        }
    }
}
