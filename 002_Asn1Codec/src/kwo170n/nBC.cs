/*
 * Stores row values in state.Y, keyed by row number. Each row is wrapped in an nBi that points
 * back here, and L lazily creates the one nin converter that those rows use for typed reads.
 */
namespace kwo170n
{
	using System.Collections;

	internal class nBC
	{
		private dM.f state = new dM.f();

		public nBC()
		{
			this.state.Y = new nn<int, nBi>();
		}

		public void m(int row, object[] values)
		{
			if (values != null)
			{
				// Any existing entry is removed first, so storing the same row twice replaces it.
				if (this.g(row))
				{
					this.m(row);
				}
				state.Y.t(row, new nBi(this, values));
			}
		}

		public void m(int row)
		{
			if (this.g(row))
			{
				state.Y.K(row);
			}
		}

		public bool g(int row)
		{
			return OrdinalKeyList.b<object, Hashtable>(state.Y, (object)row, 679, 'ʣ');
		}

		public nBi T(int row)
		{
			if (this.g(row))
			{
				return (nBi)state.Y.e(row);
			}
			return null;
		}

		internal nin L()
		{
			if (state.v == null)
			{
				state.v = new nin();
			}
			return state.v;
		}
	}
}
