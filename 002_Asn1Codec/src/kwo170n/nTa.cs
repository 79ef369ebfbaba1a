/*
 * The MySQL dialect, built on nuv with its emitter from EEi.c; Ud returns a fresh instance, and e
 * advances an XmlReader.
 */
using kwo170n;

namespace kwo170n
{
	internal sealed class nTa : nTw
	{
		public nTa()
			: base(new nuv())
		{
			dgg.Ds(EEi.c.g());
		}

		public override string UG()
		{
			return (string)"MySQL";
		}

		public override nTw Ud()
		{
			object dialect = new nTa();
			return (nTw)dialect;
		}

		internal static bool e<T0>(T0 reader,char keyA,int keyB) where T0 : System.Xml.XmlReader
		{
			return reader.Read();
		}
	}
}
