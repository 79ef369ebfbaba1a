/*
 * Wraps the Rjj base and, when the owner passed in is an RQw, forwards each callback override (YY,
 * lY, YU, YF, YM, YI) to that listener; otherwise the callbacks do nothing beyond what the base
 * does. Setup runs FP(514) both on construction and again on each bp call.
 */
namespace kwo170n;


internal sealed class RjC : Rjj
{
	internal const int t = 514;

	private RQw listener = null;

	public RjC(object owner, object settings)
		: base(settings)
	{
		if (owner is RQw)
		{
			listener = (RQw)owner;
		}

		Initialize();
	}

	public override void bp()
	{
		Initialize();
	}

	private void Initialize()
	{
		// A CodedException thrown by FP during setup is ignored, so construction and bp never fail on it.
		try
		{
			FP(514);
		}
		catch (CodedException)
		{
		}
	}

	public string u()
	{
		string value = ff() as string;
		return value;
	}

	public void i(string value)
	{
		// The value is also passed to Q only while L() is empty, so an existing L value is kept
		// and later calls go only to yk.
		if (((string)L()).Length == 0)
		{
			Q(value);
		}

		yk(value);
	}

	public string L()
	{
		string value = ft() as string;
		return value;
	}

	public void Q(string value)
	{
		yy(value);
	}

	public override void YY(int code, string text)
	{
		if (listener != null)
		{
			listener.f(code, text);
		}
	}

	public override void lY(string name, int code, string text, string extra)
	{
		// The extra argument is not passed on to the listener.
		if (listener != null)
		{
			listener.K(name, code, text);
		}
	}

	public override void YU(int code, string text)
	{
		if (listener != null)
		{
			listener.l(code, text);
		}
	}

	public override void YF(byte[] buffer, bool flag)
	{
		if (listener != null)
		{
			listener.t(buffer, flag);
		}
	}

	public override void YM(byte[] buffer, bool flag)
	{
		if (listener != null)
		{
			listener.E(buffer, flag);
		}

		// The listener sees the buffer first, then the base handling runs.
		base.YM(buffer, flag);
	}

	public override void YI(int code, string text)
	{
		if (listener != null)
		{
			listener.K(code, text);
		}
	}
}
