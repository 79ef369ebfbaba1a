using MelmeTro.Data;
namespace kwo170n
{
	/// <summary>
	/// Message whose body is one int value, passed to P as 8.
	/// </summary>
	internal sealed class RHF : RLM
	{
		private int value = 0;
		public void P(int number)
		{
			this.value = number;
		}
		public int f()
		{
			int result = this.value;
			return result;
		}
		public override byte[] sh()
		{
			object writer = new Rvp();
			(writer as Rvp).uI(this.value);
			base.P(8);
			this.i((writer as Rvp).r());
			object result = base.sh();
			return (byte[])result;
		}
		public override void js(byte[] bytes)
		{
			base.js(bytes);
			object reader = new Rvp(v());
			// Only the single int is read back, so value is replaced by each js call.
			this.value = (reader as Rvp).m();
		}
		public RHF()
		{
		}
	}
}
