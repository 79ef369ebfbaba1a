/*
 * Set keyword variant ("mirorel:setc") whose value is used literally, either the element's own
 * text or the Value string, without template evaluation or running child keywords.
 */
namespace SqlFunctions {
	internal sealed class SetConstKeyword:ColumnNode2 {
		public SetConstKeyword(XmlElementNode node):base(node){}
		protected internal override string GetKeywordName() {return "mirorel:setc";}
		protected internal override string ResolveValue(RequestContext context) {
		 string result="";
		 if(Value == null && Element != null) {
			 result=Element.GetText();
		 }else  {
			 if(Value != null) {
				 result=Value	;
			 }
		 }
		 return result;
		}

	}
}
