/*
 * Same shape as REO, but with 256-bit output and its own eight starting words for t, loaded after
 * the base reset.
 */
namespace kwo170n;

internal sealed class REX : REj
	{
public REX()
		{
			HashSizeValue = 256;
			try {RSn.x<System.Security.Cryptography.HashAlgorithm>(this, 695, 707);} catch (System.Exception) {}		}

		public override object jA()
		{
			REj clone = new REX();
			f((REX)clone);
			object result = clone as REX;
			return result;
		}

		/// <summary>
		/// Changing any of these starting words changes every digest this class produces.
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();
			t[0] = 2463787394917988140uL;
			t[1] = 11481187982095705282uL;
			t[2] = 2563595384472711505uL;
			t[3] = 10824532655140301501uL;
			t[4] = 10819967247969091555uL;
			t[5] = 13717434660681038226uL;
			t[6] = 3098927326965381290uL;
			t[7] = 1060366662362279074uL;
		}
	}
