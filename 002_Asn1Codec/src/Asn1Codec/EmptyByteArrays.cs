using System;

namespace Asn1Codec
{
	/// <summary>
	/// The base of the session classes: TextProcessorBase (the session base of the parsers) under the names its
	/// callers use, with the release, GUI and recording members the sessions add.
	/// </summary>
	internal partial class EmptyByteArrays : TextProcessorBase, IDisposable
	{
		public const int b = ErrorIo;
		public const int I = ErrorOpen;
		public const int ReadErrorCode = ErrorOpen;
		public const int WriteFailedCode = ErrorOpen;
		public const int A = ErrorBufferFull;
		public const int NotAvailableCode = ErrorBufferFull;

		public const int m = TextProcessorBase.BufferSize;
		public new const int BufferSize = TextProcessorBase.BufferSize;
		public const int DefaultSocketBufferSize = TextProcessorBase.BufferSize;

		/// <summary>CERT_SYSTEM_STORE_CURRENT_USER, the store location the current user's stores are listed from.</summary>
		public const int CurrentUserStoreLocation = 65536;

		public static byte[] bcg { get { return EmptyBytes; } }
		public static byte[] Empty { get { return EmptyBytes; } }
		public static byte[] W { get { return CrBytes; } }
		public static byte[] bch { get { return LfBytes; } }
		public static byte[] bci { get { return CrLfBytes; } }
		public static string bcm { get { return PathSeparator; } }

		public static bool SslCertValid
		{
			get { return UsePlatformSecurityApi; }
			set { UsePlatformSecurityApi = value; }
		}

		public static bool NativeApiAvailable { get { return UsePlatformSecurityApi; } }

		public static bool bco { get { return IsLegacyMode; } }

		public static bool TrustValidationEnabled { get { return IsMonoRuntime(); } }

		public static bool x() { return IsMonoRuntime(); }

		public static bool IsNonWindows() { return IsMonoRuntime(); }

		/// <summary>The file the session's traffic is recorded to, if any.</summary>
		internal OutputStream M;

		protected internal object bcs
		{
			get { return SyncRoot; }
		}

		protected internal MimeCodecException bcq
		{
			get { return PendingError; }
			set { PendingError = value; }
		}

		/// <summary>The session has been released.</summary>
		protected internal bool bcr
		{
			get { return SkipValidation; }
			set { SkipValidation = value; }
		}

		protected internal EmptyByteArrays(object syncRoot) : base(syncRoot)
		{
		}

		~EmptyByteArrays()
		{
			try
			{
				Dispose();
			}
			catch
			{
			}
		}

		public void Dispose()
		{
			try
			{
				// Only the first call is told to release.
				CheckInterrupt(!bcr);
			}
			finally
			{
				bcr = true;
				GC.SuppressFinalize(this);
			}
		}

		/// <summary>Releases what the session holds; true on the first release only.</summary>
		public virtual void CheckInterrupt(bool release)
		{
		}

		public virtual void SetGuiAvailable(bool value)
		{
		}

		public virtual bool IsGuiAvailable()
		{
			return false;
		}

		public void c(Exception error)
		{
			SetError(error);
		}

		protected internal void Z()
		{
			ThrowPendingErrors();
		}

		protected internal override string ReadConfigValue(ConnectionOptions7 option)
		{
			return ApplyOption(option);
		}

		protected internal virtual string ApplyOption(ConnectionOptions7 option)
		{
			return base.ReadConfigValue(option);
		}

		public override void OnError(int code, string message)
		{
			EmitTokenRaw(code, message);
		}

		public virtual void EmitTokenRaw(int code, string message)
		{
			base.OnError(code, message);
		}
	}
}
