/*
 * Computes a digest over the output of an XML transform pipe instead of collecting that output as
 * text. PassToNext sends the last processor's text into the hasher and adds its byte count to
 * ProcessedLength, and other processors' text goes to the base pipe. PassEmptyToNext then closes
 * the hash and stores the encoded digest in Output. SetDigestMethod picks the hasher's algorithm
 * by name before data flows.
 */
namespace Asn1Codec
{
	internal sealed class DigestPipe : TransformPipe
	{
		/// <summary>
		/// Shared state for the pipe: the chosen digest method name, the text kept for logging, and
		/// the hash transform that receives the last processor's output.
		/// </summary>
		private MelmeTro.help.odata.CalviLia_p_Views_rst.DigestFields R;
		public DigestPipe ()
		{
			
			System.Object ac = new ByteBuffer3();
			R.DigestMethod = (ByteBuffer3) ac;
			System.Object ad = new ByteBuffer3();
			R.DigestLog = (ByteBuffer3) ad;
			SessionBase af = new HashTransform(null, new System.Object());
			R.Hasher = (System.Object) af as HashTransform;
			
			R.Hasher.SetFinishedFlag(false);
			ProcessedLength = 0L;
		}
		
		public void SetDigestMethod (string ac)
		{
			//set the hash algorithm of this processor
			R.DigestMethod.Set(ac);
			// Each supported name selects a fixed algorithm id on the hasher. DigestMethod already
			// holds the new name, even when the name is rejected below.
			if (R.DigestMethod.Matches("SHA1")) 
			{
				R.Hasher.SetAlgorithmId(0);
				return ;
			}
			
			if (R.DigestMethod.Matches(Sha256Name)) 
			{
				R.Hasher.SetAlgorithmId(2);
				return ;
			}
			
			if (R.DigestMethod.Matches(Sha512Name)) 
			{
				R.Hasher.SetAlgorithmId(4);
				return ;
			}
			
			// Any other name ends in an OpmlException with code 602 and the rejected name in its
			// message.
			System.Object ad = new ByteBuffer3();
			((ByteBuffer3) ad).Set("The hash algorithm '{0}' is not supported.");
			((ByteBuffer3) ad).Replace("{0}", ac);
			throw new OpmlException(602, ((ByteBuffer3) ad).GetValue());
		}
		
		public void SetLength (long ac)
		{
			//set the processed byte count
			ProcessedLength = ac;
		}
		
		/// <summary>
		/// Returns the byte count gathered by PassToNext, not the pipe's text output.
		/// </summary>
		public long IsWindowsPlatform ()
		{
			return ProcessedLength;
		}
		
		public override void PassToNext (int ac, string ad)
		{
			//hash the output of the last processor
			System.Array af;
			// Only the last processor, at index count - 1, is hashed; for example, with 3
			// processors only index 2 reaches the hasher.
			if (ac == this.IsRunningOnMono() - 1) 
			{
				RecordForLog(ad);
				af = BufferHelper.ToBytes(ad);
				// The count uses the byte form from BufferHelper.ToBytes, so it can differ from
				// the string's character count.
				ProcessedLength += ((byte[]) af).Length;
				R.Hasher.TransformBlock((byte[]) af, false);
			}
			else 
			{
				base.PassToNext(ac, ad);
			}
		}
		
		public override void PassEmptyToNext (int ac)
		{
			//finish the digest value after the last processor
			if (ac == this.IsRunningOnMono() - 1) 
			{
				// An empty block passed with the final flag set completes the hash; the encoded
				// value is then written into Output as text.
				R.Hasher.TransformBlock(new System.Byte[0], true);
				Output.Set(BufferHelper.ToText(BufferHelper.Encode(R.Hasher.IsSecurityBypassed())));
			}
			else 
			{
				base.PassEmptyToNext(ac);
			}
		}
		
		
		/// <summary>
		/// Logs the digest method, each processor's input, the hashed text and the digest, then
		/// empties the hashed-text log; without a writer nothing is logged or cleared.
		/// </summary>
		protected internal override void LogPipeState ()
		{
			//write to log
			if (GetWriter() == null) 
			{
				return ;
			}
			
			this.ReportWarning(this.FormatWithOne("The digest method of the pipe is {0}.", R.DigestMethod.GetValue()));
			this.ReportWarning(this.FormatWithIndex("There are {0} XML processors.", Processors.GetCount()));
			for (int i = 0; i < Processors.GetCount(); i ++) 
			{
				System.Object ad = (NamespaceXmlWriter) Processors.PeekItem(i);
				this.ReportWarning(this.FormatWithIndex("Input for processor {0}:", i));
				this.ReportWarning(((NamespaceXmlWriter) ad).IsRunningOnMono());
				((NamespaceXmlWriter) ad).GetLength("");
			}
			
			this.ReportError("Output for the last processor:");
			
			this.ReportError(R.DigestLog.GetValue());
			
			this.ReportWarning("The digest value of the pipe:");
			this.ReportWarning(Output.GetValue());
			R.DigestLog.Clear();
		}
		
		/// <summary>
		/// Appends the hashed text only when the writer's log level is 3, so the log buffer stays
		/// empty at other levels.
		/// </summary>
		private void RecordForLog (string ac)
		{
			//keep the hashed text only at the most detailed log level
			if (GetWriter() != null && GetWriter().GetLogLevel() == 3) 
			{
				R.DigestLog.Append(ac);
			}
		}
	}
}
