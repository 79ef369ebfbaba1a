/*
 * Parses one option token such as name=value or a bare name into a name/value pair, then exposes
 * the pair with typed readers. The constructor does all parsing once: it splits at the first '=',
 * strips surrounding double quotes from the value, can undo backslash escapes, and moves any
 * bracketed suffix out of the name into bracketContent. The Parse methods re-read the stored value
 * on each call and turn any failure into MimeCodecException 202.
 */
using System;
using System.Security;
using Microsoft.Win32;
using MelmeTro;
using MelmeTro.includes;
using MelmeTro.help.odata;
using EvdeFen.Functions;



namespace Asn1Codec

{ 
        public partial class ConnectionOptions7

        {
	        /// <summary>
	        /// Set only when the token has no '=' at all.
	        /// </summary>
	        bool isBare;
	        /// <summary>
	        /// Stays -1 until GetBracketIndex first parses bracketContent, and -1 doubles as "not
	        /// yet parsed".
	        /// </summary>
	        int			bracketIndex;
	        /// <summary>
	        /// Text between '[' and ']' in the name, trimmed, or empty when there is no '['.
	        /// </summary>
	        string bracketContent;

	        RdnSequence.NameValuePair pair;

	        public

	        ConnectionOptions7(string e) : this(e, false) {
            }

	        public

	        ConnectionOptions7(string e, bool f) {
		        int			h, j;
                object		l;
                int         n;

                // Every field gets a default before the early return, so a null or empty token
                // yields an empty, non-bare pair.
                pair.Type = "";
		        pair.Value = "";
		        isBare = false;
		        bracketIndex = -1;
		        bracketContent = "";

		        if(e == null || e.Length == 0)
			        return;

		        h = e.IndexOf('=');
		        if(h == -1)
		        {
			        isBare = true;
			        // With no '=', the whole token is the name and the value stays empty.
			        pair.Type = IfHelpPage.NormalizeValue<string>(e, 833, '̣');
		        } else {
			        pair.Type = IfHelpPage.NormalizeValue<string>(ByteConverter.Substring(e, 0, h), 932, 'φ');
			        // A trailing '=' leaves the value empty rather than reading past the end.
			        if(h < e.Length - 1)
			        	pair.Value = IfHelpPage.NormalizeValue<string>(ByteConverter.SubstringFrom(e, h + 1), 848, '̲');
			        if(pair.Value != null && pair.Value.Length > 0 && pair.Value[0] == '"')
			        {
				        j = pair.Value.Length;
				        // Only a leading quote is required, and the end index moves back by one
				        // only when a closing quote is also present.
				        if(j > 1 && pair.Value[j - 1] == '"')
					        j--;
				        pair.Value = ByteConverter.Substring(pair.Value, 1, j);

				        // When f is true, backslash escapes are undone: \r, \n and \t become
				        // control characters, and any other escaped character is kept literally,
				        // so \" gives a quote.
				        if(f)
				        {
                            l = new TextBuilder();

                            for (n = 0; n < pair.Value.Length; n++)
					        {
						        // A lone backslash at the end of the value has no following
						        // character, so it is copied as is.
						        if(pair.Value[n] == '\\' && n+1 < pair.Value.Length)
						        {
							        n++;
							        if(pair.Value[n] == 'r')
								        ((TextBuilder)l).Append('\r');
							        else if(pair.Value[n] == 'n')
								        (l as TextBuilder).Append('\n');
							        else if(pair.Value[n] == 't')
								        ((TextBuilder)l).Append('\t');
							        else
								        (l as TextBuilder).Append(pair.Value[n]);
						        } else
						        {
							        ((TextBuilder)l).Append(pair.Value[n]);
						        }
					        }

					        pair.Value = ValueHelper2.ConvertToString(l as TextBuilder, 'ϊ', 1001);
				        }
			        }
		        }

		        // Brackets are searched in the name only, for example port[2] becomes name port
		        // with content 2.
		        h = pair.Type.IndexOf('[');
		        if(h != -1)
		        {

			        j = pair.Type.IndexOf(']', h);

			        // An unclosed '[' takes everything after it as content.
			        if(j < 0)
				        j = pair.Type.Length;

			        if(h != j)
				        bracketContent = ByteConverter.Substring(pair.Type, h + 1, j).Trim();

			        // Text after ']' is kept and joined to the part before '['.
			        pair.Type = ByteConverter.Substring(pair.Type, 0, h) + (j == pair.Type.Length ? "" : ByteConverter.SubstringFrom(pair.Type, j + 1));
		        }
	        }

        public int GetBracketIndex() {
	        // Any negative stored value is treated as unparsed, so after a failure the parse is
	        // retried on each call.
	        if(bracketIndex < 0)
	        {
		        try
		        {
			        bracketIndex = IntParser.A(bracketContent, 'υ', 1018);
		        }
		        catch(Exception) {}
	        }

	        return bracketIndex;
        }

        public string GetBracketContent() {
	        return bracketContent;
        }

        public bool IsBare() {

	        return isBare;
        }

        public bool MatchesName(string e) {
	        return PemEncodingHelper.EqualsIgnoreCase(pair.Type, e);
        }

        public string GetName() {

	        return pair.Type;
        }

        public string GetValue() {

	        return pair.Value;
        }

        /// <summary>
        /// Returns the same field as GetValue, which is already unquoted and, if requested,
        /// unescaped.
        /// </summary>
        public string GetRawValue() {

	        return pair.Value;
        }

        public bool ParseBool() {
	        string e = IfHelpPage.NormalizeValue<string>(infoModal_rst.GetPathPart<string>(pair.Value, 1018, 973), 428, 'ǎ');
	        // 1, yes and true give true; 0, no and false give false; any other text throws.
	        if(!(
		        unauth_rst.StringsEqual<string, string>(e, "1", 679, 730) ||
		        unauth_rst.StringsEqual<string, string>(e, "yes", 717, 688) ||
		        unauth_rst.StringsEqual<string, string>(e, "true", 64, 61)))
	        {
		        if(!(
			        unauth_rst.StringsEqual<string, string>(e, "0", 30, 99) ||
			        unauth_rst.StringsEqual<string, string>(e, "no", 386, 511) ||
			        unauth_rst.StringsEqual<string, string>(e, "false", 1008, 909)))
		        {
			        throw new MimeCodecException(202, "Error parsing boolean value \"" + pair.Type +
				        "\": [" + pair.Value +
				        "]");
		        }

		        return false;
	        }

	        return true;
        }

        public int ParseInt() {
	        string e = IfHelpPage.NormalizeValue<string>(infoModal_rst.GetPathPart<string>(pair.Value, 276, 291), 380, 'Ğ');
	        int h;
	        try
	        {
			    // A 0x prefix selects hex parsing of the remaining digits; otherwise decimal
			    // parsing is used.
			    if(CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(e, "0x", 882, 858))
				    h = (int)PemEncodingHelper.ParseHexLong(ByteConverter.SubstringFrom(e, 2));
			    else
				    h = IntParser.A(e, 'ȁ', 574);
	        }
	        catch(Exception)
	        {
		        // The message carries both the name and the stored value so the bad option can be
		        // found.
		        throw new MimeCodecException(202, "Error parsing integer value \"" + pair.Type +
			        "\": [" + pair.Value +
			        "]");
	        }

	        return h;
        }

        public long ParseLong() {
	        string e = IfHelpPage.NormalizeValue<string>(infoModal_rst.GetPathPart<string>(pair.Value, 441, 398), 463, 'ƭ');
	        long h;
	        try
	        {
			        if(CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(e, "0x", 547, 523))
						        h = PemEncodingHelper.ParseHexLongAlt(ByteConverter.SubstringFrom(e, 2));
			        else
						        h = EvdeFen.Functions.TOSTRING.ParseLong<string>(e, 713, 'ˌ');
	        }
	        catch(Exception)
	        {
		        throw new MimeCodecException(202, "Error parsing long value \"" + pair.Type +
			        "\": [" + pair.Value +
			        "]");
	        }

	        return h;
        }

        }

}
