using MelmeTro;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;

namespace MelmeTro
{
	// Summary:
	//     Provides data for events that concern an MIRORELDataItem.
	//
    public partial class MIRORELItemEventArgs : EventArgs
	{
		private MIRORELDataItem _item;
		public MIRORELDataItem Item { 
			get { 
				return _item; 
			} 
		}

		// Summary:
		//     Initializes a new instance of the MIRORELItemEventArgs class.
		public MIRORELItemEventArgs(MIRORELDataItem item) {
			_item = item;
		}

	}

	/// <summary>
	/// Kept out of the toolbox because an item only exists as a container built around one MIRORELItem,
	/// never dropped onto a page.
	/// </summary>
	[ToolboxItemAttribute(false)]
    public class MIRORELDataItem: Control, INamingContainer
	{

		/// <summary>
		/// The indexers and GetAttrCount read through this property, so it must be non-null before
		/// any of them is used.
		/// </summary>
		public MIRORELItem DataItem { 
			get { 
				return _dataItem;
			} 
			set { 
				_dataItem=value; 
			} 
		}

		public string this[string name] {
			get {
				return DataItem.GetAttr(name);
			}
		}

		public string this[string name, int index] {
			get {
				return DataItem.GetAttr(name, index);
			}
		}

		public int GetAttrCount(string name) {
			return DataItem.GetAttrCount(name);
		}
		
		private MIRORELItem _dataItem;

		/// <summary>
		/// Being an INamingContainer, controls instantiated from a template inside this item get
		/// IDs scoped to it.
		/// </summary>
		public MIRORELDataItem(MIRORELItem item) {
			_dataItem = item;
		}
	}

}
