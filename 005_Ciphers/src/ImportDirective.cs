/*
 * Reads an import node's attributes once, at construction, and turns them into templates. At run
 * time it renders those templates against the feed context and passes a library path, plus an
 * optional namespace and prefix, to the context's renderer. The constructor rejects any attribute
 * other than 'lib', 'prefix' and 'ns'. It also requires 'lib', and requires 'ns' whenever 'prefix'
 * is given. A relative library path is searched for by ResolveLibrary before the import, and
 * compiling the directive to code is refused.
 */
using System;

using MelmeTro;

namespace Ciphers {
  /// Handles the mirorel:import keyword.
  internal sealed partial class ImportDirective : Directive {
    protected internal FeedNode Context;
    private FormatTemplate itsNamespaceProxy;
    private string itsBasePath = null;
    /// <summary>
    /// First holds the 'lib' template and Second the 'prefix' template; the checks after the
    /// attribute loop test each against null.
    /// </summary>
    private ProxyConfig.ProxyPair itsProxies = new ProxyConfig.ProxyPair();

    public ImportDirective(FeedNode node) {
      this.Context = node;
      // The node's base directory is captured here, and ResolveLibrary uses it as the last place
      // to search.
      itsBasePath = this.Context.context.BaseDirectory;
      StatementParser.CreateStatement(node.GetParent());

      ListEnumerator attributes = (ListEnumerator)this.Context.entries.Enumerate();
      while (attributes.HasNext()) {
        NamedValue attribute = (NamedValue)attributes.Next();
        string attName = attribute.GetLocalName();
        string attValue = attribute.GetContent();

        if (ByteConverter.EqualsIgnoreCase(attName, "lib")) {
          itsProxies.First = new FormatTemplate(attValue, this.Context);
        }
        else if (ByteConverter.EqualsIgnoreCase(attName, "prefix")) {
          itsProxies.Second = new FormatTemplate(attValue, this.Context);
        }
        else if (ByteConverter.EqualsIgnoreCase(attName, "ns")) {
          itsNamespaceProxy = new FormatTemplate(attValue, this.Context);
        }
        else {
          throw new LocatedMirorelException("mirorel:import", "Unknown attribute " + attName + ".", this.Context);
        }
      }

      // The required-attribute checks run after the loop, so the order of the attributes does not
      // matter.
      if (itsProxies.First == null) {
        throw new LocatedMirorelException("mirorel:import", "Attribute 'lib' must be specified for mirorel:import.", this.Context);
      }

      if (itsProxies.Second != null && itsNamespaceProxy == null) {
        throw new LocatedMirorelException("mirorel:import", "Attribute 'ns' must be specified with the 'prefix' attribute in mirorel:import.", this.Context);
      }
    }

    public void Process(FeedContext context) {
      string wLib = itsProxies.First.Render(context);

      // An absolute library path is passed on exactly as rendered.
      if (!ExpressionEvaluator.IsAbsolutePath(wLib)) {
        wLib = ResolveLibrary(context, wLib);
      }

      // A missing 'ns' or 'prefix' reaches the renderer as null rather than as an empty string.
      context.GetRenderer().Import(wLib, itsNamespaceProxy != null ? itsNamespaceProxy.Render(context) : null, itsProxies.Second != null ? itsProxies.Second.Render(context) : null);
    }

    /// <summary>
    /// Searches three roots in order: OutputOptions.Tag, then the tilde-resolved path (only when
    /// lib contains '~'), then the base directory. Under each root it tries the exact name first
    /// and then the name with ".dll" appended. For example, if "util" matches nothing under Tag but
    /// a "util.dll" exists in the base directory, the base-directory path plus ".dll" is returned.
    /// If nothing matches, lib comes back unchanged.
    /// </summary>
    private string ResolveLibrary(FeedContext context, string lib) {
      string candidate = ExpressionEvaluator.CombinePath(context.OutputOptions.Tag, lib);
      if (ExpressionEvaluator.FileExists(candidate)) {
        return candidate;
      }
      if (ExpressionEvaluator.FileExists(candidate + ".dll")) {
        return candidate + ".dll";
      }

      if (lib.IndexOf('~') != -1) {
        candidate = StringUtil.ResolveFullPath(context, lib);
        if (ExpressionEvaluator.FileExists(candidate)) {
          return candidate;
        }
        if (ExpressionEvaluator.FileExists(candidate + ".dll")) {
          return candidate + ".dll";
        }
      }

      candidate = ExpressionEvaluator.CombinePath(itsBasePath, lib);
      if (ExpressionEvaluator.FileExists(candidate)) {
        return candidate;
      }
      if (ExpressionEvaluator.FileExists(candidate + ".dll")) {
        return candidate + ".dll";
      }

      return lib;
    }

    public void WriteElement(CodeBuilder builder) {
      // Compiled output has no form for this keyword, so the builder is told it is unsupported.
      builder.ThrowUnsupported("mirorel:import");
    }

    void Directive.Execute(FeedContext context)
    {
        Process(context);
    }

    void Directive.Compile(CodeBuilder builder)
    {
        WriteElement(builder);
    }
  }

}
