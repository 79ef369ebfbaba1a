/*
 * Adapts request and response headers to the attribute-source interface. Reads look up a header on
 * Source's request, and listing returns the request header names that match both the requested
 * pattern and this instance's NameFilter. Writes add a header to Source's response. Every
 * operation that needs Source does nothing, or returns null or an empty list, when Source is null.
 */
using MelmeTro;
using System.Collections;

namespace Ciphers
{
    internal sealed class HttpHeaderAttributes : ItemAttributeBase
    {
		public const string HeadersName = "_httpheaders";

		private FeedContext context = null;

		public string NameFilter = "*";

		public HttpHeaderAttributes(FeedContext e)
		{
			this.context = e;
			base.DynamicTempName = "_httpheaders";
			Source = ConfigurationStore.E();
		}

		public override AnnotationSource CloneWithValues(string e, bool k)
		{
			// The clone shares this context and sets only the filter. Source is set again by the
			// constructor, and the second argument is ignored.
			HttpHeaderAttributes filtered = new HttpHeaderAttributes(this.context);
			filtered.NameFilter = e;
			return filtered;
		}

		public override string ResolveValue(string e, bool k)
		{
			if (this.Source != null)
			{
				return this.Source.GetRequest().GetHeader(e) as string;
			}
			return null;
		}

		public override ObjectList FindMatching(string e, bool k)
		{
			if (e == null)
			{
				// A null pattern becomes "*", so only NameFilter decides which names are listed.
				e = "*";
			}
			ObjectList objectList = new ObjectList();
			if (this.Source != null)
			{
				string[] array = this.Source.GetRequest().GetAllHeaderNames() as string[];
				foreach (object obj in array)
				{
					if (WildcardMatcher.MatchPattern(obj as string, e) && WildcardMatcher.MatchPattern((string)obj, this.NameFilter))
					{
						FinallyElement.AppendItem<object, ArrayList>(objectList as ObjectList, (string)obj, 223, '\u009a');
					}
				}
			}
			return objectList as ObjectList;
		}

		public override void AppendValue(string e, string k)
		{
			// When the transformed name compares equal to "content-type", the value is also stored
			// in the context's OutputOptions.cnr. This happens before the header is added, and
			// even when Source is null.
			if (ObjectStack.AreStringsEqual<string, string>(CsvWriter.TransformValue<string>(e, 365, 375), "content-type", 340, 298))
			{
				this.context.OutputOptions.cnr = k;
			}
			if (this.Source != null)
			{
				this.Source.GetResponse().AddHeader(e, k);
			}
		}
	}
}
