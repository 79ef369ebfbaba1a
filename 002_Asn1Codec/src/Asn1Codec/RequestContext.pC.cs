using System;
using System.Collections;

namespace Asn1Codec
{
	internal sealed partial class RequestContext
	{
		private int depth = 0;

		/// <summary>Called before each keyword of a script runs, with the context it runs in.</summary>
		public event Action<RequestContext> Executing;

		/// <summary>The flags of the node being run, for the listener.</summary>
		public void SetDepth(int flags)
		{
			depth = flags;
		}

		public int GetDepth()
		{
			return depth;
		}

		/// <summary>Tells the listener, if one is set, that a keyword is about to run.</summary>
		public void NotifyExecutor()
		{
			Action<RequestContext> listener = Executing;
			if (listener != null)
			{
				listener(this);
			}
		}
	}
}
