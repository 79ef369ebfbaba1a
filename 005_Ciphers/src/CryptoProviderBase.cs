/*
 * Provides shared plumbing for provider objects. It holds process-wide switches that choose the
 * platform security API or the internal one and turn FIPS-compliant mode on or off, fixed
 * line-ending byte arrays, and per-instance error tracking guarded by a lock object the caller
 * supplies. The static constructor fills the constants and defaults, then turns the platform API
 * off on Mono outside Windows. ResolveConfigValue reads or writes named settings, routing them to
 * the static switches, to CryptoProvider or to stateLock. Errors recorded by SetLastException or
 * SetPendingError are raised later by ThrowPendingErrors.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using System.Text;
using System.Threading;
using MimeHeaderCodec = Asn1Codec.MimeHeaderCodec;

namespace Ciphers
{
	internal class CryptoProviderBase : IDisposable
	{
		public void SetDisposeRequested(bool value)
		{
			this.disposeRequested = value;
		}

		/// <summary>
		/// True when this instance has been asked to dispose or when the process-wide switch is
		/// off. The switch is static, so one SetPlatformSecurityApi call changes the answer for
		/// every instance.
		/// </summary>
		public bool ShouldSkipPlatformApi()
		{
			return this.disposeRequested || !CryptoProviderBase.usePlatformSecurityApi;
		}

		public static bool IsMonoRuntime()
		{
			return CryptoProviderBase.isMonoRuntime;
		}

		public static bool IsWindowsPlatform()
		{
			return Environment.OSVersion.Platform == PlatformID.Win32NT || Environment.OSVersion.Platform == PlatformID.Win32S || Environment.OSVersion.Platform == PlatformID.Win32Windows || Environment.OSVersion.Platform == PlatformID.WinCE;
		}

		public static void SetPlatformSecurityApi(bool value)
		{
			// Only enabling is checked: turning the API on under Mono on a non-Windows OS throws
			// error 702, while turning it off always succeeds.
			if (value)
			{
				if (CryptoProviderBase.IsMonoRuntime() && !CryptoProviderBase.IsWindowsPlatform())
				{
					throw new CodecException(702, "The 'UsePlatformSecurityAPI' functionality is unavailable in current platform.");
				}
			}
			CryptoProviderBase.usePlatformSecurityApi = value;
		}

		static CryptoProviderBase()
		{
			CryptoProviderBase.isMonoRuntime = false;
			CryptoProviderBase.emptyBytes = new byte[0];
			CryptoProviderBase.emptyChars = new char[0];
			CryptoProviderBase.carriageReturnBytes = new byte[1];
			CryptoProviderBase.lineFeedBytes = new byte[1];
			CryptoProviderBase.crlfBytes = new byte[2];
			CryptoProviderBase.doubleCrlfBytes = new byte[4];
			CryptoProviderBase.usePlatformSecurityApi = true;
			CryptoProviderBase.useFipsCompliantApi = false;
			CryptoProviderBase.carriageReturnBytes[0] = 13;
			CryptoProviderBase.lineFeedBytes[0] = 10;
			CryptoProviderBase.crlfBytes[0] = 13;
			CryptoProviderBase.crlfBytes[1] = 10;
			CryptoProviderBase.doubleCrlfBytes[0] = 13;
			CryptoProviderBase.doubleCrlfBytes[1] = 10;
			CryptoProviderBase.doubleCrlfBytes[2] = 13;
			CryptoProviderBase.doubleCrlfBytes[3] = 10;
			CryptoProviderBase.newLine = "\r\n";
			CryptoProviderBase.newLineBytes = EncodingUtilities.EncodeUtf8(CryptoProviderBase.newLine);
			CryptoProviderBase.backslash = "\\";
			// Any exception from this read is swallowed so it cannot make type initialization
			// fail.
			try
			{
				ConnectionState2.ReadConfigSection<string>("", 781, 866);
			}
			catch (Exception)
			{
			}
			// Mono is detected by the presence of the Mono.Runtime type; there the default of true
			// set above is replaced by whether the OS is Windows.
			if (Type.GetType("Mono.Runtime") != null)
			{
				CryptoProviderBase.isMonoRuntime = true;
				CryptoProviderBase.usePlatformSecurityApi = CryptoProviderBase.IsWindowsPlatform();
			}
		}

		protected internal CryptoProviderBase(object syncObject)
		{
			// The sync root is set first because the error methods lock on it, and a null object
			// throws error 202. GetShiftJisFlag and SetIntProperty are virtual, so a derived
			// override runs here before the derived constructor body.
			this.SetSyncRoot(syncObject);
			this.SetIntProperty(this.GetShiftJisFlag());
		}

		~CryptoProviderBase()
		{
			try
			{
				this.Dispose();
			}
			catch
			{
			}
		}

		public void Dispose()
		{
			try
			{
				// Release gets true only on the first call, whether from user code or the
				// finalizer, and false after that. The finally block marks the object disposed and
				// suppresses finalization even when Release throws.
				this.Release(!this.disposed);
			}
			finally
			{
				this.disposed = true;
				GC.SuppressFinalize(this);
			}
		}

		public virtual void Release(bool disposing)
		{
		}

		public object GetSyncRoot()
		{
			return this.syncRoot;
		}

		public void SetSyncRoot(object syncObject)
		{
			if (syncObject == null)
			{
				throw new CodecException(CryptoProviderBase.ErrorNullArgument, "Synchronization object cannot be null.");
			}
			this.syncRoot = syncObject;
		}

		protected internal virtual int GetShiftJisFlag()
		{
			// Returns 1 when the system default encoding uses code page 932, else 0.
			return (Encoding.Default.CodePage != 932) ? 0 : 1;
		}

		public virtual void OnStateChanged(bool value)
		{
		}

		public virtual bool HasPendingConfig()
		{
			return false;
		}

		public virtual void SetIntProperty(int value)
		{
			// The int and string properties live in stateLock; the getter reads GetOsMajorVersion,
			// which is what the charsetmode setting reports.
			this.stateLock.SetMode(value);
		}

		public virtual int GetIntProperty()
		{
			return this.stateLock.GetOsMajorVersion();
		}

		public virtual void SetStringProperty(string value)
		{
			this.stateLock.ParseType(value);
		}

		public virtual string GetStringProperty()
		{
			return (string)this.stateLock.GetFullType();
		}

		public virtual void SetLastException(Exception exception)
		{
			object lockObject = this.syncRoot;
			Monitor.Enter(lockObject);
			try
			{
				// Null clears the stored error. Otherwise only the first error is kept until it is
				// cleared or thrown, and any exception that is not a CodecException is wrapped in
				// one.
				if (exception == null)
				{
					this.lastError = null;
				}
				else
				{
					if (this.lastError == null)
					{
						this.lastError = (exception as CodecException) ?? new CodecException(exception);
					}
				}
			}
			finally
			{
				Monitor.Exit(lockObject);
			}
		}

		protected internal CodecException GetLastError()
		{
			return this.lastError;
		}

		protected internal void ThrowPendingErrors()
		{
			object lockObject = this.syncRoot;
			Monitor.Enter(lockObject);
			try
			{
				// At most one error is raised per call, and the finally clears it even as it
				// propagates. Example: with both set, the first call throws lastError, the second
				// throws pendingError, and the third returns normally.
				if (this.lastError != null)
				{
					try
					{
						throw this.lastError;
					}
					finally
					{
						this.lastError = null;
					}
				}
				if (this.pendingError != null)
				{
					try
					{
						throw this.pendingError;
					}
					finally
					{
						this.pendingError = null;
					}
				}
			}
			finally
			{
				Monitor.Exit(lockObject);
			}
		}

		public void SetPendingError(CodecException error)
		{
			this.pendingError = error;
		}

		protected internal virtual string ResolveConfigValue(ConfigEntry entry)
		{
			string result;
			// Each branch matches entry.x against one setting name, then entry.n() chooses between
			// returning the current value as text and applying a value from entry and returning an
			// empty string. Boolean reads use "" + bool, so they yield "True" or "False", not
			// FormatBool's "1"/"0".
			if (entry.x("UsePlatformSecurityAPI"))
			{
				if (entry.n())
				{
					result = "" + CryptoProviderBase.usePlatformSecurityApi;
				}
				else
				{
					CryptoProviderBase.SetPlatformSecurityApi(entry.b());
					result = "";
				}
			}
			else
			{
				// Both names are the inverse view of the platform API switch: reads return its
				// negation and writes store the negation of entry.b(), which still goes through
				// the Mono check.
				if (entry.x("UseInternalSecurityAPI") || entry.x("UseManagedSecurityAPI"))
				{
					if (entry.n())
					{
						result = "" + !CryptoProviderBase.usePlatformSecurityApi;
					}
					else
					{
						CryptoProviderBase.SetPlatformSecurityApi(!entry.b());
						result = "";
					}
				}
				else
				{
					if (entry.x("UseFIPSCompliantAPI"))
					{
						if (entry.n())
						{
							result = "" + CryptoProviderBase.useFipsCompliantApi;
						}
						else
						{
							// The static flag is stored before ConfigureDefaultProvider runs, so
							// it keeps the new value even if that call throws.
							CryptoProviderBase.useFipsCompliantApi = entry.b();
							CryptoProvider.ConfigureDefaultProvider(CryptoProviderBase.useFipsCompliantApi);
							result = "";
						}
					}
					else
					{
						if (entry.x("CryptoProvider"))
						{
							if (entry.n())
							{
								result = CryptoProvider.GetDefaultProvider().GetProviderName();
							}
							else
							{
								CryptoProvider.SetDefaultProvider(entry.x());
								result = "";
							}
						}
						else
						{
							if (entry.x("charset") || entry.x("encoding"))
							{
								if (entry.n())
								{
									result = this.GetStringProperty();
								}
								else
								{
									this.SetStringProperty(entry.H());
									result = "";
								}
							}
							else
							{
								if (entry.x("charsetmode"))
								{
									if (entry.n())
									{
										result = "" + this.GetIntProperty();
									}
									else
									{
										this.SetIntProperty(entry.K());
										result = "";
									}
								}
								else
								{
									// Names not matched above throw with code 202, the same code
									// used for a null sync object.
									throw new CodecException(CryptoProviderBase.ErrorNullArgument, "Unknown config property name \"" + entry.l() + "\".");
								}
							}
						}
					}
				}
			}
			return result;
		}

		public string GetConfigValue(string name)
		{
			return this.ResolveConfigValue(new ConfigEntry(name));
		}

		public void ReportResult(CodecException error)
		{
			// A null error is reported as code 0 with description "OK".
			if (error != null)
			{
				this.OnResult(error.GetCode(), error.GetDescription());
			}
			else
			{
				this.OnResult(0, "OK");
			}
		}

		public virtual void OnResult(int code, string description)
		{
		}

		public int MeasureLength(string text)
		{
			return text.Length;
		}

		public virtual int CompareOrdinal(string first, string second)
		{
			return string.Compare(first, second, StringComparison.Ordinal);
		}

		public virtual int CompareStrings(string first, string second)
		{
			// Both strings are lowercased with the current culture before the ordinal compare, so
			// "ABC" and "abc" compare equal.
			return this.CompareOrdinal(first.ToLower(), second.ToLower());
		}

		public virtual int CompareSubstring(string first, string second, int length)
		{
			// Both strings are cut to at most length characters before the case-insensitive
			// compare; "ABCdef" and "abcxyz" with length 3 both become "abc" and give 0.
			int len1 = Math.Min(first.Length, length);
			int len2 = Math.Min(second.Length, length);
			return this.CompareOrdinal(Asn1Codec.PemEncodingHelper.SubstringRange(first.ToLower(), 0, len1), Asn1Codec.PemEncodingHelper.SubstringRange(second.ToLower(), 0, len2));
		}

		public virtual int CompareSubstringOrdinal(string first, string second, int length)
		{
			int len1 = Math.Min(first.Length, length);
			int len2 = Math.Min(second.Length, length);
			return this.CompareOrdinal(Asn1Codec.PemEncodingHelper.SubstringRange(first, 0, len1), Asn1Codec.PemEncodingHelper.SubstringRange(second, 0, len2));
		}

		public int ParseIntegerOrZero(string text)
		{
			if (text == null || text.Length == 0)
			{
				return 0;
			}
			// Parses the leading integer: one optional sign, then digits up to the first
			// non-digit. A '+' is skipped and left out, but for '-' start is moved back so the
			// sign is kept. Example: "-42x" gives start 0, index 3, "-42", -42. Any parse failure,
			// such as "abc", a lone "-" or a value beyond int range, returns 0.
			int start = 0;
			if ('-' == text[0])
			{
				start++;
			}
			else
			{
				if ('+' == text[0])
				{
					start++;
				}
			}
			int index = start;
			while (index < text.Length && text[index] >= '0' && text[index] <= '9')
			{
				index++;
			}
			try
			{
				if ('-' == text[0])
				{
					start--;
				}
				return int.Parse(Asn1Codec.PemEncodingHelper.SubstringRange(text, start, index));
			}
			catch (Exception)
			{
				return 0;
			}
		}

		public int ParseIntegerValue(string text)
		{
			return this.ParseIntegerOrZero(text);
		}

		public static string FormatBool(bool value)
		{
			return (value ? "1" : "0");
		}

		public static string FormatInt(int value)
		{
			return value.ToString();
		}

		public static string StringIdentity(string value)
		{
			return value;
		}

		public bool isClosed = false;

		protected internal MimeHeaderCodec stateLock = new MimeHeaderCodec(false);

		/// <summary>
		/// First error recorded by SetLastException; it stays until ThrowPendingErrors raises it or
		/// a null is passed.
		/// </summary>
		protected internal CodecException lastError = null;

		protected internal CodecException pendingError = null;

		protected internal bool disposed = false;

		/// <summary>
		/// Lock object for the error fields; SetSyncRoot rejects null.
		/// </summary>
		protected internal object syncRoot = null;

		protected internal bool disposeRequested = false;

		public const int StatusNone = 0;

		public const int ErrorCode508 = 508;

		public const int ErrorCode201 = 201;

		public const int ErrorNullArgument = 202;

		public const int ErrorCode285 = 285;

		public const int ErrorCode301 = 301;

		public const int ErrorCode303 = 303;

		public const int ErrorCode304 = 304;

		public const int ErrorCode305 = 305;

		public const int ErrorCode306 = 306;

		public const int ErrorCode699 = 699;

		public const int ErrorCode700 = 700;

		public const int ErrorPlatformApiUnavailable = 702;

		public const int NoValue = -1;

		protected internal const int BufferSize64K = 65536;

		protected internal const int BufferSize1M = 1048576;

		protected internal const int BufferSize256K = 262144;

		protected internal const int BufferSize64KAlt = 65536;

		protected internal const int BufferSize16K = 16384;

		public const string EmptyString = "";

		public const int CarriageReturnChar = 13;

		public const int LineFeedChar = 10;

		public const string CarriageReturnString = "\r";

		public const string LineFeedString = "\n";

		public const string NewLineString = "\r\n";

		public const string ColonString = ":";

		public const int ModeOne = 1;

		public const int ModeTwo = 2;

		public const int ModeThree = 3;

		public const int ModeZero = 0;

		public const int FlagOne = 1;

		public const int FlagTwo = 2;

		public const int FlagThree = 3;

		public const int OptionZero = 0;

		public const int OptionOne = 1;

		public const int OptionTwo = 2;

		public const int OptionThree = 3;

		public const int DefaultOption = 0;

		protected static bool isMonoRuntime;

		public static byte[] emptyBytes;

		public static char[] emptyChars;

		public static byte[] carriageReturnBytes;

		public static byte[] lineFeedBytes;

		public static byte[] crlfBytes;

		public static byte[] doubleCrlfBytes;

		public static string newLine;

		public static byte[] newLineBytes;

		public static string backslash;

		/// <summary>
		/// Process-wide switch, true by default except on Mono outside Windows;
		/// ShouldSkipPlatformApi reads it.
		/// </summary>
		public static bool usePlatformSecurityApi;

		public static bool useFipsCompliantApi;

		internal ObjectList providerHandle;

		internal int readPosition;

		internal int writePosition;

		internal bool isFinished;

		internal ObjectList innerBuffer;

		internal string sourceName;

		internal string targetName;

		internal string hostName;

		internal IEntryWriter configuration;

		internal string localName;
	}
}
