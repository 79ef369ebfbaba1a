using System;
using System.IO;
using System.Collections;

namespace Asn1Codec{
/// <summary>
/// Wraps a MimeMultipartWriter. The writer gets this object for both of its callback arguments, so
/// its events come back through the WritePayload methods and go on to the optional listener in
/// holder. Setters and actions turn OpmlException into AgentWrapperException. Plain getters and the
/// list add, remove and count helpers are not wrapped, so their exceptions pass through unchanged.
/// </summary>
public class SessionClient2 : IPayloadSink, IDisposable
{
        private MimeMultipartWriter key;
        private BigNumberParts.PartHolder holder;

        public SessionClient2() : this(null) {}
        public SessionClient2(FeedListenerBase listener)
        {
                // The holder is created before the try block. This way SetListener and the
                // WritePayload callbacks work even if creating the writer fails.
                holder = new BigNumberParts.PartHolder();
                key = null;
                holder.Source = null;
                // The listener is stored before the writer is built. The writer may raise events
                // during its own setup, and those need to reach the listener.
                holder.Source = listener;
                // An OpmlException here is swallowed, so construction never fails. If the writer
                // constructor throws, key stays null and later members fail with
                // NullReferenceException instead of AgentWrapperException. If a setter throws, key
                // exists but the fields after that setter stay at the writer's own values.
                try 
                {
                        key = new MimeMultipartWriter(this, this);
                        key.SetCharset("");
                        key.SetCurrentContentId("");
                        key.ParseInteger("");
                        key.SetCurrentPartValue("");
                } 
                catch(OpmlException) 
                {
                }
        }

        /// <summary>
        /// Disposing twice is harmless, because key is set to null after the first call. No other
        /// member checks for null, so using the object after Dispose throws NullReferenceException.
        /// </summary>
        public void Dispose()
        {
                bool isNull = key == null;
                if(isNull == false)
                {
                        key.Dispose();
                        key = null;
                }
        }

        /// <summary>
        /// May be called at any time, including with null to detach. Events raised while no
        /// listener is set are dropped.
        /// </summary>
        public void SetListener(FeedListenerBase listener)
        {
                holder.Source = listener;
        }

        /// <summary>
        /// The "as string" cast turns any non-string result into null, not an exception. The same
        /// applies to every getter below that ends in "as string" or "as byte[]".
        /// </summary>
        public string ReadHost() { return key.GetCurrentBoundary() as string; }
        public void SetHost(string value)
        {
                try { key.SetCharset(value); }
                catch(OpmlException ex){ throw new AgentWrapperException(ex); }
        }

        public string ReadUser() { return key.GetCurrentPartContent(); }
        public void SetUser(string value)
        {
                try { key.SetCurrentContentId(value); }
                catch(OpmlException ex){ throw new AgentWrapperException(ex); }
        }

        public string ReadPassword() { return key.GetCurrentPartName(); }
        public void SetPassword(string value)
        {
                try { key.ParseInteger(value); }
                catch(OpmlException ex){ throw new AgentWrapperException(ex); }
        }

        public byte[] ReadToken() { return key.GetCurrentPartBytes(); }
        public void SetToken(byte[] value)
        {
                try { key.SetCurrentPartBytes(value); }
                catch(OpmlException ex){ throw new AgentWrapperException(ex); }
        }

        public void SetTokenRange(byte[] buffer, int offset, int count)
        {
                // The given window of buffer, selected by offset and count, is passed to the
                // writer through BufferHelper.F. For example, offset 2 and count 3 on a 10-byte
                // buffer selects bytes 2 to 4.
                try { key.SetCurrentPartBytes(BufferHelper.F(buffer,offset,count)); }
                catch(OpmlException ex){ throw new AgentWrapperException(ex); }
        }

        public void SetEncryptedPassword(string value)
        {
                // The string is turned into bytes with the writer's current charset. Change the
                // charset through SetHost before calling this if a different encoding is wanted.
                try { key.SetCurrentPartBytes(TextBytes.F(value,key.GetCharset())); }
                catch(OpmlException ex){ throw new AgentWrapperException(ex); }
        }

        /// <summary>
        /// The page methods work on GetPartList(), which holds TextAccumulator entries. The item
        /// methods further down work on GetPartsList(), which holds MimePart entries. The two lists
        /// are separate, so a page index and an item index do not refer to the same entry.
        /// </summary>
        public void RemovePage(int index)
        {
                MelmeTro.includes.signup_rst.RemoveEntryAt<System.Collections.ArrayList>(key.GetPartList(),index,'y',86);
        }

        public void ClearPages()
        {
                TableInfoCollection.ClearList<System.Collections.ArrayList>(key.GetPartList(),584,623);
        }

        public void AppendBlankPage()
        {
                EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList,object>(key.GetPartList(),new TextAccumulator(),598,'ɀ');
        }

        public void AppendPage(string name, string value)
        {
                EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList,object>(key.GetPartList(),new TextAccumulator(name,value),530,'Ȅ');
        }

        public int CountPages()
        {
                return ColumnVisitor.CountItems<System.Collections.ArrayList>(key.GetPartList(),'ď','Š');
        }

        public string ReadPageTitle(int index)
        {
                // If the entry at index is not a TextAccumulator, the "as" cast yields null and
                // the next line throws NullReferenceException. The per-index accessors below all
                // follow this pattern with their own element type.
                object page = FileAttachment.GetListItem<System.Collections.ArrayList>(key.GetPartList(),index,'t',17)as TextAccumulator;
                return (page as TextAccumulator).GetName() as string;
        }

        public void SetPageTitle(int index, string value)
        {
                // Only OpmlException from SetName is wrapped. A bad index or a wrong element type
                // surfaces as whatever the lookup or the null dereference throws.
                try { (FileAttachment.GetListItem<System.Collections.ArrayList>(key.GetPartList(),index,'ɍ',552)as TextAccumulator).SetName(value); }
                catch(OpmlException ex){ throw new AgentWrapperException(ex); }
        }
        public string ReadPageBody(int index)
        {
                return (FileAttachment.GetListItem<System.Collections.ArrayList>(key.GetPartList(),index,'ͮ',779)as TextAccumulator).GetValue();
        }

        public void SetPageBody(int index, string value)
        {
                try { (FileAttachment.GetListItem<System.Collections.ArrayList>(key.GetPartList(),index,'¸',221)as TextAccumulator).SetValue(value); }
                catch(OpmlException ex){ throw new AgentWrapperException(ex); }
        }
        public string ReadName() { return key.GetCurrentPartValue(); }
        public void SetName(string value)
        {
                try { key.SetCurrentPartValue(value); }
                catch(OpmlException ex){ throw new AgentWrapperException(ex); }
        }
        public void RemoveItem(int index)
        {
                MelmeTro.includes.signup_rst.RemoveEntryAt<System.Collections.ArrayList>(key.GetPartsList(),index,'Ǝ',417);
        }

        public void ClearItems()
        {
                TableInfoCollection.ClearList<System.Collections.ArrayList>(key.GetPartsList(),822,785);
        }

        public void AppendBlankItem()
        {
                EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList,object>(key.GetPartsList(),new MimePart(),469,'ǃ');
        }

        public void AppendItem(string value)
        {
                EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList,object>(key.GetPartsList(),new MimePart(value),645,'ʓ');
        }

        public void AppendBytes(byte[] value)
        {
                // Unlike the other Append methods, this adds straight to the list without the
                // AddToList helper. A null array stays null; any other array goes through
                // CloneValue before it is stored.
                key.GetPartsList().Add(new MimePart(value!=null?(byte[])EncryptingStream.CloneValue<System.Array>(value,728,671):null));
        }

        public void AppendStream(System.IO.Stream stream)
        {
                // The explicit cast throws InvalidCastException unless the stream is a
                // StreamAdapter or null. The same applies to every other method here that casts a
                // Stream to StreamAdapter.
                EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList,object>(key.GetPartsList(),new MimePart((StreamAdapter)stream),238,'ø');
        }

        public void AppendNamedStream(System.IO.Stream stream, string name)
        {
                EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList,object>(key.GetPartsList(),new MimePart((StreamAdapter)stream,name),513,'ȗ');
        }

        public int CountItems()
        {
                return ColumnVisitor.CountItems<System.Collections.ArrayList>(key.GetPartsList(),'e','\n');
        }

        public string ReadItemText(int index)
        {
                object part = FileAttachment.GetListItem<System.Collections.ArrayList>(key.GetPartsList(),index,'ª',207)as MimePart;
                return (part as MimePart).GetDisposition();
        }

        public void SetItemText(int index, string value)
        {
                try { (FileAttachment.GetListItem<System.Collections.ArrayList>(key.GetPartsList(),index,'Ɲ',504)as MimePart).SetDisposition(value); }
                catch(OpmlException ex){ throw new AgentWrapperException(ex); }
        }
        public string ReadItemLabel(int index)
        {
                return (FileAttachment.GetListItem<System.Collections.ArrayList>(key.GetPartsList(),index,'Ʒ',466)as MimePart).GetContentText();
        }

        public void SetItemLabel(int index, string value)
        {
                try { (FileAttachment.GetListItem<System.Collections.ArrayList>(key.GetPartsList(),index,'ə',572)as MimePart).ParseDispositionParameters(value); }
                catch(OpmlException ex){ throw new AgentWrapperException(ex); }
        }
        public string ReadItemValue(int index)
        {
                return (FileAttachment.GetListItem<System.Collections.ArrayList>(key.GetPartsList(),index,'ő',308)as MimePart).GetContentId();
        }

        public void SetItemValue(int index, string value)
        {
                try { (FileAttachment.GetListItem<System.Collections.ArrayList>(key.GetPartsList(),index,'Ź',284)as MimePart).SetContentId(value); }
                catch(OpmlException ex){ throw new AgentWrapperException(ex); }
        }
        public string ReadItemChars(int index)
        {
                return (FileAttachment.GetListItem<System.Collections.ArrayList>(key.GetPartsList(),index,'Ɔ',483)as MimePart).GetRoot();
        }

        public void SetItemChars(int index, string value)
        {
                try { (FileAttachment.GetListItem<System.Collections.ArrayList>(key.GetPartsList(),index,'®',203)as MimePart).SetMediaType(value); }
                catch(OpmlException ex){ throw new AgentWrapperException(ex); }
        }
        public string ReadItemKey(int index)
        {
                return (FileAttachment.GetListItem<System.Collections.ArrayList>(key.GetPartsList(),index,'˵',656)as MimePart).GetTypeParams();
        }

        public void SetItemKey(int index, string value)
        {
                try { (FileAttachment.GetListItem<System.Collections.ArrayList>(key.GetPartsList(),index,'́',804)as MimePart).ParseContentTypeParams(value); }
                catch(OpmlException ex){ throw new AgentWrapperException(ex); }
        }
        public string ReadItemOwner(int index)
        {
                return (FileAttachment.GetListItem<System.Collections.ArrayList>(key.GetPartsList(),index,'Ʋ',471)as MimePart).GetSourceText();
        }

        public void SetItemOwner(int index, string value)
        {
                try { (FileAttachment.GetListItem<System.Collections.ArrayList>(key.GetPartsList(),index,'Ə',490)as MimePart).SetSource(value); }
                catch(OpmlException ex){ throw new AgentWrapperException(ex); }
        }
        public byte[] ReadItemBytes(int index)
        {
                return (FileAttachment.GetListItem<System.Collections.ArrayList>(key.GetPartsList(),index,'Ė',371)as MimePart).GetBody();
        }

        public string ReadItemDecrypted(int index)
        {
                try
                {
                        // This decodes the item body with the writer's current charset, the
                        // reverse of SetEncryptedPassword. It gives the original text back only if
                        // the charset is the same as when the bytes were set.
                        object result = TextBytes.B((FileAttachment.GetListItem<System.Collections.ArrayList>(key.GetPartsList(),index,'̗',882)as MimePart).GetBody(),key.GetCharset());
                        return result as string;
                }       
                catch(OpmlException ex){ throw new AgentWrapperException(ex); }
        }

        public void SetItemBytes(int index, byte[] value)
        {
                // A null value clears the body as null. Any other value passes through CloneValue
                // before SetBody.
                try { (FileAttachment.GetListItem<System.Collections.ArrayList>(key.GetPartsList(),index,'ô',145)as MimePart).SetBody(value!=null?(byte[])EncryptingStream.CloneValue<System.Array>(value,431,488):null); }
                catch(OpmlException ex){ throw new AgentWrapperException(ex); }
        }

        public void SetItemByteRange(int index, byte[] buffer, int offset, int count)
        {
                try { (FileAttachment.GetListItem<System.Collections.ArrayList>(key.GetPartsList(),index,'ω',940)as MimePart).SetBody(BufferHelper.F(buffer,offset,count)); }
                catch(OpmlException ex){ throw new AgentWrapperException(ex); }
        }

        public void SetItemEncoded(int index, string value)
        {
                // The body is set from the string through BufferHelper.Ux, not through the charset
                // that SetEncryptedPassword uses.
                try { (FileAttachment.GetListItem<System.Collections.ArrayList>(key.GetPartsList(),index,'ƿ',474)as MimePart).SetBody(BufferHelper.Ux(value)); }
                catch(OpmlException ex){ throw new AgentWrapperException(ex); }
        }

        public int ReadItemFlags(int index)
        {
                return (FileAttachment.GetListItem<System.Collections.ArrayList>(key.GetPartsList(),index,'Ǉ',418)as MimePart).GetTransferEncodingIndex();
        }

        public void SetItemFlags(int index, int value)
        {
                try { (FileAttachment.GetListItem<System.Collections.ArrayList>(key.GetPartsList(),index,'°',213)as MimePart).SetTransferEncodingIndex(value); }
                catch(OpmlException ex){ throw new AgentWrapperException(ex); }
        }
        public string ReadItemNote(int index)
        {
                return (FileAttachment.GetListItem<System.Collections.ArrayList>(key.GetPartsList(),index,'Ί',1007)as MimePart).GetFileName();
        }

        public void SetItemNote(int index, string value)
        {
                try { (FileAttachment.GetListItem<System.Collections.ArrayList>(key.GetPartsList(),index,'°',213)as MimePart).SetFileName(value); }
                catch(OpmlException ex){ throw new AgentWrapperException(ex); }
        }
        public string ReadItemTag(int index)
        {
                return (FileAttachment.GetListItem<System.Collections.ArrayList>(key.GetPartsList(),index,'ƌ',489)as MimePart).GetHeaderText();
        }

        public void SetItemTag(int index, string value)
        {
                try { (FileAttachment.GetListItem<System.Collections.ArrayList>(key.GetPartsList(),index,'̀',805)as MimePart).LoadHeaderText(value); }
                catch(OpmlException ex){ throw new AgentWrapperException(ex); }
        }
        public string ReadItemList(int index)
        {
                return (FileAttachment.GetListItem<System.Collections.ArrayList>(key.GetPartsList(),index,'ĩ',332)as MimePart).GetName();
        }

        public void SetItemComment(int index, string value)
        {
                try { (FileAttachment.GetListItem<System.Collections.ArrayList>(key.GetPartsList(),index,'ï',138)as MimePart).SetName(value); }
                catch(OpmlException ex){ throw new AgentWrapperException(ex); }
        }
        public Stream ReadItemStream(int index)
        {
                // GetInputSource is cast to Stream first, so a non-stream result throws
                // InvalidCastException here instead of being returned as null.
                IDisposable result = (Stream)(FileAttachment.GetListItem<System.Collections.ArrayList>(key.GetPartsList(),index,'C',38)as MimePart).GetInputSource();
                return result as Stream;
        }

        public void SetItemStream(int index, Stream stream)
        {
                try { (FileAttachment.GetListItem<System.Collections.ArrayList>(key.GetPartsList(),index,'͖',819)as MimePart).SetInputSource((StreamAdapter)stream); }
                catch(OpmlException ex){ throw new AgentWrapperException(ex); }
        }
        public Stream ReadItemStreamAlt(int index)
        {
                return (Stream)(FileAttachment.GetListItem<System.Collections.ArrayList>(key.GetPartsList(),index,'\u008F',234)as MimePart).GetOutputTarget();
        }

        public void SetItemStreamAlt(int index, Stream stream)
        {
                try { (FileAttachment.GetListItem<System.Collections.ArrayList>(key.GetPartsList(),index,'ˏ',682)as MimePart).WriteTo((StreamAdapter)stream); }
                catch(OpmlException ex){ throw new AgentWrapperException(ex); }
        }
        public int ReadItemCount(int index)
        {
                return (FileAttachment.GetListItem<System.Collections.ArrayList>(key.GetPartsList(),index,'ɨ',525)as MimePart).GetBodyLength();
        }

        public string ReadConverted(string name)
        {
                try
                {
                        // This reaches the generic property query by casting the writer to
                        // SessionBase. The cast throws InvalidCastException if the writer does not
                        // derive from it.
                        object result = ((SessionBase)key).QueryProperty(name);
                        return result as string;
                }
                catch(OpmlException ex){ throw new AgentWrapperException(ex); }
        }

        public void Start()
        {
                try
                {
                        key.GetTimeout2();
                }
                catch(OpmlException ex){ throw new AgentWrapperException(ex); }
        }

        public void SendStream(Stream stream)
        {
                try
                {
                        key.LoadFromStream((StreamAdapter)stream);
                }
                catch(OpmlException ex){ throw new AgentWrapperException(ex); }
        }

        public void Submit()
        {
                try
                {
                        key.AreEventsSynchronized();
                }
                catch(OpmlException ex){ throw new AgentWrapperException(ex); }
        }

        public void Finish()
        {
                try
                {
                        key.ExportToFile();
                }
                catch(OpmlException ex){ throw new AgentWrapperException(ex); }
        }

        public void ReceiveStream(Stream stream)
        {
                try
                {
                        key.WriteToStream((StreamAdapter)stream);
                }
                catch(OpmlException ex){ throw new AgentWrapperException(ex); }
        }

        public void Commit()
        {
                try
                {
                        key.ExportToBuffer();
                }
                catch(OpmlException ex){ throw new AgentWrapperException(ex); }
        }

        public void Flush()
        {
                try
                {
                        key.IsAbsoluteTimeout();
                }
                catch(OpmlException ex){ throw new AgentWrapperException(ex); }
        }

        public void Abort()
        {
                try
                {
                        key.ResetParts();
                }
                catch(OpmlException ex){ throw new AgentWrapperException(ex); }
        }

        /// <summary>
        /// Callback from the writer. It is forwarded only while a listener is set; otherwise the
        /// event is dropped. Overriding it replaces the forwarding.
        /// </summary>
        public virtual void WritePayloadText(int code, string message)
        {
                if(holder.Source != null)
                        holder.Source.OnMessage(code, message);
        }
        public virtual void WritePayloadBlock(int code, string name, byte[] data)
        {
                if(holder.Source != null)
                        holder.Source.OnBlock(code, name, data);
        }
        public virtual void WritePayloadCount(int code)
        {
                if(holder.Source != null)
                        holder.Source.OnStatus(code);
        }
}
}
