/*
 * Base for readers and writers of items in different formats, each holding the context through
 * contextHolder. f maps the context's "format" value to one of five shared static instances, calls
 * kA to reset it and P to attach the context, and returns it. Callers then use ke or kc, which
 * rely on m to reject a missing context. The same instance comes back for every call with a given
 * format. Each call therefore replaces that instance's state and context.
 */
using System.IO;
using System.Web.UI;
namespace kwo170n
{
	internal abstract class ngQ
	{
		public abstract void ke(StreamReader reader);

		public abstract void kc(StreamWriter writer);

		public abstract void kA();

		public static ngQ f(IOperationContext b)
		{
			if (b == null)
			{
				throw new ua("mirorel:context", "The context cannot be null.");
			}
			object format = b.Rx("format");
			object result = null;
			// The format value passes through ResultColumn.F before being compared with the names.
			// A value that matches none of them, including a missing one, gives null and the
			// format error.
			format = ResultColumn.F<string>(format as string, 404, 'Ʃ');
			if (StringEqualsProxy.Q<string, string>((string)format, "XML", 208, 234))
			{
				result = ngQ.j;
			}
			else if (StringEqualsProxy.Q<string, string>((string)format, "JSON", 317, 263))
			{
				result = ngQ.t;
			}
			else if (StringEqualsProxy.Q<string, string>((string)format, "RSS", 35, 25))
			{
				result = ngQ.x;
			}
			else if (StringEqualsProxy.Q<string, string>((string)format, "ATOM", 976, 1002))
			{
				result = ngQ.M;
			}
			else if (StringEqualsProxy.Q<string, string>((string)format, "VCARD", 63, 5))
			{
				result = ngQ.cyq;
			}
			if (result == null)
			{
				throw new ua("mirorel:format", "Unable to read the item from the file. The format of the file is not supported.");
			}
			((ngQ)result).kA();
			((ngQ)result).P(b);
			return (ngQ)result;
		}

		internal void P(IOperationContext b)
		{
			object obj = b;
			this.contextHolder.T = (IOperationContext)obj;
		}

		internal IOperationContext K()
		{
			object obj = this.contextHolder.T;
			return (IOperationContext)obj;
		}

		protected internal void m()
		{
			object context = this.K();
			if (context == null)
			{
				throw new ua("mirorel:context", "Cannot retrieve the execution context.");
			}
		}

		protected ngQ()
		{
			this.contextHolder = new nnj.Q();
			this.contextHolder.T = null;
		}

		private nnj.Q contextHolder;

		internal nk G;

		internal EF e;

		internal bool cyr;

		public static ngQ j = new ngB();

		public static ngQ t = new ngO();

		public static ngQ M = new ngM();

		public static ngQ x = new ngX();

		public static ngQ cyq = new ngi();
	}
}
