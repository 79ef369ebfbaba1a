/*
 * Renders feed items through a user-supplied template in a Web Forms data-bound control. Each item
 * becomes a MIRORELItem container that receives an instance of ItemTemplate and joins both the
 * control's children and the item list kept on templatePanel. On the binding path the container is
 * also data-bound and announced through ItemCreated. The templates, Element, Debug and the
 * ItemCreated handlers all live on templatePanel rather than on the control. Arguments holds
 * name/value pairs that one converter writes to and reads from a comma-separated name=value
 * string, while another lets the designer recreate each pair by a constructor call; the designer
 * class exposes both templates for editing.
 */
namespace kwo170n
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.ComponentModel.Design.Serialization;
    using System.Globalization;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Web.UI;
    using System.Web.UI.Design;
    using System.Web.UI.Design.WebControls;
    using System.Web.UI.WebControls;

    [Designer(typeof(MIRORELTemplatePanelDesigner))]
    public partial class MIRORELTemplatePanel : CompositeDataBoundControl, IItemCallback
    {
        private MelmeTro.MIRORELEngine Engine;
        private Arg[] arguments;
        private MelmeTro.OdataOps.InstallLicense.F templatePanel;

        /// <summary>
        /// Handlers are combined into one delegate held on templatePanel, which OnItemCreated
        /// invokes; Synchronized makes each add and remove lock the control instance.
        /// </summary>
        public event EventHandler<MIRORELItemCreatedEventArgs> ItemCreated
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.templatePanel.W = (EventHandler<MIRORELItemCreatedEventArgs>) System.Delegate.Combine(this.templatePanel.W, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.templatePanel.W = (EventHandler<MIRORELItemCreatedEventArgs>) System.Delegate.Remove(this.templatePanel.W, value);
            }
        }

        protected void OnItemCreated(MIRORELItemCreatedEventArgs e)
        {
            if (this.templatePanel.W != null)
            {
                this.templatePanel.W(this, e);
            }
        }

        /// <summary>
        /// The item is recorded in the list on templatePanel whether or not it is bound;
        /// ItemCreated is raised only on the binding path and only after DataBind, so handlers see
        /// bound values.
        /// </summary>
        private MIRORELItem CreateItem(ITemplate template, IScriptItem data, bool dataBinding)
        {
            MIRORELItem item = new MIRORELItem(data);
            template.InstantiateIn(item);
            base.Controls.Add(item);
            if (dataBinding)
            {
                item.DataBind();
                this.OnItemCreated(new MIRORELItemCreatedEventArgs(item));
            }
            this.templatePanel.i.Add(item);
            return (item as MIRORELItem);
        }

        /// <summary>
        /// Passes reader to YW on a fresh engine item and renders that item on the binding path, so
        /// ItemCreated fires; Engine and ItemTemplate must be set first, since CreateItem calls
        /// InstantiateIn on the template.
        /// </summary>
        public void AddItem(IScriptItem reader)
        {
            object obj2 = this.Engine.CreateItem();
            (obj2 as IScriptItem).YW(reader);
            object obj3 = this.CreateItem(this.ItemTemplate, (IScriptItem) obj2, true);
        }

        /// <summary>
        /// TemplateContainer types Container inside the template as MIRORELItem, so binding
        /// expressions can use its indexer and lookup methods.
        /// </summary>
        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(MIRORELItem)), Browsable(false)]
        public ITemplate ItemTemplate
        {
            get
            {
                return this.templatePanel.b;
            }
            set
            {
                this.templatePanel.b = value;
            }
        }

        [PersistenceMode(PersistenceMode.InnerProperty), Browsable(false), TemplateContainer(typeof(MIRORELItem))]
        public ITemplate EmptyTemplate
        {
            get
            {
                return (this.templatePanel.a as ITemplate);
            }
            set
            {
                this.templatePanel.a = value;
            }
        }

        /// <summary>
        /// The getter returns the stored array itself, so assigning an element's Name or Value
        /// through it changes the control's arguments.
        /// </summary>
        [Description("Inputs to pass to the operation/feed"), TypeConverter(typeof(ArgCollectionConverter)), Browsable(true)]
        public Arg[] Arguments
        {
            get
            {
                Arg[] args = this.arguments;
                return args;
            }
            set
            {
                this.arguments = value;
            }
        }

        [Description("Optional operation (feed) to call."), DefaultValue("")]
        public string Element
        {
            get
            {
                return (this.templatePanel.L as string);
            }
            set
            {
                this.templatePanel.L = value;
            }
        }

        [Browsable(true), DefaultValue(false), Description("Enables or disables reading the request. The form variables override the query string.")]
        public bool Debug
        {
            get
            {
                return this.templatePanel.h;
            }
            set
            {
                this.templatePanel.h = value;
            }
        }

        /// <summary>
        /// Element and Debug start at the values named in their DefaultValue attributes, so the
        /// designer treats a new control as unchanged; Arguments starts empty rather than null, and
        /// the item list must exist before CreateItem appends to it.
        /// </summary>
        public MIRORELTemplatePanel()
        {
            this.templatePanel = new MelmeTro.OdataOps.InstallLicense.F();
            this.templatePanel.L = "";
            this.templatePanel.h = false;
            this.arguments = new Arg[0];
            this.templatePanel.i = new ArrayList();
        }

        [Serializable, TypeConverter(typeof(MIRORELArgCollectionConverter))]
        public struct Arg
        {
            private string _name;
            private string _value;

            /// <summary>
            /// A null name or value becomes empty and the value is trimmed, so " 5 " is stored as
            /// "5"; the name goes through SE.V instead. The setters do neither, so values assigned
            /// through them keep whitespace and may be null.
            /// </summary>
            public Arg(string name, string value)
            {
                this._name = SE.V<string>(name ?? "", 263, 311);
                this._value = (value ?? "").Trim();
            }

            public string Name
            {
                get
                {
                    return this._name;
                }
                set
                {
                    this._name = value;
                }
            }
            public string Value
            {
                get
                {
                    return this._value;
                }
                set
                {
                    this._value = value;
                }
            }
        }

        public class ArgCollectionConverter : TypeConverter
        {
            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            {
                return (sourceType == typeof(string));
            }

            /// <summary>
            /// Joins pairs as name=value with commas, e.g. ("a","1") and ("b","") give "a=1,b=". A
            /// null or empty array gives the empty string, an Arg[] target returns the value
            /// unchanged and any other target throws. Text containing ',' or '=' is written as is
            /// and does not come back intact through ConvertFrom.
            /// </summary>
            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType)
            {
                if (destType == typeof(string))
                {
                    Arg[] args = value as Arg[];
                    if ((args == null) || (args.Length == 0))
                    {
                        return string.Empty;
                    }
                    StringBuilder builder = new StringBuilder();
                    Arg[] argArray = args as Arg[];
                    int index = 0;
                    while (index < argArray.Length)
                    {
                        Arg arg = argArray[index];
                        if (builder.Length > 0)
                        {
                            builder.Append(',');
                        }
                        builder.Append(arg.Name).Append('=').Append(arg.Value);
                        index++;
                    }
                    return builder.ToString();
                }
                if (destType != typeof(Arg[]))
                {
                    throw base.GetConvertToException(value, destType);
                }
                return value;
            }

            /// <summary>
            /// Text "x= 5 ,y" splits into segments "x= 5 " and "y", giving pairs built from ("x", "
            /// 5 "), whose value the constructor trims to "5", and ("y", ""). A second '=' cuts the
            /// value short, so "a=1=2" keeps "1"; "a,,b" yields an empty pair in the middle;
            /// non-string input throws.
            /// </summary>
            public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
            {
                string text = value as string;
                if (text == null)
                {
                    throw base.GetConvertFromException(value);
                }
                if (text.Length == 0)
                {
                    return new Arg[0];
                }
                string[] items = text.Split(new char[] { ',' });
                Arg[] argArray2 = new Arg[items.Length];
                int index = 0;
                while (index < items.Length)
                {
                    string[] strArray = items[index].Split(new char[] { '=' });
                    if (strArray.Length > 1)
                    {
                        argArray2[index] = new Arg(strArray[0], strArray[1]);
                    }
                    else
                    {
                        argArray2[index] = new Arg(strArray[0], "");
                    }
                    index++;
                }
                return argArray2;
            }
        }

        public class MIRORELArgCollectionConverter : TypeConverter
        {
            public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
            {
                if (destinationType == typeof(InstanceDescriptor))
                {
                    return true;
                }
                return base.CanConvertTo(context, destinationType);
            }

            /// <summary>
            /// For an Arg, points the designer at the public two-string constructor with Name and
            /// Value, so recreated pairs pass through that constructor again and get their value
            /// trimmed; otherwise the base converter decides.
            /// </summary>
            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
            {
                if ((destinationType == typeof(InstanceDescriptor)) && value is Arg)
                {
                    Arg arg = (Arg) value;
                    ConstructorInfo constructor = typeof(Arg).GetConstructor(new Type[] { typeof(string), typeof(string) });
                    if (constructor != null)
                    {
                        object[] objArray = new object[] { arg.Name, arg.Value };
                        return new InstanceDescriptor(constructor, objArray);
                    }
                }
                return base.ConvertTo(context, culture, value, destinationType);
            }
        }
    }
    public class MIRORELItemCreatedEventArgs : EventArgs
    {
        private MIRORELItem item;

        public MIRORELItem Item
        {
            get
            {
                return (this.item as MIRORELItem);
            }
        }

        public MIRORELItemCreatedEventArgs(MIRORELItem item)
        {
            this.item = item;
        }
    }
    /// <summary>
    /// INamingContainer gives each item its own ID scope, so controls with the same ID in repeated
    /// template instances do not clash.
    /// </summary>
    [ToolboxItem(false)]
    public class MIRORELItem : System.Web.UI.Control, INamingContainer
    {
        private nvT.t item = new nvT.t();

        public IScriptItem Data
        {
            get
            {
                return (this.item.j as IScriptItem);
            }
            set
            {
                this.item.j = value;
            }
        }

        /// <summary>
        /// A null result comes back as null and a non-string result throws InvalidCastException;
        /// Data must be set for this and for GetItem and GetOrdinal.
        /// </summary>
        [IndexerName("Q")]
        public string this[string name]
        {
            get
            {
                return (string) this.Data.YY(name);
            }
        }

        [SpecialName]
        public string GetItem(string name, int index)
        {
            string value = this.Data.xV(name, index);
            return value;
        }

        public int GetOrdinal(string name)
        {
            int ordinal = this.Data.Yk(name);
            return ordinal;
        }

        public MIRORELItem(IScriptItem reader)
        {
            this.item.j = reader;
        }
    }
    public class MIRORELTemplatePanelDesigner : CompositeControlDesigner
    {
        private RRO.P templateGroups = new RRO.P();

        public override string GetDesignTimeHtml()
        {
            string html = "<div>\r\n            <h2>MIRORELTemplatePanel</h2>\r\n            <span>Edit the control templates to define how feed \r\n            items are rendered.</span>\r\n         </div>";
            return html;
        }

        /// <summary>
        /// TemplateDefinition names each control property by string, so renaming ItemTemplate or
        /// EmptyTemplate means changing these strings too; the TemplateEditing flag lets the design
        /// surface offer template editing.
        /// </summary>
        public override void Initialize(IComponent component)
        {
            base.Initialize(component);
            base.SetViewFlags(ViewFlags.TemplateEditing, true);
            TemplateGroup group = new TemplateGroup("Templates");
            group.AddTemplateDefinition(new TemplateDefinition(this, "Item Template", component, "ItemTemplate"));
            group.AddTemplateDefinition(new TemplateDefinition(this, "Empty Template", component, "EmptyTemplate"));
            this.templateGroups.W.Add(group);
        }

        /// <summary>
        /// Returns only the group added in Initialize, not any base groups; before Initialize it is
        /// the empty collection from the constructor.
        /// </summary>
        public override TemplateGroupCollection TemplateGroups
        {
            get
            {
                return this.templateGroups.W;
            }
        }

        public MIRORELTemplatePanelDesigner()
        {
            this.templateGroups.W = new TemplateGroupCollection();
        }
    }
}
