namespace Asn1Codec
{
	using System;
	using System.Web;
	using System.Collections;
	using System.Web.Security;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;
	using MelmeTro;
	using System.Data.SqlTypes;

	public class SoapRequest : XmlItemBuilder
	{
		private ObjectStack2 bodyNames;
		private ObjectStack2 bodyValues;
		private ObjectHashtable namespaces;
		private SessionHost.HostState state;

		public SoapRequest(MIRORELContext context) :
				base(context)
		{
			this.state = new SessionHost.HostState();
			this.pendingValues = new ObjectStack2();
			this.state.Transport = new ObjectStack2();
			this.bodyNames = new ObjectStack2();
			this.bodyValues = new ObjectStack2();
			this.namespaces = new ObjectHashtable();
			this.state.Store = new XmlDocumentBuilder();
		}

		public void AddSoapNamespace()
		{
			this.namespaces.Put("xmlns:soap", "http://schemas.xmlsoap.org/soap/envelope/");
		}

		public string BuildEnvelope()
		{
			this.AddSoapNamespace();
			object keys = this.namespaces.GetKeyList();
			while ((keys as ArrayListEnumerator).HasNext())
			{
				string name = (string)((ArrayListEnumerator)keys).Next();
				this.state.Store.AddPathValue(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("soap:Envelope@", name, 261, 'ļ'), (string)this.namespaces.Get(name));
			}
			for (int i = 0; i < this.pendingValues.GetCount(); i++)
			{
				this.state.Store.AddPathValue(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("soap:Envelope/soap:Header/", (string)this.pendingValues.ReadAt(i), 892, 'ͅ'), (string)this.state.Transport.ReadAt(i));
			}
			for (int j = 0; j < this.bodyNames.GetCount(); j++)
			{
				this.state.Store.AddPathValue(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("soap:Envelope/soap:Body/", (string)this.bodyNames.ReadAt(j), 836, 'ͽ'), (string)this.bodyValues.ReadAt(j));
			}
			System.IEquatable<string> loc1;
			loc1 = this.state.Store.ToString();
			return (string)loc1;
		}

		public void ParseDocument(string name, string value)
		{
			this.namespaces.Put(name, value);
		}

		public void AddHeader(string name, string value)
		{
			EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(this.pendingValues, name, 353, 'ŷ');
			this.state.Transport.Add(value);
		}

		public void AddBody(string name, string value)
		{
			EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(this.bodyNames, name, 636, 'ɪ');
			this.bodyValues.Add(value);
		}

		public void WriteWithRoot(string text, ObjectHashtable values, string root, bool flag)
		{
			bool loc1;
			loc1 = StringUtil.aR(root);
			if (loc1)
			{
				root = "/Envelope";
			}
			this.ParseText(text, values, root, flag);
		}

		public void CheckSoapFault(string text)
		{
			if (this.parseError != null)
			{
				return;
			}
			try
			{
				if (DsaSubjectKey.ContainsText<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(ValueHelper2.ConvertToString<object>(this.xmlPathBuffer, 'Ώ', 940), 74, 125), "/soap:fault/", 231, 128))
				{
					this.parseError = new LocalizedException(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("SOAP Fault: ", text, 944, 'Ή'));
				}
			}
			catch (System.Exception ex)
			{
				this.parseError = ex;
			}
			this.WriteText(text);
		}
	}
}
