/*
 * Builds the value of an HTTP Digest Authorization header from a server challenge, stored
 * credentials and the request being sent. Callers set credentials and the request, pass the
 * challenge text to ParseChallenge, then call BuildAuthorizationHeader. That method advances the
 * nonce count and calls ComputeResponse for the response hash. Several protocol values live in the
 * state struct rather than in named fields: Source holds the realm, Target the opaque value,
 * Message the algorithm, Hint the client nonce, Code the nonce count, Path the password and Tag
 * the request method.
 */
namespace Ciphers
{
	internal sealed class DigestAuthenticator
	{
		private string qop;

		private string nonce;

		private string userName;

		private string uri;

		private byte[] body;

		private BusException.ErrorDetails state;

		/// <summary>
		/// Clears only the values that come from a challenge and keeps credentials and request
		/// data, so a new challenge can be parsed for the same request. The algorithm falls back to
		/// "MD5" and the nonce count to 0.
		/// </summary>
		public void ResetFields()
		{
			this.state.Source = "";
			qop = "";
			nonce = "";
			this.state.Target = "";
			this.state.Message = "MD5";
			this.state.Hint = "";
			this.state.Code = 0;
		}

		public void Reset()
		{
			ResetFields();
			userName = "";
			this.state.Path = "";
			uri = "";
			this.state.Tag = "";
			body = new byte[0];
		}

		public DigestAuthenticator()
		{
			this.state.Source = "";
			qop = "";
			nonce = "";
			this.state.Target = "";
			this.state.Message = "";
			this.state.Hint = "";
			this.state.Code = 0;
			userName = "";
			this.state.Path = "";
			uri = "";
			this.state.Tag = "";
			body = new byte[0];
			// Reset runs last and, through ResetFields, overwrites the empty algorithm set above
			// with "MD5", so a new instance starts with that default.
			Reset();
		}

		public void SetCredentials(string user, string password)
		{
			userName = user;
			this.state.Path = password;
		}

		public void SetRequest(string method, string requestUri, byte[] requestBody)
		{
			this.state.Tag = method;
			uri = requestUri;
			body = requestBody;
			// A null body becomes an empty array, so the auth-int body hash in ComputeResponse has
			// bytes to work on.
			bool flag = body == null;
			if (flag)
			{
				body = new byte[0];
			}
		}

		public void ParseChallenge(string challenge)
		{
			// Starting with ResetFields keeps values from an earlier challenge out of this one. A
			// parameter the lookup in GetParameter does not find comes back as an empty string.
			ResetFields();
			qop = GetParameter(challenge, "qop");
			this.state.Message = GetParameter(challenge, "algorithm");
			int num = AtomFeedWriter3.GetStringLength(this.state.Message, 'ţ', 287);
			// An empty algorithm value falls back to "MD5".
			bool flag = num == 0;
			if (flag)
			{
				this.state.Message = "MD5";
			}
			this.state.Source = GetParameter(challenge, "realm");
			nonce = GetParameter(challenge, "nonce");
			this.state.Target = GetParameter(challenge, "opaque");
			num = AtomFeedWriter3.GetStringLength(qop, 'î', 146);
			bool flag2 = num > 0;
			if (flag2)
			{
				// The first offered option that is "auth" or "auth-int" is kept, so
				// qop="auth,auth-int" yields "auth". A list with neither leaves qop empty, which
				// later drops the qop fields from the header and the response.
				string[] options = Asn1Codec.PemEncodingHelper.SplitWithOptions(qop, ",", true);
				qop = "";
				for (int index = 0; index < options.Length; index++)
				{
					bool flag4 = ObjectStack.AreStringsEqual(options[index], "auth", 744, 662) || ObjectStack.AreStringsEqual(options[index], "auth-int", 572, 578);
					if (flag4)
					{
						qop = options[index];
						break;
					}
				}
			}
			num = AtomFeedWriter3.GetStringLength(qop, '\u0383', 1023);
			// A client nonce is made only when a quality of protection was chosen. The challenge
			// values and a tick count are joined and hashed, and the nonce count restarts at 0, so
			// the next header sends a count of 1.
			bool flag5 = num > 0 && !ZipEntryMetadata.EvaluateStringCondition(this.state.Hint, "*", 138, 251);
			if (flag5)
			{
				object[] parts = new object[6];
				parts[0] = qop;
				parts[1] = this.state.Message;
				parts[2] = this.state.Source;
				parts[3] = nonce;
				parts[4] = this.state.Target;
				parts[5] = ArrayCopier.GetTickCount();
				this.state.Hint = BreakException2.JoinParts(parts, 23, 'C');
				this.state.Hint = HashHex(6, this.state.Hint);
				this.state.Code = 0;
			}
		}

		/// <summary>
		/// Builds the response from three hashes. The credential part is user:realm:password, which
		/// for MD5-sess is replaced by its hash joined with nonce and client nonce. The request
		/// part is method:uri, plus the body hash for auth-int. The final hash covers the
		/// credential hash, a colon, the nonce, the qop fields when present and the request hash.
		/// The mode chosen in the MD5 branch is passed to every HashHex call.
		/// </summary>
		public string ComputeResponse()
		{
			int num = -1;
			string text = this.state.Hint;
			// A leading "*" is stripped from the client nonce here and in
			// BuildAuthorizationHeader, so the hashed value and the sent cnonce match.
			bool flag = ZipEntryMetadata.EvaluateStringCondition(text, "*", 271, 382);
			if (flag)
			{
				text = ByteConverter.SubstringFromIndex(text, 1);
			}
			string text2 = "";
			bool flag2 = ZipEntryMetadata.EvaluateStringCondition(this.state.Message, "MD5", 441, 456);
			if (flag2)
			{
				num = 6;
				string[] array = new string[5];
				array[0] = this.userName;
				array[1] = ":";
				array[2] = this.state.Source;
				array[3] = ":";
				array[4] = this.state.Path;
				text2 = CommandBase.JoinParts(array, 567, 'Ȇ');
				flag2 = ObjectStack.AreStringsEqual(this.state.Message, "MD5-sess", 855, 809);
				if (flag2)
				{
					string[] array2 = new string[5];
					array2[0] = HashHex(num, text2);
					array2[1] = ":";
					array2[2] = nonce;
					array2[3] = ":";
					array2[4] = text;
					text2 = CommandBase.JoinParts(array2, 19, '"');
				}
			}
			string requestPart = Pbkdf2.JoinStrings(this.state.Tag, ":", uri, 'ǽ', 'ǵ');
			bool flag3 = ByteConverter.EqualsIgnoreCase(qop, "auth-int");
			if (flag3)
			{
				requestPart = Pbkdf2.JoinStrings(requestPart, ":", HashHex(num, Asn1Codec.PemEncodingHelper.DecodeDefault(body)), 'Ό', '΄');
			}
			string text3 = MelmeTro.BeldeVio.ListFeeds.ConcatStrings(nonce, ":", 76, 55);
			bool flag4 = AtomFeedWriter3.GetStringLength(qop, 'ʘ', 740) > 0;
			if (flag4)
			{
				// The nonce count is rendered from its four big-endian bytes through the same
				// transform and decode steps that end HashHex, so it matches the nc text written
				// into the header.
				string count = Asn1Codec.PemEncodingHelper.DecodeDefault(Asn1Codec.PemEncodingHelper.RunTransformAll(8, Asn1Codec.PemEncodingHelper.IntToBytesBigEndian(this.state.Code, 4)));
				string[] array3 = new string[7];
				array3[0] = text3;
				array3[1] = count;
				array3[2] = ":";
				array3[3] = text;
				array3[4] = ":";
				array3[5] = qop;
				array3[6] = ":";
				text3 = string.Concat(array3);
			}
			text3 += HashHex(num, requestPart);
			text3 = HashPair(num, HashHex(num, text2), text3);
			return text3;
		}

		public string BuildAuthorizationHeader()
		{
			// An empty string is returned when there is no user name or nonce to send.
			bool flag = AtomFeedWriter3.GetStringLength(this.userName, 'ˬ', 656) == 0 || AtomFeedWriter3.GetStringLength(nonce, 'ȑ', 621) == 0;
			string result;
			if (flag)
			{
				result = "";
			}
			else
			{
				TextBuilder header = new TextBuilder(Pbkdf2.JoinStrings("Digest username=\"", this.userName, "\"", 'Ǻ', 'ǲ'));
				header.AppendString(Pbkdf2.JoinStrings(", realm=\"", this.state.Source, "\"", 'Ǜ', 'Ǔ'));
				bool flag2 = AtomFeedWriter3.GetStringLength(qop, 'ː', 684) > 0;
				if (flag2)
				{
					header.AppendString(Pbkdf2.JoinStrings(", qop=\"", qop, "\"", 'Ȁ', 'Ȉ'));
				}
				header.AppendString(Pbkdf2.JoinStrings(", algorithm=\"", this.state.Message, "\"", 'Ʀ', 'Ʈ'));
				header.AppendString(Pbkdf2.JoinStrings(", uri=\"", uri, "\"", '̒', '̚'));
				header.AppendString(Pbkdf2.JoinStrings(", nonce=\"", nonce, "\"", '͈', '̀'));
				int num = 8;
				// The count is incremented and stored before ComputeResponse runs, so the response
				// hash uses the same nc as the header. Each call advances the count by one.
				int count = this.state.Code + 1;
				this.state.Code = count;
				byte[] countBytes = Asn1Codec.PemEncodingHelper.RunTransformAll(num, Asn1Codec.PemEncodingHelper.IntToBytesBigEndian(count, 4));
				header.AppendString(MelmeTro.BeldeVio.ListFeeds.ConcatStrings(", nc=", Asn1Codec.PemEncodingHelper.DecodeDefault(countBytes), 334, 309));
				string cnonce = this.state.Hint;
				bool flag3 = ZipEntryMetadata.EvaluateStringCondition(cnonce, "*", 438, 455);
				if (flag3)
				{
					cnonce = ByteConverter.SubstringFromIndex(cnonce, 1);
				}
				header.AppendString(Pbkdf2.JoinStrings(", cnonce=\"", cnonce, "\"", 'Ϫ', 'Ϣ'));
				header.AppendString(", response=\"" + this.ComputeResponse() + "\"");
				// The opaque value is echoed only when the challenge supplied one.
				bool flag4 = this.state.Target.Length > 0;
				if (flag4)
				{
					header.AppendString(", opaque=\"" + this.state.Target + "\"");
				}
				result = header.ToString();
			}
			return result;
		}

		/// <summary>
		/// Finds "name=" in the challenge and returns the text after it up to the next comma
		/// outside quotes, without the quotes. An opening quote sets the counter to 1 and each
		/// later quote lowers it, so commas inside quotes are skipped. For nonce="abc", realm=...,
		/// the start lands on a. The closing quote brings the counter to 0, the next comma ends the
		/// value and the end steps back over the quote, which gives abc.
		/// </summary>
		private static string GetParameter(string challenge, string name)
		{
			int num = 0;
			int num2 = -1;
			int num3 = 0;
			num = CatchKeyword.CompareText(challenge, MelmeTro.BeldeVio.ListFeeds.ConcatStrings(name, "=", 446, 453), 404, 416);
			bool flag = num == -1;
			string result;
			if (flag)
			{
				result = "";
			}
			else
			{
				num += AtomFeedWriter3.GetStringLength(name, 'ɯ', 531) + 1;
				bool flag2 = KeyParser.GetCharAt(challenge, num, 137, '\u008F') == '"';
				if (flag2)
				{
					num3++;
					num += num3;
				}
				int i = num;
				while (num2 == -1 && i < AtomFeedWriter3.GetStringLength(challenge, '̚', 870))
				{
					switch (KeyParser.GetCharAt(challenge, i, 186, '¼'))
					{
					case ',':
					{
						bool flag3 = num3 == 0;
						if (flag3)
						{
							num2 = i;
						}
						bool flag4 = num2 > 0 && KeyParser.GetCharAt(challenge, num2 - 1, 309, 'ĳ') == '"';
						if (flag4)
						{
							num2--;
						}
						break;
					}
					case '"':
						num3--;
						break;
					}
					i++;
				}
				bool flag5 = num2 == -1;
				// With no comma found the value runs to the end of the challenge, and a closing
				// quote at the end is dropped.
				if (flag5)
				{
					num2 = challenge.Length;
					if (num2 > num && challenge[num2 - 1] == '"')
					{
						num2--;
					}
				}
				result = ByteConverter.Substring(challenge, num, num2);
			}
			return result;
		}

		/// <summary>
		/// Encodes the text as UTF-8, applies the transform picked by mode, then transform 8, and
		/// decodes the bytes to a string. The nc value in ComputeResponse and
		/// BuildAuthorizationHeader reuses this final step.
		/// </summary>
		private static string HashHex(int mode, string value)
		{
			byte[] data = EncodingUtilities.EncodeUtf8(value);
			data = Asn1Codec.PemEncodingHelper.RunTransformAll(mode, data);
			data = Asn1Codec.PemEncodingHelper.RunTransformAll(8, data);
			return Asn1Codec.PemEncodingHelper.DecodeDefault(data);
		}

		private static string HashPair(int mode, string first, string second)
		{
			// Hashes first and second joined by a colon, the shape used for the final response
			// hash.
			return HashHex(mode, Pbkdf2.JoinStrings(first, ":", second, 'Ɯ', 'Ɣ'));
		}
	}
}
