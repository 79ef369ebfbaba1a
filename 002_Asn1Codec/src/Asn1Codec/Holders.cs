namespace Asn1Codec
{
	/// <summary>
	/// Holder structs that several classes keep one piece of state in (a value list, a name with a
	/// counter, an index table with its values, a buffer's length and charset); the outer classes only name them.
	/// </summary>
	internal partial class SmimeMessage
	{
		/// <summary>A value list kept apart from its owner until first needed.</summary>
		internal struct StateHolder
		{
			internal ObjectStack2 State;
		}
	}

	internal partial class OutputWindow
	{
		/// <summary>A text with a count: the encoding name or file name and its position.</summary>
		internal struct CommandInfo
		{
			internal int a;
			internal string y;
		}
	}

	internal partial class DeflateDecoder
	{
		/// <summary>The OAuth client of the component DataProviderConnection.</summary>
		internal struct ConnectionHolder
		{
			internal OAuthClient t;
		}
	}

	internal partial class Xba
	{
		/// <summary>The index of names to positions and the value list of an item.</summary>
		internal struct StorageTable
		{
			internal ObjectHashtable aIndex;
			internal ObjectStack2 al;
		}

		/// <summary>The certificate manager of the certificate component KeyStoreWrapper2.</summary>
		internal struct StoreHolder
		{
			internal CertificateManager W;
		}
	}

	internal partial class EcKeyFactory
	{
		/// <summary>SecureMessageProcessor's state: its engine, key, certificate, buffers, counts and flags.</summary>
		internal struct KeyParseState
		{
			internal CryptoEngine field1;
			internal EcKeyMaterial field2;
			internal ByteBuffer3 field3;
			internal CertificateHolder field4;
			internal ByteBuffer3 field5;
			internal ByteBuffer3 field6;
			internal ByteBuffer3 field7;
			internal ByteBuffer3 field8;
			internal int count1;
			internal int count2;
			internal int count3;
			internal int count4;
			internal int count5;
			internal bool flag1;
			internal bool flag2;
			internal bool flag3;
		}
	}

	internal partial class SocketEventForwarder
	{
		/// <summary>A target name, a payload and a length (Pbkdf2KeyDerivation's hash name, salt and key length).</summary>
		internal struct PendingSend
		{
			internal string Target;
			internal byte[] Payload;
			internal int Length;
		}
	}

	internal partial class StreamingCipher
	{
		/// <summary>A byte buffer's used length, its charset name and its flag.</summary>
		internal struct BufferState
		{
			internal int y;
			internal string f;
			internal bool J;
		}

		/// <summary>A config reader's index text, its parsed index (-1 until parsed) and whether the text had no '='.</summary>
		internal struct ConnectionSettings
		{
			internal bool FlagOnly;
			internal int CachedIndex;
			internal string Text;
		}
	}

	/// <summary>A UDP socket's receive state (UdpControl keeps one); moved unchanged from AtomFeedWriter2.cs, which stays out as a repeat.</summary>
	internal sealed partial class AtomFeedWriter2
	{
		internal sealed class SocketState
		{
			internal byte[] Buffer;

			internal int BytesRead;

			internal string Address;

			internal int Port;

			internal int Timeout;

			internal bool IsConnected;

			internal bool IsClosed;

			internal bool IsReading;

			internal System.AsyncCallback OnConnected;

			internal System.AsyncCallback OnReceived;

			internal System.Net.Sockets.AddressFamily Family;

			internal bool IsSecure;

			internal System.IntPtr Handle;

			internal int Attempts;

			internal SocketState()
			{
			}
		}
	}

	internal partial class SetOfObjectEncoder
	{
		internal sealed class CertificateRequestState
		{
			internal StreamParser SubjectName;
			internal StreamParser IssuerName;
			internal XmlParser SubjectKey;
			internal XmlParser IssuerKey;
			internal bool IsCa;
			internal int PathLength;
			internal bool IsSigned;
			internal bool IsValid;
			internal string CommonName;
			internal string EmailAddress;
			internal string OrganizationName;
			internal bool HasExtensions;
			internal string[] KeyUsages;
			internal EntryList PublicKey;
			internal EntryList PrivateKey;
			internal System.Collections.Hashtable Properties;
			internal EntryList Signer;
			internal TextBuilder2 Issuer;
			internal string Subject;
			internal string Thumbprint;
			internal string FriendlyName;
			internal TextBuilder2 Parent;
			internal bool IsRoot;
			internal string SerialText;
			internal int KeySize;
			internal int KeyType;
			internal bool HasPrivateKey;
			internal bool IsExportable;
			internal string[] AlternativeNames;
			internal bool IsCritical;
			internal bool IsEncoded;
			internal StreamAdapter KeyFormat;
			internal EntryList CertificateChain;
			internal bool IsTrusted;
			internal int ValidityDays;

			internal CertificateRequestState() { }
		}
	}

	internal abstract partial class MaskGeneratorBase
	{
		/// <summary>An XMPP agent's connection (Q) and its event handler (U).</summary>
		internal sealed class O
		{
			internal XmppConnection Q;
			internal IRecordCodec U;
		}
	}

	internal sealed partial class CookiesObject
	{
		/// <summary>The raw text of the XMPP element being parsed, handed on whole when it closes.</summary>
		internal sealed class CookieWrapperState
		{
			internal TextBuilder2 Payload;
		}
	}

	internal static class RcpSessionHolders
	{
		/// <summary>An rcp session's remote file name, its protocol (0 rexec, 1 rsh) and its event listener.</summary>
		internal struct SessionSettings
		{
			internal string h;
			internal int d;
			internal IGroupSink x;
		}
	}

	internal static class Protocol
	{
		/// <summary>
		/// An NNTP session's state: its listener (C), the command in progress (J), the article
		/// text (T) and headers (f) with their limits and counters, and the texts of its requests.
		/// </summary>
		internal struct SessionState2
		{
			internal IDateSink C;
			internal int J;
			internal int V;
			internal int i;
			internal long k;
			internal long u;
			internal long X;
			internal bool N;
			internal ByteBuilder T;
			internal TextBuilder2 f;
			internal string D, G, M, P, Q, R, S, a, b, h, o, w, y;
		}
	}
}

namespace MelmeTro.Formatters
{
	internal static class CosFormatter
	{
		/// <summary>A text with a flag: a transfer's file name and whether more follows, an RSS cache's output text and whether it is set.</summary>
		internal struct CosState
		{
			internal string Text;
			internal bool HasValue;
		}
	}
}
