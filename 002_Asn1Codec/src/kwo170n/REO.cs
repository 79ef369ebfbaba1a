/*
 * Subclass of REj with 224-bit output. Initialize runs the base reset and then loads eight fixed
 * 64-bit starting words into t, and jA clones through f.
 */
namespace kwo170n;

internal sealed class REO : REj
	{
		internal sealed class b
		{
			internal string R;

			internal int v;

			internal int n;

			internal int p;

			internal int Y;

			internal byte[] d;

			internal System.Security.Cryptography.ICryptoTransform O;

			internal byte[] F;
		}

public REO()
		{
			HashSizeValue = 224;
			try {RSn.x<System.Security.Cryptography.HashAlgorithm>(this, 997, 913);} catch (System.Exception) {}		}

		public override object jA()
		{
			REj clone = new REO();
			f(clone as REO);
			object result = clone as REO;
			return result;
		}

		/// <summary>
		/// base.Initialize runs first, and writing t afterwards keeps these values as the starting
		/// state.
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();
			t[0] = 10105294471447203234uL;
			t[1] = 8350123849800275158uL;
			t[2] = 2160240930085379202uL;
			t[3] = 7466358040605728719uL;
			t[4] = 1111592415079452072uL;
			t[5] = 8638871050018654530uL;
			t[6] = 4583966954114332360uL;
			t[7] = 1230299281376055969uL;
		}
	}
