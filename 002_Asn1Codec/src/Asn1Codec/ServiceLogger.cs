using System;
using MelmeTro;

namespace Asn1Codec
{
	internal sealed class ServiceLogger : MIRORELLogService
	{
		private SysTablesEnumerable.SourceHolder holder = new SysTablesEnumerable.SourceHolder();

		public ServiceLogger(RequestContext c)
		{
			this.holder.Source = c;
		}

		public void LogError(Exception c)
		{
			this.Log("error", OperationDispatcher.GetExceptionMessage<Exception>(c, 'ȼ', 531));
		}

		public void LogError(string c)
		{
			this.Log("error", c);
		}

		public void Log(string c, string d)
		{
			this.holder.Source.config.WriteEntry(((this.holder.Source.output.ScriptPath == null) ? "" : this.holder.Source.output.ScriptPath), c, d);
		}

		internal static StringComparer CreateComparer(short c, char d)
		{
			return StringComparer.InvariantCultureIgnoreCase;
		}

		internal sealed class LogBuffer
		{
			internal int Offset;
			internal int Length;

			internal byte[] Bytes;
		}
	}
}
