using System.Web;

namespace EvdeFen.Sql
{
	public partial class SqlExecStatement
	{
		/// <summary>Holds the response a response adapter wraps.</summary>
		internal sealed class acr
		{
			internal HttpResponse s;
		}
	}
}
