using System;
using MelmeTro;
using MelmeTro.FeedOps;
using MirorelCallContext = Asn1Codec.OperationContext;
using FeedContext = Asn1Codec.RequestContext;

namespace Ciphers 
{
	/// <summary>
	/// This class does the grunt work of a set operation (or "is-a" method
	/// for union and intersect)
	/// </summary>
	internal sealed class FeedCall : AsyncState
	{
		public ItemList Items = new ItemList();
		public string FeedPrefix;

		public override void Invoke() 
		{
			MIRORELContext ctx = OriginalContext;

			// The shared context is locked because in parallel mode both FeedCall instances read
			// inputs and register handlers on it at once.
			lock(ctx) 
			{
				string user = OriginalContext.GetInput(FeedPrefix+"user");
				string password = OriginalContext.GetInput(FeedPrefix+"password");
				string auth = OriginalContext.GetInput(FeedPrefix+"auth");
		
				//if one needs username/password then supply him the same
				if (user is string && password != null && auth is string) {
					ServerOptions RSPC = new ServerOptions();
					RSPC.Title = user;
					RSPC.UserName = password;
					RSPC.Domain = this.Feed;

					// An unrecognised auth value leaves Priority at its default while still
					// registering the handler.
					if(ObjectStack.AreStringsEqual(auth.ToLower(), "basic", 776, 886)) 
						RSPC.Priority = 0;
					else if(ObjectStack.AreStringsEqual(auth.ToLower(), "digest", 155, 229)) 
						RSPC.Priority = 1;
					else if(ObjectStack.AreStringsEqual(auth.ToLower(), "ntlm", 434, 460)) 
						RSPC.Priority = 4;

					// Add the RSPC to the context used as well.
					FeedContext SI = (FeedContext)((MirorelCallContext)ContextUsed).GetUnderlyingContext();

					SI.RegisterHandler(RSPC);
				}
			}

			// The feed is fetched only after any credential handler is registered.
			base.Invoke();
		}
			
		override public void FireItem(MelmeTro.MIRORELItem outputItem) 
		{
			MIRORELItem item = ContextUsed.CreateItem();

			item.CopyFrom(outputItem);

			Items.Add(item);
		}
	}
}
