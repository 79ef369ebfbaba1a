/*
 * Holds a DAV-style property made of a name, href, depth, language, owner and source text. The
 * name, href, depth and owner live in the inherited KeyBase fields M, H, o and r, and the source
 * text sits inside a FtpSession.ScratchHolder. The getters and setters read and write those fields
 * directly, with no checks. The shorter constructors fill in defaults, and they use "DAV:" as the
 * name when none is given.
 */
using System.Reflection;

namespace Asn1Codec
{
	internal sealed class DavProperty : KeyBase
	{
		private FtpSession.ScratchHolder sourceHolder = new FtpSession.ScratchHolder();

		private string language;

		private const string DavNamespace = "DAV:";

		/// <summary>
		/// The name defaults to "DAV:"; href, language, owner and source text default to empty
		/// strings, and depth defaults to 0.
		/// </summary>
		public DavProperty() : this("DAV:", "", 0, "", "", "")
		{
		}

		public DavProperty(string href) : this("DAV:", href, 0, "", "", "")
		{
		}

		public DavProperty(string name, string href) : this(name, href, 0, "", "", "")
		{
		}

		public DavProperty(string name, string href, int depth, string language, string owner, string sourceText)
		{
			base.M = name;
			base.H = href;
			base.o = depth;
			this.language = language;
			base.r = owner;
			this.sourceHolder.Payload = sourceText;
		}

		public string GetSourceText()
		{
			return this.sourceHolder.Payload;
		}

		public string GetHref()
		{
			return base.H;
		}

		public string GetName()
		{
			return base.M;
		}

		public int GetDepth()
		{
			return base.o;
		}

		public string GetLanguage()
		{
			return this.language;
		}

		public string GetOwner()
		{
			return base.r;
		}

		public void SetSourceText(string value)
		{
			this.sourceHolder.Payload = (string)((object)value);
		}

		public void SetHref(string value)
		{
			base.H = value;
		}

		public void SetNameValue(string value)
		{
			base.M = value;
		}

		public void SetDepth(int value)
		{
			base.o = value;
		}

		/// <summary>
		/// Writes language, which is the value GetLanguage returns; the name read by GetName is set
		/// through SetNameValue instead.
		/// </summary>
		public void SetName(string value)
		{
			this.language = value;
		}

		public void SetOwner(string value)
		{
			base.r = value;
		}

		/// <summary>
		/// The clone gets its own sourceHolder, so SetSourceText on one is not seen by the other.
		/// </summary>
		public override object Clone()
		{
			// This is a shallow copy, so the inherited fields and language come over as they are,
			// while the holder reference is replaced below.
			DavProperty copy = (DavProperty)base.MemberwiseClone();
			copy.sourceHolder = new FtpSession.ScratchHolder();
			copy.sourceHolder.Payload = this.sourceHolder.Payload;
			return copy;
		}

		internal static string[] GetResourceNames<T0>(T0 assembly, int firstKey, int secondKey) where T0 : Assembly
		{
			return assembly.GetManifestResourceNames();
		}

		internal sealed class IndexTable
		{
			internal int Position;

			internal int[] Offsets;

			internal int[] Sizes;

			internal int[] Indices;
		}
	}
}
