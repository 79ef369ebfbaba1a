/*
 * Runs XML text through a chain of processors. Input enters the first processor through SetInput
 * or ProcessText. Each processor is registered with this pipe as its listener and calls back with
 * its index. PassToNext and PassEmptyToNext forward text and flushes to the next processor, and
 * text from the last processor is appended to Output. Subclasses such as DigestPipe replace this
 * last step.
 */
namespace Asn1Codec
{
	internal partial class TransformPipe : XmlAlgorithmMapper, IWriteListener
	{
		/// <summary>
		/// Byte counter that DigestPipe maintains; ResetDocument does not clear it.
		/// </summary>
		internal long ProcessedLength;
		protected internal EntryList Processors = new EntryList();
		protected internal ByteBuffer3 Output = new ByteBuffer3();
		
		internal TransformPipe ()
		{
			this.ResetDocument();
		}
		
		/// <summary>
		/// Returns the number of processors; callers treat count - 1 as the index of the last one.
		/// </summary>
		public int IsRunningOnMono ()
		{
			//return the number of steps in the pipe
			int ac = Processors.GetCount();
			return ac;
			
		}
		
		/// <summary>
		/// ac is the namespace list pushed into the new processor, and ad its mode. The processor
		/// gets the pipe as its listener and its list position as its indent level.
		/// </summary>
		public void AddProcessor (string ac, int ad)
		{
			//append a new namespace processor to the pipe
			NamespaceXmlWriter af = new NamespaceXmlWriter(null, new System.Object());
			
			EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, System.Object>(Processors, af, 647, 'ʑ');
			// The processor is read back from the list, so the settings below apply to the stored
			// entry.
			af = (NamespaceXmlWriter) Processors.PeekItem(Processors.GetCount() - 1);
			af.SetListener(this);
			((XmlAlgorithmMapper) af).SetWriter(GetWriter());
			af.SetIndentLevel(Processors.GetCount() - 1);
			af.SetFullDocument(false);
			af.SetMode(ad);
			af.PushNamespaces(ac);
			// Buffering is turned on only when a log writer is attached.
			if (((XmlAlgorithmMapper) af).GetWriter() != null) 
			{
				af.SetBuffered(true);
			}
		}
		
		
		/// <summary>
		/// ac is a transform name that must map to a canonicalization index, or an exception is
		/// thrown; ad is the text given to WriteText3; af and aj set the closed and
		/// newline-normalizing flags; an is passed to QueryProperty.
		/// </summary>
		public void AddTransform (string ac, string ad, bool af, bool aj, string an)
		{
			//append a new processor for the specified XML transform
			XmlPrettyWriter ap = new XmlPrettyWriter(this, new System.Object());
			
			EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, System.Object>(Processors, ap, 956, 'Ϊ');
			ap = (XmlPrettyWriter) Processors.PeekItem(Processors.GetCount() - 1);
			ap.SetListener(this);
			((XmlAlgorithmMapper) ap).SetWriter(GetWriter());
			ap.SetIndentLevel(Processors.GetCount() - 1);
			((XmlOutputWriter) ap).SetFullDocument(false);
			ap.WriteText3(ad);
			ap.SetState(this.GetCanonicalizationIndex(ac));
			ap.SetClosed(af);
			ap.SetNormalizeNewlines(aj);
			ap.QueryProperty(an);
			if (((XmlAlgorithmMapper) ap).GetWriter() != null) 
			{
				((XmlOutputWriter) ap).SetBuffered(true);
			}
		}
		
		/// <summary>
		/// Drops all processors and empties Output.
		/// </summary>
		public override void ResetDocument()
		{
			//initialize the member fields
			TableInfoCollection.ClearList<System.Collections.ArrayList>(Processors, 238, 201);
			Output.Clear();
		}
		
		
		/// <summary>
		/// ad marks the final chunk and triggers a log of the pipe state. With no processors the
		/// input is dropped, and only logging can occur.
		/// </summary>
		public void SetInput (string ac, bool ad)
		{
			if (Processors.GetCount() > 0) 
			{
				XmlOutputWriter af = (NamespaceXmlWriter) Processors.PeekItem(0);
				af.WriteText(ac, ad);
			}
			
			if (ad) 
			{
				LogPipeState();
			}
		}
		
		/// <summary>
		/// Output is cleared first, so the result holds only this run; the string is set as the
		/// first processor's namespace URI, and that processor is then flushed.
		/// </summary>
		public void ProcessText (string ac)
		{
			//pass the string to the first processor
			Output.Clear();
			if (Processors.GetCount() > 0) 
			{
				XmlOutputWriter ad = (NamespaceXmlWriter) Processors.PeekItem(0);
				ad.SetNamespaceUri(ac);
				ad.Flush2();
			}
			
			LogPipeState();
		}
		
		public virtual string IsWindowsPlatform ()
		{
			//return the output of the pipe
			string result = Output.GetValue();
			return result;
		}
		
		/// <summary>
		/// Forwards text by index; with 3 processors, index 0 feeds processor 1, and index 2
		/// appends to Output.
		/// </summary>
		public virtual void PassToNext (int ac, string ad)
		{
			//pass the string to the next processor, or to the output after the last one
			XmlOutputWriter af;
			if (ac < this.IsRunningOnMono() - 1) 
			{
				af = (NamespaceXmlWriter) Processors.PeekItem(ac + 1);
				af.WriteText(ad, false);
			}
			else 
			{
				Output.Append(ad);
			}
		}
		
		/// <summary>
		/// The flush travels down the chain; when the last processor flushes, the base pipe does
		/// nothing.
		/// </summary>
		public virtual void PassEmptyToNext (int ac)
		{
			//flush the next processor
			XmlOutputWriter ad;
			if (ac < this.IsRunningOnMono() - 1) 
			{
				ad = (NamespaceXmlWriter) Processors.PeekItem(ac + 1);
				ad.WriteText("", true);
			}
		}
		
		/// <summary>
		/// Maps a transform name to a fixed index, with separate values for the variants with and
		/// without comments; any other name throws code 602.
		/// </summary>
		private int GetCanonicalizationIndex (string ac)
		{
			int result = - 1;
			System.Object af = new ByteBuffer3();
			((ByteBuffer3) af).Set(ac);
			if (((ByteBuffer3) af).Matches(ExcC14NName)) 
			{
				result = 2;
			}
			else if (((ByteBuffer3) af).Matches(ExcC14NCommentsName)) 
			{
				result = 3;
			}
			else if (((ByteBuffer3) af).Matches(C14NName)) 
			{
				result = 0;
			}
			else if (((ByteBuffer3) af).Matches(C14NCommentsName)) 
			{
				result = 1;
			}
			else if (((ByteBuffer3) af).Matches(C14N11Name)) 
			{
				result = 4;
			}
			else if (((ByteBuffer3) af).Matches(C14N11CommentsName)) 
			{
				result = 5;
			}
			else 
			{
				System.Object lk = new ByteBuffer3();
				((ByteBuffer3) lk).Set("The transform method '{0}' is not supported.");
				((ByteBuffer3) lk).Replace("{0}", ac);
				throw new OpmlException(602, ((ByteBuffer3) lk).GetValue());
			}
			
			return result;
		}
		
		/// <summary>
		/// Without a writer nothing is logged; otherwise each processor's input and the final
		/// Output are written.
		/// </summary>
		protected internal virtual void LogPipeState ()
		{
			//handle logging
			if (GetWriter() == null) 
			{
				return ;
			}
			
			this.ReportWarning(this.FormatWithIndex("The pipe contains {0} XML processors.", Processors.GetCount()));
			for (int i = 0; i < Processors.GetCount(); i ++) 
			{
				System.Object ad = (NamespaceXmlWriter) Processors.PeekItem(i);
				this.ReportWarning(this.FormatWithIndex("Input for processor {0}:", i));
				this.ReportWarning(((NamespaceXmlWriter) ad).IsRunningOnMono());
				((NamespaceXmlWriter) ad).GetLength("");
			}
			
			this.ReportWarning("Output for the last processor:");
			this.ReportWarning(Output.GetValue());
		}
	}
}
