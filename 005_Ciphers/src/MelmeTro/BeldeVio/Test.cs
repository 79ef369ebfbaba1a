/*
 * Test operation that runs a template or script file and checks its output: Exec renders the file
 * into an in-memory stream through a cloned context, compares those bytes with an optional
 * expected-output file, optionally saves them, and reports OK or a message as the result output.
 */
using System;

using MelmeTro;
using MelmeTro.BeldeVio;
using MelmeTro.FeedOps;

using System.IO;

using MelmeTro.AppOps;

using Ciphers;

namespace MelmeTro.BeldeVio
{
	public class Test: MIRORELOperation
	{
		/// <summary>
		/// Returns the descriptor text that declares this operation's inputs and its output.
		/// </summary>
		public string Info()
		{
			string info =
				"\r\n\t\t\t\t<mirorel:info desc='Tests a template or a script.'>\r\n                     " + AssemblyUtil.MirorelNamespaceDecl + "\r\n                   <input name=file desc='The template or script file.' required=true/>\r\n                   <input name=output desc='Optional file containing expected output.'/>\r\n                   <input name=saveto desc='Optional file to save the output to.'/>\r\n                   <output name=result desc='Test result: OK or an error message.' />\r\n\t\t\t\t</mirorel:info>";
			return info;
		}
		
		public void Exec(MIRORELContext ctx)
		{						
			FeedContext melmeTro = ((MirorelCallContext)ctx).GetUnderlyingContext();
		
			// Read before the try, so an exception here is not turned into a result message.
			string file = ctx.GetInput("file").Trim();
			string output = ctx.GetInput("output");
			string saveOutput = ctx.GetInput("saveto");
			
			string result = "OK";

			MemoryStream output_stream = new MemoryStream();
			FileStream fos = null;
			FileStream outfos = null;
			
			try
			{
				FeedContext fp = melmeTro.CloneContext(new FeedProcessor(null), null, (StreamWrapper)(Stream)output_stream);
				fp.CallFunction(file, null, null, null, null);			

				if (output != null)
				{
					fos = new FileStream(output, FileMode.Open);
					// Despite its name, this array holds the output the file just produced; the
					// opened file supplies the expected bytes.
					byte[] expected = output_stream.ToArray();
					
					bool same = true;

					for (int i = 0; i < expected.Length; i ++)
					{
						int c;
						
						if ((c = fos.ReadByte()) != expected[i])
						{
							same = false;
							break;
						}
					}

					if (same)
					{
						// After all produced bytes match, any further byte in the file means it is
						// longer, which also counts as a mismatch; e.g. produced ab against a file
						// holding abc.
						if (fos.ReadByte() != -1)
						{
							same = false;
						}
					}
					
					if (saveOutput != null)
					{
						FileInfo fi = new FileInfo(saveOutput);
						if (fi.Exists)
							fi.Delete();
						
						outfos = new FileStream(saveOutput, FileMode.Create);
						outfos.Write(expected, 0, expected.Length);
					}
					
					if (!same)
					{
						result = "The output and the expected output do not match.";
					}
				}
				else if (saveOutput != null)
				{
					byte[] produced = output_stream.ToArray();
					outfos = new FileStream(saveOutput, FileMode.Create);
					outfos.Write(produced, 0, produced.Length);
				}
			}
			catch(Exception e)
			{
				// Any failure, including a missing expected-output file, becomes the result text
				// instead of propagating.
				result = e.Message;
			}
			finally
			{
				if (fos != null)
				{
					fos.Close();
				}
				if (outfos != null)
				{
					outfos.Close();
				}
			}

			ctx.SetOutput("result", result);
			ctx.PushItem();
		}
		
	}
}
