/*
 * Exposes a fixed set of host and environment values as named, read-only items under the name
 * "_about". The constructor fills AllowedNames with the seven names that ResolveValue understands,
 * and FindMatching hands back that list. ResolveValue compares each name case-insensitively and
 * reads the node id, the request's output options or the engine. AppendValue ignores writes.
 * CloneWithValues builds a new handler over the same FeedContext.
 */
namespace Ciphers {
  internal sealed class AboutHandler:ItemAttributeBase
  {
    /// <summary>
    /// This name is stored in DynamicTempName by the constructor.
    /// </summary>
    public const string AboutHandlerName = "_about";

    /// <summary>
    /// Request is cleared first and set to context only after DynamicTempName is set. Five names go
    /// through AppendItem and the last two are added directly, giving seven entries in all.
    /// </summary>
    public AboutHandler(FeedContext context) {
      this.Request = null;
      this.PathFilter = "*";
      this.AllowedNames = new ObjectList();

      base.DynamicTempName = AboutHandlerName;
      this.Request = context;

      FinallyElement.AppendItem<object, System.Collections.ArrayList>(this.AllowedNames, "nodeid", 424, 'ǭ');
      FinallyElement.AppendItem<object, System.Collections.ArrayList>(this.AllowedNames, "ec2nodeid", 148, 'Ñ');
      FinallyElement.AppendItem<object, System.Collections.ArrayList>(this.AllowedNames, "ec2instanceid", 892, '̹');
      FinallyElement.AppendItem<object, System.Collections.ArrayList>(this.AllowedNames, "sno", 816, '͵');
      FinallyElement.AppendItem<object, System.Collections.ArrayList>(this.AllowedNames, "approot", 441, 'Ǽ');
      this.AllowedNames.Add("appbin");
      this.AllowedNames.Add("env");
    }

    /// <summary>
    /// Defaults to "*" and is set by CloneWithValues; nothing else in this class reads it.
    /// </summary>
    public string PathFilter;
    /// <summary>
    /// FindMatching returns this same instance, so a change to it changes what later calls return.
    /// </summary>
    internal ObjectList AllowedNames;

    public override AnnotationSource CloneWithValues(string filter, bool flag) {
      AnnotationSource result;
      // The clone shares this handler's FeedContext; flag is not used.
      AboutHandler handler = new AboutHandler(this.Request);

      handler.PathFilter = filter;
      result = (AnnotationSource)handler;

      return result;
    }

    public override string ResolveValue(string name, bool flag) {
      string value;

      // For the known names, a null source becomes "", so callers get an empty string rather than
      // null.
      if(ByteConverter.EqualsIgnoreCase(name, "nodeid")) {
        value = NodeInfo.GetNodeId() == null ? "" : NodeInfo.GetNodeId();

        return value;
      }

      if(ByteConverter.EqualsIgnoreCase(name, "sno")) {
        value = this.Request.OutputOptions.SerialNumber == null ? "" : this.Request.OutputOptions.SerialNumber;

        return value;
      }

      if(ByteConverter.EqualsIgnoreCase(name, "approot")) {
        value = this.Request.OutputOptions.AppRoot == null ? "" : this.Request.OutputOptions.AppRoot;

        return value;
      }

      if(ByteConverter.EqualsIgnoreCase(name, "appbin")) {
        value = this.Request.OutputOptions.AppBin == null ? "" : this.Request.OutputOptions.AppBin;

        return value;
      }

      if(ByteConverter.EqualsIgnoreCase(name, "env")) {
        value = MelmeTro.MIRORELEngine.ENV == null ? "" : MelmeTro.MIRORELEngine.ENV;

        return value;
      }

      // A null or empty instance id gives ""; otherwise it is converted with NodeInfo.ToNodeId.
      if(ByteConverter.EqualsIgnoreCase(name, "ec2nodeid")) {
        value = MelmeTro.MIRORELEngine.GetAmazonInstanceId();
        value = StringUtil.IsNullOrEmpty(value)?"":NodeInfo.ToNodeId(value);

        return value;
      }

      // Returned unconverted, with no null-to-empty mapping.
      if(ByteConverter.EqualsIgnoreCase(name, "ec2instanceid")) {
        value = MelmeTro.MIRORELEngine.GetAmazonInstanceId();

        return value;
      }
      // Unknown names give null, unlike known names that have no value, which give "".
      return null;
    }

    public override ObjectList FindMatching(string pattern, bool flag) {
      ObjectList names;

      if(pattern == null) {
        pattern = "*";
      }

      names = this.AllowedNames;

      return names;
    }

    /// <summary>
    /// Writes are accepted and discarded.
    /// </summary>
    public override void AppendValue(string name, string value) {
    }
  }
}
