using System.Data.SqlClient;
using MelmeTro;

namespace Ciphers
{
	/// <summary>
	/// Passes each item to the registered callback through an accessor; nothing happens when no
	/// callback is set.
	/// </summary>
	internal sealed class ItemCallbackForwarder : IMetadataHandler
	{
		public ItemCallbackForwarder(MIRORELCallback callback)
		{
			this.callback = null;
			this.callback = callback;
		}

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
		internal static System.Reflection.AssemblyName GetAssemblyName<T0>(T0 assembly, int key1, int key2) where T0 : System.Reflection.Assembly
		{
			return assembly.GetName();
		}
		void IMetadataHandler.WriteEntry(FeedContext context, AnnotationSource item)
		{
			ForwardItem(context, item);
		}
	}
}
