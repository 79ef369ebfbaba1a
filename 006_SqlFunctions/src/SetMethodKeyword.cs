/*
 * Implements "mirorel:setm", whose element text is a list of attr=value lines. Each line becomes a
 * ColumnNode2 bound to this keyword's item and ns, and the setters are applied in order at run
 * time or generated one after another. The text is parsed again on every Apply and Generate call,
 * so parse errors surface there and not at construction.
 */
using System;

namespace SqlFunctions {
	internal sealed class SetMethodKeyword:KeywordBase {

		private string itemName;
		private string ns;
		private string code;
		private XmlElementNode element;
		/// <summary>
		/// Only item and ns attributes are accepted; the element text is kept whole as the set
		/// code.
		/// </summary>
		public SetMethodKeyword(XmlElementNode node) {
			element=node;
			string item=null;
			string text=element.GetText();
			string nsValue=null;
			ListEnumerator attrs=element.Attributes.CreateReader();
			while(attrs.HasMore()) {
				XmlAttributeNode obj=(XmlAttributeNode) attrs.NextItem();
				string name=obj.GetLocalName();
				string value=obj.GetValue();
				if(name.Equals("item")) {
					item=value;
				} else if(name.Equals("ns")){
					nsValue=value;
				} else {
					throw new LocatedMirorelException("mirorel:setm","Unknown attribute \""+name+"\".",element);
				}
			}
			Initialize(item,text,nsValue);
		}
		private void Initialize(string item,string text,string nsValue) {
			itemName=item;
			code=text;
			ns=nsValue;

		}
		public void Execute(RequestContext context) {
			context.FlushSettings();
			context.SetStatusCode(element.Depth);
			Apply(this,context);
		}
		/// <summary>
		/// Setters run in order, so those before a failing one stay applied; a NamedException is
		/// rewrapped with the full set code.
		/// </summary>
		public static void Apply(SetMethodKeyword keyword,RequestContext context) {
		   ObjectList setters=ParseSetters(keyword);
		   try {
		    for(int i=0;i < setters.GetCount();i++) {
			ColumnNode2.Apply((ColumnNode2) setters.PeekAt(i),context);
		    }
		   }catch(NamedException ex) {
			throw new LocatedMirorelException("mirorel:setm", "Failed to execute set code: \"" +
						  keyword.code + "\". Error: " + Utilities.GetMessage(ex),keyword.element);
		   }
		}
		/// <summary>
		/// Lines are split on "\n", empty lines are skipped, and a line whose '=' is missing or
		/// first throws; key and value are trimmed. A value starting with ''' absorbs following
		/// lines until one ends with ''', e.g. "a='''x" then "y'''" gives "x\ny". Continuation
		/// lines are not trimmed, and an unclosed block takes all remaining lines. A leading double
		/// quote is stripped along with a trailing one.
		/// </summary>
		private static ObjectList ParseSetters(SetMethodKeyword keyword) {
			ObjectList result=new ObjectList();
			string delim="\n";
			string[] lines=Utilities.SplitString(keyword.code,delim);
			if(lines != null) {
				for(int i=0;i < lines.Length;i++) {
					string v=lines[i];
					if(Utilities.IsNullOrEmpty(v)) {
						continue;
					}
					int index=v.IndexOf('=');
					if(index <= 0) {
						throw new LocatedMirorelException("mirorel:setm", "Invalid set code: \"" + v + "\".",keyword.element);
					}
					string attr=StringUtil.Substring(v,0,index).Trim();
					string value=StringUtil.Substring(v,index+1).Trim();
					if(value.StartsWith("'''")) {
						value=StringUtil.Substring(value,3);
						while(!value.EndsWith("'''") && i < lines.Length-1) {
							value=value+delim+lines[++i];
						}
						if(value.EndsWith("'''")) {
							value=StringUtil.Substring(value,0,value.Length-3);
						}
					}else if(value.StartsWith("\"")) {
						value=StringUtil.Substring(value,1);
						if(value.EndsWith("\"")) {
							value=StringUtil.Substring(value,0,value.Length-1);
						}
					}
					// attr is never null here, so ColumnNode2's checks pass even without an item,
					// in which case PeekMeta supplies the target. The value is still evaluated as
					// a template when applied.
					result.Add(new ColumnNode2(keyword.itemName,attr,value,keyword.ns,null));
				}
			}
			return result;
		}
		/// <summary>
		/// No builder type check here; each setter's Generate rejects builders it does not support.
		/// </summary>
		public void Generate(CodeBuilderBase builder) {
			builder.WriteDescription(element).NewLine();
			ObjectList setters=ParseSetters(this);
			for(int i=0;i < setters.GetCount();i++) {
				((ColumnNode2) setters.PeekAt(i)).Generate(builder);
			}
		}

		
	}

}
