/*
 * Holds shared defaults and per-instance plumbing for the codec classes. It provides a lock object
 * that the error paths lock on, and a slot for errors raised on other threads that IsFlagSet
 * rethrows once. It also has a name-keyed get-or-set configuration dispatcher, string comparison
 * and integer parsing helpers, and CR/LF byte constants filled by the type initializer. The
 * constructor needs a non-null sync object, because ReportError and IsFlagSet lock on it. Switches
 * such as UsePlatformSecurityApi are static, so setting them through one instance affects every
 * instance.
 */
using System;
using System.Text;

namespace Asn1Codec
{
    internal class BufferDefaults : IDisposable
    {

		#pragma warning disable 1591

		/// <summary>
		/// Backs the charset settings: OnCharset, GetSignerCertificate, SetStoreName and
		/// GetEncoding all forward to this object.
		/// </summary>
		protected internal jh charsetHandler = new jh(false);
		/// <summary>
		/// Error handed over from another thread by ReportError; IsFlagSet throws it once and
		/// clears it.
		/// </summary>
		protected internal OpmlException backgroundError = null;
		/// <summary>
		/// Error set through SetPendingError; IsFlagSet throws it only when no background error was
		/// thrown in the same call.
		/// </summary>
		protected internal OpmlException pendingError = null;
		protected internal bool disposed = false;

		/// <summary>
		/// Synchronization object.
		/// </summary>
		protected internal Object syncRoot = null;

		/// <summary>
		/// Set through SetOverwrite; when true, GetHeaders reports true even while the static
		/// UsePlatformSecurityApi is on.
		/// </summary>
		protected internal bool nativePlatformApi = false;

		public void SetOverwrite(bool value) { nativePlatformApi = value; }
		/// <summary>
		/// True when the instance override is set or when platform security API use is switched off
		/// for all instances.
		/// </summary>
		public bool GetHeaders() { return nativePlatformApi || !UsePlatformSecurityApi; }

		/// <summary>
		/// The sync root is stored before the charset mode is applied. A null sync throws
		/// ErrorInvalidArgument and no instance is built. GetDefaultCharsetMode is virtual, so a
		/// derived override runs here, before the derived constructor body.
		/// </summary>
		protected internal BufferDefaults(Object sync) 
		{		
		    this.SetSyncRoot(sync);
		    OnCharset(GetDefaultCharsetMode());
		}

		/// <summary>
		/// Exceptions raised during finalization are swallowed so the finalizer thread never sees
		/// them.
		/// </summary>
		~BufferDefaults() { try { Dispose(); } catch {} }
		/// <summary>
		/// The first call passes true to OnOpenChanged and later calls pass false. The finally
		/// block marks the object disposed and suppresses finalization even if OnOpenChanged
		/// throws.
		/// </summary>
		public void Dispose() { try { OnOpenChanged(!disposed); } finally { disposed = true; GC.SuppressFinalize(this); } }
		
		public virtual void OnOpenChanged(bool forceFinalize) {}

		/// <summary>
		/// Returns the synchronization object.
		/// </summary>
		public Object GetPasswordString() { return syncRoot; }

		/// <summary>
		/// Sets the synchronization object.
		/// </summary>
		public void SetSyncRoot(Object sync)
		{
			if( sync == null )
			    throw new OpmlException(ErrorInvalidArgument, "Synchronization object cannot be null.");
			
			syncRoot = sync;
		}
		
		/// <summary>
		/// Mode 1 is chosen when the helper result equals 932, otherwise mode 0; the constructor
		/// applies the result through OnCharset.
		/// </summary>
		protected internal virtual int GetDefaultCharsetMode() 
		{ 
		    if( CharConverter.m<Encoding>(TextCodec3.GetOsMajor(), '\u0139', '\u016A') == 932 ) 
		        return 1; 
		    return 0; 
	    }

		public virtual void SetGuiAvailable(bool guiAvailable) { }

		public virtual bool IsGuiAvailable() { return false; }

		public virtual void OnCharset(int cs) { charsetHandler.S(cs); }
		
		public virtual int GetSignerCertificate() { return charsetHandler.Q(); }

		public virtual void SetStoreName(String cs) { charsetHandler.H(cs); }

		public virtual String GetEncoding() { return (String)charsetHandler.j(); }

		/// <summary>
		/// Stores an exception raised on a separate thread so that it can be rethrown to the caller.
		/// </summary>
		public virtual void ReportError(Exception ex) 
		{
		  // Only the first error is kept until it is consumed. Passing null clears it, and a
		  // non-OpmlException is wrapped so callers see one exception type.
		  lock(syncRoot) 
		  { 
            if (ex == null)
                backgroundError = null; 
            else if (backgroundError == null)
                backgroundError = (ex is OpmlException) ? (OpmlException)ex : new OpmlException(ex); 
		  }
		}

		/// <summary>
		/// Returns the stored background error without clearing it, unlike IsFlagSet.
		/// </summary>
		protected internal OpmlException GetCompressionId() { return backgroundError; }

		/// <summary>
		/// Throws any error stored from a background thread.
		/// </summary>
		protected internal void IsFlagSet()
		{
		  // Each throw sits inside try/finally, so the field is cleared before the exception
		  // leaves the lock and a stored error is thrown only once. The first throw leaves the
		  // method, so a pending error waits for the next call when a background error was also
		  // stored.
		  lock(syncRoot) 
		  { 
            if( backgroundError != null )
                try { throw backgroundError; } finally { backgroundError = null; }

            if( pendingError != null )
                try { throw pendingError; } finally { pendingError = null; }
		  }
		}

		public void SetPendingError(OpmlException value) { pendingError = value; }

		/// <summary>
		/// Dispatches on the property name. When param.t() is true, the current value is returned
		/// as text; otherwise the value carried by param is applied and an empty string is
		/// returned. Unknown names throw ErrorInvalidArgument, and derived classes check their own
		/// names before falling back here.
		/// </summary>
		protected internal virtual System.String ApplySetting(ConfigEntry2 param)
		{	
			if( param.X("UsePlatformSecurityAPI") )
			{
				if( param.t() )
					return (""+(UsePlatformSecurityApi));
				SetVerifying(param.u());
			}
			else if ((param.X("UseInternalSecurityAPI")) || (param.X("UseManagedSecurityAPI")))
			{
				// These two names are the inverse of UsePlatformSecurityAPI, so setting either to
				// true turns platform API use off through SetVerifying.
				if( param.t() ) 
					return "" + (!(UsePlatformSecurityApi));
				SetVerifying(!(param.u()));
			}
			else if( param.X("UseFIPSCompliantAPI") )
			{	
				if( param.t() ) 
					return (""+(UseFipsCompliantApi));
			    
			    // Both the static flag and the crypto provider default are updated, so later
			    // queries of UseFIPSCompliantAPI report the value applied here.
			    UseFipsCompliantApi = param.u();
			    CryptoProvider.SetDefaultProvider(UseFipsCompliantApi);
			}
			else if( param.X("CryptoProvider") )
			{
				if( param.t() ) 
					return CryptoProvider.GetCurrentProvider().ProviderName();
			    
			    CryptoProvider.ApplyProvider(param.W());
			}
			else if( param.X("charset") || param.X("encoding") )
			{	
				if( param.t() )       
					return GetEncoding();
			    
			    SetStoreName(param.b());
			}
			else if( param.X("charsetmode") )
			{	
				if( param.t() ) 
					return (""+(GetSignerCertificate()));
			    
			    OnCharset(param.C());
			}
			else
			    throw new OpmlException(ErrorInvalidArgument, "Unknown config property name \"" + param.j() + "\".");

			return "";
		}

		/// <summary>
		///    Performs an arbitrary configuration setting.
		/// </summary>
		/// <param name="propstr"> expression to get or set the property</param>
		/// <returns> the current value of the setting</returns>
		public System.String SetFileHashAlgorithm(System.String propstr)
		{
			// Goes through the virtual ApplySetting, so names handled by a derived class are
			// reached before the ones handled here.
			return this.ApplySetting(new ConfigEntry2(propstr));
		}

		public void ReportException(OpmlException e)
		{
			// A null exception is reported as code 0 with the text OK.
			if (e != null)
				ReportMessage(e.GetCode(), e.FormatMessage());
			else 
				ReportMessage(0, "OK");
  
		}

		public virtual void ReportMessage(int c, String s) { }

		public int SetInputString(String s) { return StringLengthHelper.J<System.String>(s, 131, 160); }

		public virtual int CompareStrings(System.String first, System.String second)
		{
			// The comparison is ordinal, so culture settings do not affect ordering.
			return IgnoreCaseIndexer.L<System.String, System.String>(first, second, System.StringComparison.Ordinal, '\u024D', '\u0229');
		}

		public virtual int PathStartsWith(System.String first, System.String second)
		{
			// Both strings are lowercased before the ordinal comparison.
			return this.CompareStrings(FileServer.ToLowerText<System.String>(first, 175, '\u00A3'), FileServer.ToLowerText<System.String>(second, 232, '\u00E4'));
		}

		public virtual int CompareIgnoreCase(String first, String second, int numChars)
		{
			// Each side is cut to a length worked out from its own length and numChars, and then
			// the lowercased prefixes are compared ordinally.
			int firstLength = ClampHelper.d(StringLengthHelper.J<System.String>(first, 849, 882), numChars, '\u0354', 893);
			int secondLength = ClampHelper.d(StringLengthHelper.J<System.String>(second, 624, 595), numChars, '\u014C', 357);
			return this.CompareStrings(TextCodec3.SubstringRange(FileServer.ToLowerText<System.String>(first, 1004, '\u03E0'), 0, firstLength), TextCodec3.SubstringRange(second.ToLower(), 0, secondLength));
		}

		public virtual int CompareLeading(System.String first, System.String second, int numChars)
		{
			int firstLength = ClampHelper.d(StringLengthHelper.J<System.String>(first, 184, 155), numChars, '\u0244', 621);
			int secondLength = ClampHelper.d(StringLengthHelper.J<System.String>(second, 364, 335), numChars, '\u024D', 612);
			return this.CompareStrings(TextCodec3.SubstringRange(first, 0, firstLength), TextCodec3.SubstringRange(second, 0, secondLength));
		}

		/// <summary>
		/// Parses the leading run of digits after an optional sign and ignores the rest: "-42abc"
		/// gives -42 and "+7" gives 7. Null or empty input returns 0 early. A sign alone or a value
		/// beyond the int range makes int.Parse throw, which also yields 0.
		/// </summary>
		public int SetPassword(System.String toNumber)
		{
			if (toNumber == null || StringLengthHelper.J<System.String>(toNumber, 96, 67) == 0)
				return 0;

			// s becomes the index of the first digit: 1 after a sign, 0 otherwise.
			int s = 0, idx = 0;
			if ('-' == CryptoHelpers.GetCharAt<System.String>(toNumber, 0, 764, 727)) 
				++s; 
			else if ('+' == CryptoHelpers.GetCharAt<System.String>(toNumber, 0, 687, 644)) 
				++s;
			
			// idx stops at the first non-digit; for "-42abc" it ends at 3.
			for (idx=s; idx < StringLengthHelper.J<System.String>(toNumber, 944, 915); idx++)
			{
				if (CryptoHelpers.GetCharAt<System.String>(toNumber, idx, 363, 320) < '0' || CryptoHelpers.GetCharAt<System.String>(toNumber, idx, 570, 529) > '9')
					break;
			}
			try 
			{
				// For a minus sign, s moves back to 0 so the sign is part of the parsed text; a
				// plus sign stays outside it.
				if ('-' == CryptoHelpers.GetCharAt<System.String>(toNumber, 0, 612, 591))
					s--;
				return int.Parse(TextCodec3.SubstringRange(toNumber, s, idx));
			} 
			catch (Exception)
			{
				// Reached, for example, for "-" alone or for "99999999999".
				return 0;
			}

		}

		public int WriteString(System.String str)
		{
			return this.SetPassword(str);
		}

		public static System.String SetAllowNulls(bool b_)
		{
			return b_ ? "1" : "0";
		}

		public static System.String SetMode(int i_)
		{
			return "" + i_;
		}

		public static System.String SetText(System.String s_) { return s_; }

		public bool PreferPlatformApi = false;

		internal bool clientAgreement;

		internal string agreementText;
		internal int agreementCode;
		internal int agreementFlags;
		internal int agreementDepth;
		internal int agreementCount;
		internal bool agreementAccepted;
		internal int agreementVersion;


		internal bool pending;

		internal ByteSource baseCertificate;
		internal int recordCount;
		internal byte[] recordData;

		internal int receiveTimeout;

		internal int sendTimeout;

		internal int outFrameRecordQueue;

		internal int outFrameShadowQueue;

		internal int outDataQueue;


		internal ByteBuffer2 recordBuffer;
		internal int recordOffset;
		internal bool recordReady;
		internal int recordLimit;
		internal ElGamalCipher2 cipher;
		internal int cipherState;
		internal int cipherMode;

		public static bool GetAlgorithm() { return IsMonoRuntime;  }

		/// <summary>
		/// Returns true if current operating system is Win32 based.
		/// </summary>
		public static bool ReadOutputBytes()
		{
		    return System.Environment.OSVersion.Platform == PlatformID.Win32NT ||
			       System.Environment.OSVersion.Platform == PlatformID.Win32S || 
			       System.Environment.OSVersion.Platform == PlatformID.Win32Windows || 
			       System.Environment.OSVersion.Platform == PlatformID.WinCE;
		}

		/// <summary>
		/// Turning platform API use on throws ErrorUnsupported only on Mono running outside
		/// Windows; turning it off always succeeds. The flag is static, so the change applies to
		/// every instance.
		/// </summary>
		public static void SetVerifying(bool value) 
		{
			if(value)
			{
				string message = "The 'UsePlatformSecurityAPI' functionality is unavailable in current platform.";
				if( GetAlgorithm() && !(ReadOutputBytes()) ) 
					throw new OpmlException(ErrorUnsupported, message);
			}
				
			UsePlatformSecurityApi = value;
		}

		/// <summary>
		/// Set by the type initializer when a type named Mono.Runtime resolves.
		/// </summary>
		protected static bool IsMonoRuntime = false;
		public static byte[] EmptyBytes = new byte [0];
		public static char[] EmptyChars = new char[0];
		public static byte[] CrBytes = new byte [1];
		public static byte[] LfBytes = new byte [1];
		public static byte[] CrLfBytes = new byte [2];
		public static byte[] BlankLineBytes = new byte [4];
		/// <summary>
		/// On by default; on Mono the type initializer replaces it with whether the OS is Win32
		/// based.
		/// </summary>
		public static bool UsePlatformSecurityApi = true;
		public static bool UseFipsCompliantApi = false;
		public static string NewLine = "\r\n";
		/// <summary>
		/// Filled by the type initializer by encoding NewLine.
		/// </summary>
		public static byte[] NewLineBytes = new byte[0];
		public static string Backslash = "\\";

		/// <summary>
		/// Runs once before the type is first used: it fills the CR/LF byte constants, encodes
		/// NewLine and detects the Mono runtime.
		/// </summary>
		static BufferDefaults()
		{
			CrBytes[0] = (byte)'\r';
			LfBytes[0] = (byte)'\n';
			CrLfBytes[0] = (byte)'\r';
			CrLfBytes[1] = (byte)'\n';
			BlankLineBytes[0] = (byte)'\r';
			BlankLineBytes[1] = (byte)'\n';
			BlankLineBytes[2] = (byte)'\r';
			BlankLineBytes[3] = (byte)'\n';

			NewLineBytes = (TextCodec3.EncodeDefault(NewLine));

			// Any exception from this call is swallowed so that it cannot make the type
			// initializer fail.
			try 
			{ 
				PemEncoder.B<System.String>("", 850, 790);
			} 
			catch (Exception) 
			{ 
			}

		    if( (object)DnsClientBase.ResolveType<System.String>("Mono.Runtime", 963, '\u038F') != null) 
		    { 
		        IsMonoRuntime = true;
		        UsePlatformSecurityApi = ReadOutputBytes();
		    }
		}

		public const int NoError = 0;
		public const int ErrorCode508 = 508;
		public const int ErrorTimeout = 201;
		public const int ErrorInvalidArgument = 202;
		public const int ErrorCode285 = 285;
		public const int ErrorInterrupted = 301;
		public const int ErrorFileOpen = 303;
		public const int ErrorFileWrite = 304;
		public const int ErrorCode305 = 305;
		public const int ErrorCode306 = 306;
		public const int ErrorCode699 = 699;
		public const int ErrorCode700 = 700;
		public const int ErrorUnsupported = 702;
		public const int Unspecified = -1;

		protected internal const int FlagBit16 = 0x00010000;
		protected internal const int FlagBit20 = 0x00100000;
		protected internal const int FlagBit18 = 0x00040000;
		/// <summary>
		/// Same value as FlagBit16.
		/// </summary>
		protected internal const int FlagBit16Alias = 0x00010000;
		protected internal const int FlagBit14 = 0x00004000;

		public const string EmptyString = "";

		public const int CarriageReturnCode = 0x0D;
		public const int LineFeedCode = 0x0A;
		public const string CarriageReturn = "\r";
		public const string LineFeed = "\n";
		public const string CrLf = "\r\n";

		public const string Colon = ":";
		public const int Level1 = 1;
		public const int Level2 = 2;
		public const int Level3 = 3;
		public const int Kind0 = 0;
		public const int Kind1 = 1;
		public const int Kind2 = 2;
		public const int Kind3 = 3;
		public const int Style0 = 0;
		public const int Style1 = 1;
		public const int Style2 = 2;
		public const int Style3 = 3;
		public const int Default0 = 0;
 	}
}
