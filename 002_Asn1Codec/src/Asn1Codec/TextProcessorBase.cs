/*
 * Holds shared constants, static line-ending byte arrays and a runtime check, plus per-instance
 * state: a required lock object, a MimeHeaderCodec holding the charset settings, and two error
 * slots. The static constructor fills the byte arrays and turns the platform security flag off
 * when running under Mono. SetError and SetLastError record errors, and ThrowPendingErrors raises
 * them later under the lock. ReadConfigValue reads or sets a few named properties; the rest are
 * small comparison, parsing and formatting helpers.
 */
using System;
using MelmeTro;


namespace Asn1Codec
{
	internal class TextProcessorBase
    {
        /// <summary>
        /// ErrorClose has the same value, 304, that FileReader and RollingFileWriter pass as a
        /// literal when closing a file fails.
        /// </summary>
        public const int Success = 0;
        public const int ErrorNotFound = 508;
        public const int ErrorNullArgument = 201;
        public const int ErrorArgumentInvalid = 202;
        public const int ErrorUnsupported = 285;
        public const int ErrorIo = 301;
        public const int ErrorSeek = 303;
        public const int ErrorClose = 304;
        public const int ErrorOpen = 305;
        public const int ErrorWrite = 306;
        public const int ErrorLimit = 699;
        public const int ErrorFormat = 700;
        public const int ErrorBufferFull = 702;
        public const int EndOfStream = -1;
        protected internal const int BufferSize = 65536;
        public const string EmptyString = "";
        public const int CarriageReturnChar = 13;
        public const int LineFeedChar = 10;
        public const string CarriageReturn = "\r";
        public const string LineFeed = "\n";
        public const string NewLine = "\r\n";
        public const string Colon = ":";
        public const int ModeSingle = 1;
        public const int ModeDouble = 2;
        public const int ModeTriple = 3;
        public const int ModeNone = 0;
        public const int ModeLegacy = 1;
        public const int ModeStandard = 2;
        public const int ModeExtended = 3;
        public const int FlagOff = 0;
        public const int FlagOn = 1;
        public const int FlagMixed = 2;
        public const int FlagAll = 3;
        public const int FlagDefault = 0;
        protected static bool MonoRuntime = false;
        public static byte[] EmptyBytes = new byte[0];
        public static char[] EmptyChars = new char[0];
        /// <summary>
        /// These arrays are only sized here; the static constructor stores the carriage-return and
        /// line-feed bytes in them.
        /// </summary>
        public static byte[] CrBytes = new byte[1];
        public static byte[] LfBytes = new byte[1];
        public static byte[] CrLfBytes = new byte[2];
        public static byte[] DoubleCrLfBytes = new byte[4];
        public static string NewLineText;
        public static byte[] NewLineBytes;
        public static string PathSeparator;
        /// <summary>
        /// Static and shared by every instance. The Mono check turns it off, and the
        /// UsePlatformSecurityAPI and UseManagedSecurityAPI properties set it.
        /// </summary>
        public static bool UsePlatformSecurityApi = true;
        public static bool IsLegacyMode = false;
        internal bool IsClosed;
        internal string Label;
        internal string Description;
        internal int Priority;
        internal bool IsEnabled;
        public bool AutoFlush = false;
        protected internal MimeHeaderCodec Buffer = new MimeHeaderCodec(false);
        protected internal MimeCodecException PendingError = null;
        protected internal MimeCodecException LastError = null;
        protected internal bool SkipValidation = false;
        protected internal object SyncRoot = null;

        public static bool IsMonoRuntime()
        {
            return MonoRuntime;
        }
        static TextProcessorBase()
        {
            CrBytes[0] = 13;
            LfBytes[0] = LineFeedChar;
            CrLfBytes[0] = 13;
            CrLfBytes[1] = LineFeedChar;
            DoubleCrLfBytes[0] = 13;
            DoubleCrLfBytes[1] = LineFeedChar;
            DoubleCrLfBytes[2] = 13;
            DoubleCrLfBytes[3] = LineFeedChar;
            NewLineText = "\r\n";
            NewLineBytes = PemEncodingHelper.EncodeDefault(NewLineText);
            PathSeparator = "\\";
            // Any exception from this call is swallowed, so type initialization goes on.
            try {
                EvdeFen.Sql.SqlColumn.O<string>("", 74, 3);
            } catch (System.Exception) {
            }
            // This type lookup finds a type only when running on the Mono runtime.
            if (Type.GetType("Mono.Runtime") != null) {
				MonoRuntime = true;
				UsePlatformSecurityApi = false;
            }
        }

        /// <summary>
        /// The lock object is checked first, so a null argument throws code 202 before any charset
        /// setup. The mode passed on is IsShiftJis's 0 or 1. Because both calls are virtual, a
        /// derived override runs before the derived constructor body.
        /// </summary>
        protected internal TextProcessorBase(object syncRoot)
        {
            this.SetSyncRoot(syncRoot);
            this.SetBufferSize(this.IsShiftJis());
		}

        public object GetSyncRoot()
        {
            return this.SyncRoot;
		}

        public void SetSyncRoot(object syncRoot)
        {
            if (syncRoot == null)
            {
                throw new MimeCodecException(ErrorArgumentInvalid, "Synchronization object cannot be null.");
            }
            this.SyncRoot = syncRoot;
		}

        /// <summary>
        /// Returns 1 when the default encoding's code page is 932 and 0 otherwise. The constructor
        /// uses the result as the initial charset mode.
        /// </summary>
        protected internal virtual int IsShiftJis()
        {
            return PemEncodingHelper.GetDefaultEncoding().CodePage == 932 ? 1 : 0;
		}

        public virtual void SetAutoFlush(bool value)
        {
		}

        /// <summary>
        /// SetBufferSize and GetBufferSize carry the "charsetmode" property, passing the value to
        /// and from Buffer.
        /// </summary>
        public virtual void SetBufferSize(int value)
        {
			this.Buffer.ApplyMode(value);
		}

        public virtual int GetBufferSize()
        {
            return this.Buffer.GetFrameworkName();
		}

        public virtual void SetCharset(string charset)
        {
			this.Buffer.ParseCharsetValue(charset);
		}

        public virtual string GetCharset()
        {
            return this.Buffer.BuildHeaderValue();
		}

        /// <summary>
        /// Only the first error is kept: later ones are ignored until a null clears the slot or
        /// ThrowPendingErrors empties it. Other exception types are wrapped in MimeCodecException.
        /// </summary>
        public virtual void SetError(System.Exception error)
        {
            lock (this.SyncRoot)
            {
                if (error == null)
                {
                    this.PendingError = null;
                }
                else if (this.PendingError == null)
                {
                    this.PendingError = error is MimeCodecException ? (MimeCodecException)error : new MimeCodecException(error);
                }
            }
		}

        protected internal MimeCodecException GetError()
        {
            return this.PendingError;
		}

        /// <summary>
        /// The pending error wins. If both slots are set, the first call throws and clears the
        /// pending one, the next throws the last error, and a third does nothing. The finally
        /// blocks empty each slot while its exception propagates.
        /// </summary>
        protected internal void ThrowPendingErrors()
        {
            lock (this.SyncRoot)
            {
                if (this.PendingError != null)
                {
                    try
                    {
                        throw this.PendingError;
                    }
                    finally
                    {
                        this.PendingError = null;
                    }
                }
                if (this.LastError != null)
                {
                    try
                    {
                        throw this.LastError;
                    }
                    finally
                    {
                        this.LastError = null;
                    }
                }
            }
		}

        /// <summary>
        /// Unlike SetError, this replaces any earlier value and takes no lock.
        /// </summary>
        public void SetLastError(MimeCodecException error)
        {
			this.LastError = error;
		}

        /// <summary>
        /// An option with no value reads the property and returns it; one with a value sets it and
        /// returns an empty string. Booleans are rendered through string concatenation, so they
        /// read as "True" or "False". UseManagedSecurityAPI is the inverse view of the same static
        /// flag, "charset" and "encoding" share one handler, and unknown names throw code 202.
        /// </summary>
        protected internal virtual string ReadConfigValue(ConnectionOptions7 option)
        {
            if (option.MatchesName("UsePlatformSecurityAPI"))
            {
                if (option.IsBare())
                {
                    return "" + UsePlatformSecurityApi;
                }
                UsePlatformSecurityApi = option.ParseBool();
            }
            else if (option.MatchesName("UseManagedSecurityAPI"))
            {
                if (option.IsBare())
                {
                    return "" + !UsePlatformSecurityApi;
                }
                UsePlatformSecurityApi = !option.ParseBool();
            }
            else if (option.MatchesName("charset") || option.MatchesName("encoding"))
            {
                if (option.IsBare())
                {
                    return this.GetCharset();
                }
                this.SetCharset(option.GetValue());
            }
            else if (option.MatchesName("charsetmode"))
            {
                if (option.IsBare())
                {
                    return "" + this.GetBufferSize();
                }
                this.SetBufferSize(option.ParseInt());
            }
            else
            {
                throw new MimeCodecException(ErrorArgumentInvalid, "Unknown config property name \"" + option.GetName() + "\".");
            }
            return "";
		}

        /// <summary>
        /// This also sets the property when the parsed option carries a value, since
        /// ReadConfigValue decides by IsBare.
        /// </summary>
        public string ReadProperty(string name)
        {
            return this.ReadConfigValue(new ConnectionOptions7(name));
		}

        /// <summary>
        /// A null error reports code 0 with "OK".
        /// </summary>
        public void ReportError(MimeCodecException error)
        {
            if (error != null)
            {
                this.OnError(error.GetErrorCode(), error.GetErrorMessage());
            }
            else
            {
                this.OnError(0, "OK");
            }
		}

        /// <summary>
        /// Empty hook that derived classes can override to receive reported errors.
        /// </summary>
        public virtual void OnError(int code, string message)
        {
		}

        public int CountChars(string text)
        {
            return text.Length;
		}

        public virtual int CompareStrings(string first, string second)
        {
            return SetElement.CompareValues<string, string>(first, second, 'Ő', ErrorWrite);
		}

        public virtual int CompareInvariant(string first, string second)
        {
            return global::MelmeTro.includes.infoModal_rst.GetPathPart<string>(first, 945, 902).CompareTo(global::MelmeTro.includes.infoModal_rst.GetPathPart<string>(second, 835, 884));
		}

        /// <summary>
        /// Each string is cut to at most length characters before comparing, so "abcX" and "abcY"
        /// with length 3 compare equal.
        /// </summary>
        public virtual int ComparePrefix(string first, string second, int length)
        {
            int firstLength = Math.Min(first.Length, length);
            int secondLength = Math.Min(second.Length, length);
            return PemEncodingHelper.SubstringRange(first, 0, firstLength).CompareTo(PemEncodingHelper.SubstringRange(second, 0, secondLength));
		}

        /// <summary>
        /// The digit scan skips one leading sign; a minus sign is then put back into the parsed
        /// range, while a plus is left out. "-42abc" parses "-42" to -42. "abc" hands an empty
        /// string to int.Parse, and an overflowing run such as "99999999999" overflows. Both
        /// exceptions turn into 0, as does null or empty text.
        /// </summary>
        public int ParseInt(string text)
        {
            if (text == null || text.Length == 0)
            {
                return 0;
            }
            int start = 0;
            if (text[0] == '-')
            {
                start++;
            }
            else if (text[0] == '+')
            {
                start++;
            }
            int end = start;
            while (end < text.Length && text[end] >= '0' && text[end] <= '9')
            {
                end++;
            }
            int result;
            try
            {
                if (text[0] == '-')
                {
                    start--;
                }
                result = int.Parse(PemEncodingHelper.SubstringRange(text, start, end));
            }
            catch (System.Exception)
            {
                result = 0;
            }
            return result;
		}

        public int ParseNumber(string text)
        {
            return this.ParseInt(text);
		}

        /// <summary>
        /// Gives "1" or "0", unlike the "True" or "False" that ReadConfigValue returns.
        /// </summary>
        public static string BoolToString(bool value)
        {
            return value ? "1" : "0";
        }

        public static string IntToString(int value)
        {
            return "" + value;
		}

        public static string AsString(string value)
        {
            return value;
		}
    }

}
