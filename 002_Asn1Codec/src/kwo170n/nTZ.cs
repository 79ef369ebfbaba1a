namespace kwo170n
{
	internal sealed class nTZ : nTC
	{
		/// <summary>
		/// The node starts with the single child it wraps.
		/// </summary>
		protected internal nTZ(object value,nTC child)
			: base(value, cD.U)
		{
			this.i(child);
		}

		private nTZ()
		{
		}

		public override nTC Ub()
		{
			nTC copy = new nTZ();
			((nTZ)copy).L(this);
			return (nTC)((object)copy as nTZ);
		}
	}
}
