/*
 * Gives each callback below an empty virtual body, so a class derived from it meets ISmsEvents
 * while overriding only the events it handles.
 */
namespace kwo170n
{
	/// <summary>
	/// Being abstract, it is never created directly, and any callback a subclass leaves alone
	/// simply returns without effect.
	/// </summary>
	abstract class FQg : ISmsEvents
	{
		public virtual void dh(int code, string text)
		{
		}

		public virtual void ks(string name, int code, string text)
		{
		}

		public virtual void dM(int code, string text)
		{
		}

		public virtual void dF(int code, string text)
		{
		}

		public virtual void U(string name, string value, string type, string source, int index, int length, int flags, string text, int[] values)
		{
		}

		public virtual void eh(string name, int first, int second, string text)
		{
		}

		public virtual void e(int code, byte[] data, int offset, int length, string name, string text, int flags)
		{
		}

		public virtual void zb()
		{
		}

		public virtual void xo(byte[] data, string name, string value, string text, bool[] flags)
		{
		}

		public virtual void llG(string text)
		{
		}
	}
}
