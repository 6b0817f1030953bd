// Stand-in for the graphics device (DXGI / Direct3D 11 wrapper). No device is driven here: it
// reports one software adapter with one output and a few display modes, so that the library's
// adapter enumeration and definition building can run on a machine without a GPU.
namespace EvaDotNet.DirectX
{
    public class Exception : System.Exception
    {
        public Exception(string message)
            : base(message)
        {
        }
    }
}

namespace EvaDotNet.DirectX.DXGI
{
    public enum Format
    {
        R8G8B8A8_UnsignedNormalizedInt_SRgb = 29
    }

    [System.Flags]
    public enum EnumModesFlags
    {
        Interlaced = 1,
        Scaling = 2
    }

    public struct ModeDescription
    {
        public ModeDescription(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width;
        public int Height;
    }

    public class Factory1
    {
        /// <summary>
        /// The stand-in has one adapter at index 0; any other index gives null.
        /// </summary>
        public Adapter1 EnumAdapters(int index)
        {
            if (index != 0)
            {
                return null;
            }
            return new Adapter1();
        }
    }

    public class Adapter1
    {
        public int OutputCount { get { return 1; } }
        public string Description { get { return "Software Adapter"; } }
        public long AdapterLuid { get { return 1; } }
        public int VendorId { get { return 0x1414; } }
        public int DeviceId { get { return 0x8c; } }
        public int SubSysId { get { return 0; } }
        public int Revision { get { return 0; } }
        public long DedicatedVideoMemory { get { return 0; } }
        public long DedicatedSystemMemory { get { return 0; } }
        public long SharedSystemMemory { get { return 256L * 1024 * 1024; } }

        public Output EnumOutputs(int index)
        {
            if (index >= OutputCount)
            {
                throw new Exception("DXGI_ERROR_NOT_FOUND");
            }
            return new Output();
        }
    }

    public class Output
    {
        public ModeDescription[] GetDisplayModeList(Format format, EnumModesFlags flags)
        {
            return new ModeDescription[]
            {
                new ModeDescription(1024, 768),
                new ModeDescription(1280, 720),
                new ModeDescription(1280, 720),
                new ModeDescription(1920, 1080)
            };
        }
    }
}

namespace EvaDotNet.DirectX.D3D11
{
    public enum FeatureLevel
    {
        Feature_9_1 = 0x9100,
        Feature_9_2 = 0x9200,
        Feature_9_3 = 0x9300,
        Feature_10_0 = 0xa000,
        Feature_10_1 = 0xa100,
        Feature_11_0 = 0xb000
    }

    public enum DriverType
    {
        Unknown = 0
    }

    public class Device
    {
        /// <summary>
        /// Takes the first of the requested levels that the adapter supports; the stand-in supports
        /// every level up to 11_0.
        /// </summary>
        public Device(DXGI.Adapter1 adapter, DriverType driverType, int flags, FeatureLevel[] levels)
        {
            foreach (FeatureLevel level in levels)
            {
                if (level <= FeatureLevel.Feature_11_0)
                {
                    FeatureLevel = level;
                    return;
                }
            }
            throw new Exception("DXGI_ERROR_UNSUPPORTED");
        }

        public FeatureLevel FeatureLevel { get; private set; }
    }
}
