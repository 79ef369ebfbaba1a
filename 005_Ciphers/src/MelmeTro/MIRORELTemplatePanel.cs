using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data.SqlClient;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Runtime;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;
using System.Xml.XPath;
using System.Windows.Forms;
using Ciphers;
using MelmeTro;

namespace MelmeTro
{
    // This control renders a DataItem for each item of a feed
    [
    Designer(typeof(MIRORELTemplatePanelDesigner)),
    ]
    public class MIRORELTemplatePanel : CompositeDataBoundControl, MIRORELCallback
    {

        private string _feed;
        private bool _readRequestParams = false;
        private Arg[] _inputArgs = new Arg[0];
        private ArrayList _dataItemsCreated;
        private MIRORELEngine _runtime;

        [
        TemplateContainer(typeof(MIRORELDataItem)),
        Browsable(false),
        PersistenceMode(PersistenceMode.InnerProperty),
        ]
        public ITemplate ItemTemplate { get; set; }

        [
        Browsable(false),
        TemplateContainer(typeof(MIRORELDataItem)),
        PersistenceMode(PersistenceMode.InnerProperty),
        ]
        public ITemplate EmptyTemplate { get; set; }

        [
        Description("Optional operation (feed) to call."),
        DefaultValue(""),
        ]
        public string Feed
        {
            get { return _feed; }
            set { _feed = value; }
        }

        [
        Browsable(true),
        DefaultValue(false),
        Description("Enables or disables reading the request. The form variables override the query string."),
        ]
        public bool ReadRequestParams
        {
            get { return _readRequestParams; }
            set { _readRequestParams = value; }
        }

        [
        Description("Inputs to pass to the operation/feed"),
        TypeConverter(typeof(ArgArrayTypeConverter)),
        Browsable(true),
        ]
        public Arg[] InputArgs
        {
            get { return _inputArgs; }
            set { _inputArgs = value; }
        }

        public event EventHandler<MIRORELItemEventArgs> ItemCreated;

        /// <summary>
        /// Returns -1 when data binding with a null ItemTemplate, otherwise the number of items
        /// (0 or more); the empty template is used only for an exact 0.
        /// </summary>
        protected override int CreateChildControls(IEnumerable dataSource, bool dataBinding)
        {
            // Children are rebuilt from scratch on each call, so the list of created items must
            // not carry over from an earlier pass.
            _dataItemsCreated.Clear();

            int count = -1;

            if (!dataBinding)
            {
                count = 0;
                // Validation mode... make a MIRORELDataItem for each item.
                foreach (object cur in dataSource)
                {
                    count++;
                    // Rebuild pass: one unbound item per source entry keeps the control tree the
                    // same shape as when it was bound. RenderItem also adds the item to the list,
                    // so each item is listed twice here.
                    _dataItemsCreated.Add(RenderItem(ItemTemplate, null, false));
                }
            }
            else if (ItemTemplate != null)
            {
                // Items arrive through FireItem while Call runs, so the count below is taken only
                // after the feed has finished.
                runFeed();

                count = _dataItemsCreated.Count;
            }

            if (count == 0 && EmptyTemplate != null)
            {
                // An empty result renders the empty template once, without data and without
                // raising ItemCreated.
                RenderItem(EmptyTemplate, null, false);
            }

            return count;
        }

        protected void OnMIRORELDataItem(MIRORELItemEventArgs e)
        {
            if (ItemCreated != null)
            {
                ItemCreated(this, e);
            }
        }

        private void runFeed()
        {
            // The engine is created once and kept, so later binds reuse it and its earlier inputs.
            if (_runtime == null)
            {
                _runtime = new MIRORELEngine();
            }

            if (ReadRequestParams)
            {
                // Request values go in before the configured InputArgs, so an InputArgs value set
                // on the item is given after the request values.
                _runtime.SetInput(HttpContext.Current);
            }
            MIRORELItem ir = _runtime.CreateItem();
            foreach (Arg a in InputArgs)
            {
                ir.SetAttr(a.Name, a.Value);
            }
            _runtime.SetInput(ir);
            // This control must be registered as the callback before Call, or returned items would
            // have nowhere to go.
            _runtime.SetResponseCallBack(this);
            _runtime.Call(Feed);
        }

        private MIRORELDataItem RenderItem(ITemplate template, MIRORELItem ofItem, bool isData)
        {
            MIRORELDataItem item = new MIRORELDataItem(ofItem);
            // The item is filled from the template before it is added to Controls, so its child
            // controls are in place when the item joins the page.
            template.InstantiateIn(item);
            Controls.Add(item);
            if (isData)
            {
                // Only data items are bound and reported; unbound items skip ItemCreated.
                item.DataBind();
                OnMIRORELDataItem(new MIRORELItemEventArgs(item));
            }
            _dataItemsCreated.Add(item);

            return item;
        }

        ///<summary>
        ///Creates and manages the callback when data is available.
        ///</summary>
        public void FireItem(MIRORELItem item)
        {
            // The incoming item is copied into a new engine item before it is stored in the
            // rendered item.
            MIRORELItem ri = _runtime.CreateItem();
            ri.CopyFrom(item);
            MIRORELDataItem di = RenderItem(ItemTemplate, ri, true);
        }

        public MIRORELTemplatePanel()
        {
            _feed = "";
            _readRequestParams = false;
            _inputArgs = new Arg[0];
            _dataItemsCreated = new ArrayList();
        }

        /// <summary>
        /// This class provides type information for the MIRORELTemplatePanel.Args property.  It indicates
        /// how to convert from the string representation of the Args property to and from the actual
        /// value of the Args property.
        /// </summary>
        [TypeConverter(typeof(ArgConverter))]
        [Serializable()]
        public struct Arg
        {
            private string _name;
            private string _value;

            public string Name
            {
                get { return _name; }
                set { _name = value; }
            }

            public string Value
            {
                get { return _value; }
                set { _value = value; }
            }

            // Create an Arg object from property values
            public Arg(string name, string value)
            {
                // Null becomes empty and both parts are trimmed, so " A = 1 " becomes Name "A",
                // Value "1".
                _name = (name ?? "").Trim();
                _value = (value ?? "").Trim();
            }
        }


        public class ArgArrayTypeConverter : TypeConverter
        {
            // Override this method to declare that we do convert from the string type.
            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            {
                return (sourceType == typeof(string));
            }

            // Convert an object of type Arg[] to a string such as "Name=Value,ID=777",
            // so that the property value can be persisted as a string.
            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture,
                                             object value, Type destinationType)
            {
                if (destinationType == typeof(string))
                {
                    Arg[] a = value as Arg[];
                    // Null, a value of another type and an empty array all persist as an empty
                    // string.
                    if (a is Arg[] == false || a.Length == 0)
                    {
                        return string.Empty;
                    }
                    StringBuilder sb = new StringBuilder();
                    foreach (Arg arg in a)
                    {
                        if (sb.Length > 0) sb.Append(',');
                        // There is no escaping, so a name or value holding ',' or '=' does not
                        // read back the same.
                        sb.Append(arg.Name).Append('=').Append(arg.Value);
                    }
                    return (sb.ToString());
                }
                else if (destinationType == typeof(Arg[]))
                {
                    // Arg[] to Arg[] returns the same array instance, not a copy.
                    return (value);
                }

                throw GetConvertToException(value, destinationType);
            }
            
            // Override this method in order to convert from the string type.
            public override object ConvertFrom(ITypeDescriptorContext context,
                CultureInfo culture, object value)
            {
                string sv = value as string;
                if (sv == null)
                {
                    throw GetConvertFromException(value);
                }
                if (sv.Length == 0)
                {
                    // return an empty array for empty strings
                    return new Arg[0];
                }

                // Get the name-value pairs separated by ,
                string[] argsv = sv.Split(',');
                Arg[] v = new Arg[argsv.Length];
                int i = 0;
                foreach (string arg in argsv)
                {
                    // Only the text before the second '=' is kept: "A=1=2" gives Value "1". A part
                    // with no '=' becomes a name with an empty value, and "A=1,,B" gives three
                    // entries, the middle one with an empty name.
                    string[] ss = arg.Split('=');
                    if (ss.Length > 1)
                    {
                        v[i] = new Arg(ss[0], ss[1]);
                    }
                    else
                    {
                        v[i] = new Arg(ss[0], "");
                    }
                    i++;
                }
                return (v);
            }
        }

        public class ArgConverter : TypeConverter
        {

            // Overridden to let the design-time serializer know how to create an Arg instance.
            // It does this by describing the constructor with InstanceDescriptor.
            public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
            {
                if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
                {
                    return (true);
                }
                return (base.CanConvertTo(context, destinationType));
            }

            // Overridden to return an InstanceDescriptor object for an Arg instance.
            // This lets the design-time serializer serialize the Arg correctly.
            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture,
                                             object value, Type destinationType)
            {
                if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor)
                        && value is Arg)
                {
                    Arg typedValue = (Arg)value;
                    // This lookup needs the public (string, string) constructor on Arg; if it is
                    // removed, conversion falls back to the base converter.
                    ConstructorInfo ci = typeof(Arg).GetConstructor(new Type[2] { typeof(string), typeof(string)});
                    if ((ci is ConstructorInfo))
                    {
                        return new System.ComponentModel.Design.Serialization.InstanceDescriptor((MemberInfo)ci,
                                                                                             new object[2] { typedValue.Name, typedValue.Value});
                    }
                }
                return base.ConvertTo(context, culture, value, destinationType);
            }
        }

    }
}
