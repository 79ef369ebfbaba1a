/*
 * Holds the error codes, line-ending bytes, runtime flags and shared helpers for codec components.
 * The static constructor builds the byte constants and checks for a Mono runtime. Each instance
 * needs a non-null SyncRoot, which the constructor sets before it picks a mode. SetError and
 * ThrowPendingError hold SyncRoot while they work on LastError and PendingError. Mode and text
 * settings go to Pipeline, reached directly or by name through ResolveConfigSetting. The string
 * helpers wrap external calls, and ParseInteger turns a leading signed digit run into an int.
 */
using System;
using MimeHeaderCodec = Asn1Codec.MimeHeaderCodec;

namespace Ciphers
{
	
	internal class ComponentBase
	{
		//#region Internal Error Codes
		public const int NoErrorCode = 0;
		/// <summary>
		/// Error codes carried by CodecException; SetSyncRoot and the unknown-name branch of
		/// ResolveConfigSetting both raise ErrorConfig.
		/// </summary>
		public const int ParseError = 508;
		public const int ErrorArgument = 201;
		public const int ErrorConfig = 202;
		public const int ErrorCertificate = 285;
		public const int ErrorStreamState = 301;
		public const int ErrorBusy = 303;
		public const int ErrorCloseFile = 304;
		public const int ErrorOpenRead = 305;
		public const int ErrorCreate = 306;
		public const int ErrorFileSystem = 699;
		public const int ErrorIO = 700;
		public const int ErrorTimeout = 702;
		/// <summary>
		/// Negative sentinel, kept apart from the positive error codes above.
		/// </summary>
		public const int NotFound = - 1;
		
		//#endregion
		//#region Internal Constants
		/// <summary>
		/// Used as chunk size when transferring blocks and with buffering.
		/// </summary>
		protected internal const int ChunkSize = 65536;
		
		/// <summary>
		/// Represents "nothing," more specifically, a zero-length string.
		/// </summary>
		public const System.String Empty = "";
		
		/// <summary>
		/// The static constructor fills CrBytes, LfBytes, CrLfBytes and CrLfLfBytes from these two
		/// values.
		/// </summary>
		public const int CarriageReturnCode = 13;
		public const int LineFeedCode = 10;
		
		public const System.String CarriageReturn = "\r";
		public const System.String LineFeed = "\n";
		public const System.String NewLine = "\r\n";
		public const System.String ColonText = ":";
		public const int ModeText = 1;
		public const int ModeBinary = 2;
		public const int ModeAuto = 3;
		public const int ModeNone = 0;
		public const int SeekBegin = 1;
		public const int SeekCurrent = 2;
		public const int SeekEnd = 3;
		public const int LineEndingNone = 0;
		public const int LineEndingCr = 1;
		public const int LineEndingLf = 2;
		public const int LineEndingCrLf = 3;
		public const int EncodingDefault = 0;
		//#endregion
		//#region Internal data
		protected static bool IsMono;

		public static byte[] EmptyBytes;
		public static char[] EmptyChars;
		public static byte[] CrBytes;
		public static byte[] LfBytes;
		public static byte[] CrLfBytes;
		public static byte[] CrLfLfBytes;
		public static string NewLineString;
		public static byte[] NewLineBytes;
		public static string Backslash;
		public static bool UseManagedApi;
		public static bool UseNativeApi;

		internal bool IsOpen;
		internal int Mode;
		internal ConnectionHandler Handler;

		/// <summary>
		/// Returns whether the program runs on Mono.
		/// </summary>
		public static bool IsMonoRuntime()
		{
			bool tempIsLocallyCached;
			tempIsLocallyCached = IsMono;
			return tempIsLocallyCached;
		}

        /// <summary>
        /// Runs once before first use; these statics are shared by every instance, so a later
        /// change to UseManagedApi, from here or from ResolveConfigSetting, affects all components.
        /// </summary>
        static ComponentBase()
        {
            IsMono = false;
            EmptyBytes = new byte[0];
            EmptyChars = new char[0];
            CrBytes = new byte[1];
            LfBytes = new byte[1];
            CrLfBytes = new byte[2];
            // Four bytes, filled below as CR LF CR LF.
            CrLfLfBytes = new byte[4];
            UseManagedApi = true;
            UseNativeApi = false;
            CrBytes[0] = (byte)CarriageReturnCode;
            LfBytes[0] = (byte)LineFeedCode;
            CrLfBytes[0] = (byte)CarriageReturnCode;
            CrLfBytes[1] = (byte)LineFeedCode;
            CrLfLfBytes[0] = (byte)CarriageReturnCode;
            CrLfLfBytes[1] = (byte)LineFeedCode;
            CrLfLfBytes[2] = (byte)CarriageReturnCode;
            CrLfLfBytes[3] = (byte)LineFeedCode;
            NewLineString = NewLine;
            NewLineBytes = EncodingUtilities.EncodeUtf8(NewLineString);
            Backslash = "\\" ;
            try
            {
                // Any exception thrown by this call is caught and ignored, so it cannot stop type
                // initialization.
                ConnectionState2.ReadConfigSection<string>("", 380, 275);
            }
            catch (System.Exception l)
            {}

            // A non-null result for "Mono.Runtime" sets IsMono and turns UseManagedApi off;
            // otherwise the defaults set above stay.
            var tempCondition = PpmdEncoderStream.ResolveType<string>("Mono.Runtime", 'Í', 220);
            if (tempCondition != null)
			{
                IsMono = true;
                UseManagedApi = false;
            }
        }

        public bool Locked = false;

        /// <summary>
        /// Every component gets its own codec; SetMode, GetMode, SetNewLine and GetText all
        /// delegate to it.
        /// </summary>
        protected internal MimeHeaderCodec Pipeline = new MimeHeaderCodec(false);
		
		/// <summary>
		/// The first error on this object, if one occurs
		/// </summary>
		protected internal CodecException LastError = null;
		
		/// <summary>
		/// Filled by SetPendingError; ThrowPendingError only throws it when LastError is empty.
		/// </summary>
		protected internal CodecException PendingError = null;

		protected internal bool Aborted = false;

        /// <summary>
		/// The synchronization object of this object.
		/// </summary>
        protected internal object SyncRoot = null;

		/// <summary>
		///
		/// Creates a new ComponentBase object.
		///
		/// </summary>
		protected internal ComponentBase(System.Object o)
		{
			// SetSyncRoot runs first, so a null argument throws before any mode is set.
			// ResolveMode is virtual and runs from this base constructor, so an override runs
			// before the derived constructor's body.
			SetSyncRoot(o);
			SetMode(ResolveMode());
		}

		/// <summary> Returns the synchronization object for this object.
		/// </summary>
		/// <returns> the current synchronization object
		/// </returns>
		public System.Object GetSyncRoot()
		{
			System.Object tempGetSynchronizationObject;
			tempGetSynchronizationObject = SyncRoot;
			return tempGetSynchronizationObject;
		}
		
		/// <summary> Sets the synchronization object for this object to the specified object.
		/// Setting this to null is not allowed.
		/// </summary>
		public void  SetSyncRoot(System.Object tempSyncObject)
		{
			// A null sync object is rejected with ErrorConfig, so SyncRoot stays non-null once it
			// has been set.
			if (tempSyncObject == null)
			{
				throw new CodecException(ComponentBase.ErrorConfig, "Synchronization object cannot be null.");
			}
			SyncRoot = tempSyncObject;
		}
		
		protected internal virtual int ResolveMode()
		{
			int tempInitCharSet;
			// Mode 1 is chosen only when the code page reported for the runtime's encoding is 932;
			// every other code page gives 0.
			if (ObjectIds.GetCodePage<System.Text.Encoding>(EncodingUtilities.GetDotNetVersionString(), 1020, 999) == 932)
			{
				tempInitCharSet = 1;
			}
			else
			{
				tempInitCharSet = 0;
			}
			return tempInitCharSet;
		}
		
		public virtual void  OnSetFlag(bool val)
		{
		}

		public virtual void  SetMode(int charset)
		{
			Pipeline.SetMode(charset);
		}
		
		public virtual int GetMode()
		{
			int tempGetCharset;
			tempGetCharset = Pipeline.GetOsMajorVersion();
			return tempGetCharset;
		}
		
		public virtual void  SetNewLine(System.String charset)
		{
			Pipeline.ParseType(charset);
		}
		
		public virtual System.String GetText()
		{
			System.String tempGetCharsetString;
			tempGetCharsetString = Pipeline.GetFullType();
			return tempGetCharsetString;
		}

		/// <summary>
		/// Sets the <b>local</b> exception for the object, unless one has already been set.
		/// A null argument clears it.
		/// </summary>
		public virtual void  SetError(System.Exception e)
		{
			System.Object tempSyncObject;
			tempSyncObject = SyncRoot;
			// The update sits between EnterLock and ReleaseAndSignal on SyncRoot; the release is
			// in finally, so it runs even if wrapping the exception throws.
			CodecBase.EnterLock<object>(tempSyncObject, 'N', 65);
			try
			{
				if (e != null)
				{
					// Only the first error is kept: later non-null errors are dropped until a null
					// call or ThrowPendingError clears LastError.
					if (LastError == null)
					{
						// Other exception types are wrapped in a new CodecException so LastError
						// always holds that type.
						if (e is CodecException)
							LastError = (CodecException) e;
						else
							LastError = new CodecException(e);
					}
				}
				else
					LastError = null; // clear the exception
			}
			finally
			{
                DefaultCodeBuilder.ReleaseAndSignal<object>(tempSyncObject, 161, 189);
            }
		}
		
		/// <summary>
		/// Returns the <b>local</b> error of this object.
		/// </summary>
		protected internal CodecException GetError()
		{
			System.Exception tempGetLocalException;
			tempGetLocalException = LastError;
			return tempGetLocalException as CodecException;
		}

		/// <summary>
		/// Throws the local error
		/// </summary>
		protected internal void  ThrowPendingError()
		{
			System.Object tempSyncObject;
			tempSyncObject = SyncRoot;
			CodecBase.EnterLock<object>(tempSyncObject, 'ϯ', 992);
			try
			{
				// LastError wins over PendingError, and a call throws at most one of them. The
				// finally clears the field as it throws, so each stored error surfaces once; with
				// both empty the method returns normally.
				if (LastError != null)
				{
					try
					{
						throw LastError;
					}
					finally
					{
						LastError = null;
					} // clear the exception
				}
				else if (PendingError != null)
				{
					try
					{
						throw PendingError;
					}
					finally
					{
						PendingError = null;
					} // clear the exception
				}
			}
			finally
			{
                DefaultCodeBuilder.ReleaseAndSignal<object>(tempSyncObject, 761, 741);
            }
		}
		
		public void  SetPendingError(CodecException ex)
		{
			PendingError = ex;
		}

		/// <summary>
		/// Gets or sets a configuration setting of this object.
		/// </summary>
		protected internal virtual System.String ResolveConfigSetting(ConfigEntry ex)
		{
			System.Collections.IEnumerable tempConfigCommon;
			// Each recognised name has two branches chosen by ex.n(): one returns the current
			// value as text, the other stores the value from the entry and returns an empty
			// string.
			if (ex.x("UsePlatformSecurityAPI"))
			{
				if (ex.n())
				{
					tempConfigCommon = Sha256Hash.ConcatPair<object, object>("", UseManagedApi, 'ˋ', 'ʼ');
				}
				else
				{
					UseManagedApi = ex.b();
					tempConfigCommon = "";
				}
			}
			else if (ex.x("UseManagedSecurityAPI"))
			{
				// This name writes the same static UseManagedApi as the previous branch, but
				// inverted, so both names report and change one shared flag.
				if (ex.n())
				{
					tempConfigCommon = Sha256Hash.ConcatPair<object, object>("", !UseManagedApi, 'ŝ', 'Ī');
				}
				else
				{
					UseManagedApi = !ex.b();
					tempConfigCommon = "";
				}
			}
			else if (ex.x("charset") || ex.x("encoding"))
			{
				if (ex.n())
				{
					tempConfigCommon = GetText();
				}
				else
				{
					this.SetNewLine(ex.H()); // property "Charset" / "Encoding"
					tempConfigCommon = "";
				}
			}
			else if (ex.x("charsetmode"))
			{
				if (ex.n())
				{
					tempConfigCommon = Sha256Hash.ConcatPair<object, object>("", this.GetMode(), 'ʖ', 'ˡ');
				}
				else
				{
					SetMode(ex.K()); // property "CharSetMode"
					tempConfigCommon = "";
				}
			}
			else
			{
				// Any name outside the four groups throws ErrorConfig and quotes the name from
				// ex.l().
				throw (new CodecException(ComponentBase.ErrorConfig, "Unknown config property name \"" + ex.l() + "\"."));
			}
			return (System.String) tempConfigCommon;
		}
		
		public System.String GetConfigValue(System.String setting)
		{
			System.Object tempControlConfig;
			// Wraps the name in a new ConfigEntry; an unknown name throws from
			// ResolveConfigSetting.
			tempControlConfig = ResolveConfigSetting(new ConfigEntry(setting));
			return (System.String) tempControlConfig;
		}
		
		public void  ReportError(CodecException ex)
		{
			// A null exception is reported as code 0 with "OK"; OnError does nothing here, so
			// subclasses override it to receive reports.
			if (ex != null)
			{
				OnError(ex.GetCode(), ex.GetDescription());
			}
			else
			{
				OnError(0, "OK");
			}
		}
		
		public virtual void  OnError(int a, System.String b)
		{
        }

		public int GetLength(System.String str)
		{
			int tempZSize;
			tempZSize = AtomFeedWriter3.GetStringLength<string>(str, '\u0001', 125);
			return tempZSize;
		}
		
		public virtual int IndexOf(System.String str, System.String str1)
		{
			int tempCompareString;
			tempCompareString = CatchKeyword.CompareText<string, string>(str, str1, 907, 958);
			return tempCompareString;
		}
		
		public virtual int Compare(System.String str, System.String str1)
		{
			int tempCompareStringNoCase;
			// Both strings pass through the same TransformValue step before CompareTo, so the sign
			// of the result comes from the transformed forms.
			tempCompareStringNoCase = CsvWriter.TransformValue<string>(str, 426, 432).CompareTo(CsvWriter.TransformValue<string>(str1, 637, 615));
			return tempCompareStringNoCase;
		}
		
		public virtual int CompareLimited(System.String str, System.String str1, int i)
		{
			int tempCompareSubString;
			// Each string's length is combined with i through Minimum, and only the leading
			// substrings of those lengths are compared.
			int length1 = SpecialFolderEntry.Minimum(AtomFeedWriter3.GetStringLength<string>(str, 'α', 973), i, 152, 143);
			int length2 = SpecialFolderEntry.Minimum(AtomFeedWriter3.GetStringLength<string>(str1, 'ƍ', 497), i, 506, 493);
			tempCompareSubString = Asn1Codec.PemEncodingHelper.SubstringRange(str, 0, length1).CompareTo(Asn1Codec.PemEncodingHelper.SubstringRange(str1, 0, length2));
			return tempCompareSubString;
		}

		/// <summary> Converts string value to integer.
		/// 
		/// </summary>
        /// <param name="intAsString">Integer representation as a string.</param>
        /// <returns>Integer value of integer representation.</returns>
        public int ParseInteger(string intAsString)
        {
            int tempCvtInt;
            int i;

            // Null or empty input gives 0 without reading any character.
            if (intAsString == null || AtomFeedWriter3.GetStringLength<string>(intAsString, 'Ĥ', 344) == 0)
            {
                tempCvtInt = 0;
            }
            else
            {
                int k = 0;
                i = 0;
                // A leading sign moves the digit scan to index 1.
                if (KeyParser.GetCharAt<String>(intAsString, 0, 391, 'Ɓ') == '-' ||
                    KeyParser.GetCharAt<String>(intAsString, 0, 827, '̽') == '+')
                {
                    k++;
                }
                i = k;
                // i stops at the first non-digit, so "-12a" ends the scan at i = 3.
                while (i < AtomFeedWriter3.GetStringLength<String>(intAsString, 'Ŋ', 310))
                {
                    if (KeyParser.GetCharAt<String>(intAsString, i, 375, 'ű') < '0' || KeyParser.GetCharAt<string>(intAsString, i, 597, 'ɓ') > '9')
                    {
                        break;
                    }
                    i++;
                }
                try
                {
                    // For '-' the start moves back to 0 so the sign stays in the parsed text;
                    // "-12a" then parses as -12. A '+' stays outside the parsed text.
                    if (KeyParser.GetCharAt<string>(intAsString, 0, 360, 'Ů') == '-')
                    {
                        k--;
                    }
                    // If int.Parse or the substring throws, as with "abc" (no digits) or
                    // "99999999999" (overflow), the catch below returns 0.
                    tempCvtInt = int.Parse(Asn1Codec.PemEncodingHelper.SubstringRange(intAsString, k, i));
                }
                catch (Exception pe)
                {
                    tempCvtInt = 0;
                }
            }

            return tempCvtInt;
        }

        public int ParseValue(String str)
		{
			int tempStrToI;
			tempStrToI = ParseInteger(str);
			return tempStrToI;
		}
		
		public static System.String BoolToString(bool l)
		{
			System.String tempBoolToA;
			// Booleans become "1" or "0".
			tempBoolToA = l ? "1" : "0";
			return (System.String) (System.IComparable) tempBoolToA;
		}
		
		public static System.String IntToString(int i)
		{
			System.String tempItoA;
			tempItoA = Sha256Hash.ConcatPair<object, object>("", i, '\u0089', 'þ');
			return (System.String) tempItoA;
		}
		
		public static System.String AsString(System.String str)
		{
			System.String tempAtoS;
			tempAtoS = str;
			return (System.String) (System.IConvertible) tempAtoS;
		}
	}
}
