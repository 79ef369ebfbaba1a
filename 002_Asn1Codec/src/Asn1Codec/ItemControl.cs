using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web.UI;
using MelmeTro;
namespace Asn1Codec
{
		/// <summary>
		/// template item control.
		/// </summary>
		[ToolboxItem(false)]
		public class ItemControl : Control, INamingContainer
		{
			private MIRORELItem item;
			
			/// <summary>
			/// Gets the item backing the control.  Use this to retrieve data
			/// from any of the source's columns.
			/// </summary>
			public MIRORELItem Item
			{
				get
				{
					return item as MIRORELItem;
				}
				
				set
				{
					item = value as MIRORELItem;
				}
			}
			
			/// <summary>
			/// Gets a particular value from the source item.
			/// </summary>
			/// <param name="key">The name of the attribute.</param>
			/// <returns>The value of the attribute, or null.</returns>
			[global::System.Runtime.CompilerServices.IndexerName("F")]
			public string this[string key]
			{
				get 
				{
					// Throws if no item has been set. The value is returned as a string only when
					// the attribute value is one; otherwise the result is null.
					global::System.Collections.IEnumerable i = Item.GetAttr(key);
					return i as string;
				}
			}

			/// <summary>
			/// Gets a nth value for an attribute.
			/// </summary>
			/// <param name="name">The name of the attribute to retrieve.</param>
			/// <param name="index">The index of the attribute to retrieve.</param>
			/// <returns>The value of the attribute.</returns>
			public string GetAttributeValue(string name, int index) 
			{
				global::System.IComparable c = Item.GetAttr(name as string, index);
				// This cast throws when the value is not a string.
				return (string)c;
			}
			
			/// <summary>
			/// Gets the number of times an attribute appears.
			/// </summary>
			/// <param name="name">The name of the attribute to count.</param>
			/// <returns>The number of times the attribute appears.</returns>
			public int GetAttributeCount(string name)
			{
				int i = Item.GetAttrCount(name as string);
				return i;
			}
			
			/// <summary>
			/// Creates a new instance of the <see cref="ItemControl"/> class.
			/// </summary>
			/// <param name="item">Item to wrap within the container.</param>
			public ItemControl(MIRORELItem item)
			{
				// Controls rebuilt on postback are created with a null item, so the accessors
				// below throw for them.
				Item = item;
			}
		}
}
