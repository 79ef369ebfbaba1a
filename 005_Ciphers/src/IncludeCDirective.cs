/*
 * Copies a file's bytes unchanged into the context's source stream. This can happen while a script
 * runs, or through generated code that calls an include keyword class. The node constructor takes
 * the file template from the node's attributes, and the second constructor builds a nodeless
 * directive from a path and a base directory. Process notifies the listener and sets the depth
 * from the node kind, then hands over to the static IncludeFile. IncludeFile resolves the name,
 * copies the file in blocks and turns any failure into a located error.
 */
using System;

using MelmeTro;

namespace Ciphers {
  /// Handles the mirorel:includec keyword, which copies a file's content to the output.
  internal sealed class IncludeCDirective : Directive {
    private FeedNode itsNode;
    private FormatTemplate itsValueProxy;
    private string itsBasePath = null;

    public IncludeCDirective(FeedNode node) {
      this.itsNode = node;
      this.itsBasePath = this.itsNode.context.BaseDirectory;

      ListEnumerator attributes = (ListEnumerator)this.itsNode.entries.Enumerate();
      while (attributes.HasNext()) {
        NamedValue attribute = (NamedValue)attributes.Next();
        string attName = attribute.GetLocalName();
        string attValue = attribute.GetContent();

        // Either name check assigns the same template, so whichever matching attribute comes last
        // wins; any other attribute name is an error.
        if (ZipEntryMetadata.EvaluateStringCondition(CsvWriter.TransformValue(attName, 566, 556), "file", 205, 188) || ZipEntryMetadata.EvaluateStringCondition(CsvWriter.TransformValue(attName, 343, 333), "document", 852, 805)) {
          itsValueProxy = new FormatTemplate(attValue, this.itsNode);
        }
        else {
          throw new LocatedMirorelException("mirorel:includec", "Unknown attribute " + attName + ".", this.itsNode);
        }
      }
    }

    /// <summary>
    /// Builds a directive with no node; a null file leaves the template unset.
    /// </summary>
    public IncludeCDirective(string file, string basePath) {
      if (file != null) {
        itsValueProxy = new FormatTemplate(file, (FeedNode)null);
      }
      this.itsBasePath = basePath;
    }

    public void Process(FeedContext context) {
      context.NotifyListener();
      context.SetDepth(this.itsNode.kind);
      IncludeFile(this, context);
    }

    public static void IncludeFile(IncludeCDirective directive, FeedContext context) {
      StreamWrapper output = (StreamWrapper)context.GetSourceStream();
      // When there is no source stream, the method returns before the file name is even rendered.
      if (output == null) {
        return;
      }

      string fileName = directive.itsValueProxy.Render(context);
      try {
        // A null or empty rendered name copies nothing and raises no error.
        if (!string.IsNullOrEmpty(fileName)) {
          string basePath = directive.itsBasePath;
          // A '~' in the name takes precedence over the base path. Without either, the name is
          // opened exactly as rendered.
          if (fileName.IndexOf('~') != -1) {
            fileName = StringUtil.ResolveFullPath(context, fileName);
          }
          else if (basePath != null) {
            fileName = StringUtil.ResolvePathAgainst(context, basePath, fileName);
          }

          StreamWrapper reader = null;
          try {
            reader = (StreamWrapper)((MelmeTro.MIRORELFileService)new FileServiceRouter(context)).Open(fileName, "r", false);
            byte[] buffer = new byte[10240];
            int read;

            // The loop stops when ReadBlock returns zero or less. Only the first read bytes of
            // each block are written, so a short final block adds no stale bytes. For example, a
            // 25000-byte file is written as 10240, 10240 and 4520 bytes.
            while ((read = reader.ReadBlock(buffer, 0, 10240)) > 0) {
              output.Write(Asn1Codec.PemEncodingHelper.CopyRange(buffer, 0, read));
            }
          }
          finally {
            // Errors while flushing or finishing the reader are discarded, so they cannot replace
            // the exception from the copy or fail a copy that succeeded.
            try {
              if (reader != null) {
                reader.Flush();
                reader.Finish();
              }
            }
            catch (Exception) {
            }
          }
        }
      }
      catch (Exception e) {
        // Every failure is wrapped together with the rendered file name, including failures in
        // path resolution, opening or writing.
        throw new LocatedMirorelException("mirorel:includec", "Could not include file " + fileName + ". " + CodecException.GetMessage(e), directive.itsNode);
      }
    }

    public void WriteElement(CodeBuilder builder) {
      if (builder is DefaultCodeBuilder) {
        WriteCode((DefaultCodeBuilder)builder);
      }
      else {
        builder.ThrowUnsupported("mirorel:includec");
      }
    }

    /// <summary>
    /// Writes the node expression first when a node exists. Then it emits
    /// MIRORELIncludecKeyWord.Exec with two arguments: a constructor call for that class, given the
    /// template and the literal getWorkingDirectory(), and the builder's context expression.
    /// </summary>
    private void WriteCode(DefaultCodeBuilder builder) {
      if (this.itsNode != null) {
        builder.WriteExpression(this.itsNode).NewLine();
      }
      builder.Write("MIRORELIncludecKeyWord").Write(".Exec(");
      builder.WriteConstructorCall("MIRORELIncludecKeyWord", new object[] { itsValueProxy, "getWorkingDirectory()" }).Write(", ");
      builder.WriteContext().Write(")").EndStatement();
    }

    internal static object GetReaderValue<T0>(T0 reader, int index, short marker, char variant) where T0 : System.Data.Common.DbDataReader {
      return reader.GetValue(index);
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
