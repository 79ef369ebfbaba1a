/*
 * Adapts an MIRORELCallback to IMetadataHandler. Each item arriving through WriteEntry is wrapped
 * in an ItemAccessor and handed to the callback's FireItem.
 */
using System.Data.SqlClient;
using MelmeTro;
using ItemAccessor = Asn1Codec.AttributeItem;
using IMetadataHandler = Asn1Codec.DateBound;
using AnnotationSource = Asn1Codec.FeedElement;
using FeedContext = Asn1Codec.RequestContext;

namespace Ciphers
{
	internal sealed partial class ItemCallbackForwarder : IMetadataHandler
	{
		public ItemCallbackForwarder(MIRORELCallback callback)
		{
			this.callback = null;
			this.callback = callback;
		}

		/// <summary>
		/// A null callback silently drops items. Otherwise w(true) is called on the accessor before
		/// it reaches FireItem.
		/// </summary>
		public void ForwardItem(FeedContext context, AnnotationSource item)
		{
			if (this.callback != null)
			{
				ItemAccessor accessor = new ItemAccessor(item);
				accessor.w(true);
				this.callback.FireItem(accessor);
			}
		}

		private MIRORELCallback callback;
		void IMetadataHandler.WriteEntry(FeedContext context, AnnotationSource item)
		{
			ForwardItem(context, item);
		}
	}
}
