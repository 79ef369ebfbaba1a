/*
 * Implements the set keyword (reported as "mirorel:set"), which sets an attribute on a named or
 * current item, adds a namespace mapping to it, or copies another item into it. It is built either
 * from an XML element's attributes or directly from five strings, the form SetMethodKeyword uses.
 * Apply evaluates the templates against the request context in a fixed order: the attribute, then
 * the namespace, then the copy. The attribute's value comes from ResolveValue, which subclasses
 * override. Generate and WriteCode emit builder code that calls an Exec method with the same five
 * arguments.
 */
using System;

namespace SqlFunctions {
	internal class ColumnNode2:KeywordBase {
		private FormatTemplate attrTemplate;
		private FormatTemplate copyFromTemplate;
		private FormatTemplate itemTemplate;
		private FormatTemplate nsTemplate;
		/// <summary>
		/// Null when built from the five-string constructor; the templates then get a null element,
		/// and ResolveValue relies only on Value.
		/// </summary>
		protected internal XmlElementNode Element;
		/// <summary>
		/// Raw value text, evaluated as a template only when ResolveValue runs; when null and
		/// Element is set, the value is captured from the child keywords instead.
		/// </summary>
		protected internal string Value;
		
		public ColumnNode2(XmlElementNode node) {
				Element=node;
				string itemName=null;
				string attrName=null;
				string valueText=null;
				string ns=null;
				string copyFrom=null;
				// Only item, attr, value, ns and copyfrom are accepted, compared case-sensitively;
				// any other attribute name throws.
				ListEnumerator attrs=Element.Attributes.CreateReader();
				while(attrs.HasMore()) {
					XmlAttributeNode obj=(XmlAttributeNode) attrs.NextItem();
					string name=obj.GetLocalName();
					string value=obj.GetValue();
					if(name.Equals("item")) {
						itemName=value;
					}else if(name.Equals("attr")){
						attrName=value;
					} else if (name.Equals("value")) {
						valueText=value;
					} else if(name.Equals("ns")){
						ns=value;
					} else if(name.Equals("copyfrom")){
						copyFrom=value;
					} else {
						throw new LocatedMirorelException(GetKeywordName(),"Unknown attribute \""+name+"\".",Element);
					}
				}

				Initialize(itemName,attrName,valueText,ns,copyFrom);
		}
		public ColumnNode2(string item,string attr,string value,string ns,string copyFrom)
		{
			Initialize(item,attr,value,ns,copyFrom);
		}
		/// <summary>
		/// Requires an attr or an item template and rejects copyfrom combined with attr. Value is
		/// stored raw rather than compiled, which lets subclasses treat it as literal text.
		/// </summary>
		private void Initialize(string item,string attr,string value,string ns,string copyFrom)  {
				if(item != null) {
					itemTemplate=new FormatTemplate(item,Element);
				}
				if(attr != null) {
					attrTemplate=new FormatTemplate(attr,Element);
				}
				if(value != null) {
					Value=value;


				}
				if(ns != null) {
					nsTemplate=new FormatTemplate(ns,Element);
				}
			if(copyFrom != null) {
				copyFromTemplate=new FormatTemplate(copyFrom,Element);
			}
				if(attrTemplate == null && itemTemplate == null) {
					throw new LocatedMirorelException(GetKeywordName(),  "The 'attr' or the 'item' parameter  must be specified.",Element);
				}

				if(copyFromTemplate != null && attrTemplate != null) {
					throw new LocatedMirorelException(GetKeywordName(),  "You cannot copy an item into an attribute.",Element);
				}

		}
		public void Execute(RequestContext context) {
			context.FlushSettings();
			context.SetStatusCode(Element.Depth);
			Apply(this,context);
		}
		/// <summary>
		/// The target is the item named by the item template, created if absent, or else
		/// context.PeekMeta() when no item was given.
		/// </summary>
		public static void Apply(ColumnNode2 keyword,RequestContext context) {
			AttributeItem item=null;
			if(keyword.itemTemplate != null) {
				item=context.GetOrCreateItem(keyword.itemTemplate.Evaluate(context));
			}else  {
				item=context.PeekMeta();
			}
			string attr=null;
			if(keyword.attrTemplate != null) {
				attr=keyword.attrTemplate.Evaluate(context);
			}
			if(attr != null) {
				// The value is resolved before the dotted-name check, so child keywords have
				// already run when that check throws.
				string value=keyword.ResolveValue(context);
   
				// A dotted attr splits at its first dot into item and attribute; e.g.
				// "order.total" sets "total" on item "order", created if absent. An item parameter
				// combined with a dotted attr is rejected.
				int i=attr.IndexOf('.');
				if(keyword.itemTemplate != null && i != -1) {
					throw new LocatedMirorelException(keyword.GetKeywordName(),
							"You can either specify an item name using the item parameter " +
							"or as part of the attr not both. Item parameter specified is " + 
							keyword.itemTemplate.Evaluate(context) + " and attr parameter specified is " + attr + ".",
							keyword.Element);
				}
				if(i != -1) {
					AttributeItem target=context.GetOrCreateItem(StringUtil.Substring(attr,0,i));
					target.SetAttr(StringUtil.Substring(attr,i+1),value);
				} else {
					item.SetAttr(attr,value);
				}

			}
			if(keyword.nsTemplate != null) {
				// The evaluated ns text is parsed into a prefix and URI that become a mapping on
				// the target item.
				NamespaceDeclaration declaration=new NamespaceDeclaration(keyword.nsTemplate.Evaluate(context));
				if(declaration != null) {
				  item.AddMapping(declaration.Prefix,declaration.Uri);
				} else {
					throw new LocatedMirorelException(keyword.GetKeywordName(), 
							"Invalid namespace: " + keyword.nsTemplate.Evaluate(context),keyword.Element);
				}
			}
			if(keyword.copyFromTemplate != null) {
				// GetItem is used rather than GetOrCreateItem, so a missing source item is an
				// error instead of an empty copy.
				AttributeItem source=context.GetItem(keyword.copyFromTemplate.Evaluate(context));
				if(source == null) {
					throw new LocatedMirorelException(keyword.GetKeywordName(), "The item " + 
							keyword.copyFromTemplate.Evaluate(context) + " does not exist.",keyword.Element);
				}
				item.CopyFrom(source,true);
			}

		}
		protected internal virtual string GetKeywordName() {
			return "mirorel:set";
		}
		/// <summary>
		/// With children, the context's stream is swapped for a memory buffer while each child
		/// keyword executes, and the captured bytes become the value. The finally block restores
		/// the previous stream even if a child throws. With neither Value nor Element the result is
		/// "".
		/// </summary>
		protected internal virtual string ResolveValue(RequestContext context) {
			string result="";
			if(Value == null && Element != null) {
				StreamWrapper previous=null;
				try {
					MemoryBuffer memBuffer=new MemoryBuffer();
					previous=context.GetStreamField();		
					context.SetInputStream(memBuffer);
					ObjectList children=Element.GetChildren();
					ListEnumerator reader=children.CreateReader();
					while(reader.HasMore()) {
						XmlElementNode child=(XmlElementNode) reader.NextItem();
						KeywordBase keyword=(KeywordBase) child.UserData;
						if(keyword != null) {
							keyword.Execute(context);
						}
					}
					result=ByteConverter.GetString(memBuffer.ToArray());
				} finally {
					context.SetInputStream(previous);
				}
			} else {
				if(Value != null) {
					result=(new FormatTemplate(Value,Element)).Evaluate(context);
				}
			}
			return result;
		}
		/// <summary>
		/// Only DefaultCodeBuilder is supported; any other builder is told the keyword cannot be
		/// generated.
		/// </summary>
		public void Generate(CodeBuilderBase builder) {
			if(builder is DefaultCodeBuilder) {
				WriteCode((DefaultCodeBuilder)builder,"MIRORELSetKeyWord");
			} else {
				builder.ThrowNotSupported("mirorel:set");
			}
		}
		/// <summary>
		/// Mirrors ResolveValue. The children case emits code that swaps the template stream for a
		/// memory stream, generates each child, then calls MIRORELSetcKeyWord.Exec so the captured
		/// text is used as a constant. The stream is restored in a generated finally. className is
		/// used only when Value is set, and nothing is emitted when both Value and Element are
		/// null.
		/// </summary>
		protected internal void WriteCode(DefaultCodeBuilder builder,string className) {
			if(this.Element != null) {
				builder.WriteDescription(Element).NewLine();
			}
			if(Value == null && this.Element != null) {
				string streamVar=builder.CreateVariable("");
				builder.Write("OutputStream "+ streamVar +" = null").EndStatement();
				builder.Write("try {").NewLine().Indent();
				builder.Write("ByteArrayOutputStream memStream = new ByteArrayOutputStream()").EndStatement();
				builder.Write(streamVar+" = ");
				builder.WriteContext().Write(".getTemplateStream()").EndStatement();
				builder.WriteContext().Write(".setTemplateStream(memStream)").EndStatement();
				ObjectList children=Element.GetChildren();
				ListEnumerator reader=children.CreateReader();
				while(reader.HasMore()) {
					XmlElementNode child=(XmlElementNode) reader.NextItem();
					KeywordBase keyword=(KeywordBase) child.UserData;
					if(keyword != null) {
						keyword.Generate(builder);
					}
				}
				// Carries the generated variable's name so it stands in the value position of the
				// constructor call.
				TextHolder2 streamValue=new TextHolder2();
				streamValue.Text="streamVal";
				builder.Write("String streamVal = Utilities.getString(memStream.toByteArray())").EndStatement();
				builder.Write("MIRORELSetcKeyWord").Write(".Exec(");
				builder.WriteConstructorCall("MIRORELSetcKeyWord",new object[] { itemTemplate,attrTemplate,streamValue,nsTemplate,copyFromTemplate }).Write(", ");
				builder.WriteContext().Write(")").EndStatement().Outdent();

				builder.Write("} finally {")
				.NewLine().Indent();	
				builder.WriteContext().Write(".setTemplateStream("+streamVar+")").EndStatement().Outdent();
				builder.Write("}").NewLine();
			} else {
				if(Value != null) {
					builder.Write(className).Write(".Exec(");
					builder.WriteConstructorCall(className,new object[] { itemTemplate,attrTemplate,Value,nsTemplate,copyFromTemplate }).Write(", ");
					builder.WriteContext().Write(")").EndStatement();
				}
			}
		}
	}
}
