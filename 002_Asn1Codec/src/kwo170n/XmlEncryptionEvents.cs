/*
 * Supplies an abstract IXmlEncryptionEvents base whose four handlers do nothing, so subclasses
 * override only those they need; nested class l only holds three fields.
 */
using Microsoft.VisualBasic;

namespace kwo170n
{
	internal abstract class XmlEncryptionEvents : IXmlEncryptionEvents
	{
		public virtual void Yd(string tablename, int recordSize, string fieldInfo)
		{
		}

		public virtual void qp(int tableidx, string message)
		{
		}

		public virtual void ex(long value, int recordidx, int dim2, bool[] cached)
		{
		}

		public virtual void zz(string message)
		{
		}

		internal sealed class l
		{
			internal StreamWrapperBase T;
			internal long q;
			internal byte[] x;

			internal l()
			{
			}
		}

		protected XmlEncryptionEvents()
		{
		}
	}
}
