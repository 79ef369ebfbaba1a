using System;

namespace Asn1Codec
{
	/// <summary>
	/// Proxy or HTTP endpoint settings with an auth scheme. The endpoint fields keep the password
	/// in Source, the host in Target, the port in Start and the SSL flag in IsEmpty.
	/// </summary>
	internal sealed class HttpAuthSettings : ProtocolBase
	{
		public HttpAuthSettings()
		{
			this.Authorization = "";
			this.endpoint.Source = "";
			this.endpoint.Start = 80;
			this.endpoint.Target = "";
			this.authFlags = 0;
			base.Name = "";
			this.authType = AuthBasic;
			this.endpoint.IsEmpty = false;
			this.enabled = true;
		}

		public HttpAuthSettings(string host, int port) : this(host, port, "", "", 0, false)
		{
		}

		public HttpAuthSettings(string host, int port, string user, string password) : this(host, port, user, password, 0, false)
		{
		}

		public HttpAuthSettings(string host, int port, string user, string password, int flags, bool preferSsl)
		{
			this.Authorization = "";
			this.endpoint.Source = "";
			this.endpoint.Start = 80;
			this.endpoint.Target = "";
			this.authFlags = 0;
			base.Name = "";
			this.authType = AuthBasic;
			this.endpoint.IsEmpty = false;
			this.enabled = true;
			// The password is set before the username; each setter calls UpdateAuthorization, so
			// the Basic header is complete once both are set.
			this.SetHost(host);
			this.SetPassword(password);
			this.SetPort(port);
			this.SetAuthFlags(flags);
			this.SetUsername(user);
			this.SetPreferSsl(preferSsl);
		}

		public string GetAuthTypeName()
		{
			return HttpAuthSettings.AuthTypeToScheme(this.authType);
		}

		public int GetAuthType()
		{
			return this.authType;
		}

		public string GetAuthorization()
		{
			return this.Authorization;
		}

		public string GetOperatingSystemMajor()
		{
			return this.endpoint.Source;
		}

		public int GetPort()
		{
			return this.endpoint.Start;
		}

		public string GetHost()
		{
			return this.endpoint.Target;
		}

		public int GetDotNetVersionLabel()
		{
			return this.authFlags;
		}

		/// <summary>
		/// When no flags are set and o is true, 3 is returned instead of 0.
		/// </summary>
		public int ResolveAuthFlags(bool o)
		{
			return (this.authFlags == 0 && o) ? 3 : this.authFlags;
		}

		public string GetUsername()
		{
			return base.Name;
		}

		public bool GetPreferSsl()
		{
			return this.endpoint.IsEmpty;
		}

		/// <summary>
		/// Changing the scheme clears the cached Authorization. Switching to AuthNone (3) also
		/// clears the stored password and username.
		/// </summary>
		public void SetAuthType(int c)
		{
			if (this.authType != c)
			{
				this.Authorization = "";
				if (c == 3)
				{
					this.endpoint.Source = "";
					base.Name = "";
				}
			}
			this.authType = c;
		}

		/// <summary>
		/// Stores a caller-supplied header value as-is and forces the Proprietary scheme.
		/// </summary>
		public void SetProprietaryToken(string o)
		{
			this.Authorization = ((o == null) ? "" : o);
			this.authType = 2;
		}

		public void SetPassword(string o)
		{
			this.endpoint.Source = PemEncodingHelper.NullToEmptyString(o);
			this.UpdateAuthorization();
		}

		public void SetPort(int o)
		{
			this.endpoint.Start = o;
		}

		public void SetHost(string o)
		{
			this.endpoint.Target = (o ?? "");
		}

		public void SetAuthFlags(int o)
		{
			this.authFlags = o;
		}

		public void SetUsername(string o)
		{
			base.Name = PemEncodingHelper.NullToEmptyString(o);
			this.UpdateAuthorization();
		}

		public void SetEnabled(bool o)
		{
			this.enabled = o;
		}

		public bool IsEnabled()
		{
			return this.enabled;
		}

		public void SetPreferSsl(bool o)
		{
			this.endpoint.IsEmpty = o;
		}

		public static string AuthTypeToScheme(int c)
		{
			switch (c)
			{
			case AuthBasic:
				return BasicScheme;
			case AuthDigest:
				return DigestScheme;
			case AuthProprietary:
				return ProprietaryScheme;
			case AuthNone:
				return NoneScheme;
			case AuthNtlm:
				return NtlmScheme;
			case AuthNegotiate:
				return NegotiateScheme;
			case AuthAutomatic:
				return AutomaticScheme;
			default:
				return "";
			}
		}

		/// <summary>
		/// When the registry read fails, o chooses between throwing a MimeCodecException and
		/// returning false.
		/// </summary>
		public static bool IsProxyEnabled(bool o)
		{
			bool result;
			try
			{
				result = MelmeTro.unauth_rst.StringsEqual<string, string>(RegistryReader.ReadCurrentUserValue("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings", "ProxyEnable"), "1", 649, 756);
			}
			catch (Exception ex)
			{
				if (o)
				{
					throw new MimeCodecException(0, MimeCodecException.GetExceptionText(ex));
				}
				result = false;
			}
			return result;
		}

		public static string GetProxyServer(bool o)
		{
			string result;
			try
			{
				result = RegistryReader.ReadCurrentUserValue("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings", "ProxyServer");
			}
			catch (Exception ex)
			{
				if (o)
				{
					throw new MimeCodecException(0, MimeCodecException.GetExceptionText(ex));
				}
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Any failure, including a missing value, is reported as not bypassed.
		/// </summary>
		public static bool IsProxyBypassed(string host, int port, string scheme)
		{
			bool result;
			try
			{
				string text = RegistryReader.ReadCurrentUserValue("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings", "ProxyOverride");
				result = HttpAuthSettings.MatchesProxyOverride(text, host, port, scheme);
			}
			catch (Exception)
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// overrides is a semicolon list from the Internet Settings ProxyOverride value. An entry
		/// matches on the scheme with "://", on the port number alone, on the host exactly, or on
		/// the host through a "*" wildcard pattern.
		/// </summary>
		public static bool MatchesProxyOverride(string overrides, string host, int port, string scheme)
		{
			try
			{
				bool flag = overrides == null || ValueHelper.MeasureStringLength<string>(MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(overrides, 762, 'ʘ'), 208, 197) == 0;
				if (flag)
				{
					return false;
				}
				string[] array = overrides.Split(new char[]
				{
					';'
				}, StringSplitOptions.RemoveEmptyEntries);
				for (int i = 0; i < array.Length; i++)
				{
					array[i] = MelmeTro.includes.infoModal_rst.GetPathPart<string>(MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(array[i], 424, 'Ǌ'), 599, 608);
				}
				flag = (array.Length == 0);
				if (flag)
				{
					return false;
				}
				flag = (scheme != null && ValueHelper.MeasureStringLength<string>(MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(scheme, 938, 'ψ'), 79, 90) > 0);
				if (flag)
				{
					scheme = MelmeTro.includes.infoModal_rst.GetPathPart<string>(MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(scheme, 719, 'ʭ'), 977, 998);
					flag = AuthenticatedAesStream.CheckSuffix<string, string>(scheme, "://", 93, 98);
					if (!flag)
					{
						scheme = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(scheme, "://", 263, 'ľ');
					}
					for (int i = 0; i < array.Length; i++)
					{
						flag = MelmeTro.unauth_rst.StringsEqual<string, string>(array[i], scheme, 607, 546);
						if (flag)
						{
							return true;
						}
					}
				}
				flag = (port > 0);
				if (flag)
				{
					for (int i = 0; i < array.Length; i++)
					{
						flag = MelmeTro.unauth_rst.StringsEqual<string, string>(array[i], ColumnVisitor.ConcatToString<object, object>(port, "", 720, 668), 90, 39);
						if (flag)
						{
							return true;
						}
					}
				}
				flag = (host != null && ValueHelper.MeasureStringLength<string>(MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(host, 879, '̍'), 851, 838) > 0);
				if (flag)
				{
					host = MelmeTro.includes.infoModal_rst.GetPathPart<string>(MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(host, 285, 'ſ'), 327, 368);
					for (int i = 0; i < array.Length; i++)
					{
						flag = MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(array[i], 647, 688), host, 296, 341);
						if (flag)
						{
							return true;
						}
						flag = DsaSubjectKey.ContainsText<string, string>(array[i], "*", 623, 520);
						if (flag)
						{
							bool matched = false;
							string rest = host;
							string pattern = array[i];
							// Greedy wildcard match: a run of stars jumps to the first place the
							// next literal segment occurs; otherwise the literal prefix up to the
							// next star must match exactly. Example: "*.local" matches
							// "srv.local".
							while (rest.Length > 0 && pattern.Length > 0)
							{
								flag = MelmeTro.unauth_rst.StringsEqual<string, string>(pattern, "*", 303, 337);
								if (flag)
								{
									matched = true;
									break;
								}
								if (ColumnVisitor.ReadCharAt<string>(pattern, 0, 'ʁ', 'ˮ') == '*')
								{
									while (ValueHelper.MeasureStringLength<string>(pattern, 206, 219) > 0 && ColumnVisitor.ReadCharAt<string>(pattern, 0, 'Ǐ', 'Ơ') == '*')
									{
										pattern = ByteConverter.SubstringFrom(pattern, 1);
									}
									flag = (ValueHelper.MeasureStringLength<string>(pattern, 45, 56) == 0);
									if (flag)
									{
										matched = true;
										break;
									}
									int num = TextSearch.N<string, string>(pattern, "*", 46, 94);
									string text = (num < 0) ? pattern : ByteConverter.Substring(pattern, 0, num);
									int num2 = TextSearch.N<string, string>(rest, text, 744, 664);
									flag = (num2 < 0);
									if (flag)
									{
										break;
									}
									rest = ByteConverter.SubstringFrom(rest, num2);
								}
								else
								{
									int num = TextSearch.N<string, string>(pattern, "*", 771, 883);
									if (num < 0)
									{
										// With no star left, the remaining pattern must equal the
										// rest of the host exactly.
										matched = pattern.Equals(rest);
										break;
									}
									flag = !ByteConverter.Substring(rest, 0, num).Equals(ByteConverter.Substring(pattern, 0, num));
									if (flag)
									{
										break;
									}
									rest = ByteConverter.SubstringFrom(rest, num);
									pattern = ByteConverter.SubstringFrom(pattern, num);
								}
							}
							if (matched)
							{
								return true;
							}
						}
					}
				}
				return false;
			}
			catch (Exception)
			{
				return false;
			}
		}

		private void UpdateAuthorization()
		{
			// When the username or password is empty the header is cleared and no value is built.
			bool flag = ValueHelper.MeasureStringLength<string>(base.Name, 955, 942) != 0 && ValueHelper.MeasureStringLength<string>(this.endpoint.Source, 470, 451) != 0;
			if (!flag)
			{
				this.Authorization = "";
				return;
			}
			switch (this.authType)
			{
			case AuthBasic:
				// The header value is "Basic " followed by the encoded "user:password" string.
				this.Authorization = "Basic " + PemEncodingHelper.TransformUtf8Text(1, base.Name + ":" + this.endpoint.Source);
				return;
			default:
				return;
			}
		}

		/// <summary>
		/// Shallow copy: endpoint and the strings are copied by field value, not deep-cloned.
		/// </summary>
		public override object Clone()
		{
			return base.MemberwiseClone();
		}

		public const int AuthBasic = 0;

		public const int AuthDigest = 1;

		public const int AuthProprietary = 2;

		public const int AuthNone = 3;

		public const int AuthNtlm = 4;

		public const int AuthNegotiate = 5;

		public const int AuthAutomatic = 6;

		public const string BasicScheme = "Basic";

		public const string DigestScheme = "Digest";

		public const string ProprietaryScheme = "Proprietary";

		public const string NoneScheme = "None";

		public const string NtlmScheme = "NTLM";

		public const string NegotiateScheme = "Negotiate";

		public const string AutomaticScheme = "Automatic";

		public string Authorization;

		private int authFlags;

		private int authType;

		private bool enabled;

		private EvdeFen.Functions.LDQUARTER.DateSlot endpoint;
	}
}
