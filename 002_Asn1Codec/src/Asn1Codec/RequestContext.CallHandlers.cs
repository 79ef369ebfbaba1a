using System;
using System.Collections;
using MelmeTro;

namespace Asn1Codec
{
	internal sealed partial class RequestContext
	{
		private int depth = 0;

		/// <summary>The feeds a mirorel:call collected (feed=, paging), by their cache key.</summary>
		public ObjectHashtable globals = new ObjectHashtable();

		/// <summary>The connection settings of the calls running, by lower-cased operation or URL.</summary>
		public ObjectHashtable handlers = new ObjectHashtable();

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

		/// <summary>Makes the settings of a call (user, password, proxy, ...) known under its operation name.</summary>
		public void RegisterHandler(ConnectionSettings7 settings)
		{
			handlers[settings.Password.ToLower()] = settings;
		}

		public void UnregisterHandler(ConnectionSettings7 settings)
		{
			if (handlers[settings.Password.ToLower()] != null)
			{
				handlers.Remove(settings.Password.ToLower());
			}
		}
	}
}
