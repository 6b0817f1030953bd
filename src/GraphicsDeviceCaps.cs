/*
 * Enumerates DXGI adapters and records, for each one with at least one output, its Direct3D
 * feature level and the display resolutions it offers. Initialize fills a static list that
 * Instances and BestInstance read, and both throw while it is empty; calling Initialize again
 * appends to the existing list. After probing, the list is sorted by descending feature level,
 * entries below major version 11 are dropped except the first, and the list is put back into
 * adapter-index order. Each constructor probes its adapter by creating a D3D11 device and reading
 * the first output's display modes, then adds three fixed resolutions.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using EvaDotNet.DirectX.DXGI;

namespace UICore.Code
{
  public class GraphicsDeviceCaps
  {
    /// <summary>
    /// Enumeration ends at the first index for which EnumAdapters returns null.
    /// </summary>
    public static void Initialize()
    {
        var dxgiFactory = new EvaDotNet.DirectX.DXGI.Factory1();
        int adapterIndex = 0;
        var adapter = dxgiFactory.EnumAdapters(adapterIndex);
        if (adapter == null)
        {
            throw new Exception("No DXGI adapters found.");
        }
        // In a do-while, continue jumps to the while condition, so the index still advances past
        // an output-less adapter.
        do
        {
            if (adapter.OutputCount == 0)
            {
                // Discard output-less adapters. No point in attempting to run the test on such a device.
                continue;
            }
            sm_instances.Add(new GraphicsDeviceCaps(adapterIndex, adapter));
        }
        while ((adapter = dxgiFactory.EnumAdapters(++adapterIndex)) != null);

        if (sm_instances.Count == 0)
        {
            throw new Exception("No DXGI adapters with output found.");
        }

        // Subtracting x from y gives descending order, for example 11.0, 10.1, 9.3.
        sm_instances.Sort(delegate(GraphicsDeviceCaps x, GraphicsDeviceCaps y)
        {
            if (x.DxFeatureLevel.MajorVersion == y.DxFeatureLevel.MajorVersion)
            {
                if (x.DxFeatureLevel.MinorVersion == y.DxFeatureLevel.MinorVersion)
                {
                    return 0;
                }
                else
                {
                    return y.DxFeatureLevel.MinorVersion - x.DxFeatureLevel.MinorVersion;
                }
            }
            else
            {
                return y.DxFeatureLevel.MajorVersion - x.DxFeatureLevel.MajorVersion;
            }
        });

        // Stops at index 1, so the highest-level entry survives even below 11; a machine whose
        // only adapter is 10.1 keeps it. Adapters whose probe failed report 0.0 and are removed
        // unless they are first.
        for (int i = sm_instances.Count - 1; i > 0; --i)
        {
            if (sm_instances[i].DxFeatureLevel.MajorVersion < 11)
            {
                sm_instances.RemoveAt(i);
            }
        }

        // Restores enumeration order so list positions follow DXGI adapter indices.
        sm_instances.Sort(delegate(GraphicsDeviceCaps x, GraphicsDeviceCaps y)
                            {
                                return x.DxgiAdapterIndex - y.DxgiAdapterIndex;
                            }
        );
    }

    private static List<GraphicsDeviceCaps> sm_instances = new List<GraphicsDeviceCaps>();
    public static List<GraphicsDeviceCaps> Instances
    {
      get
      {
        if (sm_instances.Count == 0)
        {
          throw new Exception("GraphicsDeviceCaps used before initialization.");
        }
        return (sm_instances);
      }
    }
    /// <summary>
    /// Sorts a copy in ascending feature-level order and returns its first entry, the lowest level
    /// held; the stored list keeps its order.
    /// </summary>
    public static GraphicsDeviceCaps BestInstance
    {
      get
      {
        if (sm_instances.Count == 0)
        {
          throw new Exception("GraphicsDeviceCaps not initialized when BestInstance is requested.");
        }

        var sortedInstances = new List<GraphicsDeviceCaps>(sm_instances);
        sortedInstances.Sort(delegate(GraphicsDeviceCaps x, GraphicsDeviceCaps y)
        {
          if (x.DxFeatureLevel.MajorVersion == y.DxFeatureLevel.MajorVersion)
          {
            if (x.DxFeatureLevel.MinorVersion == y.DxFeatureLevel.MinorVersion)
            {
              return 0;
            }
            else
            {
              return x.DxFeatureLevel.MinorVersion < y.DxFeatureLevel.MinorVersion ? -1 : 1;
            }
          }
          else
          {
            return x.DxFeatureLevel.MajorVersion < y.DxFeatureLevel.MajorVersion ? -1 : 1;
          }
        });

        return (sortedInstances[0]);
      }
    }

    /// <summary>
    /// Any exception leaves level 0.0, an empty resolution list and the exception message, and
    /// Initialize still adds the object.
    /// </summary>
    public GraphicsDeviceCaps(int adapterIndex, Adapter1 adapter)
    {
      try
      {
        DxgiAdapterIndex = adapterIndex;
        DxgiAdapterDescription = adapter.Description;
        DxgiAdpaterLuid = adapter.AdapterLuid;
        DxFeatureLevel = SupportedDxFeatureLevel(adapter);
        m_resolutions = SupportedDxResolutions(adapter);
        // Add resolutions that should be supported.
        System.Collections.Generic.HashSet<Resolution> resolutionHashSet = new System.Collections.Generic.HashSet<Resolution>(m_resolutions, new ResolutionEqualityComparer());
        // Through the comparer-backed set, each of the three standard sizes appears at most once,
        // whether or not the output listed it; the set's enumeration order decides the final list
        // order.
        resolutionHashSet.Add(new Resolution(2560, 1440));
        resolutionHashSet.Add(new Resolution(1920, 1080));
        resolutionHashSet.Add(new Resolution(1280, 720));
        m_resolutions.Clear();
        m_resolutions.AddRange(resolutionHashSet);
        ErrorMessage = "";
        WasInitializationSuccessful = true;
      }
      catch (System.Exception e)
      {
        DxFeatureLevel = new DxFeatureLevel(0, 0);
        m_resolutions = new System.Collections.Generic.List<Resolution>();
        WasInitializationSuccessful = false;
        ErrorMessage = e.Message;
      }
    }

    public bool WasInitializationSuccessful
    {
      get;
      private set;
    }
    public string ErrorMessage
    {
      get;
      private set;
    }

    public int DxgiAdapterIndex
    {
      get;
      private set;
    }
    public string DxgiAdapterDescription
    {
      get;
      private set;
    }
    public long DxgiAdpaterLuid
    {
      get;
      private set;
    }
    public DxFeatureLevel DxFeatureLevel
    {
      get;
      private set;
    }
    private List<Resolution> m_resolutions;
    public List<Resolution> Resolutions
    {
      get { return m_resolutions; }
    }
    /// <summary>
    /// Requests levels from 11_0 down to 9_1, and device.FeatureLevel is mapped to a major and
    /// minor pair. A level not in the switch, or a library exception, gives 0.0.
    /// </summary>
    private static DxFeatureLevel SupportedDxFeatureLevel(Adapter1 adapter)
    {
      try
      {
        if (adapter == null)
        {
          return new DxFeatureLevel(0, 0);
        }

        EvaDotNet.DirectX.D3D11.FeatureLevel[] featureLevels =
        {
          EvaDotNet.DirectX.D3D11.FeatureLevel.Feature_11_0,
          EvaDotNet.DirectX.D3D11.FeatureLevel.Feature_10_1,
          EvaDotNet.DirectX.D3D11.FeatureLevel.Feature_10_0,
          EvaDotNet.DirectX.D3D11.FeatureLevel.Feature_9_3,
          EvaDotNet.DirectX.D3D11.FeatureLevel.Feature_9_2,
          EvaDotNet.DirectX.D3D11.FeatureLevel.Feature_9_1,
        };

        EvaDotNet.DirectX.D3D11.Device device = new EvaDotNet.DirectX.D3D11.Device(
            adapter,
            EvaDotNet.DirectX.D3D11.DriverType.Unknown,
            0, // flags
            featureLevels);

        switch (device.FeatureLevel)
        {
          case EvaDotNet.DirectX.D3D11.FeatureLevel.Feature_11_0: return new DxFeatureLevel(11, 0);
          case EvaDotNet.DirectX.D3D11.FeatureLevel.Feature_10_1: return new DxFeatureLevel(10, 1);
          case EvaDotNet.DirectX.D3D11.FeatureLevel.Feature_10_0: return new DxFeatureLevel(10, 0);
          case EvaDotNet.DirectX.D3D11.FeatureLevel.Feature_9_3: return new DxFeatureLevel(9, 3);
          case EvaDotNet.DirectX.D3D11.FeatureLevel.Feature_9_2: return new DxFeatureLevel(9, 2);
          case EvaDotNet.DirectX.D3D11.FeatureLevel.Feature_9_1: return new DxFeatureLevel(9, 1);
          default:
            break;
        }
        return new DxFeatureLevel(0, 0);
      }
      catch (EvaDotNet.DirectX.Exception)
      {
        return new DxFeatureLevel(0, 0);
      }
    }

    /// <summary>
    /// Only the first output is queried, for one sRGB RGBA8 format, with interlaced and scaled
    /// modes included. Each mode keeps only its width and height, and the comparer-backed set
    /// removes entries it treats as equal. A null adapter or output, or a library exception, gives
    /// an empty list.
    /// </summary>
    private static List<Resolution> SupportedDxResolutions(Adapter1 adapter)
    {
      try
      {
        if (adapter == null)
        {
          return (new List<Resolution>());
        }

        Output output = adapter.EnumOutputs(0);
        if (output == null)
        {
          return (new List<Resolution>());
        }

        //Checking the list from GetDisplayModeList
        ModeDescription[] dxModes = output.GetDisplayModeList(
          EvaDotNet.DirectX.DXGI.Format.R8G8B8A8_UnsignedNormalizedInt_SRgb,
          EnumModesFlags.Interlaced | EnumModesFlags.Scaling);

        System.Collections.Generic.HashSet<Resolution> resolutionHashSet = new System.Collections.Generic.HashSet<Resolution>(new ResolutionEqualityComparer());
        foreach (ModeDescription mode in dxModes)
        {
          resolutionHashSet.Add(new Resolution(mode.Width, mode.Height));
        }
        return (new List<Resolution>(resolutionHashSet));
      }
      catch (EvaDotNet.DirectX.Exception)
      {
        //DXGI_ERROR_NOT_CURRENTLY_AVAILABLE is acceptable and thus should not abort the whole operation.
        return new List<Resolution>();
      }
    }
  }
}
