/*
 * Configures the REY sponge for 256-bit output with a 136-byte block, with cloning through H.
 */
namespace kwo170n;

internal sealed class REQ : REY
	{
public REQ()
		{
			HashSizeValue = 256;
			gct = 136;
			try {RSn.x<System.Security.Cryptography.HashAlgorithm>(this, 725, 673);} catch (System.Exception) {}		}

		public override object jl()
		{
			REY clone = new REQ();
			H(clone as REQ);
			REQ result = ((REQ)clone);
			return result;
		}
		internal sealed class h
		{
			internal string F;

			internal bool g;
		}

		/// <summary>
		/// Returns the Page that control belongs to; key and check are ignored.
		/// </summary>
		internal static System.Web.UI.Page O<T0>(T0 control, char key, int check) where T0 : System.Web.UI.Control
		{
			return control.Page;
		}
	}
