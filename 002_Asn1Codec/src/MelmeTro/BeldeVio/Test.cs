/*
 * Runs a template or script into an in-memory buffer and reports "OK", a mismatch message against
 * an expected-output file, or the message of any exception thrown. The captured output can also be
 * written to a file. A single result item is always pushed, even on failure.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using MelmeTro;
using Asn1Codec;

namespace MelmeTro.BeldeVio {

    public class Test : MIRORELOperation {
        public string Info() {
         return @"
				<mirorel:info desc='Tests a template or a script.'>
                     " + MirorelSupport.MirorelNamespaceDecl + @"
                   <input name=file desc='The template or script file.' required=true/>
                   <input name=output desc='Optional file containing expected output.'/>
                   <input name=saveto desc='Optional file to save the output to.'/>
                   <output name=result desc='Test result: OK or an error message.' />
				</mirorel:info>";
      }

		public void Exec (MIRORELContext ctx) {
         RequestContext server = ((OperationContext)ctx).GetSource();
         string file = MelmeTro.help.odata.IfHelpPage.NormalizeValue(ctx.GetInput("file"));
         string outputfile = ctx.GetInput("output");
         string saveto = ctx.GetInput("saveto");
         string res = "OK";
         MemoryStream output = new MemoryStream();
         Stream stream = null;
         Stream soutput = null;

         try {
            // Clones the request with its output sent to the MemoryStream, so the run's bytes can
            // be compared and saved afterwards.
            RequestContext server2 = server.CloneContext((DateBound)new FeedRequestHandler(null), null, (OutputStream)(Stream)output);
            server2.RunOperation(file, null, null, null, null);

            if (outputfile != null) {
               stream = new FileStream(outputfile, FileMode.Open);
               byte[] outbytes = output.ToArray();
               bool cmp = true;

               // Compares byte by byte. ReadByte returns -1 at end of file, which never equals a
               // byte, so an expected file shorter than the output fails here.
               for (int i = 0; i < outbytes.Length; i++) {
                  int b = stream.ReadByte();

                  if (b != outbytes[i]) {
                     cmp = false;
                     break;
                  }
               }

               // Catches an expected file longer than the output: if all output bytes matched, any
               // further byte means extra content, as with expected "abc\n" against output "abc".
               if (cmp) {
                  if (stream.ReadByte() != -1)
                     cmp = false;
               }

               if (!cmp) {
                  res = "The output and the expected output do not match.";
               }
            }

            if (saveto != null) {
               byte[] savebytes = output.ToArray();
               FileInfo fInfo = new FileInfo(saveto);

               // Any existing file is removed before the output is written.
               if (fInfo.Exists) {
                  fInfo.Delete();
               }

               soutput = new FileStream(saveto, FileMode.Create);
               soutput.Write(savebytes, 0, savebytes.Length);
            }
         } catch (Exception x) {
            res = x.Message;
         } finally {
            if (stream != null) 
               stream.Close();

            if (soutput != null)
               soutput.Close();
         }

         ctx.SetOutput("result", res);
         ctx.PushItem();
		}

        /// <summary>
        /// Groups a name, value, text and node; LayoutKind.Auto lets the runtime choose the field
        /// order.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        internal struct ProbeRecord {
            internal string Name;
            internal string Value;
            internal string Text;
            internal PathNode2 Node;
        }
   } //Test
}
