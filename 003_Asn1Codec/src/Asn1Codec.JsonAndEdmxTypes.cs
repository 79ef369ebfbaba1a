/*
 * Turns a list of name/value pairs into JSON text, where each name is a slash-separated path. Path
 * segments become nested object properties, or arrays when bracketed. Serialize sorts the pairs,
 * then for each pair OpenPath compares its path with the stack of open PathSegments, closes the
 * containers left behind and opens new ones before the value is written. Every Begin, End and
 * Write call shares the needsComma flag and the cdc.T buffer, so they must run in output order.
 * The other types hold OData/EDMX metadata read from a MarkupParser, and DialupConnection maps Edm
 * type names to the kind codes Serialize switches on.
 */
using System;


namespace Asn1Codec
{
  /// <summary>
  /// Emits JSON by passing single characters to cdc.T.P and strings to cdc.T.O, so callers never
  /// place separators themselves.
  /// </summary>
  sealed internal class JsonWriter: ConnectionBase
{
    
        /// <summary>
        /// True after a value or closing bracket and false right after an opening bracket or
        /// property name. Each opener and value checks it to decide whether a ',' goes first.
        /// </summary>
        private bool needsComma;
    
  
        /// <summary>
        /// Calls cdc.T.K and clears needsComma, so the next opener or value gets no leading comma.
        /// </summary>
        public void Reset() 
    {
      cdc.T.K();
      needsComma = false;
    }
    
  
        /// <summary>
        /// Takes the text from cdc.T.Q and converts it with EncodeUtf8Bytes; Serialize returns this
        /// as its result.
        /// </summary>
        public byte[] GetOsMajor() 
    {
      return (byte[])PemEncodingHelper.EncodeUtf8Bytes(cdc.T.Q());
    }

  
        /// <summary>
        /// A comma is written only when a sibling came before. Clearing needsComma afterwards keeps
        /// the first member of the new object from getting one.
        /// </summary>
        public void BeginObject() 
    {
      if (needsComma)
      {
        cdc.T.P(',');
      }
      cdc.T.P('{');
      needsComma = false;
    }

  
        /// <summary>
        /// Setting needsComma gives a following sibling its separator; for example, "{}" followed
        /// by a new object gives "{},{".
        /// </summary>
        public void EndObject() 
    {
      cdc.T.P('}');
      needsComma = true;
    }

  
        public void BeginArray() 
    {
      if (needsComma)
      {
        cdc.T.P(',');
      }
      cdc.T.P('[');
      needsComma = false;
    }

  
        public void EndArray() 
    {
      cdc.T.P(']');
      needsComma = true;
    }

  
        /// <summary>
        /// Writes "name": with the name escaped, then clears needsComma so the value that follows
        /// is not preceded by a comma.
        /// </summary>
        public void WritePropertyName(string name) 
    {
      if (needsComma)
      {
        cdc.T.P(',');
      }
      needsComma = false;
      cdc.T.P('"');
      cdc.T.O(EscapeJsonText(name));
      cdc.T.O("\":");
    }

  
        private static string EscapeJsonText(string text) 
    {
      if (text == null)
      {
        return text;
      }
      System.Text.StringBuilder sb = new System.Text.StringBuilder(text.Length + 8);
      foreach (char c in text)
      {
        switch (c)
        {
          case '"': sb.Append("\\\""); break;
          case '\\': sb.Append("\\\\"); break;
          case '\b': sb.Append("\\b"); break;
          case '\f': sb.Append("\\f"); break;
          case '\n': sb.Append("\\n"); break;
          case '\r': sb.Append("\\r"); break;
          case '\t': sb.Append("\\t"); break;
          default:
            if (c < ' ')
            {
              sb.Append("\\u").Append(((int)c).ToString("x4"));
            }
            else
            {
              sb.Append(c);
            }
            break;
        }
      }
      return sb.ToString();
    }

  
        public void WriteString(string value) 
    {
      WriteValue(value, true);
    }

  
        /// <summary>
        /// With quoted false the text goes out as is, for numbers and booleans that must appear
        /// bare. With quoted true it is escaped and wrapped in double quotes. Either way needsComma
        /// is set for the next sibling.
        /// </summary>
        public void WriteValue(string value, bool quoted) 
    {
      if (needsComma)
      {
        cdc.T.P(',');
      }
      if (quoted)
      {
        cdc.T.P('"');
      }
      cdc.T.O(quoted ? EscapeJsonText(value) : value);
      if (quoted)
      {
        cdc.T.P('"');
      }
      needsComma = true;
    }
    
  
        /// <summary>
        /// Builds one JSON object from the pairs and returns its bytes. The list is sorted in
        /// place, so the caller sees the new order. An empty list gives "{}".
        /// </summary>
        public byte[] Serialize(EntryList pairs) 
    {
      BeginObject();
      if (pairs.ItemCount() > 0)
      {
        this.SortByName(pairs);
        EntryList openSegments = new EntryList();
        for (int index = 0; index < pairs.ItemCount(); index++)
        {
          NameValuePair pair = (NameValuePair)pairs.GetItemAt(index);
          this.OpenPath(pair.Name, openSegments);
          // Kinds 0, 1, 3, 4 and 5 are written bare; kind 2 and any other value are quoted.
          // DialupConnection.GetNetVersion yields 3 for numeric Edm types and 4 for Edm.Boolean,
          // so those values come out bare.
          switch (pair.Kind)
          {
            case 0:
            case 1:
            case 3:
            case 4:
            case 5:
              WriteValue(pair.Value, false);
              break;
            case 2:
            default:
              this.WriteString(pair.Value);
              break;
          }
        }
        // Unwinds the open segments down to one: the remaining first segment opened no container,
        // and the final EndObject closes the root. IsObject (kind 1, the bracketed segment that
        // BeginArray opened) is paired with EndArray, and IsArray (kind 0) with EndObject.
        while (openSegments.ItemCount() > 1)
        {
          PathSegment segment = (PathSegment)openSegments.GetItemAt(openSegments.ItemCount() - 1);
          if (segment.IsObject())
          {
            EndArray();
          }
          else if (segment.IsArray())
          {
            EndObject();
          }
          openSegments.RemoveAtIndex(openSegments.ItemCount() - 1);
        }
      }
      EndObject();
      return this.GetOsMajor();
    }
  
  
        /// <summary>
        /// Bubble sort on Name. Each pass walks from the end toward pass and moves an item one
        /// place earlier whenever ServerEventBase.x returns a negative value for it and its
        /// predecessor. The loop stops after a pass with no swap. OpenPath reuses only segments
        /// matching the previous pair's path, so this order decides which containers are shared.
        /// </summary>
        private void SortByName(EntryList pairs) 
    {
      // Null or one-item lists are left unchanged.
      if (pairs == null || pairs.ItemCount() <= 1)
        return;
      int last = pairs.ItemCount() - 1;
      bool swapped = false;
      for (int pass = 0; pass < last; pass++)
      {
        swapped = false;
        for (int index = last; index > pass; index--)
        {
          string current = ((NameValuePair)pairs.GetItemAt(index)).Name;
          string previous = ((NameValuePair)pairs.GetItemAt(index - 1)).Name;
          if ((ServerEventBase.x<string, string>(current, previous, 'ˊ', 653)) < 0)
          {
            // Removing the item and inserting it at index - 1 swaps the two neighbours.
            object item = pairs.GetItemAt(index);
            pairs.RemoveAtIndex(index);
            pairs.InsertItem(item, index - 1);
            swapped = true;
          }
        }
        if (!swapped)
          break;
      }
    }
  
  
        /// <summary>
        /// Prepares the output for path's value: it closes the open segments that don't match
        /// path's leading parts and opens the rest. For example, after "a/b" has written
        /// {"a":{"b":, the path "a/c" keeps a, drops b with no closer and writes ,"c":. A following
        /// "d" then drops c and a, writes one '}' and then ,"d":.
        /// </summary>
        private void OpenPath(string path, EntryList openSegments) 
    {
      string[] parts;
      int depth;
      PathSegment segment;
      int added;
      // A name that ODataClient.IsNullOrEmpty reports throws OpmlException 906 before anything is
      // written.
      if ((ODataClient.IsNullOrEmpty(path)))
      {
        throw new OpmlException(906, "Name cannot be empty.");
      }
      // When the lower-cased path matches "/json" under MatchStrings, its first five characters,
      // the length of "/json", are dropped before splitting on '/'.
      if ((TripleDesHelper.MatchStrings<string, string>(FileServer.ToLowerText<string>(path, 345, 'ŕ'), "/json", 417, 402)))
      {
        path = PemEncodingHelper.SubstringFrom(path, 5);
      }
      parts = (string[])PemEncodingHelper.SplitString(path, "/");
      // depth ends as the count of leading parts that equal, ignoring case, the open segment at
      // the same position.
      for (depth = 0; depth < openSegments.ItemCount() && depth < parts.Length; depth++)
      {
        if (!(ODataClient.IsSameIgnoreCase(parts[depth], ((PathSegment)openSegments.GetItemAt(depth)).GetName())))
        {
          break;
        }
      }
      // Segments are removed deepest first. Each one except the last removed emits a closer chosen
      // by its own kind, so removing k segments writes k - 1 closers, and the container of the
      // shallowest removed segment stays open.
      while (openSegments.ItemCount() > depth)
      {
        segment = (PathSegment)openSegments.GetItemAt(openSegments.ItemCount() - 1);
        if (openSegments.ItemCount() - depth > 1)
        {
          if (segment.IsObject())
          {
            EndArray();
          }
          else if (segment.IsArray())
          {
            EndObject();
          }
        }
        openSegments.RemoveAtIndex(openSegments.ItemCount() - 1);
      }
      // Each new part becomes a PathSegment, nested when the path has more than one part. A
      // bracketed part opens an array. Any other part writes a property name, preceded by a new
      // object only when an earlier part was added in this call; the first added part goes into a
      // container still open from the previous path.
      for (added = 0; depth < parts.Length; depth++)
      {
        segment = new PathSegment(parts[depth], (parts.Length > 1));
        if (segment.IsObject())
        {
          BeginArray();
        }
        else
        {
          if (added > 0)
          {
            BeginObject();
          }
          WritePropertyName(segment.GetName());
        }
        added++;
        // Recording the segment lets the next call and Serialize's final unwinding match and close
        // it.
        DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>(openSegments, segment, 'Ş', 334);
      }
    }

    /// <summary>
    /// cdc has to exist before its T is assigned, and the writer starts with no pending comma.
    /// </summary>
    public JsonWriter()
    {
      cdc = new Block16CipherTransform.PlaceholderI();
      needsComma = false;
      cdc.T = new ByteBuffer2();
    }

  }
  sealed internal class PathSegment: ConnectionBase
{
    
        private string segmentName;
    
        private Support.ParseState state;
    
  
        public PathSegment(string name, bool isNested) 
    {
      state = new Support.ParseState();
      segmentName = "";
      // 5 is held only until DetectKind's result replaces it; no DetectKind branch yields 5.
      int initialKind = 5;
      state.k = initialKind;
      segmentName = name;
      int kind = DetectKind(name, isNested);
      state.k = kind;
    }
    
  
        public string GetName() 
    {
      return segmentName;
    }
    
  
        /// <summary>
        /// Returns the raw kind code, which DetectKind limits to 0, 1 or 2.
        /// </summary>
        public int GetOsMajor() 
    {
      return state.k;
    }

  
        public bool IsObject() 
    {
      return state.k == 1;
    }

  
        public bool IsArray() 
    {
      return state.k == 0;
    }
    
  
        /// <summary>
        /// Kind 1 requires a first character '[' and a positive result from EntryAttributes.T for
        /// ']'. Otherwise a part of a multi-part path gets 0 and a lone part gets 2. For example,
        /// "x" gives 0 within "a/x" and 2 on its own.
        /// </summary>
        private static int DetectKind(string name, bool isNested) 
    {
      int closeIndex, kind;
      if (!PemEncodingHelper.IsNullOrShort(name) && CryptoHelpers.GetCharAt<string>(name, 0, 538, 561) == '[')
      {
        closeIndex = EntryAttributes.T<string>(name, ']', 511, 'Ǧ');
        if (closeIndex > 0)
        {
          kind = 1;
        }
        else
        {
          kind = isNested ? 0 : 2;
        }
      }
      else
      {
        kind = isNested ? 0 : 2;
      }
      return kind;
    }
  }
  /// <summary>
  /// Input record for JsonWriter.Serialize: Name is the slash-separated path, Value the text to
  /// emit, and Kind picks bare or quoted output.
  /// </summary>
  sealed internal class NameValuePair: ConnectionBase
{
    
        public string Name;
    
        public string Value;
    
        public int Kind;
    
  
        public NameValuePair(string name, string value, int kind) 
    {
      Name = name;
      Value = value;
      Kind = kind;
    }
  }
  /// <summary>
  /// Holds a title, identifier and category, with the title kept in titleSettings.M.
  /// </summary>
  sealed internal class RequestBody: ConnectionBase
{
    
        private string identifier;
    
        private string category;
    
        private hl.HashSettings titleSettings = new hl.HashSettings();
    
  
        public RequestBody()
    {
    }

  
        public RequestBody(string title, string identifier, string category) 
    {
      titleSettings.M = title;
      this.identifier = identifier;
      this.category = category;
    }
    
  
        public string GetIdentifier() 
    {
      return identifier;
    }
    
  
        public string GetTitle() 
    {
      return (string)titleSettings.M;
    }

  
        public string GetCategory() 
    {
      return category;
    }

  
        /// <summary>
        /// MemberwiseClone copies only field references, so a clone shares titleSettings, and
        /// setting M through either one changes the title of both.
        /// </summary>
        public override object Clone() 
    {
      return MemberwiseClone();
    }

    internal sealed class ReadState
    {
        internal StreamAdapter source;
  
        internal int offset;
  
        internal string tag;
  
        internal int length;
  
        internal bool isComplete;
  
  
        internal ReadState()
        {
        }
    }
}
  /// <summary>
  /// Keeps name, phone number and description in data.A, data.B and data.k, plus a label and an Edm
  /// type name. descriptionEmpty records whether the description was last set empty.
  /// </summary>
  sealed internal class DialupConnection: ConnectionBase
{
    
        private string label;
    
        private bool descriptionEmpty;
    
        private string edmType;
        private Qjc.ConnectionData data = new Qjc.ConnectionData();
  
        public DialupConnection()
    {
    }

  
        public DialupConnection(string phoneNumber, string description) 
    {
      SetPhoneNumber(phoneNumber);
      SetDescription(description);
    }
    
    
        public DialupConnection(string phoneNumber, string description, string edmType) 
    {
      SetPhoneNumber(phoneNumber);
      SetDescription(description);
      SetEdmType(edmType);
    }

  
        public string GetName() 
    {
      return (string)data.A;
    }

  
        public void SetName(string name) 
    {
      data.A = name;
    }
    
  
        public string GetOsMajor() 
    {
      return (string)data.B;
    }

  
        public void SetPhoneNumber(string phoneNumber) 
    {
      data.B = phoneNumber;
    }
    
  
        public string GetDescription() 
    {
      return (string)data.k;
    }

  
        /// <summary>
        /// Also refreshes descriptionEmpty with ODataClient.IsNullOrEmpty, so IsValid4 follows the
        /// latest description.
        /// </summary>
        public void SetDescription(string description) 
    {
      data.k = description;
      this.descriptionEmpty = ODataClient.IsNullOrEmpty(description);
    }
    
  
        public string GetLabel() 
    {
      return label;
    }
    
  
        internal void SetLabel(string value) 
    {
      label = value;
    }
    
  
        public bool IsValid4() 
    {
      return descriptionEmpty;
    }

  
        /// <summary>
        /// Setting true also blanks the description so flag and text agree. Setting false leaves
        /// the description as it is, even when it is empty.
        /// </summary>
        public void SetValid(bool value) 
    {
      descriptionEmpty = value;
      if (value)
      {
        data.k = "";
      }
    }
    
  
        public string GetEdmType() 
    {
      return edmType;
    }

  
        public void SetEdmType(string value) 
    {
      edmType = value;
    }
    
  
        /// <summary>
        /// Maps edmType to a Serialize kind: 3 when IndexOfString finds Edm.Double, Edm.Float or
        /// Edm.Int in it, 4 for Edm.Boolean, and 2 otherwise or when IsNullOrShort reports it. For
        /// example, "Edm.Int32" gives 3 and is written bare, while "Edm.String" gives 2 and is
        /// quoted.
        /// </summary>
        public int GetNetVersion() 
    {
      int kind;
      if (!(PemEncodingHelper.IsNullOrShort(edmType)))
      {
        if (nsoftware.core.CHTTPContextWrapper.IndexOfString<string, string>(edmType, "Edm.Double", 820, '̟') >= 0 || nsoftware.core.CHTTPContextWrapper.IndexOfString<string, string>(edmType, "Edm.Float", 367, 'ń') >= 0 || nsoftware.core.CHTTPContextWrapper.IndexOfString<string, string>(edmType, "Edm.Int", 756, '˟') >= 0)
        {
          kind = 3;
        }
        else if (nsoftware.core.CHTTPContextWrapper.IndexOfString<string, string>(edmType, "Edm.Boolean", 864, '͋') >= 0)
        {
          kind = 4;
        }
        else
        {
          kind = 2;
        }
      }
      else
      {
        kind = 2;
      }
      return kind;
    }

  
        public override object Clone() 
    {
      return MemberwiseClone();
    }
}
  sealed internal class ReferentialAssociation: EdmxElement
{

        private string summary;
    
        private int multiplicity;
    
        private int currentIndex;
    
        private bool containsTarget;
        private Qeb.RelationshipData relationshipData = new Qeb.RelationshipData();


        public ReferentialAssociation() 
    {
      referenceName = "";
      relationshipData.i = "";
      summary = "";
      referenceType = "";
      multiplicity = 0;
      sourceName = "";
      rawAttribute = 0;
      endName = "";
      endRole = "";
      fromRole = "";
      toRole = 0;
      elementText = "";
      relationshipData.q = "";
      typeName = "";
      ownerList = new EntryList();
      currentIndex = 0;
      relationshipData.J = true;
      containsTarget = false;
    }

  
        /// <summary>
        /// Every field is reset first, so fields the branch does not read keep these defaults.
        /// Schema version 2 reads the Type, Partner, Nullable and ContainsTarget attributes, an
        /// OnDelete child and numbered ReferentialConstraint children. Any other version reads only
        /// Relationship, FromRole and ToRole.
        /// </summary>
        public ReferentialAssociation(string name, MarkupParser parser, int schemaVersion) : base(name, parser, schemaVersion)
    {
      referenceName = "";
      relationshipData.i = "";
      summary = "";
      referenceType = "";
      multiplicity = 0;
      sourceName = "";
      rawAttribute = 0;
      endName = "";
      endRole = "";
      fromRole = "";
      toRole = 0;
      elementText = "";
      relationshipData.q = "";
      typeName = "";
      ownerList = new EntryList();
      currentIndex = 0;
      relationshipData.J = true;
      containsTarget = false;
      if (schemaVersion == 2)
      {
        relationshipData.q = parser.GetAttributeValueByName("Type");
        typeName = parser.GetAttributeValueByName("Partner");
        // Nullable stays true unless the attribute equals "false" under AreEqual. ContainsTarget
        // is true only when it equals "true".
        relationshipData.J = !(XmlName.AreEqual<string, string>(parser.GetAttributeValueByName("Nullable"), "false", 76, 59));
        containsTarget = XmlName.AreEqual<string, string>(parser.GetAttributeValueByName("ContainsTarget"), "true", 153, 238);
        // Action maps Cascade to 1, SetNull to 2 and SetDefault to 3, ignoring case, and anything
        // else to 0. ValidateXPath("..") then steps back to the parent, so later lookups start
        // from the property element again.
        if (parser.HasXPathTarget("OnDelete"))
        {
          string action = parser.GetAttributeValueByName("Action");
          if (ODataClient.IsSameIgnoreCase(action, "Cascade"))
          {
            rawAttribute = 1;
          }
          else if (ODataClient.IsSameIgnoreCase(action, "SetNull"))
          {
            rawAttribute = 2;
          }
          else if (ODataClient.IsSameIgnoreCase(action, "SetDefault"))
          {
            rawAttribute = 3;
          }
          else
          {
            rawAttribute = 0;
          }
          parser.ValidateXPath("..");
        }
        // The list is cleared before filling. index++ inside the condition probes
        // ReferentialConstraint[1], [2] and so on, and stops at the first position HasXPathTarget
        // rejects. Each child found adds a Property/ReferencedProperty pair and steps back with
        // "..".
        TableInfoCollection.ClearArrayList<System.Collections.ArrayList>(ownerList, 707, 672);
        for (int index = 1; parser.HasXPathTarget("ReferentialConstraint[" + index++ + "]"); )
        {
          ReferentialPair pair = new ReferentialPair(parser.GetAttributeValueByName("Property"), parser.GetAttributeValueByName("ReferencedProperty"));
          DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>(ownerList, pair, '϶', 998);
          parser.ValidateXPath("..");
        }
      }
      else
      {
        referenceName = parser.GetAttributeValueByName("Relationship");
        relationshipData.i = parser.GetAttributeValueByName("FromRole");
        endName = parser.GetAttributeValueByName("ToRole");
      }
    }


        public string GetDnTag() 
    {
      return relationshipData.i as string;
    }
    
  
        public string GetNetVersion() 
    {
      return summary;
    }
    
  
        public void SetSummary(string value) 
    {
      summary = value;
    }
    
  
        public string GetAssociationName() 
    {
      return (string)referenceType;
    }

  
        public void SetAssociationName(string value) 
    {
      referenceType = value;
    }
    
  
        public int GetMultiplicity() 
    {
      return multiplicity;
    }

  
        public void SetMultiplicity(int value) 
    {
      multiplicity = value;
    }
    
  
        public string GetOwnerName() 
    {
      return (string)sourceName;
    }

  
        public void SetOwnerName(string value) 
    {
      sourceName = value;
    }
    
  
        public int GetOnDeleteAction() 
    {
      return rawAttribute;
    }

  
        public void SetOnDeleteAction(int value) 
    {
      rawAttribute = value;
    }
    
  
        /// <summary>
        /// Passes the stored Relationship attribute through the inherited ResolveName.
        /// </summary>
        public string GetRelationshipName() 
    {
      return ResolveName(referenceName) as string;
    }
    
  
        public string GetToRole() 
    {
      return (string)endName;
    }

    
        public string GetTargetName() 
    {
      return endRole as string;
    }
    
  
        public void SetTargetName(string value) 
    {
      endRole = value;
    }
    
  
        public string GetContent() 
    {
      return (string)fromRole;
    }

  
        public void SetPartnerName(string value) 
    {
      fromRole = value;
    }
    
  
        public int GetRank() 
    {
      return toRole;
    }

  
        public void SetRank(int value) 
    {
      toRole = value;
    }
    
  
        public string GetNameValue() 
    {
      return elementText as string;
    }
    
  
        public void SetNameValue(string value) 
    {
      elementText = value;
    }
    
  
        public bool IsContainsTarget() 
    {
      return containsTarget;
    }
    
  
        public bool IsNullable() 
    {
      return relationshipData.J;
    }

  
        public string GetPartnerEnd() 
    {
      return typeName as string;
    }
    
  
        public int GetConstraintCount() 
    {
      return ownerList.ItemCount();
    }
    
  
        public int GetCurrentIndex() 
    {
      return currentIndex;
    }

  
        public void SetCurrentIndex(int value) 
    {
      currentIndex = value;
    }
    
  
        /// <summary>
        /// Reads the pair at currentIndex, which callers move with SetCurrentIndex. An index at or
        /// past the constraint count gives "" instead of failing; with two constraints, index 2
        /// gives "".
        /// </summary>
        public string GetCurrentProperty() 
    {
      string property;
      if (currentIndex >= ownerList.ItemCount())
      {
        property = "";
      }
      else
      {
        ReferentialPair pair = (ReferentialPair)ownerList.GetItemAt(currentIndex);
        property = pair.GetProperty();
      }
      return property;
    }
    
  
        /// <summary>
        /// Same bounds rule as GetCurrentProperty, returning the ReferencedProperty side of the
        /// pair.
        /// </summary>
        public string GetCurrentReferencedProperty() 
    {
      string referencedProperty;
      if (currentIndex >= ownerList.ItemCount())
      {
        referencedProperty = "";
      }
      else
      {
        ReferentialPair pair = (ReferentialPair)ownerList.GetItemAt(currentIndex);
        referencedProperty = pair.GetOsMajor();
      }
      return referencedProperty;
    }
    
  
        public string GetTypeName() 
    {
      return relationshipData.q as string;
    }
    
  
        public string GetRelationship() 
    {
      return (string)referenceName;
    }
    
  
        /// <summary>
        /// Shallow copy: the clone shares ownerList and relationshipData, so a change made through
        /// either object to those is seen by both.
        /// </summary>
        public override object Clone() 
    {
      return MemberwiseClone();
    }

    internal sealed class DeleteRule
    {
        internal EcDomainParameters constraint;
  
        internal string action;
  
  
        internal DeleteRule()
        {
        }
    }
  }
  /// <summary>
  /// Stores one constraint's Property in propertySettings.M and its ReferencedProperty in the
  /// inherited Prefix, which GetOsMajor returns.
  /// </summary>
  sealed internal class ReferentialPair: ConnectionBase
{

        private hl.HashSettings propertySettings = new hl.HashSettings();

        public ReferentialPair(string property, string referencedProperty) 
    {
      propertySettings.M = "";
      Prefix = "";
      propertySettings.M = property;
      Prefix = referencedProperty;
    }


        public string GetProperty() 
    {
      return (string)propertySettings.M;
    }
    
  
        public string GetOsMajor() 
    {
      return Prefix as string;
    }

  
        public override object Clone() 
    {
      return MemberwiseClone();
    }
    }
  /// <summary>
  /// Keeps the EntityType attribute read by the parsing constructor; the parameterless constructor
  /// leaves it "".
  /// </summary>
  sealed internal class EntityTypeRef: EdmxElement
{
    
        private hl.HashSettings entityTypeSettings = new hl.HashSettings();
    
  
        public EntityTypeRef()
    {
      entityTypeSettings.M = "";
    }
    
    
        public EntityTypeRef(string name, MarkupParser parser, int schemaVersion) : base(name, parser, schemaVersion)
    {
      entityTypeSettings.M = "";
      entityTypeSettings.M = parser.GetAttributeValueByName("EntityType");
    }
    
  
        public string GetEntityType() 
    {
      return (string)entityTypeSettings.M;
    }
    
  
        public override object Clone() 
  {
      return MemberwiseClone();
    }
  }
}
