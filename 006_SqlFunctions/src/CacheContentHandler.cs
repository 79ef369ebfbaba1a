/*
 * Collects the text of elements whose paths were registered, while a MetadataForwarder built in
 * TryInitialize reads a document and calls back into this handler. MatchPathInList extends
 * PathBuilder with each element's local name and turns IsCapturing on when a registered path
 * matches. AppendText and AppendValue then fill ContentBuffer. FlushCachedContent stores the
 * buffer under the current path in mValueStrings and trims the path back to the parent. Register
 * paths with RegisterPath before element events arrive, since only paths already in the list can
 * turn capture on.
 */
using System;
using System.Collections;



namespace SqlFunctions
{
	/// <summary> Collects the text of the elements whose paths were registered
	/// while a document is being read.
	/// </summary>
	internal class CacheContentHandler : ContentHandlerBase
	{
		public CacheContentHandler()
		{
		}

		/// <summary> Receive notification of the start of an element.
		/// </summary>
		public virtual void MatchPathInList(string sNS, string sQName, string sAttName, bool tempBool)
		{
			// Both the path and the matching use the local name, so 'x:item' adds only 'item' to
			// the path.
			sQName = StripPrefix(sQName);
			PathBuilder.TO("/").TO(sQName);

			string str = PathBuilder.ToString();
			// Stops at the first registered path that StringUtil.n accepts for the current path;
			// if none does, or the list is empty, IsCapturing keeps its earlier value.
			System.Collections.IEnumerator enumeratorl = this.mExpectedPaths.GetEnumerator();
			try
			{
				while (enumeratorl.MoveNext())
				{
					string tVal = (string) enumeratorl.Current;
					if (StringUtil.n(tVal, str))
					{
						IsCapturing = true;
						break;
					}
				}
			}
			finally
			{
				// The enumerator is disposed in finally even when StringUtil.n throws.
				System.IDisposable tempValid_enumeratorl = enumeratorl as System.IDisposable;
				if (tempValid_enumeratorl != null)
					tempValid_enumeratorl.Dispose();
			}
		}


		/// <summary> Receive notification of the end of an element.
		/// </summary>
		public virtual void FlushCachedContent(string sNS, string sQName, string sAttName, bool tempBool)
		{
			sQName = StripPrefix(sQName);
			string vStr;

			if (IsCapturing)
			{
				try
				{
					vStr = PathBuilder.ToString();
					// Repeated matches of one path collect in document order in one list, so two
					// elements at the same path give a two-item list.
					if (mValueStrings.ContainsKey(vStr))
					{
						mValueStrings.Get(vStr).Add(ContentBuffer.ToString());
					}
					else
					{
						TypedList<string> vData = new TypedList<string>();
						vData.Add(ContentBuffer.ToString());
						mValueStrings.Replace(vStr, vData);
					}
				}
				finally
				{
					// Capture ends and a fresh buffer starts even if storing throws, so text from
					// this element is not carried into the next match.
					IsCapturing = false;
					ContentBuffer = new TextBuilder();
				}
			}
			// The new length is PathBuilder.W() less the stripped name and its '/' separator,
			// which is the part MatchPathInList added for this element.
			int tHier = PathBuilder.W() - (sQName.Length + 1);
			PathBuilder.SetLength(tHier);
		}


		/// <summary> Receive notification of character data
		/// </summary>
		public void AppendText(string tempString)
		{
			if (IsCapturing)
			{
				try
				{
					// A failed unescape is recorded in ErrorBuffer instead of being thrown, and
					// that piece of text is not buffered.
					ContentBuffer.TO(Utilities.UnescapeXml(tempString));
				}
				catch (System.Exception tMal)
				{
					ErrorBuffer.TO(Utilities.GetMessage(tMal));
				}
			}
		}

		public void OnIgnoredEventOne(string pValue)
		{
		}


		public void OnIgnoredEventTwo(string pLch)
		{
		}


		public void OnIgnoredEventThree(int pInt, string tempString)
		{
		}

		public void OnIgnoredEventFour(string pData, string[] tempString)
		{
		}


		public void OnIgnoredEventFive(string pName)
		{
		}


		public void OnIgnoredEventSix(string pName)
		{
		}


		public void OnIgnoredEventSeven(string pName)
		{
		}

		public void AppendValue(string data, string target)
		{
			// Buffers the target argument, not data, and only while capturing.
			if (IsCapturing)
			{
				ContentBuffer.TO(target);
			}
		}


		public void OnIgnoredEventEight(string data, string target)
		{
		}

		/// <summary> Returns the name without its namespace prefix.
		/// </summary>
		protected internal string StripPrefix(string pVar)
		{
			// Only the first ':' splits, so 'a:b:c' gives 'b:c'; a name without ':' comes back
			// unchanged.
			int pIndex = pVar.IndexOf(':');
			string pOut;
			if (pIndex > -1)
			{
				pOut = pVar.Substring(pIndex + 1);
			}
			else
			{
				pOut = pVar;
			}
			return pOut;
		}

		protected internal TextBuilder PathBuilder = new TextBuilder();
		protected internal TextBuilder ContentBuffer = new TextBuilder();
		/// <summary>
		/// Set by MatchPathInList and cleared only in FlushCachedContent after the text is stored.
		/// </summary>
		protected internal bool IsCapturing = false;
		protected internal TextBuilder ErrorBuffer = new TextBuilder();

		private TypedList<string> mExpectedPaths = new TypedList<string>();
		/// <summary>
		/// Maps each full matched path to its captured texts, in the order they were captured.
		/// </summary>
		private TypedHashtable<string, TypedList<string>> mValueStrings = new TypedHashtable<string, TypedList<string>>();

		private string mEncoding = "utf-8";

		public void RegisterPath(string pExpectedPath)
		{
			this.mExpectedPaths.Add(pExpectedPath);
		}

		public bool TryInitialize(string pData)
		{
			// Each call builds a new forwarder over this handler and configures it before
			// SetFilter receives the data.
			Reader = new MetadataForwarder(this);
			Reader.SetMode(false);
			Reader.SetFlag(false);
			Reader.GetMetadataFor("CacheContent=false");
			Reader.GetMetadataFor("CheckPendingException=false");
			Reader.SetFilter(pData);

			// Success depends on ErrorBuffer, which AppendText fills when unescaping fails; errors
			// from earlier calls are not cleared here.
			return ErrorBuffer.W() == 0;
		}

		protected internal MetadataForwarder Reader;
	}
}
