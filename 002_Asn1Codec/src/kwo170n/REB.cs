/*
 * Configures the REY sponge for 384-bit output with a 104-byte block, and clones itself through H.
 */
namespace kwo170n;

internal sealed class REB : REY
	{
		internal sealed class B
		{
			internal byte[] d;

			internal string y;
		}

		internal sealed class x
		{
			internal RuC K;

			internal GrowableByteBuffer gcu;
		}

public REB()
		{
			HashSizeValue = 384;
			gct = 104;
			try {RSn.x<System.Security.Cryptography.HashAlgorithm>(this, 184, 204);} catch (System.Exception) {}		}

		/// <summary>
		/// Returns a new REB that carries this instance's lanes, buffer and settings; the new
		/// instance's buffers must exist for H to copy into.
		/// </summary>
		public override object jl()
		{
			REY clone = new REB();
			H((REB)clone);
			REB result = ((REB)clone);
			return result;
		}

		/// <summary>
		/// Returns the OS version; both parameters are ignored.
		/// </summary>
		internal static System.OperatingSystem T(short key, char check)
		{
			return System.Environment.OSVersion;
		}
	}
