using System.Reflection;
using UICore.Code;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace UICore.Tests
{
    /// <summary>
    /// Initialises the process-wide singletons once, as the application does at start.
    /// </summary>
    public class Startup
    {
        public Startup()
        {
            VersionNumbers.Instance.Initialize(Assembly.GetExecutingAssembly());
            SystemInfoHolder.Instance.Initialize();
            GraphicsDeviceCaps.Initialize();
        }
    }

    [CollectionDefinition("UICore")]
    public class UICoreCollection : ICollectionFixture<Startup>
    {
    }
}
