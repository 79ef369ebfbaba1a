/*
 * Holds an Atom feed or a single Atom entry as a parsed tree, plus a list of namespace
 * declarations, and turns it back into bytes on demand. Incoming bytes go through WriteBytes,
 * which resets all state, skips a leading byte order mark and hands the text to ParseFeed, which
 * wraps each entry element and clears the dirty flags. GetOutput rebuilds the XML through
 * BuildOutput only when the feed state or an entry reports a change; otherwise it returns the
 * bytes last stored. The request methods first apply headers and a content type, then pass the
 * body and URL to the base class and store or reparse the response. EntryCollection keeps its list
 * in step with the entry children of one tree node.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

namespace Asn1Codec
{
#pragma warning disable 1591

	internal sealed class AtomFeedWriter : ClientBase
	{// 501: Invalid property name
		/// <summary>
		/// Every OpmlException raised for a bad or unmatched property path uses this code;
		/// SetProperty passes the same value as the literal 501.
		/// </summary>
		public const int InvalidPropertyErrorCode=501;
		/// <summary>
		/// WriteBytes compares the start of incoming data against this array and, on a match,
		/// decodes only the bytes after it.
		/// </summary>
		private static byte[] Utf8Bom = new byte[]{239, 187, 191}; // Contains the UTF8 byte order mark.
		private const String EntryElementName="entry";
		private const String AtomNamespaceUri="http://www.w3.org/2005/Atom";
		/// <summary>
		/// BuildOutput leaves out the colon and prefix for a declaration whose prefix equals this
		/// value, and EnsureAtomNamespace treats such a declaration as already present.
		/// </summary>
		private static String XmlnsPrefix="xmlns";

		private AtomEntry currentEntry;
		private byte[] output;
		protected internal XmlParser PrimaryNavigator;
		protected internal XmlParser SecondaryNavigator;
		private String filePath;
		private String slug;
		private String title;
		private String contentType;

		/// <summary>
		/// primary holds the namespace declarations, secondary the entry collection bound to the
		/// current tree, and tertiary the optional metric sink taken from the owner.
		/// </summary>
		private CheckStatement.FieldBundle fields;
		private AtomFeed gnv;
		/// <summary>
		/// -1 means no limit; otherwise parsing stops wrapping entries once the collection reaches
		/// this count.
		/// </summary>
		private int maxEntries;

		public AtomFeedWriter(Object owner,Object context) : base(owner,context)
		{
			fields.primary=new EntryList();
			gnv=new AtomFeed();
			fields.secondary=null;
			currentEntry=new AtomEntry();
			output=SessionBase.EmptyBytes;
			PrimaryNavigator=null;
			SecondaryNavigator=null;
			filePath="";
			slug="";
			title="";
			contentType="";
			maxEntries=-1;
			fields.tertiary=null;
			// The event overrides below forward to this sink only when the owner implements
			// IMetricSink; otherwise they do nothing.
			if(owner is IMetricSink)
			{	fields.tertiary=(IMetricSink)owner;
			}

			iT(0);
			PrimaryNavigator=new XmlParser(this,context);
			SecondaryNavigator=new XmlParser(this,context);
			Settings.P("UTF-8");

			// ResetState needs both navigators, so it runs after they are created; an
			// OpmlException from it is swallowed so construction still completes.
			try
			{	ResetState();
			}catch(OpmlException)
			{
			}
		}

		public override void ReleaseResources(Boolean disposing)
		{
			if(PrimaryNavigator != null)
			{	PrimaryNavigator.Dispose();
			}
			if(PrimaryNavigator != null)
			{	SecondaryNavigator.Dispose();
			}
			base.ReleaseResources(disposing);
		}

		protected internal String GetKey()
		{	return QP();
		}

		/// <summary>
		/// The new feed must exist before the collection is built, because the collection binds to
		/// that feed's root; both parsers are then set to build a tree and capture content.
		/// </summary>
		public override void ResetState()
		{
			gnv=new AtomFeed();
			fields.secondary=new EntryCollection(gnv.GetRoot());
			currentEntry=new AtomEntry();
			output=SessionBase.EmptyBytes;
			fields.primary.Clear();

			PrimaryNavigator.ResetDocument();
			PrimaryNavigator.SetBuildDomFlag(true);
			PrimaryNavigator.SetContentCapture(true);
			SecondaryNavigator.ResetDocument();
			SecondaryNavigator.SetBuildDomFlag(true);
			SecondaryNavigator.SetContentCapture(true);
		}

		public void LoadFromBytes(byte[] data)
		{	WriteBytes(BufferHelper.e(data));
		}

		/// <summary>
		/// When BuildOutput fails, the error message's bytes become the output, so the caller gets
		/// that text instead of an exception.
		/// </summary>
		public byte[] GetOutput()
		{
			if(IsModified())
			{	try
				{	BuildOutput();
				}catch(OpmlException ex)
				{	output=Settings.h(ex.FormatMessage());
				}
			}
			return output;
		}

		/// <summary>
		/// Changed means the feed flag is set or at least one wrapped entry is dirty; with the flag
		/// clear and no entries the result is false.
		/// </summary>
		private Boolean IsModified()
		{
			int index;
			if(gnv.IsEnabled)
			{	return true;
			}
			for(index=0; index<fields.secondary.GetCount(); index++)
			{	if(((AtomEntry)fields.secondary.GetItem(index)).IsDirty)
				{	return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Sets the same flag on the feed and on every entry in the collection, so IsModified sees
		/// one consistent state afterwards.
		/// </summary>
		private void SetModified(Boolean modified)
		{
			int index;
			gnv.IsEnabled=modified;
			for(index=0; index<fields.secondary.GetCount(); index++)
			{	((AtomEntry)fields.secondary.GetItem(index)).IsDirty=modified;
			}
		}

		public EntryList GetEntries()
		{	return fields.primary;
		}

		public int GetEntryCount()
		{	return fields.primary.GetCount();
		}

		public AtomFeed GetState()
		{	return gnv;
		}

		/// <summary>
		/// Marking the supplied state as enabled forces the next GetOutput to rebuild from it.
		/// </summary>
		public void SetState(AtomFeed state)
		{	gnv=state;
			gnv.IsEnabled=true;
		}

		public void SetContentType(String value)
		{	contentType=value;
		}

		public String GetContentType()
		{	return contentType;
		}

		protected internal void SetRawContent(String value)
		{	hs(value);
		}

		protected internal String GetTextContent()
		{	return fD();
		}

		public EntryList GetEntryList()
		{	return (EntryList)fields.secondary;
		}

		public int GetEntryListCount()
		{	return fields.secondary.GetCount();
		}

		public void SetTitle(String value)
		{	title=BufferHelper.U(value);
		}

		public String GetTitle()
		{	return title;
		}

		protected internal void SetRawContentType(String value)
		{	iA(value);
		}

		public String GetSlug()
		{	return slug;
		}

		public void SetSlug(String value)
		{	slug=value;
		}

		public AtomEntry GetCurrentEntry()
		{	return currentEntry;
		}

		public void SetCurrentEntry(AtomEntry entry)
		{	currentEntry=entry;
		}

		public String GetFilePath()
		{	return filePath;
		}

		public void SetFilePath(String value)
		{	filePath=value;
		}

		/// <summary>
		/// For "MaxEntries", when config.i() is true the current limit is returned as text;
		/// otherwise config.c() becomes the new limit and an empty string is returned. Other names
		/// go to the base class.
		/// </summary>
		protected internal override String ApplyConfigProperty(IConfigReader config)
		{
			if(config.r("MaxEntries"))
			{
				if(config.i())
				{	return ""+maxEntries;
				}
				maxEntries=config.c();
			}else
			{	return base.ApplyConfigProperty(config);
			}
			return "";
		}

		/// <summary>
		/// Declarations are appended in call order with no duplicate check, so BuildOutput writes
		/// one attribute per call.
		/// </summary>
		public void AddNamespace(String prefix,String namespaceUri)
		{	fields.primary.Add(new NamespaceDeclaration(namespaceUri,prefix));
		}

		public void SaveAs(String url)
		{	ApplyHeaders();
			hs(contentType);
			hd(SessionBase.EmptyBytes);
			OH(url);
		}

		/// <summary>
		/// Header text starts from the title as given and gets a CRLF-terminated Slug line only
		/// when slug is non-empty; with an empty title and slug "a" the text is "Slug: a\r\n".
		/// </summary>
		private void ApplyHeaders()
		{
			Object headers=new StringBuilder(title);
			if(!String.IsNullOrEmpty(slug))
			{	((StringBuilder)headers).Append("Slug: "+slug+"\r\n");
			}
			iA(((StringBuilder)headers).ToString());
		}

		public String ResolvePropertyPath(String path)
		{
			String attributeName;
			int index;
			String value;
			NamedValue attribute;

			if(PrimaryNavigator.rootNode==null)
			{	PrimaryNavigator.ParseElement(Settings.x(GetOutput()),true);
			}

			if(path.StartsWith("/",StringComparison.Ordinal))
			{	if(!path.StartsWith("/feed/",StringComparison.Ordinal) && !path.StartsWith("/entry/",StringComparison.Ordinal))
				{	throw new OpmlException(InvalidPropertyErrorCode,"Invalid property name");
				}
			}

			attributeName="";
			// If the text just before the first '@' is "[", that '@' belongs to a predicate, and
			// only a later '@' splits off the attribute name; with no later '@' the path is kept
			// whole and element content is returned.
			if(path.IndexOf('@')>0)
			{
				index=path.IndexOf('@');
				if(String.Equals(BufferHelper.o(path,index-1,index),"["))
				{	if(path.IndexOf('@',index+1)>index)
					{	index=path.IndexOf('@',index+1);
						attributeName=BufferHelper.Substring2(path,index+1);
						path=BufferHelper.o(path,0,index);
					}
				}else
				{	attributeName=BufferHelper.Substring2(path,index+1);
					path=BufferHelper.o(path,0,index);
				}
			}

			// Any failure while moving the navigator to the path is reported as the
			// invalid-property error, not as the original exception.
			try
			{	PrimaryNavigator.CheckXPath(path);
			}catch(Exception)
			{	throw new OpmlException(InvalidPropertyErrorCode,"Invalid property name");
			}

			// An attribute name that matches none of the current node's attributes raises the
			// invalid-property error.
			if(!String.IsNullOrEmpty(attributeName))
			{	attribute=FindNamedValue(XPathNode.ToAttributes(PrimaryNavigator.GetCurrentNodes()),attributeName);
				if(attribute==null)
				{	throw new OpmlException(InvalidPropertyErrorCode,"Invalid property name");
				}

				value=attribute.GetValue();
			}else
			{	value=PrimaryNavigator.GetNodeContent();
			}

			// Moves the navigator back to the root so the next lookup starts at the top; an
			// exception thrown earlier skips this step.
			PrimaryNavigator.CheckXPath("/");
			return value;
		}

		/// <summary>
		/// Linear search by exact name: the first match wins, and null is returned when none
		/// matches or the list is empty.
		/// </summary>
		private NamedValue FindNamedValue(EntryList values,String name)
		{
			Int32 index;
			for(index=0; index<values.GetCount(); index++)
			{	if(String.Equals(((NamedValue)values.GetItem(index)).GetName(),name))
				{	return (NamedValue)values.GetItem(index);
				}
			}

			return null;
		}

		/// <summary>
		/// After the request, the response bytes become the output. For each content-type header
		/// whose value is exactly application/atom+xml, the body is parsed through WriteBytes,
		/// which replaces the whole state.
		/// </summary>
		public void AppendContent(String url)
		{
			ApplyHeaders();
			hs(contentType);
			Ok(url);
			output=Qo();

			Int32 index;
			TextAccumulator header;
			for(index=0; index<Qi().GetCount(); index++)
			{	header=(TextAccumulator)Qi().GetItem(index);
				if(header==null || !BufferHelper.EqualsOrdinal(header.GetName(),"content-type"))
				{	continue;
				}
				if(!BufferHelper.EqualsOrdinal(header.GetValue(),"application/atom+xml"))
				{	continue;
				}
				WriteBytes(Qo());
			}
		}

		/// <summary>
		/// An explicit content type always wins. The extension table is used only when the file
		/// exists, and an unlisted extension sets nothing. A path to a missing file passes on the
		/// empty content type, and no path at all gives application/atom+xml.
		/// </summary>
		private void ApplyContentTypeFromFile()
		{// Set the content type based on extension.
			String extension;

			if(!String.IsNullOrEmpty(contentType))
			{	hs(contentType);
				return;
			}
			if(!String.IsNullOrEmpty(filePath) && new FileNode(filePath).IsAccessible())
			{	extension=MelmeTro.includes.infoModal_rst.GetPathPart(BufferHelper.Substring2(filePath,filePath.LastIndexOf('.') + 1),658,677);
				if(String.Equals(extension,"htm"))
				{	hs("text/html");
				}else if(String.Equals(extension,"txt"))
				{	hs("text/plain");
				}else if(String.Equals(extension,"jpg"))
				{	hs("image/jpg");
				}else if(String.Equals(extension,"gif"))
				{	hs("image/gif");
				}else if(String.Equals(extension,"bmp"))
				{	hs("image/bmp");
				}else if(String.Equals(extension,"png"))
				{	hs("image/png");
				}else if(String.Equals(extension,"exe"))
				{	hs("application/stream");
				}
			}else if(filePath.Length>0)
			{	hs(contentType);
			}else
			{	hs("application/atom+xml");
			}
		}

		/// <summary>
		/// Missing files fail with code 303 before any request. With a file, its path is handed to
		/// the base call and reset afterwards. Without one, the current entry is serialized and
		/// sent, the response is parsed, and both the current entry and a one-item collection are
		/// rebuilt over the same returned node.
		/// </summary>
		public void AddFileEntry(String url)
		{
			Object builder;

			ApplyHeaders();
			ApplyContentTypeFromFile();
			if(!String.IsNullOrEmpty(filePath))
			{	if(new FileNode(filePath).IsAccessible()==false)
				{	throw new OpmlException(303,"Cannot find file \""+filePath+"\".");
				}

				base.SetTls12SignatureAlgorithms(filePath);
				hd(SessionBase.EmptyBytes);
				OE(url);
				base.SetTls12SignatureAlgorithms("");
			}else
			{	EnsureAtomNamespace();

				// The namespaces are attached before WriteEntry so that the serialized entry
				// carries them.
				currentEntry.SetNamespaces((EntryList)fields.primary.Clone());
				builder=new ByteBuilder();
				currentEntry.WriteEntry((ByteBuilder)builder);
				hd(((ByteBuilder)builder).ToArray());

				OE(url);

				SecondaryNavigator.ParseElement(Settings.x(Qo()),true);
				XPathNode entryRoot=XPathNode.FromParsed(SecondaryNavigator.rootNode,null);
				currentEntry=new AtomEntry(entryRoot,entryRoot.GetParent(),-1,SecondaryNavigator.GetNodeQName());
				// Clear also removes every entry child from the bound tree node, and Add then
				// appends the new entry's node to that tree.
				fields.secondary.Clear();
				fields.secondary.Add(new AtomEntry(entryRoot,entryRoot.GetParent(),-1,SecondaryNavigator.GetNodeQName()));
			}
			output=Qo();
		}

		/// <summary>
		/// Same flow and error handling as AddFileEntry; only the base request call differs (Ot
		/// instead of OE).
		/// </summary>
		public void AddPlainEntry(String url)
		{
			Object builder;

			ApplyHeaders();
			ApplyContentTypeFromFile();
			if(!String.IsNullOrEmpty(filePath))
			{	if(new FileNode(filePath).IsAccessible()==false)
				{	throw new OpmlException(303,"Cannot find file \""+filePath+"\".");
				}

				base.SetTls12SignatureAlgorithms(filePath);
				hd(SessionBase.EmptyBytes);
				Ot(url);
				base.SetTls12SignatureAlgorithms("");
			}else
			{	EnsureAtomNamespace();

				currentEntry.SetNamespaces((EntryList)fields.primary.Clone());
				builder=new ByteBuilder();
				currentEntry.WriteEntry((ByteBuilder)builder);
				hd(((ByteBuilder)builder).ToArray());

				Ot(url);

				SecondaryNavigator.ParseElement(Settings.x(Qo()),true);
				XPathNode entryRoot=XPathNode.FromParsed(SecondaryNavigator.rootNode,null);
				currentEntry=new AtomEntry(entryRoot,entryRoot.GetParent(),-1,SecondaryNavigator.GetNodeQName());

				fields.secondary.Clear();
				fields.secondary.Add(new AtomEntry(entryRoot,entryRoot.GetParent(),-1,SecondaryNavigator.GetNodeQName()));
			}
			output=Qo();
		}

		/// <summary>
		/// "/feed/title" is passed on as "title", and paths without a leading slash go through
		/// unchanged. Unlike ResolvePropertyPath, "/entry/" paths are rejected here.
		/// </summary>
		public void SetProperty(String path,String value)
		{
			if(path.StartsWith("/",StringComparison.Ordinal))
			{	if(!path.StartsWith("/feed/",StringComparison.Ordinal))
				{	throw new OpmlException(501,"Invalid property name");
				}
				path=BufferHelper.Substring2(path,"/feed/".Length);
			}

			gnv.SetValue(path,value);
		}

		/// <summary>
		/// BuildOutput runs unconditionally and clears the dirty flags, so GetOutput then returns
		/// the fresh bytes without building them again. Only an IOException is mapped to the write
		/// error code.
		/// </summary>
		public void SaveToFile(String path)
		{	BuildOutput();

			try
			{	StreamAdapter stream=(StreamAdapter)(Stream)new ByteTable(new FileOutputStream(path));
				stream.WriteBytes(GetOutput());
				stream.Close();
			}catch(IOException)
			{	throw new OpmlException(SessionBase.RecordWriteErrorCode,"Can't write to file \""+path+"\".");
			}
		}

		/// <summary>
		/// Follows the feed branch of ParseFeed, but reads input through ParseNumber, has no
		/// single-entry case and does not wrap a missing feed element in a custom message.
		/// </summary>
		public void LoadFromString(String fileName)
		{
			ResetState();
			SetModified(false);
			PrimaryNavigator.ParseNumber(fileName);
			PrimaryNavigator.CheckXPath("/");
			fields.primary=XPathNode.ToNamespaces(PrimaryNavigator.GetNamespaceList());
			XPathNode feedRoot=XPathNode.FromParsed(PrimaryNavigator.rootNode,null);
			PrimaryNavigator.CheckXPath("/feed");
			gnv.SetRoot(feedRoot);
			fields.secondary=new EntryCollection(feedRoot);

			XPathNode node;
			node=feedRoot.GetFirstChild();

			// The index counts every child, not only entries, so each wrapper gets its position in
			// the feed; with children title, id, entry, the entry gets index 2.
			for(Int32 index=0; node!=null; index++)
			{	if(BufferHelper.EqualsOrdinal(EntryElementName,node.GetFullName()))
				{	if(maxEntries==-1 || fields.secondary.GetCount()<maxEntries)
					{	fields.secondary.AddRaw(new AtomEntry(node,feedRoot,index,""));
					}
				}
				node=node.GetNextSibling();
			}
			SetModified(false);
		}

		/// <summary>
		/// Unlike AppendContent, any non-empty response is parsed regardless of its content type; a
		/// null or empty response leaves the state untouched.
		/// </summary>
		public void AppendFeedText(String url)
		{
			ApplyHeaders();
			hs(contentType);
			Ok(url);
			output=Qo();
			if(output!=null && output.Length>0)
			{	WriteBytes(output);
			}
		}

		/// <summary>
		/// The raw bytes, byte order mark included, stay as the output after parsing, so GetOutput
		/// returns them unchanged until something is modified.
		/// </summary>
		protected internal void WriteBytes(byte[] data)
		{
			ResetState();
			output=data;
			if(ByteBuilder.StartsWith(data,Utf8Bom))
			{	ParseFeed(Settings.DecodeBytes(data,Utf8Bom.Length,data.Length-Utf8Bom.Length));
			}else
			{	ParseFeed(Settings.x(data));
			}
		}

		/// <summary>
		/// A document whose root is an entry becomes a one-item collection at index 0, and the feed
		/// state is left fresh. Any other document must have a feed element, and each entry child
		/// is wrapped up to maxEntries.
		/// </summary>
		private void ParseFeed(String text)
		{
			SetModified(false);
			PrimaryNavigator.ParseElement(text,true);
			PrimaryNavigator.CheckXPath("/");
			fields.primary=XPathNode.ToNamespaces(PrimaryNavigator.GetNamespaceList());
			XPathNode feedRoot=XPathNode.FromParsed(PrimaryNavigator.rootNode,null);

			if(String.Equals(PrimaryNavigator.GetNodeValueText(),EntryElementName))
			{	PrimaryNavigator.CheckXPath("/entry");
				fields.secondary=new EntryCollection(feedRoot);
				fields.secondary.AddRaw(new AtomEntry(feedRoot,feedRoot,0,""));
			}else
			{	try
				{	PrimaryNavigator.CheckXPath("/feed");
				}catch(Exception)
				{	throw new OpmlException("Invalid feed: feed element not found.");
				}
				gnv.SetRoot(feedRoot);
				fields.secondary=new EntryCollection(feedRoot);

				XPathNode node;
				node=feedRoot.GetFirstChild();

				for(Int32 index=0; node!=null; index++)
				{	if(BufferHelper.EqualsOrdinal(EntryElementName,node.GetFullName()))
					{	if(maxEntries==-1 || fields.secondary.GetCount()<maxEntries)
						{	fields.secondary.AddRaw(new AtomEntry(node,feedRoot,index,""));
						}
					}
					node=node.GetNextSibling();
				}
			}
			// Cleared again so that the wrappers just created do not count as changes.
			SetModified(false);
		}

		/// <summary>
		/// Appends the Atom default declaration unless some declaration already has the Atom URI or
		/// the xmlns prefix; a list holding only a prefixed declaration for another URI gets it
		/// appended.
		/// </summary>
		private void EnsureAtomNamespace()
		{
			int index;
			NamespaceDeclaration declaration;
			for(index=0; index<fields.primary.GetCount(); index++)
			{	declaration=(NamespaceDeclaration)fields.primary.PeekItem(index);
				if(String.Equals(AtomNamespaceUri,declaration.GetNamespaceUri()) || String.Equals(XmlnsPrefix,declaration.GetPrefixName()))
				{	return;
				}
			}

			fields.primary.Add(new NamespaceDeclaration(AtomNamespaceUri,XmlnsPrefix));
		}

		/// <summary>
		/// Writes the XML declaration, the feed start tag with one attribute per namespace
		/// declaration, the feed state's own XML and the end tag. It then clears every dirty flag.
		/// </summary>
		private void BuildOutput()
		{
			Object builder=new ByteBuilder();
			((ByteBuilder)builder).AssignText("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<feed");

			EnsureAtomNamespace();

			Int32 index;
			Object declaration;
			for(index=0; index<fields.primary.GetCount(); index++)
			{	declaration=fields.primary.PeekItem(index);
				((ByteBuilder)builder).AppendText("");
				if(!String.Equals(((NamespaceDeclaration)declaration).GetPrefixName(),XmlnsPrefix))
				{	((ByteBuilder)builder).AppendText(":");
					((ByteBuilder)builder).AppendText(((NamespaceDeclaration)declaration).GetPrefixName());
				}
				((ByteBuilder)builder).AppendText("=\"");
				((ByteBuilder)builder).AppendText(((NamespaceDeclaration)declaration).GetNamespaceUri());
				((ByteBuilder)builder).AppendText("\"");
			}
			((ByteBuilder)builder).AppendText(">");
			gnv.WriteXml((ByteBuilder)builder);
			((ByteBuilder)builder).AppendText("\r\n</feed>");

			output=((ByteBuilder)builder).ToArray();
			SetModified(false);
		}

		/// <summary>
		/// This and the following overrides forward event data to the metric sink and do nothing
		/// when there is no sink.
		/// </summary>
		public override void RaiseConnectionError(Int32 code,String message)
		{
			if(fields.tertiary!=null)
			{	fields.tertiary.WriteMetricTag(code,message);
			}
		}

		/// <summary>
		/// Only the name, code and text reach the sink; detail is not passed on.
		/// </summary>
		public override void RaiseStatus(string name,Int32 code,string text,string detail)
		{
			if(fields.tertiary!=null)
			{	fields.tertiary.WriteMetricNamed(name,code,text);
			}
		}

		public override void RaiseClosed(Int32 code,String message)
		{
			// The base handling runs before the sink is told.
			base.RaiseClosed(code,message);
			if(fields.tertiary!=null)
			{	fields.tertiary.WriteMetricKey(code,message);
			}
		}

		public override void OnProgress(Int32 percent)
		{
			if(fields.tertiary!=null)
			{	fields.tertiary.WriteMetricSize(percent);
			}
		}

		public override void OnDataWritten(Int32 index,long position,byte[] data)
		{
			// The sink also gets the value of Segments[index].S(position), so index must be a
			// valid index into Segments.
			if(fields.tertiary!=null)
			{	fields.tertiary.WriteMetricBlock(index,position,Segments[index].S(position),data);
			}
		}

		public override void OnFinished(int code)
		{
			if(fields.tertiary!=null)
			{	fields.tertiary.WriteMetricCount(code);
			}
		}
		public override void OnErrorReported(int code,String message)
		{
			if(fields.tertiary!=null)
			{	fields.tertiary.WriteMetricValue(code,message);
			}
		}

		public override void ReportPair(string name,string value)
		{
			if(fields.tertiary!=null)
			{	fields.tertiary.WriteMetricPair(name,value);
			}
		}

		public override void ReportFlags(string name,Boolean[] flags)
		{
			if(fields.tertiary!=null)
			{	fields.tertiary.WriteMetricFlags(name,flags);
			}
		}

		public override void ReportRecord(string first,string second,string third,string fourth,string fifth,Boolean flag)
		{
			if(fields.tertiary!=null)
			{	fields.tertiary.WriteMetricRecord(first,second,third,fourth,fifth,flag);
			}
		}

		public override void ReportStatus(string name,Int32 code,string text)
		{
			if(fields.tertiary!=null)
			{	fields.tertiary.WriteMetricEntry(name,code,text);
			}
		}
		public override void ReportTriple(int index,String name,string value)
		{
			if(fields.tertiary!=null)
			{	fields.tertiary.WriteMetricRange(index,name,value);
			}
		}
	}


	/// <summary>
	/// Mirrors each list change onto the entry children of node, offsetting list positions by the
	/// position of the first entry child.
	/// </summary>
	internal sealed class EntryCollection : EntryList, ICloneable
	{
		internal XPathNode node;

		internal EntryCollection(XPathNode root)
		{	node = root;
		}

		/// <summary>
		/// Returns the child position of the first element named entry, or 0 when there is none.
		/// With children title, id, entry, entry the result is 2.
		/// </summary>
		private int GetFirstEntryIndex()
		{	Int32 index=0;
			for(int count=node.ChildCount();index<count;index++)
			{	if(String.Equals(node.GetChildAt(index).GetFullName(),"entry"))
				{	break;
				}
			}
			return index==node.ChildCount() ? 0 : index;
		}

		public void SetNode(XPathNode root)
		{	node = root;
		}

		/// <summary>
		/// Tree position is the start offset plus the list index; with the first entry at 2,
		/// inserting at 1 places the node at child 3. This mapping assumes the entry children sit
		/// together.
		/// </summary>
		internal override void InsertEntry(int index,Object item)
		{	Int32 start=GetFirstEntryIndex();
			node.InsertChildAt(((AtomEntry)item).GetNode(),start+index);
			base.InsertEntry(index,item);
		}

		public override int Add(Object item)
		{	node.AppendChild(((AtomEntry)item).GetNode());
			return base.Add(item);
		}

		/// <summary>
		/// Adds to the list only, for entries whose nodes are already in the tree.
		/// </summary>
		public void AddRaw(Object item)
		{	base.Add(item);
		}

		/// <summary>
		/// Removes entry children one at a time until none is found; other children of the node
		/// stay.
		/// </summary>
		public override void Clear()
		{	while(node.FindChild("entry")!=null)
			{	node.RemoveChild("entry");
			}
			base.Clear();
		}

		internal override Boolean RemoveItemIfPresent(Object item)
		{	node.RemoveNode(((AtomEntry)item).GetNode());
			return base.RemoveItemIfPresent(item);
		}

		/// <summary>
		/// Uses the same offset as insertion, so list index 0 removes the tree child at the first
		/// entry position.
		/// </summary>
		internal override void RemoveAtIndex(int index)
		{	node.RemoveAt(GetFirstEntryIndex()+index);
			base.RemoveAtIndex(index);
		}

		internal override void InsertItemAt(Object item,int index)
		{	Int32 start=GetFirstEntryIndex();
			node.InsertChildAt(((AtomEntry)item).GetNode(),start+index);
			base.InsertItemAt(item,index);
		}
	}

#pragma warning restore
}
