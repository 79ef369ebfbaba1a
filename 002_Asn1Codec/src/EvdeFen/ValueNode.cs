using kwo170n;
using System.Web;

namespace EvdeFen {
	/// <summary>
	/// Query element holding one value fixed at construction.
	/// </summary>
	public sealed class ValueNode : EEp {
		private readonly EgF value;

		public ValueNode(EgF value) : base(ERn.l, new CloneableList<ERw>(), false, false, false) {
			this.value = value;
		}

		public EgF GetValue() {
			EgF result = this.value;
			return result;
		}
	}
}
