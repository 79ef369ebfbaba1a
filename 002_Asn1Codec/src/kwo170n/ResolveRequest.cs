/*
 * Carries one resolve request between Resolve, its thread-pool worker and EndRequest, including
 * the result and the signaled flag a blocking caller polls.
 */
namespace kwo170n
{
internal sealed class ResolveRequest
	{
		public int		mode		=0;
		public string hostNode	=null;
		public int	 requestNum	=0;
		public bool	blockCaller=false;
		public string resolvedHost=null;
		public bool	 signaled	=false;

		public ResolveRequest(string h, int m, int n, bool b)
		{
			this.hostNode	= h;
			this.mode		= m;
			this.requestNum = n;
			this.blockCaller= b;
		}
	}
}
