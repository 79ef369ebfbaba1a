using System;
using System.Collections;
using System.IO;
using System.Web;
using MelmeTro;
using MelmeTro.Formatters;
using nsoftware.Sys.Internal.Public;

namespace Asn1Codec
{
	internal class SourceSyntaxException : MIRORELException {
		internal PathNode2 node;
		private static string BuildLocation(PathNode2 c){
			string location = "";
			if(c != null && c.owner != null && c.owner.xmlDeclaration != null){
				location = location + 
					"\n File: " + Utilities2.GetFileNameOnly(c.owner.xmlDeclaration) + 
					"\n Line: " + (c.flags - c.owner.uX);
			}
			return location;
		}
		internal string fileName="";
		internal int lineNumber=0;
		internal SourceSyntaxException(string c, string d, PathNode2 e) : base(c, d, SourceSyntaxException.BuildLocation(e)){
			if(e != null && e.owner != null){
				fileName = Utilities2.GetFileNameOnly(e.owner.xmlDeclaration);
				lineNumber = e.flags - e.owner.uX;
			}
			node = e;
		}
		private string FormatHtml(string c, string d, PathNode2 e){
			string text = "";
			text = text + "\n<br><b>Code:</b>" + c + "<br>";
			text = text + "\n<br><b>File: </b>" + fileName + "<br>";
			text = text + "\n<br><b>Line: </b>" + lineNumber + "<br>";
			text = text + "\n<br><b>Message: </b>" + d + "<br>";
			return text;
		}
	}
}
