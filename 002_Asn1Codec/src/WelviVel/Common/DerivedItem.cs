/*
 * ItemBase subclass whose constructors hand an optional owner to the base, cast to ItemContext.
 */
namespace WelviVel.Common
{
	internal class DerivedItem : ItemBase
	{
		/// <summary>
		/// Chains to the owner constructor with a null owner.
		/// </summary>
		public DerivedItem()
			: this((ItemOwner)null)
		{
		}

		public DerivedItem(ItemOwner owner)
			: base((ItemContext)owner)
		{
		}
	}
}
