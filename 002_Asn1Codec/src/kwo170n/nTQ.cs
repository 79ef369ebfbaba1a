using kwo170n;

namespace kwo170n
{
	internal sealed class nTQ : nTw
	{
		/// <summary>
		/// nuH is the Oracle dialect object passed to the base; the Oracle emitter is installed
		/// next.
		/// </summary>
		public nTQ()
			: base(new nuH())
		{
			dgg.Ds(EEi.V.g());
		}

		public override string UG()
		{
			object name = "Oracle";
			return name as string;
		}

		public override nTw Ud()
		{
			object dialect = new nTQ();
			return dialect as nTw;
		}
	}
}
