/*
 * Converts script files found under the feed's output location into .java files in a given output
 * directory. Exec takes the start folder from the underlying context's output options, and
 * CompileDirectory walks it recursively. Each matching file is passed through FormatText and the
 * result is saved.
 */
using System;
using MelmeTro;
using Ciphers;

namespace MelmeTro.AppOps
{
  public class Compile : MIRORELOperation {
    /// <summary>
    /// Returns the operation's descriptor listing its inputs; only outputdirectory is marked
    /// required.
    /// </summary>
    public string Info() {
      return "<mirorel:info desc='Compiles scripts.'><input name='outputdirectory' description='The output directory.' req='true'/><input name='encoding' description='The incoming file encoding.'/><input name='language' description='The output file language.'/></mirorel:info>";
    }

    public void Exec(MIRORELContext ctx) {
      try {
        FeedContext rctx = ((MirorelCallContext)ctx).GetUnderlyingContext();
        IFileService fs = (IFileService)ctx.GetService("file.service");

        CompileDirectory(ctx, rctx.GetOutputOptions().Filename, "", fs);
      } catch (Exception ex) {
        // Any failure, including a duplicate output file, is reported as a compile error carrying
        // only the original message.
        throw new MIRORELException("compile", ex.Message);
      }
    }

    private void CompileDirectory(MIRORELContext ctx, String basepath, String relativepath, IFileService rfs) {
      FeedContext rctx = ((MirorelCallContext)ctx).GetUnderlyingContext();
      String filename = new Asn1Codec.FileItem(basepath, relativepath).GetPathOrDefault();

      CertificateRecord[] files = rfs.GetFiles(filename, "*", "all");

      if (files != null)
        for (int i = 0; i < files.Length; i++) {
          CertificateRecord file = files[i];

          // Records whose Thumbprint is "file" are files; every other record is treated as a
          // folder and recursed into, with its name appended to relativepath.
          if (file.Thumbprint.Equals("file")) {
            if (file.Subject.EndsWith(".mirorel") || file.Subject.EndsWith(".rst") || file.Subject.EndsWith(".rsd") || file.Subject.EndsWith(".rsc")) {
              // Dots and dashes become underscores, so "a-b.mirorel" maps to "a_b_mirorel.java";
              // subfolders are flattened, so equal names in different folders collide.
              Asn1Codec.FileItem ofp = new Asn1Codec.FileItem(ctx.GetInput("outputdirectory"), file.Subject.Replace(".", "_").Replace("-", "_") + ".java");

              // An existing output file stops the whole walk, and files already written stay in
              // place.
              if (ofp.IsAccessible())
                throw new Exception("Duplicate file detected. The file " +  ofp.GetDirectoryName() + " could not be written.");

              ExpressionEvaluator.SaveToFile(ctx, ExpressionEvaluator.ToBytes(rctx.FormatText(new Asn1Codec.FileItem(relativepath, file.Subject).GetOriginalPath(), ctx.GetInput("encoding"), ctx.GetInput("language"))), ofp.GetPathOrDefault(), true, false);
            }

          } else {
            CompileDirectory(ctx, basepath, new Asn1Codec.FileItem(relativepath, file.Subject).GetOriginalPath(), rfs);
          }
        }
    }
  }
}
