/*
 * Wraps a JsonStreamWriter, kept in entry.Key, behind a flat API in which most members forward to
 * a single writer member. Setters and actions turn OpmlException into AgentWrapperException, while
 * simple getters let exceptions through unchanged. The constructor creates the writer with this
 * object and applies default settings, and Dispose releases it. Two ArrayLists obtained from the
 * writer are handled by item methods: one holds PathNode elements and the other TextValue2
 * elements. Callbacks arriving through the WriteFooter* members are relayed to an optional
 * IParserEventSink in entry.Label, which SetContentHandler can replace.
 */
using System;
using System.Collections;

namespace Asn1Codec
{
	public class JsonWriter3 : IFooterSink, IDisposable
	{
		public const int StartState = 0;

		public const int ValueState = 1;

		public const int KeyState = 2;

		public const int ArrayState = 3;

		public const int ObjectState = 4;

		public const int EndState = 5;

		/// <summary>
		/// Key is the writer that nearly every member dereferences, and Label is the event sink
		/// that the WriteFooter* methods forward to.
		/// </summary>
		private KeyPairCoder.SecondaryKeyEntry entry;

		public JsonWriter3()
			: this((IParserEventSink)null)
		{
		}

		public JsonWriter3(IParserEventSink iJsonParserEventSink)
		{
			entry = new KeyPairCoder.SecondaryKeyEntry();
			// Label ends up as the caller's sink, which may be null; with a null sink every
			// relayed event is dropped without error.
			entry.Key = null;
			entry.Label = null;
			entry.Label = iJsonParserEventSink;
			// If any step throws OpmlException, the exception is swallowed and the later defaults
			// are not applied; if the JsonStreamWriter constructor is what threw, Key stays null.
			try
			{
				// This object, which implements IFooterSink, is passed for both writer parameters,
				// giving the writer a route back to the WriteFooter* methods below.
				entry.Key = new JsonStreamWriter(this, this);
				entry.Key.SetWriting(true);
				entry.Key.SetContent("");
				entry.Key.SetFilePath("");
				entry.Key.AppendOutput("");
				entry.Key.QueryProperty("");
				entry.Key.SetBuffered(false);
				entry.Key.SetAbsoluteTimeout(true);
				entry.Key.ValidateEncoding("");
				entry.Key.SetInputPath("");
				entry.Key.AppendText("");
				entry.Key.ValidateStyle("");
			}
			catch (OpmlException)
			{
			}
		}

		public void Dispose()
		{
			// The null check and the reset to null make a second Dispose do nothing; after
			// disposal, members that dereference Key fail.
			if (entry.Key != null)
			{
				entry.Key.Dispose();
				entry.Key = null;
			}
		}

		/// <summary>
		/// The sink can be swapped or set to null at any time, and later callbacks go to whichever
		/// sink is current.
		/// </summary>
		public void SetContentHandler(IParserEventSink iJsonParserEventSink)
		{
			entry.Label = iJsonParserEventSink;
		}

		public bool IsOpen()
		{
			// Like the other simple getters, this has no try block, so writer exceptions reach the
			// caller unwrapped.
			return entry.Key.IsWriting();
		}

		public void SetAutoClose(bool RuntimeValue)
		{
			try
			{
				entry.Key.SetWriting(RuntimeValue);
			}
			catch (OpmlException X)
			{
				throw new AgentWrapperException(X);
			}
		}

		public string GetName()
		{
			// The "as" cast yields null whenever the writer's result is not a string.
			return entry.Key.AcquireMasterThread() as string;
		}

		public void SetName(string FileOrJson)
		{
			try
			{
				entry.Key.SetContent(FileOrJson);
			}
			catch (OpmlException X)
			{
				throw new AgentWrapperException(X);
			}
		}

		public string GetText()
		{
			return entry.Key.GetFilePath();
		}

		public void SetValue(string Path)
		{
			try
			{
				entry.Key.SetFilePath(Path);
			}
			catch (OpmlException X)
			{
				throw new AgentWrapperException(X);
			}
		}

		public string GetPrefix()
		{
			return entry.Key.AreEventsSynchronized();
		}

		public void SetPrefix(string Schema)
		{
			try
			{
				entry.Key.AppendOutput(Schema);
			}
			catch (OpmlException X)
			{
				throw new AgentWrapperException(X);
			}
		}

		public string GetNamespace()
		{
			return entry.Key.IsMasterThreadEnabled();
		}

		public void SetNamespace(string IterationPath)
		{
			try
			{
				entry.Key.QueryProperty(IterationPath);
			}
			catch (OpmlException X)
			{
				throw new AgentWrapperException(X);
			}
		}

		public bool IsEmpty()
		{
			return entry.Key.UpdateDeadline();
		}

		public void SetEmpty(bool FlattenArrays)
		{
			try
			{
				entry.Key.SetBuffered(FlattenArrays);
			}
			catch (OpmlException X)
			{
				throw new AgentWrapperException(X);
			}
		}

		public bool HasAttributes()
		{
			return entry.Key.IsAbsoluteTimeout();
		}

		public void SetValidate(bool AttributePrefix)
		{
			try
			{
				entry.Key.SetAbsoluteTimeout(AttributePrefix);
			}
			catch (OpmlException X)
			{
				throw new AgentWrapperException(X);
			}
		}

		public void WriteItemAt(int RelationNodesIndex)
		{
			// The ArrayList from GetThreadUICulture holds the PathNode elements that AddItem
			// appends, and the index selects the element to remove.
			global::MelmeTro.includes.signup_rst.RemoveEntryAt<global::System.Collections.ArrayList>(entry.Key.GetThreadUICulture(), RelationNodesIndex, 'ƻ', 404);
		}

		public void ClearItems()
		{
			TableInfoCollection.ClearList<global::System.Collections.ArrayList>(entry.Key.GetThreadUICulture(), 580, 611);
		}

		public void AddItem()
		{
			// Each call appends one new PathNode, so CountItems rises by one per call.
			global::EvdeFen.Functions.SIGN.AddToList<global::System.Collections.ArrayList, object>(entry.Key.GetThreadUICulture(), new PathNode(), 752, '˦');
		}

		public int CountItems()
		{
			return ColumnVisitor.CountItems<global::System.Collections.ArrayList>(entry.Key.GetThreadUICulture(), '˙', 'ʶ');
		}

		public string GetItemName(int tabKey)
		{
			// The element is cast to PathNode, and GetKey's result is cast to string; either cast
			// throws InvalidCastException for another type, and that exception is not wrapped.
			return (string)(object)((PathNode)FileAttachment.GetListItem<global::System.Collections.ArrayList>(entry.Key.GetThreadUICulture(), tabKey, '̗', 882)).GetKey();
		}

		public string GetItemValue(int Index)
		{
			// Reads the same kind of PathNode element as GetItemName, but returns its GetName
			// value.
			return ((PathNode)FileAttachment.GetListItem<global::System.Collections.ArrayList>(entry.Key.GetThreadUICulture(), Index, 'ǌ', 425)).GetName();
		}

		public void RemoveItemAt(int RelationNodesIndex)
		{
			// This list and the other record methods work on the ArrayList from
			// ThrowPendingErrors, not the PathNode list above.
			global::MelmeTro.includes.signup_rst.RemoveEntryAt<global::System.Collections.ArrayList>(entry.Key.ThrowPendingErrors(), RelationNodesIndex, '3', 28);
		}

		public void ClearAllRecords()
		{
			TableInfoCollection.ClearList<global::System.Collections.ArrayList>(entry.Key.ThrowPendingErrors(), 461, 490);
		}

		public void AppendNewItem()
		{
			// AppendNewItem adds a TextValue2 built with no argument, while AppendItem passes the
			// caller's default text.
			global::EvdeFen.Functions.SIGN.AddToList<global::System.Collections.ArrayList, object>(entry.Key.ThrowPendingErrors(), new TextValue2(), 157, '\u008B');
		}

		public void AppendItem(string defaultValue)
		{
			global::EvdeFen.Functions.SIGN.AddToList<global::System.Collections.ArrayList, object>(entry.Key.ThrowPendingErrors(), new TextValue2(defaultValue), 333, 'ś');
		}

		public int GetRecordCount()
		{
			return ColumnVisitor.CountItems<global::System.Collections.ArrayList>(entry.Key.ThrowPendingErrors(), 'Ň', 'Ĩ');
		}

		public string GetRecordText(int Index)
		{
			// The element is cast to TextValue2, so records must only be added through
			// AppendNewItem or AppendItem.
			return ((TextValue2)FileAttachment.GetListItem<global::System.Collections.ArrayList>(entry.Key.ThrowPendingErrors(), Index, 'ͺ', 799)).GetText5() as string;
		}

		public void SetRecordValue(int Index, string Value)
		{
			// Only OpmlException from the lookup or from SetText is wrapped; an element that is
			// not a TextValue2 still raises an unwrapped InvalidCastException.
			try
			{
				((TextValue2)FileAttachment.GetListItem<global::System.Collections.ArrayList>(entry.Key.ThrowPendingErrors(), Index, 'ɸ', 541)).SetText(Value);
			}
			catch (OpmlException X)
			{
				throw new AgentWrapperException(X);
			}
		}

		public string GetCurrentName()
		{
			return entry.Key.GetError();
		}

		public void SetCurrentName(string RuntimeValue)
		{
			try
			{
				entry.Key.ValidateEncoding(RuntimeValue);
			}
			catch (OpmlException X)
			{
				throw new AgentWrapperException(X);
			}
		}

		public int GetDepth()
		{
			return entry.Key.GetNestingLevel();
		}

		public string GetTokenTypeName()
		{
			try
			{
				// Maps depth codes 0 through 5 to fixed names; for example, depth 2 gives
				// "STRING". Any other value, such as 6 or -1, throws OpmlException, which the
				// catch turns into AgentWrapperException.
				return GetDepth() switch
				{
					0 => "OBJECT", 
					1 => "ARRAY", 
					2 => "STRING", 
					3 => "NUMBER", 
					4 => "BOOL", 
					5 => "NULL", 
					_ => throw new OpmlException("The Enum value '" + GetDepth() + "' is invalid."), 
				};
			}
			catch (OpmlException X)
			{
				throw new AgentWrapperException(X);
			}
		}

		public string GetLastName()
		{
			return entry.Key.GetInputPath();
		}

		public void SetLastName(string RuntimeValue)
		{
			try
			{
				entry.Key.SetInputPath(RuntimeValue);
			}
			catch (OpmlException X)
			{
				throw new AgentWrapperException(X);
			}
		}

		public string GetLastValue()
		{
			return entry.Key.GetTextValue();
		}

		public string GetRootName()
		{
			return entry.Key.GetCurrentName();
		}

		public void SetRootName(string RuntimeValue)
		{
			try
			{
				entry.Key.AppendText(RuntimeValue);
			}
			catch (OpmlException X)
			{
				throw new AgentWrapperException(X);
			}
		}

		public string GetLocalName()
		{
			return entry.Key.GetLastText();
		}

		public string GetQualifiedName()
		{
			return entry.Key.GetLastError();
		}

		public void SetQualifiedName(string RuntimeValue)
		{
			try
			{
				entry.Key.ValidateStyle(RuntimeValue);
			}
			catch (OpmlException X)
			{
				throw new AgentWrapperException(X);
			}
		}

		public string LookupNamespace(string sExpression)
		{
			try
			{
				// The cast binds the call to QueryProperty as declared on SessionBase, which
				// returns a string here, whereas SetNamespace calls the writer's own QueryProperty
				// as a statement.
				return ((SessionBase)entry.Key).QueryProperty(sExpression);
			}
			catch (OpmlException X)
			{
				throw new AgentWrapperException(X);
			}
		}

		public void FlushBuffer()
		{
			try
			{
				entry.Key.WriteEndArray();
			}
			catch (OpmlException X)
			{
				throw new AgentWrapperException(X);
			}
		}

		public void Finish()
		{
			try
			{
				entry.Key.WriteEndObject();
			}
			catch (OpmlException X)
			{
				throw new AgentWrapperException(X);
			}
		}

		public void Close()
		{
			try
			{
				entry.Key.Flush();
			}
			catch (OpmlException X)
			{
				throw new AgentWrapperException(X);
			}
		}

		public int ReadIntAt(int index)
		{
			try
			{
				return entry.Key.GetTokenOffset(index);
			}
			catch (OpmlException X)
			{
				throw new AgentWrapperException(X);
			}
		}

		public string ReadStringAt(int index)
		{
			try
			{
				return entry.Key.GetTokenAt(index);
			}
			catch (OpmlException X)
			{
				throw new AgentWrapperException(X);
			}
		}

		public int GetPosition()
		{
			try
			{
				return entry.Key.GetTokenCount();
			}
			catch (OpmlException X)
			{
				throw new AgentWrapperException(X);
			}
		}

		public bool HasKey(string valueToCheck)
		{
			try
			{
				return entry.Key.IsValidName(valueToCheck);
			}
			catch (OpmlException X)
			{
				throw new AgentWrapperException(X);
			}
		}

		public void RemoveKey(string sExpression)
		{
			try
			{
				entry.Key.ThrowUnsupportedValue(sExpression);
			}
			catch (OpmlException X)
			{
				throw new AgentWrapperException(X);
			}
		}

		public void EndDocument()
		{
			try
			{
				// Acts on the content that SetName last stored; JsonDocumentWriter.WriteDocument
				// calls SetName right before this.
				entry.Key.LoadSourceFile();
			}
			catch (OpmlException X)
			{
				throw new AgentWrapperException(X);
			}
		}

		public void WriteKey(string sPath)
		{
			try
			{
				entry.Key.ThrowUnsupportedWrite(sPath);
			}
			catch (OpmlException X)
			{
				throw new AgentWrapperException(X);
			}
		}

		public void WriteValue(string surfaceAmbiguousString)
		{
			try
			{
				entry.Key.WriteProperty(surfaceAmbiguousString);
			}
			catch (OpmlException X)
			{
				throw new AgentWrapperException(X);
			}
		}

		public void WriteNamedItem(string tableName, string attrName, int value)
		{
			try
			{
				entry.Key.CompareLimited(tableName, attrName, value);
			}
			catch (OpmlException X)
			{
				throw new AgentWrapperException(X);
			}
		}

		public void WriteRaw(string sPath)
		{
			try
			{
				entry.Key.WriteRawValue(sPath);
			}
			catch (OpmlException X)
			{
				throw new AgentWrapperException(X);
			}
		}

		public void SetNamedInt(string defaultKey, int flags)
		{
			try
			{
				entry.Key.WriteToken(defaultKey, flags);
			}
			catch (OpmlException X)
			{
				throw new AgentWrapperException(X);
			}
		}

		public void BeginDocument()
		{
			try
			{
				entry.Key.ThrowUnsupportedComment();
			}
			catch (OpmlException X)
			{
				throw new AgentWrapperException(X);
			}
		}

		public void ResetWriter()
		{
			try
			{
				entry.Key.ResetState();
			}
			catch (OpmlException X)
			{
				throw new AgentWrapperException(X);
			}
		}

		public void FlushAll()
		{
			try
			{
				entry.Key.ThrowUnsupported();
			}
			catch (OpmlException X)
			{
				throw new AgentWrapperException(X);
			}
		}

		public void WriteStream(global::System.IO.Stream AbstractStream)
		{
			try
			{
				// The stream must really be a StreamAdapter, because any other Stream makes this
				// cast throw InvalidCastException, and the catch does not wrap that exception.
				entry.Key.SetInputStream((StreamAdapter)(object)AbstractStream);
			}
			catch (OpmlException X)
			{
				throw new AgentWrapperException(X);
			}
		}

		public void ReadStream(global::System.IO.Stream AbstractStream)
		{
			try
			{
				// Same cast requirement as WriteStream: the argument must be a StreamAdapter
				// instance.
				entry.Key.SetOutputStream((StreamAdapter)(object)AbstractStream);
			}
			catch (OpmlException X)
			{
				throw new AgentWrapperException(X);
			}
		}

		public void BeginObject()
		{
			try
			{
				entry.Key.WriteStartArray();
			}
			catch (OpmlException X)
			{
				throw new AgentWrapperException(X);
			}
		}

		public void EndObject()
		{
			try
			{
				entry.Key.WriteStartObject();
			}
			catch (OpmlException X)
			{
				throw new AgentWrapperException(X);
			}
		}

		public bool IsValidName(string sPath)
		{
			try
			{
				return entry.Key.IsKnownName(sPath);
			}
			catch (OpmlException X)
			{
				throw new AgentWrapperException(X);
			}
		}

		/// <summary>
		/// Each WriteFooter* member relays one writer callback to the matching Fire* method on the
		/// current sink. Being virtual, a subclass can intercept the callback.
		/// </summary>
		public virtual void WriteFooterText(string Characters)
		{
			// When no sink is set, the callback is dropped.
			if (entry.Label != null)
			{
				entry.Label.FireCharacters(Characters);
			}
		}

		public virtual void WriteFooterRaw(string Name)
		{
			if (entry.Label != null)
			{
				entry.Label.FireEndElement(Name);
			}
		}

		public virtual void WriteFooterTag(int ErrorCode, string Description)
		{
			// The error code and description pass to FireError unchanged; no exception is raised
			// here.
			if (entry.Label != null)
			{
				entry.Label.FireError(ErrorCode, Description);
			}
		}

		public virtual void WriteFooterQuoted(string ws)
		{
			if (entry.Label != null)
			{
				entry.Label.FireIgnorableWhitespace(ws);
			}
		}

		public virtual void WriteFooterLabel(string JSON)
		{
			if (entry.Label != null)
			{
				entry.Label.FireJSON(JSON);
			}
		}

		public virtual void WriteFooterMarked(string nameText)
		{
			if (entry.Label != null)
			{
				entry.Label.FireStartElement(nameText);
			}
		}
	}
}
