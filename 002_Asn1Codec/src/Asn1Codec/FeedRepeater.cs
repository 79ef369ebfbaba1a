using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using MelmeTro;
namespace Asn1Codec
{
		// class: FeedRepeater
		//
		[Designer(typeof(FeedRepeaterDesigner))]
		public partial class FeedRepeater : CompositeDataBoundControl, MelmeTro.MIRORELCallback
		{
			// value: ItemTemplate
			private ITemplate itemTemplate;
			
			// value: EmptyTemplate
			private ITemplate emptyTemplate;
			
			// value: View
			private string view;
			
			// value: engine
			private MelmeTro.MIRORELEngine engine;

			// value: items
			private ArrayList items;
			
			// value: context
			private RssItem.ItemContext context;

			[Browsable(false)]
			[PersistenceMode(PersistenceMode.InnerProperty)]
			[TemplateContainer(typeof(ItemControl))]
			public ITemplate ItemTemplate
			{
				get
				{
					return itemTemplate as ITemplate;
				}
				
				set
				{
					itemTemplate = value;
				}
			}

			[PersistenceMode(PersistenceMode.InnerProperty)]
			[TemplateContainer(typeof(ItemControl))]
			[Browsable(false)]
			public ITemplate EmptyTemplate
			{
				get
				{
					return emptyTemplate as ITemplate;
				}
				
				set
				{
					emptyTemplate = value;
				}
			}

			/// <summary>
			/// Gets or sets the operation (feed) to call.
			/// </summary>
			[DefaultValue("")]
			[Description("Optional operation (feed) to call.")]
			public string View
			{
				get
				{
					return view as string;
				}
				
				set
				{
					view = value;
				}
			}

			/// <summary>
			/// Gets or sets whether the control should read URL params from the request.
			/// </summary>
			[Browsable(true)]
			[DefaultValue(false)]
			[Description("Enables or disables reading the request. The form variables override the query string.")]
			public bool ReadRequest
			{
				get
				{
					// context is not assigned anywhere in this class, so these accessors depend on
					// the value the field already holds.
					return context.IsEnabled;
				}
			
				set
				{
					context.IsEnabled = value;
				}
			}
			
			/// <summary>
			/// Collection of inputs that is sent to the operation
			/// </summary>
			[TypeConverter(typeof(FeedRepeater.ArgArrayConverter))]
			[Description("Inputs to pass to the operation/feed")]
			[Browsable(true)]
			public Arg[] Inputs
			{
				get
				{
					return context.Args as Arg[];
				}
				
				set
				{
					context.Args = value as Arg[];
				}
			}
			
			/// <summary>
			/// This event is raised whenever a new item control is created
			/// for a fired item.
			/// </summary>
			public event EventHandler<ItemEventArgs> ItemCreated
			{
				// Synchronized on the control instance so concurrent add and remove do not lose
				// delegates in the combined handler.
				[MethodImpl(MethodImplOptions.Synchronized)]
				add
				{
					context.Handler = (EventHandler<ItemEventArgs>)Delegate.Combine(context.Handler, value);
				}
			
				[MethodImpl(MethodImplOptions.Synchronized)]
				remove
				{
					context.Handler = (EventHandler<ItemEventArgs>)Delegate.Remove(context.Handler, value);
				}
			}
			
			/// <summary>
			/// Creates child controls so long as the data is populated with results.
			/// </summary>
			/// <param name="dataSource">datasource to read from (should not be null)</param>
			/// <param name="dataBinding">
			/// If true, the items are created while running the feed.
			/// If false, the item controls are recreated from the data source.
			/// </param>
			/// <returns>The number of new controls added to the container.</returns>
			protected override int CreateChildControls(IEnumerable dataSource, bool dataBinding)
			{
				// Cleared first because createTemplateItem appends to items on every call.
				items.Clear();
				// Stays -1 when binding with no ItemTemplate set; otherwise it is the number of
				// items, so the empty template is shown for zero items, on postback too.
				int returnValue = -1;
				if (!dataBinding) 
				{
					returnValue = 0;
					// On postback, controls are rebuilt one per data source entry without binding
					// data or raising ItemCreated.
					foreach (Object o in dataSource) 
					{
						// createTemplateItem already adds the control to items, so this second Add
						// records each control twice.
						ItemControl container = createTemplateItem(this.ItemTemplate, null, false);
						items.Add(container as ItemControl);
						returnValue++;
					}
				} 
				else 
				{
					if (this.ItemTemplate != null) 
					{
						// Running the feed calls FireItem once per item, and each call adds a
						// control to items.
						B();
						returnValue = items.Count;
					}
				}
				
				if ((returnValue == 0) && (EmptyTemplate != null)) {
					createTemplateItem(EmptyTemplate, null, false);
				}
				
				return returnValue;
			}
			
			/// <summary>
			/// Raises the ItemCreated event.
			/// </summary>
			/// <param name="e">Event arguments</param>
			protected void OnItemCreated(ItemEventArgs e)
			{
				// Call any attached EventHandlers (most typically the scripting engine)
				if (context.Handler != null) {
					context.Handler(this, e);
				}
			}
			
			/// <summary>
			/// Creates an item control from the given template.
			/// </summary>
			/// <param name="template">The template to use to load the control.</param>
			/// <param name="item">The item to set in the control as its data.</param>
			/// <param name="newFire">Whether this is a "new" firing event.</param>
			/// <returns>The new <see cref="ItemControl"/> object.</returns>
			private ItemControl createTemplateItem(ITemplate template, MIRORELItem item, bool newFire)
			{
				ItemControl container = new ItemControl(item);
				template.InstantiateIn(container as ItemControl);
				this.Controls.Add(container as ItemControl);
				if (newFire) {
					// Only freshly fired items are data-bound and announced; controls rebuilt on
					// postback are not.
					container.DataBind();
					OnItemCreated(new ItemEventArgs(container as ItemControl));
				}
				items.Add(container as ItemControl);
				
				return container;
			}
			
			public void FireItem(MelmeTro.MIRORELItem item)
			{
				// Copies the fired item into a new engine item, so the control keeps its own item
				// rather than the caller's instance.
				MelmeTro.MIRORELItem container = (MelmeTro.MIRORELItem)engine.CreateItem();
				container.CopyFrom(item as MelmeTro.MIRORELItem);
				
				// Instantiate the item control and fire the event, but
				// don't rebind the data.
				createTemplateItem(ItemTemplate, container as MelmeTro.MIRORELItem, true);
			}

			// function: FeedRepeater
			//
			// Description: Default constructor
			//
			public FeedRepeater() 
			{
				view = "";
				bool readRequest = false;
				context.IsEnabled = readRequest;
				Arg[] inputs = new Arg[0];
				context.Args = (object)inputs as Arg[];
				items = new ArrayList();
			}
			
			// class: Arg
			//
			// Description: Defines a key-value input for our control.  
			//				Inputs will be passed to the operation when it 
			//				is executed.
			//
			[TypeConverter(typeof(FeedRepeater.ArgConverter))]
			[Serializable]
			public struct Arg
			{
				private string _name;
				
				private string _value;
				
				// holder: Name
				//
				// Description: Gets the input's key.
				//
				public string Name
				{
					get
					{
						var d = _name;
						return d;
					}
					
					set
					{
						_name = value;
					}
				}

				// holder: Value
				//
				// Description: Gets the input's value.
				//
				public string Value
				{
					get
					{
						var d = _value;
						return d;
					}
					
					set
					{
						_value = value;
					}
				}

				// function: Arg
				//
				// Description: Constructs a new input of a key (name) 
				//				and a value.
				//
				// Parameters:
				//		name:	The key of the input
				//		value:	The value of the input
				//
				public Arg(string name, string value)
				{
					// A null name becomes empty before normalizing; a null value becomes empty and
					// any other value is trimmed.
					_name = MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>((name == null) ? "" : name, 115, '\u0011');
					_value = (value == null) ? "" : value.Trim();
				}
				
			}
			
			// class: ArgArrayConverter
			//
			// Description: Overridden to provide a simple means to convert
			// Inputs to and from string values.
			//
			public class ArgArrayConverter : TypeConverter
			{
			
				// function: CanConvertFrom
				//
				// Description: Determines if this converter can convert from
				//				the specified type.
				//
				// Parameters:
				//		context:	The current context of conversion
				//		type:		The type to convert from
				//
				// Return: A value indicating whether the object can be converted from the specified type.
				//
				public override bool CanConvertFrom(ITypeDescriptorContext context, Type type)
				{
					var result = type == typeof(string);
					return (bool)result;
				}
				
				// function: ConvertTo
				//
				// Description: Overridden function to convert the inputs to a string
				// representation.
				//
				// Parameters:
				//		context:	The current context of conversion
				//		info:		The culture information
				//		value:   	The value to convert
				//		rtype:   	The type to convert to
				//
				// Return: The converted object.
				//
				public override object ConvertTo(ITypeDescriptorContext context, CultureInfo info, object value, Type rtype)
				{
					object result;
					if (rtype == typeof(string))
					{
						var inputs = value as Arg[];
						if ((inputs == null) || (inputs.Length == 0))
						{
							result = string.Empty;
						}
						else
						{
							var builder = new StringBuilder();
							for (var i = 0; i < inputs.Length; ++i)
							{
								var option = inputs[i];
								// Serialized as "name=value" pairs joined by commas, for example
								// "a=1,b=2". A name or value containing a comma or an equals sign
								// does not survive a round trip.
								if (builder.Length > 0) builder.Append(',');
								builder.Append(option.Name);
								builder.Append('=');
								builder.Append(option.Value);
							}
							
							result = builder.ToString();
						}
					}
					else 
					if (rtype == typeof(Arg[]))
					{
						result = value;
					}
					else
					{
						throw GetConvertToException(value as object, rtype);
					}
					
					return result;
				}
				
				// function: ConvertFrom
				//
				// Description: Converts the object from a string to an Arg[] array
				//
				public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
				{
					string text = value as string;
					if (text == null)
					{
						throw GetConvertFromException(value);
					}
					
					if (text.Length == 0)
					{
						return new Arg[0];
					}
					
					// An entry with no equals sign becomes an input with an empty value; text
					// after a second equals sign is dropped. Example: "a=1=2" gives name "a" and
					// value "1".
					string[] options = text.Split(new char[] { ',' });
					Arg[] result = new Arg[options.Length];
					for (int i = 0; i < options.Length; ++i)
					{
						string[] parts = options[i].Split(new char[] { '=' });
						if (parts.Length > 1)
						{
							result[i] = new Arg(parts[0], parts[1]);
						}
						else
						{
							result[i] = new Arg(parts[0], "");
						}
					}
					
					return result;
				}
			}
			
			/// <summary>
			/// Arg type converter.
			/// </summary>
			public class ArgConverter : TypeConverter
			{
				
				///
				///<summary>
				///Indicates whether this converter can convert an object of the given type to a
				///Type by using the specified context.
				///</summary>
				///
				public override bool CanConvertTo(ITypeDescriptorContext context, Type type)
				{
					bool result;
					if (type == typeof(InstanceDescriptor))
					{
						result = true;
					}
					else
					{
						result = base.CanConvertTo(context as ITypeDescriptorContext, type as Type);
					}
					
					return result;
				}
				
				
				///
				///<summary>
				///Converts the given value object to the specified type
				///</summary>
				///
				public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type type)
				{
					// Lets the designer write an Arg as a call to its two-string constructor.
					if ((type == typeof(InstanceDescriptor)) && (value is Arg))
					{
						var arg = (Arg)value;
						var argType = typeof(Arg);
						var argTypes = new[] { typeof(string), typeof(string) };
						ConstructorInfo e = argType.GetConstructor(argTypes as Type[]);
						if (e != null)
						{
							return new InstanceDescriptor(
								e,
								new object[] { arg.Name, arg.Value });
						}
					}
					
					return base.ConvertTo(context as ITypeDescriptorContext, culture as CultureInfo, value as object, type as Type);
				}
				
			}
			
		}
}
