using System;
using System.Collections;
using System.IO;

namespace kwo170n
{
   	#region Public/General Classes.
    /// <summary>
    /// Exception thrown when an enumeration has no more elements.
    /// </summary>
    internal sealed class NoMoreElementsException : Exception
    {
        #region Constructors
        /// <summary>
        ///     Constructor.
        /// </summary>
        internal NoMoreElementsException() : base("No more elements.")
        {

        }
        #endregion

        /// <summary>
        /// Sets the last write time of a file system entry.
        /// </summary>
        /// <typeparam name="T0"></typeparam>
        /// <param name="info"></param>
        /// <param name="time"></param>
        internal static void SetLastWriteTime<T0>(T0 info, DateTime time) where T0 : FileSystemInfo
        {
            info.LastWriteTime = time;
        }
    }
	#endregion
	
    #region Private/Internal Classes
    /// <summary>
    /// Enumerator over a list of objects.
    /// </summary>
    internal class ListEnumerator
    {
        internal ListEnumerator()
        {
            this.position = 0x0;
            this.data.w = null;
        }

        internal ListEnumerator(ArrayList w)
        {
            this.position = 0x0;
            this.data.w = w;
        }

        #region Private Member Variables
        /// <summary>
        /// Index within the list.
        /// </summary>
        private int position;
        internal int number;
        internal string name;
        internal bool flag;
        internal char symbol;
        private FQY.R data;
        internal string text;
        internal bool groupTokens;
        internal char maxDelimiter;
        #endregion

        #region Public Methods
        /// <summary>
        /// Hands back the next object in the list.
        /// </summary>
        /// <returns></returns>
        public virtual object Next()
        {
            if ((this.data.w == null) || (position >= this.data.w.Count))
            {
                throw new NoMoreElementsException();
            }
            return this.data.w[position++];
        }

        /// <summary>
        /// Returns true if the list has elements that were not visited yet.
        /// </summary>
        /// <returns></returns>
        public virtual bool HasMore()
        {
            if (!(this.data.w == null || this.position >= this.data.w.Count))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
		#endregion
    }
    
    /// <summary>
    /// Breaks a string into tokens separated by a set of delimiter characters.
    /// </summary>
    internal sealed class StringTokenizer : ListEnumerator
    {
		#region Private Member Variables.
		private int tokenStart = -1;
		private void UpdateMaxDelimiter()
		{
			if (state.K == null)
			{
				this.maxDelimiter = '\0';
				return;
			}
			
			char c = '\0';

			for (int i = 0; i < state.K.Length; ++i)
			{
				char z = state.K[i];
				if (c < z)
				{
					c = z;
				}
			}
			
			this.maxDelimiter = c;
		}
		
		private RgS.j state = new RgS.j();
		#endregion
		
		#region Construction/Destruction
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="s">String to Process.</param>
		/// <param name="delim">Delimiting characters.</param>
		/// <param name="groupTok">Return single delimiters as tokens.</param>
		internal StringTokenizer(string s, string delim, bool groupTok)
		{
			#region String Tokenizer Constructor.

			this.state.f = 0x0;
			this.tokenStart = -1;
			this.state.E = false;
          
			if (s == null)
			{
				s = "";
			}
			
			this.text = s;
			this.state.l = s.Length;
			this.state.K = delim;
			this.groupTokens = groupTok;
			this.UpdateMaxDelimiter();
			
	        #endregion
		}

		internal StringTokenizer(string s, string delim)
		: this(s, delim, false)
		{
		}

		internal StringTokenizer(string s) : 
			this(s, " \t\n\r\f", false)
		{
		}
		#endregion

		#region Private Helper Methods.
		
		/// <summary>
		/// Skips Delimiters from a given Start Position.
		/// </summary>
		/// <param name="nStart">Position to Start Skipping From.</param>
		private int SkipDelimiters(int nStart)
		{
			if (this.state.K == null)
			{
				throw new NullReferenceException();
			}

			int nPos = nStart;
			
			while (!this.groupTokens && nPos < this.state.l)
			{
				char c = this.text[nPos];
				
				if (c > this.maxDelimiter || this.state.K.IndexOf(c) < 0)
				{
					break;
				}
			
				nPos++;
			}
			
			return nPos;
		}

		/// <summary>
		/// Scans to the end of the token starting at a given position.
		/// </summary>
		/// <param name="nStart">Position the token starts at.</param>
		private int ScanToken(int nStart)
		{
			int nPos = nStart;

			while (nPos < this.state.l)
			{
				char c = this.text[nPos];

				if (c <= this.maxDelimiter && this.state.K.IndexOf(c) >= 0)
				{
					break;
				}

				nPos++;
			}

			if (this.groupTokens && nStart == nPos)
			{
				char c = this.text[nPos];
				if (c <= this.maxDelimiter && this.state.K.IndexOf(c) >= 0)
				{
					nPos++;
				}
			}
			return nPos;
		}
        #endregion

		#region Public Member Methods
		/// <summary>
		/// Determines if we've got more Tokens left.
		/// </summary>
		/// <returns>True if has more tokens.</returns>
		internal bool HasMoreTokens()
		{
			this.tokenStart = this.SkipDelimiters(this.state.f);
			return this.tokenStart < this.state.l;
		}

		/// <summary>
		/// Gets the Next Token from this class.
		/// </summary>
		/// <returns>Next Token</returns>
		internal string NextToken()
		{
			this.state.f = this.tokenStart >= 0 && !this.state.E ? this.tokenStart : this.SkipDelimiters(this.state.f);
			this.state.E = false;
			this.tokenStart = -1;
			if (this.state.f >= this.state.l)
			{
				throw new Exception();
			}

			int nOldStart = this.state.f;
			this.state.f = this.ScanToken(this.state.f);
			return this.text.Substring(nOldStart, this.state.f - nOldStart);
		}

		/// <summary>
		/// Set a new Delimiting String.
		/// </summary>
		/// <param name="s">New Delimiter String to Use.</param>
		/// <returns>Next token based on new delimiter.</returns>
		internal string NextToken(string s)
		{
			this.state.K = s;
			this.state.E = true;
			this.UpdateMaxDelimiter();

			return this.NextToken();
		}
		#endregion

		#region IEnumerator Members.
		/// <summary>
		/// Method we can call on an Enumerator to see if it has more elements.
		/// </summary>
		/// <returns>True if more elements exist.</returns>
		public override bool HasMore()
		{
			return this.HasMoreTokens();
		}

		/// <summary>
		/// Gets the Next Thing from the Stream.
		/// </summary>
		/// <returns>Next Token.</returns>
		public override object Next()
		{
			return this.NextToken();
		}
		#endregion

        #region Public Methods
        /// <summary>
        /// Counts Words Left in this class.
        /// </summary>
        /// <returns>Word Count.</returns>
        internal int CountTokens()
		{
			int nCount = 0;
			int nPos = this.state.f;
			
			while (nPos < this.state.l)
			{
				nPos = this.SkipDelimiters(nPos);
				if (nPos >= this.state.l)
				{
					break;
				}
				nPos = this.ScanToken(nPos);
				nCount++;
			}

			return nCount;
		}
        #endregion
    }
    #endregion
}
