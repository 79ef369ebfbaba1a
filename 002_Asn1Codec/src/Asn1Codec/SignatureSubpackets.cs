using System;

namespace Asn1Codec
{
	// Signature subpackets (RFC 4880 5.2.3.1), one class per subpacket type that
	// SignaturePacket.CreateSubpacket makes; each keeps its value in the typed body of
	// TypedValuePacket.

	internal partial class ConnectionScope : TypedValuePacket
	{
		public ConnectionScope() : base()
		{
			SetTypeWithFlag(2, TypedValuePacket.TypeTime, false);
		}

		/// <summary>The primary self-signature of a user ID and its extra signatures.</summary>
		internal struct KeyStorage
		{
			internal SignaturePacket D;
			internal EntryList x;
			internal ByteBuffer3 k;
			internal StringList J;
			internal ByteBuffer3 C;
		}
	}

	internal sealed class ExpirationTimePacket : TypedValuePacket
	{
		public ExpirationTimePacket() : base()
		{
			SetTypeWithFlag(3, TypedValuePacket.TypeSeconds, false);
		}
	}

	internal sealed class ExportablePacket : TypedValuePacket
	{
		public ExportablePacket() : base()
		{
			SetTypeWithFlag(4, TypedValuePacket.TypeBool, false);
		}
	}

	internal sealed class TrustPacket : TypedValuePacket
	{
		public TrustPacket() : base()
		{
			SetTypeWithFlag(5, TypedValuePacket.TypeBytes, false);
		}
	}

	internal sealed class RegularExpressionPacket : TypedValuePacket
	{
		public RegularExpressionPacket() : base()
		{
			SetTypeWithFlag(6, TypedValuePacket.TypeString, false);
		}
	}

	internal sealed class RevocablePacket : TypedValuePacket
	{
		public RevocablePacket() : base()
		{
			SetTypeWithFlag(7, TypedValuePacket.TypeBool, false);
		}
	}

	/// <summary>Key expiration time, seconds after the key's creation.</summary>
	internal partial class MessageFormatter2 : TypedValuePacket
	{
		public MessageFormatter2() : base()
		{
			SetTypeWithFlag(9, TypedValuePacket.TypeSeconds, false);
		}
	}

	internal sealed class PreferredSymmetricPacket : TypedValuePacket
	{
		public PreferredSymmetricPacket() : base()
		{
			SetTypeWithFlag(10, TypedValuePacket.TypeBytes, false);
		}
	}

	internal sealed class PreferredSymmetricAlgorithmsPacket : TypedValuePacket
	{
		public PreferredSymmetricAlgorithmsPacket() : base()
		{
			SetTypeWithFlag(11, TypedValuePacket.TypeBytes, false);
		}
	}

	/// <summary>Revocation key: class, public-key algorithm and 20-octet fingerprint.</summary>
	internal partial class RevocationKeyPacket : TypedValuePacket
	{
		public RevocationKeyPacket() : base()
		{
			SetTypeWithFlag(12, TypedValuePacket.TypeBytes, false);
		}

		/// <summary>Fields of a signature packet: n hashed subpackets, O the left 16 bits of
		/// the hash, A the signature MPIs, c the version, U the signature type, S the v3
		/// creation time.</summary>
		internal struct SignatureState
		{
			internal EntryList n;
			internal ByteBuffer3 O;
			internal ByteBuffer3 A;
			internal int c;
			internal int U;
			internal long S;
		}
	}

	internal sealed class IssuerKeyIdPacket : TypedValuePacket
	{
		public IssuerKeyIdPacket() : base()
		{
			SetTypeWithFlag(16, TypedValuePacket.TypeKeyId, false);
		}
	}

	internal sealed class NotationDataPacket : TypedValuePacket
	{
		public NotationDataPacket() : base()
		{
			SetTypeWithFlag(20, TypedValuePacket.TypeBytes, false);
		}
	}

	internal partial class PreferredHashAlgorithmsPacket : TypedValuePacket
	{
		public PreferredHashAlgorithmsPacket() : base()
		{
			SetTypeWithFlag(21, TypedValuePacket.TypeBytes, false);
		}
	}

	internal sealed class PreferredCompressionAlgorithmsPacket : TypedValuePacket
	{
		public PreferredCompressionAlgorithmsPacket() : base()
		{
			SetTypeWithFlag(22, TypedValuePacket.TypeBytes, false);
		}
	}

	internal sealed class KeyServerPreferencesPacket : TypedValuePacket
	{
		public KeyServerPreferencesPacket() : base()
		{
			SetTypeWithFlag(23, TypedValuePacket.TypeBytes, false);
		}
	}

	internal sealed class PreferredKeyServerPacket : TypedValuePacket
	{
		public PreferredKeyServerPacket() : base()
		{
			SetTypeWithFlag(24, TypedValuePacket.TypeString, false);
		}
	}

	internal partial class PrimaryUserIdPacket : TypedValuePacket
	{
		public PrimaryUserIdPacket() : base()
		{
			SetTypeWithFlag(25, TypedValuePacket.TypeBool, false);
		}
	}

	/// <summary>Policy URI.</summary>
	internal partial class ColumnFinder : TypedValuePacket
	{
		public ColumnFinder() : base()
		{
			SetTypeWithFlag(26, TypedValuePacket.TypeString, false);
		}
	}

	internal sealed class KeyFlagsPacket : TypedValuePacket
	{
		public KeyFlagsPacket() : base()
		{
			SetTypeWithFlag(27, TypedValuePacket.TypeBytes, false);
		}
	}

	/// <summary>Signer's user ID.</summary>
	internal partial class DsaSigner : TypedValuePacket
	{
		public DsaSigner() : base()
		{
			SetTypeWithFlag(28, TypedValuePacket.TypeString, false);
		}
	}

	/// <summary>Reason for revocation: one octet of code, then the reason as UTF-8 text.</summary>
	internal sealed class RevocationReasonPacket : OpenPgpPacket
	{
		private int code;
		private string reason;

		public RevocationReasonPacket() : base()
		{
			reason = "";
			SetLengthAndFlag(29, false);
		}

		public int r()
		{
			ReadPacket();
			return code;
		}

		public void r(int value)
		{
			ReadPacket();
			code = value;
			StartReading();
		}

		public string e()
		{
			ReadPacket();
			return reason;
		}

		public void e(string text)
		{
			ReadPacket();
			reason = text;
			StartReading();
		}

		protected internal override void ParseBody()
		{
			code = ReadOctets(1);
			ByteBuffer3 text = new ByteBuffer3();
			CopyBytesTo(text, -1);
			reason = text.o();
		}

		protected internal override void WriteBody(ByteBuffer3 target)
		{
			OpenPgpPacket.WriteNumber(target, code, 1);
			OpenPgpPacket.WriteString(target, reason);
		}
	}

	internal sealed class FeaturesPacket : TypedValuePacket
	{
		public FeaturesPacket() : base()
		{
			SetTypeWithFlag(30, TypedValuePacket.TypeBytes, false);
		}
	}

	internal sealed class TargetSignaturePacket : TypedValuePacket
	{
		public TargetSignaturePacket() : base()
		{
			SetTypeWithFlag(31, TypedValuePacket.TypeBytes, false);
		}
	}

	internal sealed class EmbeddedSignaturePacket : TypedValuePacket
	{
		public EmbeddedSignaturePacket() : base()
		{
			SetTypeWithFlag(32, TypedValuePacket.TypeBytes, false);
		}
	}

	internal static partial class Keccak384
	{
		/// <summary>Signatures of a subkey: a the extra signatures, O their key IDs, y the
		/// verification state (1 unchecked, 2 valid, 4 no signature).</summary>
		internal struct NodeLink
		{
			internal EntryList a;
			internal ByteBuffer3 O;
			internal int y;
		}
	}
}
