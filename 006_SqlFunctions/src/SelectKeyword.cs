/*
 * Implements "mirorel:select": a match string is taken from a value template or from an attribute
 * lookup, then child CaseElements are tested against it. Every child case whose Matches returns
 * true is rendered, not only the first. The default branch runs only when none matched. AddElement
 * detaches the default branch from the children so the case loops never see it, and Generate emits
 * the same logic through the code builder.
 */
using System;

namespace SqlFunctions {
	internal sealed class SelectKeyword:KeywordBase,CallHandler {
		private FormatTemplate valueTemplate;
		private FormatTemplate attrTemplate;
		private DefaultBranch defaultBranch;
		private XmlElementNode element;
		/// <summary>
		/// Exactly one of value or attr is required; attribute names are compared
		/// case-insensitively.
		/// </summary>
		public SelectKeyword(XmlElementNode node) {
			element=node;
			ListEnumerator attrs=element.Attributes.CreateReader();
			while(attrs.HasMore()) {
				XmlAttributeNode obj=(XmlAttributeNode) attrs.NextItem();
				string name=obj.GetLocalName();
				string value=obj.GetValue();
				if(StringUtil.EqualsIgnoreCase(name,"value")) {
					valueTemplate=new FormatTemplate(value,element);
				} else if(StringUtil.EqualsIgnoreCase(name,"attr")) {
					attrTemplate=new FormatTemplate(value,element);
				} else {
					throw new LocatedMirorelException("mirorel:select",  "Unknown attribute " + name + ".", element);
				}
			}
			if(valueTemplate == null && attrTemplate == null) {
				throw new LocatedMirorelException("mirorel:select", 
						"The parameter value OR attr must be specified for mirorel:select.",element);
			}
			if(valueTemplate != null && attrTemplate != null) {
				throw new LocatedMirorelException("mirorel:select", 
						"Both value OR attr cannot be specified for mirorel:select.",element);
			}
		}
		public void Execute(RequestContext context) {
			bool matched=false;
			context.FlushSettings();
			context.SetStatusCode(element.Depth);
			// A null match value skips all cases and goes straight to the default branch.
			string matchValue=GetMatchValue(this,context);
			try {
				if(matchValue != null) {
					ObjectList children=element.GetChildren();
					ListEnumerator reader=children.CreateReader();
					while(reader.HasMore()) {
						XmlElementNode child=(XmlElementNode) reader.NextItem();
						if(child.UserData is CaseElement) {
							CaseElement caseElement=(CaseElement) child.UserData;
							if(caseElement.Matches(matchValue,context)) {
								try {
									caseElement.Render(context);
								}catch(BreakException) {
								}finally{
									matched=true;
								}
							} 
						} 
					}
				}
				if(!matched  && defaultBranch != null) {
					defaultBranch.Execute(context);
				}
			} catch(BreakOutsideLoopException){}

		}
		/// <summary>
		/// A dotted attr "a.b" reads attribute b of item a, created if absent. Without a dot the
		/// attribute is read from context.PeekOutput(); since index is -1 the substring starts at 0
		/// and the whole name is used.
		/// </summary>
		public static string GetMatchValue(SelectKeyword keyword,RequestContext context) {
			string result=null;
			if(keyword.valueTemplate != null) {
				result=keyword.valueTemplate.Evaluate(context);
			} else {
				string attr=keyword.attrTemplate.Evaluate(context);
				int index=attr.IndexOf('.');
				if(index != -1) {
					AttributeItem item=context.GetOrCreateItem(StringUtil.Substring(attr,0,index));
					result=item.GetAttrValue(StringUtil.Substring(attr,index+1));
				} else {
					AttributeItem output=context.PeekOutput();
					result=output.GetAttrValue(StringUtil.Substring(attr,index+1));
				}		
			}
			return result;
		}
		/// <summary>
		/// Only a DefaultBranch child is handled: it is removed from the element's children and
		/// kept aside, and any other node is ignored.
		/// </summary>
		public void AddElement(XmlElementNode node) {
		    if(node.UserData is DefaultBranch) {
			    element.RemoveChild(node);
			    defaultBranch=(DefaultBranch) node.UserData;
		    }
		}
		public void Generate(CodeBuilderBase builder) {
			if(builder is DefaultCodeBuilder) {
				GenerateCode((DefaultCodeBuilder) builder);
			} else {
				builder.ThrowNotSupported("mirorel:select");
			}
		}
		/// <summary>
		/// The foundMatch variable exists only when there is a default branch; otherwise null is
		/// passed to each case, and no default check is emitted.
		/// </summary>
		private void GenerateCode(DefaultCodeBuilder builder) {
			if(element != null) {
				builder.WriteDescription(element).NewLine();
			}
			string foundMatch=null;
			if(defaultBranch != null) {
				foundMatch=builder.CreateVariable("foundMatch");
				builder.WriteFormat("boolean {0} = false",new string[] { foundMatch }).EndStatement();
			}
			string matchStr=builder.CreateVariable("matchStr");
			builder.Write("String ").Write(matchStr).Write(" = MIRORELSelectKeyWord.Exec(");
			builder.WriteConstructorCall("MIRORELSelectKeyWord",new object[] { valueTemplate,attrTemplate }).Write(", ");
			builder.WriteContext().Write(")").EndStatement();
			builder.WriteFormat("if ({0} != null) ",new string[] { matchStr }).Write("{").NewLine().Indent();
			ObjectList children=element.GetChildren();
			ListEnumerator reader=children.CreateReader();
			while(reader.HasMore()) {
				XmlElementNode child=(XmlElementNode) reader.NextItem();
				if(child.UserData is CaseElement) {
					CaseElement caseElement=(CaseElement) child.UserData;
					caseElement.CompileWithTarget(builder,matchStr,foundMatch);
				}
			}
			builder.Outdent().Write("}").NewLine();
			if(defaultBranch != null) {
				builder.WriteFormat("if (!{0}) ",new string[] { foundMatch }).Write("{").NewLine().Indent();
				defaultBranch.Generate(builder);
				builder.Outdent().Write("}").NewLine();
			}
		}
		
	}
}
