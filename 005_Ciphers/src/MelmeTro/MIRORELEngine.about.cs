using System.IO;

namespace MelmeTro
{
  /// <summary>What the _about item reports of the platform.</summary>
  public partial class MIRORELEngine
  {
    /// <summary>The platform the runtime runs on (the pages tell "net" from "java").</summary>
    public static string ENV = "net";

    /// <summary>
    /// The EC2 instance id of this machine: EC2 (Nitro) puts it in the board's asset tag; null elsewhere.
    /// </summary>
    public static string GetAmazonInstanceId()
    {
      string tag = "/sys/devices/virtual/dmi/id/board_asset_tag";
      string id = File.Exists(tag) ? File.ReadAllText(tag).Trim() : "";
      return id.StartsWith("i-") ? id : null;
    }
  }
}
