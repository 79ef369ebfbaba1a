/*
 * Returns the items of feed that have no matching item in base, matching them by a key built from
 * the filter attributes. Two AuthenticatedFeedHandler callbacks collect each feed's items; base
 * may be fetched on the thread pool while feed runs inline. Feed items are grouped first with
 * collectFeedItems true, which creates a group for each new key. After base completes, the flag is
 * cleared and each base item whose key exists removes that group. The remaining groups are written
 * out with their source and count.
 */
using System.Collections;
using MelmeTro;
using System.Security.Cryptography.X509Certificates;

namespace MelmeTro.FeedOps
{
	public class Diff : Asn1Codec.FeedOperationBase, MIRORELOperation
	{
		public string Info()
		{
			return "<mirorel:info desc='Gets the difference between two feeds, returning items that are present in feed but not in base.'><ns prefix='feed' name='http://www.melmetro.com/ns?BeldeVio/v2/'/>"+
				ProxyInputSchema+NoLocalInputSchema+
				"<input name=feed desc='The url of the feed that is the superset.' required=true/>"+
				"<input name=base desc='The url of the feed that is the subset.' required=true/>"+
				"<input name=feed:user desc='The user requesting authentication.'/>"+
				"<input name=feed:password desc='The password to use for authentication.'/>"+
				"<input name=feed:auth desc='The authentication scheme to use.' values='BASIC,DIGEST,NTLM'/>"+
				"<input name=base:user desc='The user requesting authentication.'/>"+
				"<input name=base:password desc='The password to use for authentication.'/>"+
				"<input name=base:auth desc='The authentication scheme to use.' values='BASIC,DIGEST,NTLM'/>"+
				"<input name=filter desc='A comma separated list of attributes used to determine commonality. for e.g. cust:name, cust:email' default='rss:guid' />" +
				Asn1Codec.FeedOperationBase.ParallelInputSchema +
				"<output name='feed:source' desc='The source feed of the item.' /><output name='*:*' desc='Attributes from the feeds specified.'/></mirorel:info>";
		}
		public void Exec(MIRORELContext af)
		{
			if( Asn1Codec.Utilities2.IsDisabled() )
			{
				Asn1Codec.Utilities2.CheckGaeUnsupported(af, null);
			}
			var j = new string[2];
			bool k = execmodel.SelectStatement.ParseBoolFlag<string>(af.GetInput("parallel"), 'Ŗ', 354);
			// The filter text is split using space and comma as separators, so "cust:name,
			// cust:email" yields the attribute names to key on.
			this.filterAttributes =  Asn1Codec.Utilities2.SplitWords(af.GetInput("filter"), " ,");
			var m = new Asn1Codec.AuthenticatedFeedHandler();
			m.context = af;
			m.ownerContext = af;
			m.eventName = ((feedUrl) = af.GetInput("feed"));
			m.inputSource = "feed:";			
			var n = new Asn1Codec.AuthenticatedFeedHandler();
			n.context = af;
			n.ownerContext = af;
			n.eventName = (baseUrl = af.GetInput("base"));
			n.inputSource = "base:";
			j[0] = feedUrl;
			j[1] = baseUrl;
			if("true" == af.GetInput("nolocal"))
			{
				Asn1Codec.FeedOperationBase.RequireRemoteFeeds(j);
			}
			if(k)
			{
				Asn1Codec.FeedOperationBase.QueueWorker(n);
			}
			else
			{
				n.ExecuteCall();
			}
			m.ExecuteCall();
			// This error check runs before base has finished. An error that is set later is
			// checked again after waiting for base.
			if(k && n.error != null)
			{
				throw new MIRORELException("feed:diff", Asn1Codec.MimeCodecException.GetExceptionText(n.error));
			}
			// Feed items are grouped while base may still be running; base items must wait, since
			// grouping them removes matches and needs the feed groups already in place.
			for(int q = 0; q < (m.collectedItems.CountItems()); q++)
			{
				var u = (MIRORELItem) m.collectedItems.GetItem(q);
				GroupItem(u);
			}
			if(k)
			{
				n.completed.WaitOne();
				if(n.error != null)
				{
					throw new MIRORELException("feed:diff", Asn1Codec.MimeCodecException.GetExceptionText(n.error));
				}
			}
			// Base items continue the counter past the feed items. Example: three feed items used
			// 1 to 3, so a base item lacking a filter attribute gets 4 and does not match a
			// counter key of any feed item.
			itemCounter = (m.collectedItems.CountItems());
			collectFeedItems = false;
			for(int q = 0; q < (n.collectedItems.CountItems()); q++)
			{
				var u = (MIRORELItem) n.collectedItems.GetItem(q);
				GroupItem(u);
			}
			var v = groups.GetKeyList();
			while(v.HasNext())
			{
				// Cleared for each group so attributes from the previously pushed item do not
				// carry over.
				af.GetOutputItem().ClearAttrs("*");
				var x = (string)v.Next();
				var y = (ItemGroup) groups.Get(x);
				af.SetOutput("feed:count", Asn1Codec.ColumnVisitor.ConcatToString<object, object>("", (object)(y.sources.CountItems()), 727, 667));
				for(int z = 0; z < (y.sources.CountItems()); z++)
				{
					af.SetOutput("feed:source", (string) y.sources.GetItem(z), z);
				}
				af.GetOutputItem().CopyFrom(y.Item);
				af.PushItem();
			}
		}
		public void GroupItem(MIRORELItem a)
		{
			var b = a;
			object f = "";
			itemCounter++;
			for(int j = 0; j < (filterAttributes.GetCount()); j++)
			{
				var k = (string) filterAttributes.GetAt(j);
				f = Asn1Codec.MessageFormatter.y<string, string, string>((string)f, (string)(object)k, ":", 'ƭ', 385);
				// An item lacking the attribute gets the counter, which differs on every call, in
				// place of values, so items missing the attribute are not grouped with each other.
				if((a.GetAttrCount(k) == 0))
				{
					f = Asn1Codec.MessageFormatter2.r<object, object, object>((string)f, "", (object)itemCounter, 'ɒ', 'ɛ');
				}
				// Multi-valued attributes contribute every value in order, so two items match only
				// when all their values line up.
				for(int m = 0; m < (a.GetAttrCount(k)); m++)
				{
					f = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(f as string, a.GetAttr(k, m), 523, 'Ȳ');
				}
			}
			var n = (ItemGroup) groups.Get(f as string);
			if(((object) n as ItemGroup) == null)
			{
				// When a feed item's key is already present, the first item stays as the group's
				// item and the later duplicate is dropped.
				if(collectFeedItems)
				{
					n = new ItemGroup();
					n.Item = b;
					EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(n.sources, feedUrl, 689, 'ʧ');
					groups.Put((string)f, n);
				}
			}
			else
			{
				// A base item removes the matching feed group; a base item with no match changes
				// nothing.
				if(!collectFeedItems){
					groups.RemoveAndReturn((string)f);
				}
			}
		}
		private Asn1Codec.ObjectHashtable groups = new Asn1Codec.ObjectHashtable();
		private Asn1Codec.ObjectStack2 filterAttributes = new Asn1Codec.ObjectStack2();
		private string feedUrl = "";
		private string baseUrl = "";
		private int itemCounter = 0;
		internal bool collectFeedItems = true;
        internal sealed class ItemGroup
		{
			public MIRORELItem Item;
			public Asn1Codec.SortableList sources = new Asn1Codec.SortableList();
		}
	}
}
