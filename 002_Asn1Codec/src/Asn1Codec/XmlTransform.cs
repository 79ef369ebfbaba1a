/*
 * Keeps transform options, such as whitespace, line-ending, progress-event and validation flags
 * and the log level, together with progress counters for an XML writer. ReadConfigValue reads or
 * sets these options by name. It also runs a one-step TransformPipe when the "Transform" key is
 * given a value, using parameters stored earlier under "TransformOptions". The progress methods
 * compute a position and report it through NotifyStoreArray, and ReportIfAboveLevel reports
 * messages through NotifyStoreName; both hooks are empty here.
 */
namespace Asn1Codec
{
	internal partial class XmlTransform : NamespaceXmlWriter, ITransformOptions
	{
		protected internal bool PreserveWhitespace;
		protected internal bool NormalizeLineEndings;
		protected internal bool ReadFromProgressEvent;
		protected internal bool EnableValidation;
		protected internal bool WriteToProgressEvent;
		protected internal bool StrictMode;
		protected internal int LogLevel;
		protected internal long ByteOffset;
		protected internal int Progress;
		protected internal int RangeStart;
		protected internal int RangeEnd;
		internal StringList TransformList;
		internal int Position;
		internal int SegmentCount;
		internal CertificateHolder Certificate;
		internal CertificateHolder CertificateChain;
		internal bool Busy;
		/// <summary>
		/// Hook called by ReportIfAboveLevel; it does nothing here.
		/// </summary>
		public virtual void NotifyStoreName (string ac)
		{
		}
		
		public virtual void NotifyStoreArray (long ac, int ad, int af, bool[] aj)
		{
			//overridden by descendants to report progress
		}
		
		/// <summary>
		/// Returns PreserveWhitespace.
		/// </summary>
		public bool GetContent ()
		{
			return PreserveWhitespace;
		}
		
		public void SetPreserveWhitespace (bool ac)
		{
			PreserveWhitespace = ac;
		}
		
		/// <summary>
		/// Returns NormalizeLineEndings.
		/// </summary>
		public bool IsCheckPendingException ()
		{
			return NormalizeLineEndings;
		}
		
		public void SetNormalizeLineEndings (bool ac)
		{
			NormalizeLineEndings = ac;
		}
		
		public bool IsReadFromProgressEvent ()
		{
			return ReadFromProgressEvent;
		}
		
		public void SetReadFromProgressEvent (bool ac)
		{
			ReadFromProgressEvent = ac;
		}
		
		public bool IsWriteToProgressEvent ()
		{
			return WriteToProgressEvent;
		}
		
		public void SetWriteToProgressEvent (bool ac)
		{
			WriteToProgressEvent = ac;
		}
		
		public bool IsEnabledValidation ()
		{
			return EnableValidation;
		}
		
		public void SetEnableValidation (bool ac)
		{
			EnableValidation = ac;
		}
		
		public bool IsStrictMode ()
		{
			return StrictMode;
		}
		
		public void SetStrictMode (bool ac)
		{
			StrictMode = ac;
		}
		
		public int GetLogLevel ()
		{
			return LogLevel;
		}
		
		public void SetLogLevel (int ac)
		{
			LogLevel = ac;
		}
		
		public long GetByteOffset ()
		{
			return ByteOffset;
		}
		
		public void SetByteOffset (long ac)
		{
			ByteOffset = ac;
		}
		
		/// <summary>
		/// Returns the current progress value.
		/// </summary>
		public int IsSecurityBypassed ()
		{
			return Progress;
		}
		
		/// <summary>
		/// Sets the current progress value.
		/// </summary>
		public void PeekElement (int ac)
		{
			Progress = ac;
		}
		
		public int GetRangeStart ()
		{
			return RangeStart;
		}
		
		public void SetRangeStart (int ac)
		{
			RangeStart = ac;
		}
		
		public int GetRangeEnd ()
		{
			return RangeEnd;
		}
		
		public void SetRangeEnd (int ac)
		{
			RangeEnd = ac;
		}
		
		/// <summary>
		/// A message passes when its level is at or below LogLevel; with the default of 1, levels 0
		/// and 1 pass.
		/// </summary>
		public void ReportIfAboveLevel (string ac, int ad)
		{
			if (ad <= LogLevel) 
			{
				NotifyStoreName(ac);
			}
		}
		
		/// <summary>
		/// Progress is placed inside the range by percentage using integer math; for a range of 20
		/// to 60 at 50 percent, 20 + 40*50/100 = 40.
		/// </summary>
		public void SetRangeProgress (long ac, int ad, int af, int aj, int an, bool[] ap)
		{
			ByteOffset = ac;
			RangeStart = ad;
			RangeEnd = af;
			Progress = RangeStart + (RangeEnd - RangeStart)*aj/100;
			NotifyStoreArray(ByteOffset, Progress, an, ap);
		}
		
		public void UpdateProgress (int ac, int ad, bool[] af)
		{
			Progress = ac;
			NotifyStoreArray(ByteOffset, Progress, ad, af);
		}
		
		/// <summary>
		/// Reports a new byte offset without storing it in ByteOffset.
		/// </summary>
		public void UpdateByteProgress (long ac, int ad, bool[] af)
		{
			NotifyStoreArray(ac, Progress, ad, af);
		}
		
		public void ProcessInputText (string ac)
		{
			this.GetLength(ac);
		}
		
		public string GetInputString ()
		{
			return this.IsRunningOnMono();
		}
		
		public void SetInputString (string ac)
		{
			this.SetContent(ac);
		}
		
		//dump the input XML file or string for debug purpose
		protected internal void GetPosition ()
		{
			try 
			{
				if (SourceStream != null && SourceStream.ReadLength() >0) 
				{
					this.ReportWarning("Input source is a stream. There are "+SourceStream.ReadLength()+" available bytes.");
					return ;
				}
			}
			catch (System.Exception ac)
			{
				System.Exception ex = ac;
			}
			if (CountChars(this.GetNamespaceUri()) > 0) 
			{
				this.ReportWarning(FormatWithSingleArg("Input file is: ", this.GetNamespaceUri()));
			}
			else if (CountChars(this.IsRunningOnMono()) > 0) 
			{
				this.ReportWarning("Input XML is:");
				this.ReportWarning(this.IsRunningOnMono());
				this.ReportWarning("End of Input XML.");
			}
		}
		
		//apply transforms on the input XML with the appended transform
		public void RunTransform (string ac, string ad, string af, string aj, ByteBuffer3 an)
		{
			// Input shorter than 256 characters that contains no '<' goes to ProcessText; for
			// example, "doc.xml" takes that path, while any string with markup is fed in as a
			// final chunk.
			bool ap = CountChars(ac) < 256 && this.IndexOfText(ac, "<", 0) < 0;
			IWriteListener a = new TransformPipe();
			((TransformPipe) a).AddTransform(ad, af, PreserveWhitespace, NormalizeLineEndings, aj);
			if (ap) 
			{
				((TransformPipe) a).ProcessText(ac);
			}
			else 
			{
				((TransformPipe) a).SetInput(ac, true);
			}
			
			an.Set(((TransformPipe) a).IsWindowsPlatform());
		}
		
		/// <summary>
		/// Restores the defaults: line endings are normalized, LogLevel is 1 and all progress
		/// values are zero. This object is then set as its own log writer.
		/// </summary>
		public override void ResetDocument()
		{
			//reset the options
			base.ResetDocument();
			
			PreserveWhitespace = false;
			NormalizeLineEndings = true;
			ReadFromProgressEvent = false;
			WriteToProgressEvent = false;
			StrictMode = false;
			EnableValidation = false;
			LogLevel = 1;
			ByteOffset = 0L;
			Progress = 0;
			RangeStart = 0;
			RangeEnd = 0;
			((XmlAlgorithmMapper) this).SetWriter(this);
		}
		
		public virtual void Flush2 ()
		{
		}
		
		/// <summary>
		/// Splits ScratchBuffer, which is filled through "TransformOptions", at commas into a type
		/// and up to two more values. ac and ad are cleared first but af is not, so "a,b" leaves af
		/// unchanged.
		/// </summary>
		private void SplitTransformOptions (ByteBuffer3 ac, ByteBuffer3 ad, ByteBuffer3 af)
		{
			System.Object aj = new StringList();
			ac.Clear();
			ad.Clear();
			//split the transform options at the commas
			ReadNodesFromXml(ScratchBuffer.GetValue(), ",", (StringList) aj);
			if (((StringList) aj).GetCount() == 0) 
			{
				throw new OpmlException(602, "Transform type must not be empty");
			}
			ac.Set(((StringList) aj).GetAt(0));
			if (((StringList) aj).GetCount() > 1) 
			{
				ad.Set(((StringList) aj).GetAt(1));
			}
			
			if (((StringList) aj).GetCount() > 2) 
			{
				af.Set(((StringList) aj).GetAt(2));
			}
		}
		
		
		/// <summary>
		/// An OpmlException from the reset is caught and ignored, so construction does not fail on
		/// it.
		/// </summary>
		public XmlTransform (System.Object ac, System.Object ad):base(ac, ad)
		{
			try 
			{
				this.ResetDocument();
			}
			catch (OpmlException aj)
			{
				System.Exception af = aj;
			}
		}
		
		protected internal override string ReadConfigValue (ConnectionOptions7 ac)
		{
			string an;
			System.Object ad, af, aj;
			
			// A bare entry is a read and returns the current value; a non-bare entry sets the
			// value and returns "", except "Transform", which returns the transform result.
			if (ac.MatchesName("Transform") && !ac.IsBare()) 
			{
				ad = new ByteBuffer3();
				af = new ByteBuffer3();
				aj = new ByteBuffer3();
				this.SplitTransformOptions((ByteBuffer3) ad, (ByteBuffer3) af, (ByteBuffer3) aj);
				if (((ByteBuffer3) ad).Size() == 0) 
				{
					throw new OpmlException(602, "Transform type must not be empty");
				}
				// The type may arrive as a URI; it is turned into a name in place before the pipe
				// is built.
				this.MapCanonicalUriToName(((ByteBuffer3) ad).GetValue(), (ByteBuffer3) ad);
				// The entry's own value is the input to transform, and the result is kept in
				// OutputBuffer.
				this.RunTransform(ac.GetValue(), ((ByteBuffer3) ad).GetValue(), ((ByteBuffer3) af).GetValue(), ((ByteBuffer3) aj).GetValue(), OutputBuffer);
				an = (string)(OutputBuffer.GetValue());
			}
			else if (ac.MatchesName("TransformOptions")) 
			{
				if (ac.IsBare()) 
				{
					an = ScratchBuffer.GetValue();
				}
				else 
				{
					ScratchBuffer.Set(ac.GetValue());
					an = "";
				}
			}
			else if (ac.MatchesName("LogLevel")) 
			{
				if (ac.IsBare()) 
				{
					an = "" + GetLogLevel();
				}
				else 
				{
					SetLogLevel(ac.ParseInt());
					an = "";
				}
			}
			else if (ac.MatchesName("PreserveWhitespace")) 
			{
				if (ac.IsBare()) 
				{
					an = "" + GetContent();
				}
				else 
				{
					this.SetPreserveWhitespace(ac.ParseBool());
					an = "";
				}
			}
			else if (ac.MatchesName("NormalizeLineEndings")) 
			{
				if (ac.IsBare()) 
				{
					an = "" + IsCheckPendingException();
				}
				else 
				{
					SetNormalizeLineEndings(ac.ParseBool());
					an = "";
				}
			}
			else if (ac.MatchesName("ReadFromProgressEvent")) 
			{
				if (ac.IsBare()) 
				{
					an = "" + this.IsReadFromProgressEvent();
				}
				else 
				{
					SetReadFromProgressEvent(ac.ParseBool());
					an = "";
				}
			}
			else if (ac.MatchesName("WriteToProgressEvent")) 
			{
				if (ac.IsBare()) 
				{
					an = "" + this.IsWriteToProgressEvent();
				}
				else 
				{
					SetWriteToProgressEvent(ac.ParseBool());
					an = "";
				}
			}
			else 
			{
				// Names not handled here go to the base class.
				an = base.ReadConfigValue(ac);
			}
			
			return an;
		}
	}
}
