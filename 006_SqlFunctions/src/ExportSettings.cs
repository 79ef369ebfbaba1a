/*
 * Holder for export text settings, each string starting empty, plus a map of extra options.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.SqlServer.Server;

namespace SqlFunctions
{
	internal sealed class ExportSettings
	{
		public string header = "", footer = "", prefix = "", suffix = "", title = "", body = "", separator = "", quote = "", caption = "", label = "", description = "", message = "";

		public ExtraInfoMap options = new ExtraInfoMap();
	}
}
