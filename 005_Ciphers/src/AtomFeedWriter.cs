/*
 * Streams an Atom XML feed to the response in pieces. Whichever of WriteEntry, EndFeed or
 * WriteError runs first also writes the XML declaration, the opening feed tag with its namespace
 * declarations, any operation info and the feed-level item; m_response_init guards this. Every
 * call appends text to m_buff, and FinishWrite then sends that text to ResponseStream, or to the
 * context's Content stream, and starts an empty buffer. m_current_namespaces records the declared
 * prefixes, and entry builders receive it. ResolveOperation, reached through SetResponseHeaders,
 * must run before the first write for the operation info to appear; CompleteWriting closes the
 * feed.
 */
using System;
using MelmeTro;

namespace Ciphers
{
	internal sealed class AtomFeedWriter : IFeedHandler, IMetadataHandler
	{
		public const string ContentType = "application/atom+xml";
		public const int NotImplementedStatus = 501;

		/// <summary>
		/// Stored escaped as the feed item's rss:generator value, or written in a generator element
		/// when there is no feed item.
		/// </summary>
		public const string Generator = "MelmeTro - http://www.syndication.example";
		
		/// <summary>
		/// Holds only the text not yet flushed; FinishWrite replaces it after each successful
		/// write, so each flush sends just what the last call appended.
		/// </summary>
		private TextBuilder m_buff;

		/// <summary>
		/// Set once the header is written; WriteResponse sets it itself, so the assignments after
		/// its calls are repeats.
		/// </summary>
		private bool m_response_init;

		/// <summary>
		/// When null, FinishWrite uses the context's Content stream instead; when both are null the
		/// buffered text is dropped on reset.
		/// </summary>
		public StreamWrapper ResponseStream;
		public bool IsOpen;
		// for the current response, the namespaces that are declared
		private ArgumentTable m_current_namespaces;
		/// <summary>
		/// Shared by ResolveOperation, WriteResponse and WriteError: the feed-level item, the
		/// builder for namespace declarations, and the operation whose info follows the opening
		/// tag.
		/// </summary>
		private BreakException2.WriterState m_state;

		public AtomFeedWriter()
		{
			m_state = new BreakException2.WriterState();
			m_buff = new TextBuilder();
			m_response_init = false;
			m_state.Feed = null;
			ResponseStream = null;
			IsOpen = true;
			m_state.Values = new XmlNamespaceDeclaration();
			m_current_namespaces = new ArgumentTable();
			m_state.Operation = null;
		}

		#region IFeedHandler Members
		// <summary>
		// Writes a single entry of the feed.
		// </summary>
		public void WriteEntry(FeedContext r, AnnotationSource call)
		{
			// The first entry triggers the header, which also receives this entry's item so its
			// namespaces can be declared on the open feed tag.
			if(!m_response_init)
			{
				WriteResponse(r, call);
				m_response_init =true;
			}

			// The entry builder receives the namespace table filled by WriteResponse.
			AtomFeedWriter2 item = new AtomFeedWriter2(m_current_namespaces, false, call);
			item.useRssFormat = true;

			m_buff.AppendString(item.BuildEntry());

			// Each entry is flushed at once instead of being held until the end of the feed.
			FinishWrite(r);
		}

		// <summary>
		// This is the call that is executed at the end of the feed.
		// It writes the closing tag of the feed.
		// </summary>
		public void EndFeed(FeedContext r)
		{
			// With no entries written, the header is written here, so an empty feed still has both
			// its opening and closing tags.
			if(!m_response_init)
			{
				WriteResponse(r, null);
				m_response_init =true;
			}
			
			m_buff.AppendString("</feed>\n");

			FinishWrite(r);
		}

		// <summary>
		// This is the call that is executed whenever there is
		// a problem producing the feed. The error code and
		// message are written into the feed.
		// </summary>
		public void WriteError(FeedContext r, MIRORELException e)
		{
			string msg = "";
			msg += UshortKeyEncryptor.ReadErrorMessage(e, 673, 688);

			if(!m_response_init)
			{
				// Before the header exists, the error text also goes into the feed item's title
				// and description; after that point only the ecode and emessage elements carry it.
				if(r != null && m_state.Feed == null)
				{
					m_state.Feed = (AnnotationSource)r.PeekItem();
				}

				if(m_state.Feed != null)
				{
					m_state.Feed.SetValue("rss:title", "Error code: " + UshortKeyEncryptor.ReadErrorMessage(e, 158, 143));
					m_state.Feed.SetValue("rss:description", "Error : " + UshortKeyEncryptor.ReadErrorMessage(e, 729, 712));
				}

				WriteResponse(r, null);
				m_response_init =true;
			}

			// These elements follow the header and any entries already sent; no closing feed tag
			// is written here.
			m_buff.AppendString(string.Concat("<mirorel:ecode>", StringUtil.EscapeXml(LibraryResolver.ImportEntry.GetErrorText(e, '§', 212)), "</mirorel:ecode>"));
			m_buff.AppendString(string.Concat("<mirorel:emessage>", StringUtil.EscapeXml(msg), "</mirorel:emessage>"));

			FinishWrite(r);
		}
		#endregion

		// <summary>
		// Looks up the operation whose info is written with the response.
		// </summary>
		public void ResolveOperation(FeedContext r)
		{
			// The feed item comes from the context only when none has been stored yet.
			if(m_state.Feed == null)
			{
				m_state.Feed = (AnnotationSource)r.PeekItem();
			}

			// With a non-empty node stack the operation comes from the session on top; a null
			// session leaves the stored operation unchanged. Otherwise it is looked up by the feed
			// item's _opname value.
			if(r.OutputOptions.NodeStack.Size() > 0)
			{
				ODataSessionInfo session = (ODataSessionInfo)r.OutputOptions.NodeStack.Peek();
				if(session != null)
				{
					m_state.Operation = (OperationInfo)session.GetOperation();
				}
			}
			else
			{
				string opname = m_state.Feed.GetValue("_opname", false);
				if(opname != null)
				{
					m_state.Operation = (OperationInfo)r.OutputOptions.Parameters.Get(opname);
				}
			}
		}

		private void FinishWrite(FeedContext r)
		{
			try
			{
				StreamWrapper cache_comm = ResponseStream;
				// The text is encoded before a stream is chosen.
				byte[] buff = Asn1Codec.PemEncodingHelper.EncodeWithSpecialCharset(m_buff.ToString());
				if(cache_comm == null && r.Content != null)
				{
					cache_comm = r.Content;
				}

				if(cache_comm != null)
				{
					cache_comm.Write(buff);
					cache_comm.Finish();
				}

				// Reached only after a successful write; if the write throws, the buffer keeps its
				// text and the failure is rethrown with the cause's message.
				m_buff = new TextBuilder();
			}
			catch(Exception e)
			{
				throw new MIRORELException("mirorel:atom_repsonse", "Unable to write an ATOM feed to the response stream." +
					"The write failed because of the following error." + CodecException.GetMessage(e));
			}
		}

		// <summary>
		// Writes the response - i.e. start tag and feed metadata.
		// </summary>
		private void WriteResponse(FeedContext r, AnnotationSource call)
		{
			m_response_init =true;

			m_buff.AppendString("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
			m_buff.AppendString("<feed xmlns=\"http://www.w3.org/2005/Atom\" ");
			m_buff.AppendString("");
			m_buff.AppendString("xmlns:dc=\"http://purl.org/dc/elements/1.1/\" ");
			// Prefixes entered here are skipped by the checks below, so feed namespaces or keys
			// using them add no second declaration.
			m_current_namespaces.Add("mirorel", "xmlns:mirorel=\"http://www.syndication.example/ns?BeldeVio/v2/\"");
			m_buff.AppendString("xmlns:x=\"http://www.syndication.example/ns?BeldeVio/v2/anonymous/\" ");
			m_current_namespaces.Add("x", "xmlns:x=\"http://www.syndication.example/ns?BeldeVio/v2/anonymous/\"");
			m_current_namespaces.Add("dc", "xmlns:dc=\"http://purl.org/dc/elements/1.1/\"");

			if(r != null && m_state.Feed == null)
			{
				m_state.Feed = r.PeekItem() as AnnotationSource;
			}
			
			// Namespaces declared on the feed item are added first, then WriteMetadata adds
			// prefixes found in the item's keys.
			if(m_state.Feed != null)
			{
				// write metadata
				m_state.Feed.Put("rss:generator", StringUtil.EscapeXml(Generator));

				// include namespaces
				ArgumentTable hash = (ArgumentTable)m_state.Feed.GetNamespaces();
				ListEnumerator denum = (ListEnumerator)StringUtil.GetContextItem(hash);
				while(denum.HasNext())
				{
					string prefix = (string)denum.Next();
					string uri = (string)hash.Get(prefix);
					
					m_state.Values.BuildDeclaration(prefix, uri);

					if(m_current_namespaces.Get(prefix) == null)
					{
						m_current_namespaces.Add(prefix, m_state.Values.Declaration);
						m_buff.AppendString(" " + m_state.Values.Declaration);
					}
				}
				
				WriteMetadata(m_state.Feed);
			}

			// include the custom namespace declarations
			if(call != null)
			{
				// WriteMetadata only adds attributes to the still-open feed tag, so it must run
				// before the closing bracket below.
				WriteMetadata(call);
			}

			m_buff.AppendString(">");

			// Operation info comes right after the opening tag, before the feed-level item.
			if(m_state.Operation != null)
			{
				m_buff.AppendString(m_state.Operation.BuildInfoXml());
			}

			if(m_state.Feed != null)
			{
				AtomFeedWriter2 item = new AtomFeedWriter2(m_current_namespaces, true, m_state.Feed);
				item.useRssFormat = true;
				// The feed-level item is written without generated ids.
				item.idGenerationEnabled = false;
				m_buff.AppendString(item.BuildEntry());
			}
			else
			{
				// generator metadata
				m_buff.AppendString("<generator uri=\"http://www.syndication.example\" version=\"v2\">" + StringUtil.EscapeXml(Generator) + "</generator>");
			}
		}

		/// <summary>
		/// For each key such as "media:thumb" whose prefix is not rss and not yet declared,
		/// declares the prefix with the item's namespace URI, or with the anonymous URI used for x
		/// when the item has none. A key without a colon makes sure x is declared.
		/// </summary>
		private void WriteMetadata(AnnotationSource definition)
		{
			ObjectList keys = (ObjectList)definition.GetKeys(null, false);
			for(int i = 0; i < keys.GetCount(); i++)
			{
				string key = (string)keys.ItemAt(i);
				int index = key.IndexOf(':');

				if(index != -1)
				{
					string prefix = key.Substring(0, index);

					if(!ObjectStack.AreStringsEqual(prefix, "rss", 184, 198) && m_current_namespaces.Get(prefix) == null)
					{
						string ns_uri = definition.GetNamespace(prefix);
						if(ns_uri != null)
						{
							m_state.Values.BuildDeclaration(prefix, ns_uri);
							m_current_namespaces.Add(prefix, m_state.Values.Declaration);
							m_buff.AppendString(" " + m_state.Values.Declaration);
						}
						else
						{
							m_current_namespaces.Add(prefix, "xmlns:" + prefix + "=\"http://www.syndication.example/ns?BeldeVio/v2/anonymous/\"");
							m_buff.AppendString(" xmlns:" + prefix + "=\"http://www.syndication.example/ns?BeldeVio/v2/anonymous/\"");
						}
					}
				}
				else
				{
					// OK - we are here because the metadata must be written without a namespace
					// alias. This is assigns the x: prefix to the
					// general namespace since in the atom feed, we need
					// to have at least one.
					if(null == m_current_namespaces.Get("x"))
					{
						m_current_namespaces.Add("x", "xmlns:x=\"http://www.syndication.example/ns?BeldeVio/v2/anonymous/\"");
						m_buff.AppendString(" xmlns:x=\"http://www.syndication.example/ns?BeldeVio/v2/anonymous/\"");
					}

				}
			}
		}
		/// <summary>
		/// Resolving the operation here lets the header include its info.
		/// </summary>
		void IFeedHandler.SetResponseHeaders(FeedContext context)
		{
			ResolveOperation(context);
		}

		void IFeedHandler.CompleteWriting(FeedContext context)
		{
			EndFeed(context);
		}
	}
}
