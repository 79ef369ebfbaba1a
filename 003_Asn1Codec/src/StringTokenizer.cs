/*
 * Splits a text into successive tokens separated by a delimiter string, one per NextToken call;
 * the end index of the last token, kept in state.j and starting at -1, tells NextToken where to
 * resume and RemainingText where to cut.
 */
using System;
namespace Asn1Codec
{
	internal sealed class StringTokenizer 
	{
		public const string EmptyValue = "";

        private int start;
        private PgpVerifier.ArmorHeader state;

    	#region Constructors

		internal StringTokenizer(string text, string delimiter)
		{
			this.state = new PgpVerifier.ArmorHeader();
			this.state.j = -1;
			this.state.X = ((text != null)) ? text : "";
			this.state.F = ((delimiter != null)) ? delimiter : "";
		} //StringTokenizer

        #endregion 

	    #region Public Methods

		internal string NextToken() 
		{
			// Resume just past the previous delimiter; Math.Max steps at least one character, so
			// an empty delimiter still moves forward.
			this.start = (this.state.j < 0) ? 0 : this.state.j + Math.Max(this.state.F.Length, 1);
			if (this.start < this.state.X.Length) 
			{
    			this.state.j = this.state.X.IndexOf(this.state.F, this.start);
				if (this.state.j == -1) 
				{
					// No further delimiter, so the token runs to the end of the text.
					this.state.j = this.state.X.Length;
				} //if
				return TextCodec3.SubstringRange(this.state.X, this.start, this.state.j);	
			} //if
			return "";
		} //NextToken
    	
		internal string RemainingText() 
		{
			if (this.state.j + 1 < this.state.X.Length) 
			{
				return TextCodec3.SubstringFrom(this.state.X, this.state.j + 1);
			} //if
			return "";
		} //RemainingText

		#endregion

	} //StringTokenizer
} //Asn1Codec
