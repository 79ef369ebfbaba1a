using System;
using System.Text;
using System.Web;
using System.Net.Cache;
using System.Threading;
using System.Collections;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Net.Sockets;
using System.IO;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using SgmlParser = Asn1Codec.XmlParser;

namespace Ciphers {
internal sealed class XmlInputHandler : ConnectionHandler {
	internal static char[] CharTable;

	private HtmlResponseWriter.TagContext state;

	public XmlInputHandler() {
		state = new HtmlResponseWriter.TagContext();
		state.Text = "";
	}

	public string ParseXmlInput(string b) {
		state.Text = "";
		try {
			ComponentBase parser = new SgmlParser(this, this);
			((SgmlParser)parser).WriteTextString("<xmlInput>" + b + "</xmlInput>");
		} catch (Exception) {
			state.Text = b;
		}
		return state.Text;
	}

	public void FireCharacters(string b) {
		state.Text = state.Text + b;
	}
	public void FireComment(string b) {}
	public void FireEndElement(string b, string e, string g, bool i) {}
	public void FireEndPrefixMapping(string b) {}
	public void FireError(int b, string e) {}
	public void FireEvalEntity(string b, string[] e) {}
	public void FireIgnorableWhitespace(string b) {}
	public void FireMeta(string b) {}
	public void FirePI(string b) {}
	public void FireSpecialSection(string b, string e) {}
	public void FireStartElement(string b, string e, string g, bool i) {}
	public void FireStartPrefixMapping(string b, string e) {}
}
}
