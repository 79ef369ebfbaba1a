/*
 * Builds an RSS 2.0 feed piece by piece in a text buffer and sends each piece to an output stream.
 * The header is written lazily by the first call to ApplySchema, End or WriteError, and the
 * headerWritten flag keeps it from being written twice. The header holds the XML declaration, the
 * root tag with its namespace declarations, the opened channel, list info, operation info and the
 * channel fields. ApplySchema then renders one item through FeedWriter and flushes, and End closes
 * the channel. Begin picks the channel item and the operation before the header is written, and
 * the namespaces map is shared by header and item rendering.
 */
using System;

namespace SqlFunctions {
	 internal sealed class CacheWriter:FeedWriterBase,ISchemaApplier {
			/// <summary>
			/// Becomes true once the header has been appended, so only the first of ApplySchema,
			/// End or WriteError writes it.
			/// </summary>
			private bool headerWritten=false;
			 /// <summary>
			 /// Holds the channel-level attributes; when still null it is filled from
			 /// context.GetInputAt() by Begin, WriteHeader or WriteError.
			 /// </summary>
			 public AttributeItem ChannelItem=null;
			 /// <summary>
			 /// Preferred destination; when null, FlushBuffer falls back to the context's
			 /// outputStream.
			 /// </summary>
			 public StreamWrapper OutputStream=null;
			
			/// <summary>
			/// Holds text not yet written out; FlushBuffer replaces it after a successful write, so
			/// each flush sends only what was appended since the last one.
			/// </summary>
			private TextBuilder buffer=new TextBuilder();
			private ServiceOperation operation=null;
			private NamespaceDeclaration declaration=new NamespaceDeclaration();
			/// <summary>
			/// Maps a prefix to its full declaration text; a prefix already present here is not
			/// declared again on the root tag, and the map is handed to every FeedWriter.
			/// </summary>
			private ExtraInfoMap namespaces=new ExtraInfoMap();
			/// <summary>
			/// Writes a list marker plus one ls:sort per attribute name whose prefix resolves
			/// through GetMappedAttr; e.g. "dc:title" with dc mapped to U gives ns="U"
			/// label="title". Names without a colon or with an unmapped prefix are skipped, and a
			/// null item writes nothing.
			/// </summary>
			private void WriteListInfo(AttributeItem item) {
				if(item==null) {return;}
				buffer.Append("<ls:treatAs>list</ls:treatAs>\n");
				buffer.Append("<ls:listinfo>\n");
				   ObjectList longitem=item.GetAttrValues("*");
				   for(int i=0;i < longitem.GetCount();i++) {
					   string name=(string) longitem.GetAt(i);
					   int index=name.IndexOf(':');
					   if(index != -1) {
					       string pref=item.GetMappedAttr(StringUtil.Substring(name,0,index));
					       if(pref != null) {
						name=StringUtil.Substring(name,index+1);
						   buffer.Append("<ls:sort ns=\"" + pref + "\" label=\"" + name + "\" CXMLElement=\"" + name + "\"/>\n");
					       }
					   }
				   }

				 buffer.Append("</ls:listinfo>\n");
			}
			private void WriteHeader(RequestContext context,AttributeItem item) {
				headerWritten=true;
				buffer.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");

				// The root start tag stays open while namespace declarations are appended and is
				// closed by the ">" written further down.
				buffer.Append("<rss version=\"2.0\" ");
				buffer.Append("xmlns:ls=\"http://www.microsoft.com/schemas/rss/core/2005\" " 
				 + "xmlns:dc=\"http://purl.org/dc/elements/1.1/\" ");


				// This prefix is only registered in the map, not written to the root tag here, so
				// the loop below skips a channel mapping that uses the same prefix.
				namespaces.Put("mirorel","xmlns:mirorel=\"http://www.melmetro.example/ns?BeldeVio/v2/\"");
					 buffer.Append("xmlns:x=\"http://www.melmetro.example/ns?BeldeVio/v2/anonymous/\" ");
					 namespaces.Put("x","xmlns:x=\"http://www.melmetro.example/ns?BeldeVio/v2/anonymous/\"");
				namespaces.Put("ls","xmlns:ls=\"http://www.microsoft.com/schemas/rss/core/2005");
				namespaces.Put("dc","xmlns:dc=\"http://purl.org/dc/elements/1.1/\"");
				if(context != null && ChannelItem == null) {
					ChannelItem=context.GetInputAt();
				}
				if(ChannelItem != null) {
					ChannelItem.TrySetAttr("rss:generator",StringHelpers2.EncodeXml("MelmeTro - http://www.melmetro.example"));
					
					ExtraInfoMap pref=ChannelItem.GetAttributeMap();
					ListEnumerator i=StringHelpers2.GetSchema(pref);
					// Each prefix mapped on the channel item is declared on the root tag unless it
					// is already in the map, so every prefix is declared once; the one declaration
					// object is reused for each entry.
					while(i.HasMore()) {
						string key=(string)i.NextItem();
						string uri=(string) pref.Get(key);
						declaration.Create(key,uri);
						 if(namespaces.Get(key) == null) {
						namespaces.Put(key,declaration.Declaration);
						 buffer.Append(" " + declaration.Declaration);
						 }
					}
					buffer.Append(StringHelpers2.AddXmlNamespaces(ChannelItem,namespaces,false));
				}
				if(item != null) {
					buffer.Append(StringHelpers2.AddXmlNamespaces(item,namespaces,false));
				}
				buffer.Append(">");
				 buffer.Append("<channel>\n");
				    // An rss:treatas attribute on the channel writes list info only when its value
				    // is "list". It is then cleared so FeedWriter does not render it as a channel
				    // field. Without that attribute, list info is always attempted.
				    if(ChannelItem != null && ChannelItem.FindValues("rss:treatas",false) != null) {
					if(ChannelItem.FindFirstValue("rss:treatas",false).Equals("list")) {
					    WriteListInfo(item);
					}
					ChannelItem.ReplaceAttr("rss:treatas",(string)null);
				}  else{
				    WriteListInfo(item);
				}
				if(operation != null) {
				    buffer.Append(operation.BuildInfoXml());
				}
				 if(ChannelItem != null) {
				 // Channel fields go through FeedWriter in channel mode without a guid; when there
				 // is no channel item, only a generator element is written.
				 FeedWriter g=new FeedWriter(namespaces,true,ChannelItem);
					g.AddGuid=false;
				 buffer.Append(g.Build()); 
				 } else {
				 buffer.Append("<generator>" +  StringHelpers2.EncodeXml("MelmeTro - http://www.melmetro.example") 
				  + "</generator>");
				 }
			}
			/// <summary>
			/// On the first call, this item also supplies the root namespace declarations and the
			/// list info. Each item is flushed as soon as it is rendered, and guids are left out
			/// when the response turns IncludeGuids off.
			/// </summary>
			public void ApplySchema(RequestContext context,AttributeItem item) {
				if(!headerWritten) {
					WriteHeader(context,item);
					headerWritten=true;
				}
				FeedWriter g=new FeedWriter(namespaces,false,item);
				if(context != null && !context.response.IncludeGuids) {
					g.AddGuid=false;
				}
				buffer.Append(g.Build());
				FlushBuffer(context);

			}
			/// <summary>
			/// Writes the header even when no item was applied, so an empty result still yields a
			/// channel, then closes the channel and flushes.
			/// </summary>
			public void End(RequestContext context) {
				if(!headerWritten) {
					WriteHeader(context,null);
					headerWritten=true;
				}
				buffer.Append("</channel>\n");
				buffer.Append("");
				FlushBuffer(context);
			}
			/// <summary>
			/// The whole buffer is converted to bytes before the destination is chosen. If there is
			/// neither OutputStream nor a context stream, the text is dropped when the buffer is
			/// reset. Any failure is rethrown as a NamedException with category
			/// "mirorel:rss_repsonse".
			/// </summary>
			private void FlushBuffer(RequestContext context) {
				try {
					byte[] data=null;
					StreamWrapper output=OutputStream;
					data= ByteConverter.GetBytes(buffer.ToString());
					if(output == null  && context != null && context.outputStream != null) {
						output=context.outputStream;
					}
					if(output != null) {
						output.Write(data);
						output.Flush();
					}
					buffer=new TextBuilder();
			    }catch(Exception e)  {
				throw new NamedException("mirorel:rss_repsonse",
				"Unable to write RSS to the response." +
				"The write failed because of the following error." 
				+ ErrorFormatter.Format(e));
			    }
			}
			/// <summary>
			/// If no header has been written yet, the error text becomes the channel title and
			/// description first. Either way, ecode and emessage elements are appended inside the
			/// channel, after any items already sent.
			/// </summary>
			public void WriteError(RequestContext context,NamedException e) {
			    string error="";
			    error += e.GetMessage();
			    if(!headerWritten) {
                                if(context != null && ChannelItem == null) {
					ChannelItem=context.GetInputAt();
				}
                                ChannelItem.SetAttr("rss:title","Error: " +  error);
                                ChannelItem.SetAttr("rss:description","Error Code: " +  e.GetCategory() + " -- Error Description: " + error);
				WriteHeader(context,null);
				headerWritten=true;
			    }
			    buffer.Append("<mirorel:ecode>" + StringHelpers2.EncodeXml(e.GetCategory()) + "</mirorel:ecode>");
			    buffer.Append("<mirorel:emessage>" + StringHelpers2.EncodeXml(error) + "</mirorel:emessage>");
			    FlushBuffer(context);
			}
		 /// <summary>
		 /// Must run before the header is written for the operation info to appear. The operation
		 /// comes from the top script on response.Scripts when there is one, otherwise from
		 /// response.Operations by the channel's "_opname" attribute.
		 /// </summary>
		 public void Begin(RequestContext context) {
			if(ChannelItem == null) {
				ChannelItem=context.GetInputAt();
			}
			if(context.response.Scripts.Count() > 0) {
				ScriptElement script=(ScriptElement) context.response.Scripts.Peek();
				if(script != null) {
					operation=script.GetInfo();
				}
			} else {
				string opname=ChannelItem.FindFirstValue("_opname",false);
				if(opname != null) {
					operation=(ServiceOperation) context.response.Operations.Get(opname);
				}
			}
		 }
}
}
