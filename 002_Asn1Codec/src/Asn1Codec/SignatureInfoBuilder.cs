/*
 * Holds the settings for one signed reference as ByteBuffer3 text: base path, reference id, digest
 * algorithm, header, comma-separated canonicalization methods and matching inclusive namespaces.
 * WriteReferences turns them into a DigestPipe configuration. AddReference feeds input into the
 * same pipe and may copy the pipe's result into the header. Both constructors create every buffer
 * and the pipe before calling ResetDefaults, because ResetDefaults writes into them. Clone builds
 * an independent copy with its own buffers and pipe.
 */
using System;
using System.Net;
namespace Asn1Codec
{
	internal sealed partial class SignatureInfoBuilder : ICloneable
	{
		private ByteBuffer3 basePath;
		private ByteBuffer3 referenceId;
		private ByteBuffer3 digestAlgorithm;
		private ByteBuffer3 canonicalizationMethod;
		private ByteBuffer3 inclusiveNamespaces;
		/// <summary>
		/// Groups the header text, the include-signature flag and the pipe; Header and Pipe must be
		/// assigned before ResetDefaults uses them.
		/// </summary>
		private Keccak224Hash.StateSnapshot state;
		public void WriteReferences(ITransformOptions d, bool f, bool j, bool l)
		{
			// Resets the pipe, gives it writer d, length 0 and the digest algorithm, then splits
			// the canonicalization and namespace settings on commas; the namespace entry at index
			// i goes with transform i.
			StringList transforms = new StringList();
			StringList namespaces = new StringList();
			this.state.Pipe.ResetDocument();
			this.state.Pipe.SetWriter(d);
			this.state.Pipe.SetLength(0L);
			this.state.Pipe.SetDigestMethod(this.GetDigestAlgorithm());
			this.state.Pipe.ReadNodesFromXml(this.GetCanonicalizationMethod(), ",", transforms);
			this.state.Pipe.ReadNodeValues(this.GetInclusiveNamespaces(), ",", namespaces);
			bool flag = false;
			// ENVELOPED entries never count as transforms and add a Signature processor only when
			// f is set; every other entry is added with the base path. For example
			// "ENVELOPED,EXC-C14N" with f true adds the Signature processor, one transform, then
			// the final C14N.
			for (int i = 0; i < transforms.Count(); i++)
			{
				bool flag2 = XmlAlgorithmMapper.StartsWithText("ENVELOPED", transforms.Get(i));
				if (flag2)
				{
					if (f)
					{
						this.state.Pipe.AddProcessor("Signature", 1);
					}
				}
				else
				{
					flag = true;
					this.state.Pipe.AddTransform(transforms.Get(i), this.GetBasePath(), j, l, namespaces.Get(i));
				}
			}
			// A C14N transform is always appended after the listed ones.
			this.state.Pipe.AddTransform("C14N", "", j, l, "");
			// Only when no listed transform was added, for instance when the list holds just
			// ENVELOPED, is the base path added as a processor, with 0 as the second argument.
			bool flag4 = !flag;
			if (flag4)
			{
				this.state.Pipe.AddProcessor(this.GetBasePath(), 0);
			}
		}
		public SignatureInfoBuilder(string d, string f, string j, string l, string n)
		{
			this.basePath = new ByteBuffer3();
			this.referenceId = new ByteBuffer3();
			this.digestAlgorithm = new ByteBuffer3();
			ByteBuffer3 header = new ByteBuffer3();
			this.state.Header = header;
			this.canonicalizationMethod = new ByteBuffer3();
			this.inclusiveNamespaces = new ByteBuffer3();
			DigestPipe pipe = new DigestPipe();
			this.state.Pipe = pipe;
			// Defaults are applied first, then the arguments overwrite base path, reference id,
			// digest algorithm, header and canonicalization; inclusive namespaces and the include
			// flag keep their defaults.
			this.ResetDefaults();
			this.basePath.SetText(d);
			this.referenceId.SetText(f);
			this.digestAlgorithm.SetText(j);
			this.state.Header.SetText(l);
			this.canonicalizationMethod.SetText(n);
		}
		public SignatureInfoBuilder()
		{
			this.basePath = new ByteBuffer3();
			this.referenceId = new ByteBuffer3();
			this.digestAlgorithm = new ByteBuffer3();
			ByteBuffer3 header = new ByteBuffer3();
			this.state.Header = header;
			this.canonicalizationMethod = new ByteBuffer3();
			this.inclusiveNamespaces = new ByteBuffer3();
			DigestPipe pipe = new DigestPipe();
			this.state.Pipe = pipe;
			this.ResetDefaults();
		}
		public void ResetDefaults()
		{
			this.basePath.SetText("/");
			this.referenceId.Clear();
			this.digestAlgorithm.SetText("SHA1");
			this.state.Header.Clear();
			this.canonicalizationMethod.SetText("C14N");
			this.inclusiveNamespaces.Clear();
			this.state.IncludeSignature = false;
		}
		public void AddReference(string d, bool f)
		{
			// With f set, a positive long from the pipe's IsWindowsPlatform makes the header take
			// the string returned by the TransformPipe view of the same call; with f false the
			// header is left unchanged.
			this.state.Pipe.SetInput(d, f);
			bool flag = f;
			if (flag)
			{
				flag = (this.state.Pipe.IsWindowsPlatform() > 0L);
				if (flag)
				{
					this.SetSignatureHeader(((TransformPipe)this.state.Pipe).IsWindowsPlatform());
				}
			}
		}
		public string GetBasePath()
		{
			return this.basePath.GetText();
		}
		public string GetReferenceId()
		{
			return this.referenceId.GetText();
		}
		public string GetDigestAlgorithm()
		{
			return this.digestAlgorithm.GetText();
		}
		public string GetSignatureHeader()
		{
			return this.state.Header.GetText();
		}
		public string GetCanonicalizationMethod()
		{
			return this.canonicalizationMethod.GetText();
		}
		public string GetInclusiveNamespaces()
		{
			return this.inclusiveNamespaces.GetText();
		}
		public bool IsSignatureIncluded()
		{
			return this.state.IncludeSignature;
		}
		public void SetBasePath(string d)
		{
			this.basePath.SetText(d);
		}
		public void SetReferenceId(string d)
		{
			this.referenceId.SetText(d);
		}
		public void SetDigestAlgorithm(string d)
		{
			this.digestAlgorithm.SetText(d);
		}
		public void SetSignatureHeader(string d)
		{
			this.state.Header.SetText(d);
		}
		public void SetCanonicalizationMethod(string d)
		{
			this.canonicalizationMethod.SetText(d);
		}
		public void SetInclusiveNamespaces(string d)
		{
			this.inclusiveNamespaces.SetText(d);
		}
		public void SetSignatureIncluded(bool d)
		{
			this.state.IncludeSignature = d;
		}
		public object Clone()
		{
			// The include-signature flag is not carried by the constructor, so it is copied
			// separately.
			SignatureInfoBuilder copy = new SignatureInfoBuilder(this.basePath.GetText(), this.referenceId.GetText(), this.digestAlgorithm.GetText(), this.state.Header.GetText(), this.canonicalizationMethod.GetText());
			// The constructor takes no namespace argument, so the namespaces are copied here as
			// well; the copy gets a new DigestPipe, so nothing configured on this pipe carries
			// over.
			copy.SetInclusiveNamespaces(this.GetInclusiveNamespaces());
			copy.SetSignatureIncluded(this.IsSignatureIncluded());
			return copy;
		}
		internal static string FormatValue<T0>(ref uint d, T0 f, short j, int l) where T0 : class
		{
			// Formats d using f, cast to string, as the .NET numeric format string.
			return d.ToString((string)(object)f);
		}
		internal static WebResponse GetWebResponse<T0>(T0 d, short f, int j) where T0 : WebRequest
		{
			return d.GetResponse();
		}
	}
}
