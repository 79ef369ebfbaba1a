using System;
using System.Web.UI;
using MelmeTro;
namespace Asn1Codec
{
		/// <summary>Event arguments passed to the parent when a new item
		/// control is created.</summary>
		public class ItemEventArgs : EventArgs
		{
			/// <summary>
			/// Holds the item control passed to the constructor, returned by Item.
			/// </summary>
			private ItemControl container;
				
			/// <summary>
			/// Gets the target control firing the ItemCreated event.
			/// </summary>
			public ItemControl Item
			{
				get
				{
					return container as ItemControl;
				}
			}
			
			/// <summary>
			/// Creates a new instance of the <see cref="ItemEventArgs" /> class.
			/// </summary>
			/// <param name="container">The item control</param>
			public ItemEventArgs(ItemControl container)
			{
				this.container = container as ItemControl;
			}
		}
}
