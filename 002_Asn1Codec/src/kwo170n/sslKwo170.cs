/*
 * Adapts object-typed callers to SecHandle-based calls: each RTE method casts its object arguments
 * to SecHandle before passing them to EMC, and P(ref, ref) and f copy the handles EMC updated by
 * reference back into the caller's variables so the state carries into later calls. RTE.f logs
 * every parameter and any tokens, then looks up a user name through u, which reads the context
 * first and falls back to the credentials. RTR and RTF hold plain fields and serialize them with
 * RvT, writing each byte array as its length and then its bytes, with the bytes skipped when the
 * length is zero.
 */
using Eii = nsoftware.Sys.Internal.Public.SecHandle;
namespace kwo170n
{
	internal sealed class RTE
	{
		public RTE()
		{
		}

		/// <summary>
		/// Casts both arguments to SecHandle, passes them to EMC.i by reference and stores the
		/// resulting handles back into the caller's variables; an argument of any other non-null
		/// type throws InvalidCastException.
		/// </summary>
		public static void P(ref object first, ref object second)
		{
			Eii firstHandle = (Eii)first;
			Eii secondHandle = (Eii)second;
			EMC.i(ref firstHandle, ref secondHandle);
			first = firstHandle;
			second = secondHandle;
		}

		public static string u(object context, object credentials)
		{
			object obj = RTE.S(context);
			// The user name comes from the security context. The credentials are queried only when
			// TextByteUtil.ca rejects the context's name.
			object obj2 = (!TextByteUtil.ca((string)obj)) ? obj : RTE.D(credentials);
			return obj2 as string;
		}

		/// <summary>
		/// Only credentials and securityContext are written back to the caller; schannelContext is
		/// passed by value.
		/// </summary>
		public static byte[] f(string authScheme, string remoteHost, string user, string domain, string password, byte[] inputToken, bool serverSide, ref object credentials, ref object securityContext, object schannelContext, bool extendedProtection, int flags, Riw log)
		{
			log.Fz("Getting authentication token (System SSPI).").Fz("\r\n");
			byte[] result;
			try
			{
				log.Fz("Parameters:").Fz("\r\n");
				log.Fz("\tauth=\"").Fz(authScheme).Fz("\", remote host=\"").Fz(remoteHost).Fz("\"");
				log.Fz(", user=\"").Fz(user).Fz("\", domain=\"").Fz(domain).Fz("\"");
				log.Fz(", password(len)=\"").Fz((password == null) ? "null" : ConcatProxy.K<object, object>("", aR.h<string>(password, '̬', '͉'), '\u0381', 'Ͼ')).Fz("\"");
				log.Fz(", server side=\"").Fz(serverSide).Fz("\", credentials=\"").Fz((credentials == null) ? "null" : nXk.Y<object>(credentials, 430, 'ǣ')).Fz("\"");
				log.Fz(", security context=\"").Fz((securityContext == null) ? "null" : nXk.Y<object>(securityContext, 857, '̔')).Fz("\", schannel context=\"").Fz((schannelContext == null) ? "null" : nXk.Y<object>(schannelContext, 583, 'Ȋ')).Fz("\"");
				log.Fz(", extended protection=\"").Fz(extendedProtection).Fz("\", flags=\"").Fz(flags).Fz("\"").Fz("\r\n");
				// Null and empty input tokens are both left out of the log.
				if (inputToken != null && inputToken.Length > 0)
				{
					log.Fz("Input token - ");
					RTn.C(inputToken, log);
				}
				Eii credentialsHandle = (Eii)credentials;
				Eii contextHandle = (Eii)securityContext;
				Eii schannelHandle = (Eii)schannelContext;
				byte[] array = (byte[])EMC.A(authScheme, remoteHost, user, domain, password, inputToken, serverSide, ref credentialsHandle, ref contextHandle, ref schannelHandle, extendedProtection, flags);
				if (array != null && array.Length > 0)
				{
					log.Fz("Generated token - ");
					RTn.C(array, log);
				}
				// The user name is taken from the updated handles, so it reflects the state after
				// EMC.A has run.
				object obj = RTE.u(contextHandle, credentialsHandle);
				if (!TextByteUtil.ca(obj as string))
				{
					log.Fz("\tSystem User: ").Fz(obj as string).Fz("\r\n");
				}
				credentials = credentialsHandle;
				securityContext = contextHandle;
				result = array;
			}
			finally
			{
				log.Fz("Finished getting authentication token (System SSPI).").Fz("\r\n");
			}
			return result;
		}

		/// <summary>
		/// The direct cast throws if EMC.L returns a non-byte[] object, unlike u below, which uses
		/// as and returns null instead.
		/// </summary>
		public static byte[] P(object context, byte[] data, int flags, ref bool complete)
		{
			Eii handle = (Eii)context;
			object obj = EMC.L(handle, data, flags, ref complete);
			return (byte[])obj;
		}

		public static byte[] u(object context, bool encrypt, byte[] data, int flags)
		{
			Eii handle = (Eii)context;
			object obj = EMC.S(handle, encrypt, data, flags);
			return obj as byte[];
		}

		public static string S(object context)
		{
			object obj = (Eii)context;
			return EMC.Gl(obj as Eii) as string;
		}

		public static string D(object credentials)
		{
			object obj = (Eii)credentials;
			return EMC.Gx(obj as Eii) as string;
		}
	}

	/// <summary>
	/// Pairs an integer type code in P, one of the constants above for the values 0 to 10, with a
	/// byte payload.
	/// </summary>
	internal sealed class RTR
	{
		public const int G = 0;

		public const int h = 1;

		public const int L = 2;

		public const int e = 3;

		public const int S = 4;

		public const int X = 5;

		public const int m = 6;

		public const int j = 7;

		public const int R = 8;

		public const int n = 9;

		public const int q = 10;

		public int P = 0;

		/// <summary>
		/// Starting from an empty array lets f write a length of 0 when no payload is set.
		/// </summary>
		public byte[] hkb = Rdn.ZeroLengthBytes;

		/// <summary>
		/// Reads in the order the fields are laid out: the type code, then the length, then that
		/// many bytes.
		/// </summary>
		internal RTR(Rvp reader)
		{
			this.P = reader.L();
			int length = reader.L();
			this.hkb = reader.uh(length);
		}

		public RTR()
		{
			this.P = 0;
		}

		public RTR(int type, byte[] data)
		{
			this.P = type;
			this.hkb = data;
		}

		/// <summary>
		/// For type 2 with a 3-byte payload, this writes 2, then 3, then the 3 bytes; a null or
		/// empty payload writes only the type and a 0.
		/// </summary>
		public byte[] f()
		{
			RvT rvT = new RvT();
			rvT.uY(this.P);
			int num = (this.hkb == null) ? 0 : this.hkb.Length;
			rvT.uY(num);
			if (num > 0)
			{
				rvT.uu(this.hkb);
			}
			object obj = rvT.r();
			return (byte[])obj;
		}
	}

	internal sealed partial class RTF
	{
		public byte[] o;

		public byte[] W;

		public byte[] r;

		public int w = 0;

		public int F = 0;

		public RTF()
		{
		}

		/// <summary>
		/// Writes w, the length of o and its bytes, F, the length of W and its bytes, then the
		/// length of r and its bytes, using uI for every integer, whereas RTR.f uses uY.
		/// </summary>
		public byte[] K()
		{
			RvT rvT = new RvT();
			rvT.uI(this.w);
			int num = (this.o == null) ? 0 : this.o.Length;
			rvT.uI(num);
			if (num > 0)
			{
				rvT.uu(this.o);
			}
			rvT.uI(this.F);
			int num2 = (this.W == null) ? 0 : this.W.Length;
			rvT.uI(num2);
			if (num2 > 0)
			{
				rvT.uu(this.W);
			}
			int num3 = (this.r == null) ? 0 : this.r.Length;
			rvT.uI(num3);
			if (num3 > 0)
			{
				rvT.uu(this.r);
			}
			object obj = rvT.r();
			return (byte[])obj;
		}
	}
}
