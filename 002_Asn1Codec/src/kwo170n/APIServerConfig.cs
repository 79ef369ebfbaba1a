/*
 * Gathers fixed product constants (names, file names, a mutex name, version numbers), two nested
 * value types and a one-argument callback delegate declared in a second namespace; nothing here
 * runs logic.
 */
using System.Runtime.InteropServices;

namespace kwo170n
{
  internal class ProductInfo
  {
    /// <summary>
    /// Members declared const are compiled into every caller that reads them, so a changed value
    /// here only reaches code that is rebuilt.
    /// </summary>
    public const string CompanyName = "EvdeFen";
    public const string PublishName = "EvdeFen APIServer Publish";
    public const string ConfigFileName = "WelviVel.xml";
    public const string ServiceName = "WelviVel";
    public const string LogFileName = "WelviVel.log";
    public const string MutexName = "Global\\WelviVelMutex21233c6f-8916-4afd-92ef-684ca5ecd004";
    public const string EditionSuffix = "";
    public const string ProductCode = "KW";
    public const string Version = "17.0.6667.0";
    public const string ProtocolName = "OData";
    public const string AppName = "apiserver";
    public const int MajorVersion = 17;

    public ProductInfo()
    {
    }

    internal sealed class Pair
    {
      internal GrowableByteBuffer First;
      internal GrowableByteBuffer Second;

      internal Pair()
      {
      }
    }

    /// <summary>
    /// Auto layout lets the runtime reorder Source, Name and Index, so Entry has no fixed byte
    /// layout and cannot be marshaled to native code.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    internal struct Entry
    {
      internal RdZ Source;
      internal string Name;
      internal int Index;
    }
  }
}

namespace EvdeFen
{
  /// <summary>
  /// Handlers get one context argument and return nothing, so any outcome has to travel back
  /// through that context or other shared state.
  /// </summary>
  public delegate void MIRORELCallback(MIRORELContext ctx);
}
