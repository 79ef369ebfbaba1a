/*
 * Thin storage item that passes its context to the base class.
 */
namespace ApiServer.Storage
{
	internal class StorageItem : StorageItemBase
	{
		
		/// <summary>
		/// Chains to the other constructor with a null context.
		/// </summary>
		public StorageItem() : 
				this(null)
		{
		}
		
		public StorageItem(StorageContext context) : 
				base(context)
		{
		}
	}
}
