/*
 * Models one feed element as a name, a content string, a list of child elements held as the items
 * of the base list, and a separate attribute list, and turns the element into markup. ParseNode
 * fills an element from parsed markup, and the path methods read and set child values by name.
 * WriteTo emits the start tag, content and end tag, recursing into children through WriteContent.
 * IsDirty records edits since the last WriteTo, and EscapeMode, where 0 means escaped, is pushed
 * down to every child during writing. Elements whose names hit the image/ or textinput/ tests
 * produce no output.
 */
using Asn1Codec;
using System;
using System.Collections;

namespace Asn1Codec
{
      internal class FeedElement : NamespaceList
      {
            public const int KindPlain = 0;
            public const int KindChecked = 1;
            /// <summary>
            /// Text content of this element. When ParseNode takes children in, it also holds their
            /// source text; see ParseNode.
            /// </summary>
            private String content;
            /// <summary>
            /// Set by SetPathValue and by the subclass constructors and setters, and cleared by
            /// WriteTo and Reset. FeedItem uses it to decide whether its cached markup must be
            /// rebuilt.
            /// </summary>
            internal bool IsDirty = false;
            /// <summary>
            /// Despite its name, this holds the attributes as QualifiedName entries, which
            /// FindAttribute and WriteAttributes read. Child elements are the items of this list
            /// object itself.
            /// </summary>
            internal NamespaceList Children;
            internal NamespaceList Attributes;
            /// <summary>
            /// A value of 0 escapes content on output, and any other value writes it raw.
            /// WriteContent copies the parent's value onto each child, overwriting whatever the
            /// child had.
            /// </summary>
            public int EscapeMode = 0;
            private hl.HashSettings elementName;
            /// <summary>
            /// Cached markup that FeedItem fills and that GetXml returns while IsDirty is false.
            /// </summary>
            internal string RawXml;
            internal string TrailingText;

            public FeedElement(string name, string text)

            {
                  elementName = new hl.HashSettings();
                  elementName.M = "";
                  content = "";
                  IsDirty = false;
                  Children = new NamespaceList();
                  Attributes = new NamespaceList();
                  EscapeMode = 0;
                  elementName.M = name;



                  content = text;

            }

            /// <summary>
            /// The field defaults are set before ParseNode so that it can overwrite the name, the
            /// attribute list and the content.
            /// </summary>
            public FeedElement(MarkupParser parser, XmlElement element, bool includeChildren)
            {
                  elementName = new hl.HashSettings();
                  elementName.M = "";
                  content = "";
                  IsDirty = false;
                  Children = new NamespaceList();
                  Attributes = new NamespaceList();
                  EscapeMode = 0;


                  ParseNode(parser, element, includeChildren);


            }

            /// <summary>
            /// Takes the name, attribute list and text from a parsed node. With includeChildren
            /// false, only the node's own text is kept. With it true, each direct child's text, cut
            /// from the parser's input, is appended, so nested elements end up as content text
            /// rather than as FeedElement children.
            /// </summary>
            protected internal void ParseNode(MarkupParser parser, XmlElement element, bool includeChildren)
            {
                  elementName.M = element.GetLocation();

                  ConnectionBase parent = element.GetParent();

                  // Both tests lower-case the parent name, so "textInput" is matched too.
                  if ((parent is XmlElement) && (FileServer.ToLowerText<string>(((XmlElement)parent).GetLocation(), 982, 'Ϛ') == "image"))
                  {

                        // For example, a title under an image element becomes image/title, the
                        // name that FeedChannel's image keys look up.
                        elementName.M = AtomFeed.ConcatValues<string, string>("image/", elementName.M, 40, 17);
                  }
                  else if ((parent != null) && (FileServer.ToLowerText<string>((parent as XmlElement).GetLocation(), 982, 'Ϛ') == "textinput"))
                  {
                        // The prefix is always textInput/, whatever the parent's case, which
                        // matches FeedChannel's textInput/ keys.
                        elementName.M = AtomFeed.ConcatValues<string, string>("textInput/", elementName.M, 637, 580);
                  }

                  // The node's declaration list becomes this element's attribute list, replacing
                  // the empty one from the constructor, so WriteAttributes later writes those
                  // declarations back out.
                  Children = element.NamespaceDeclarations;


                  object node = element;
                  int capacity = 16;
                  if (includeChildren)
                  {
                        // Capacity is only a starting size for the builder. The span between the
                        // node's Mark and Ordinal is used when child text will be appended.
                        capacity = (node as XmlElement).Mark - (node as XmlElement).Ordinal;
                  }

                  object builder = new TextBuilder(capacity);
                  (builder as TextBuilder).Append(PrimaryChannel.ConvertToString<object>((node as XmlElement).Text, 675, '˨'));

                  if (includeChildren)
                  {
                        ConnectionBase child = (node as XmlElement).GetFirstChild();

                        while (child != null)
                        {
                              (builder as TextBuilder).Append(parser.GetSubstringAt(((XmlElement)child).Rank, (child as XmlElement).Weight));

                              child = ((XmlElement)child).GetNextSibling();
                        }
                  }


                  content = (builder as TextBuilder).ToText();



            }

            /// <summary>
            /// Counts direct children whose name equals the argument exactly, with case, and
            /// returns the count as a string. FeedChannel and FeedItem hide this name with setters,
            /// so on those objects it is reachable only through a FeedElement reference.
            /// </summary>
            public String CountMatches(String name)
            {


                  int index;
                  int count = index = 0;

                  while (index < ItemCount())
                  {
                        object child = ChildAt(index);
                        if ((child as FeedElement).GetName() == name)
                        {
                              count++;
                        }


                        index++;
                  }

                  return NumberBlock.JoinPair<object, object>("", (object)count, 829, 888) as string;
            }

            /// <summary>
            /// Splits the path at '@'. The first part picks a child through FindElement, and the
            /// second, if present, names an attribute of that child. A missing child gives "", but
            /// a present child without the attribute gives null. For example, category@domain on an
            /// element with a category child but no domain attribute returns null.
            /// </summary>
            public String GetPathValue(String path)
            {
                  object parts = TextCodec3.SplitString(path, "@");

                  object element = FindElement(((string[])parts)[0]);

                  object result;
                  if (element as FeedElement == null)
                  {
                        result = "";
                  }
                  else
                  {
                        if ((parts as string[]).Length > 1)
                        {
                              result = (element as FeedElement).GetChildValue(((string[])parts)[1]);
                        }
                        else
                        {
                              result = (element as FeedElement).GetValue();
                        }
                  }


                  return (string)result;
            }
            /// <summary>
            /// A missing child is created with the path's element name and appended at the end. The
            /// value then goes to the child's content or, for a path with '@', to the named
            /// attribute.
            /// </summary>
            public void SetPathValue(string path, string text)
            {


                  object parts = TextCodec3.SplitString(path, "@");

                  object element = FindElement(((string[])parts)[0]);

                  if (element as FeedElement == null)
                  {
                        element = new FeedElement((parts as string[])[0], "");
                        DavLockEntry.AddAndGetIndex<ArrayList, object>(this, (FeedElement)element, 'ɕ', 581);
                  }


                  if ((parts as string[]).Length > 1)
                  {
                        (element as FeedElement).SetChildValue(((string[])parts)[1], text);
                  }
                  else
                  {
                        (element as FeedElement).SetValue(text);
                  }

                  // Only this element is marked dirty; the changed child's IsDirty is left as it
                  // was.
                  IsDirty = true;




            }

            public string GetName()
            {
                  return this.elementName.M;
            }

            public String GetValue()
            {
                  return content;
            }

            public void SetValue(String text)
            {
                  content = text;
            }


            /// <summary>
            /// Returns null, not "", when no attribute has that local name, and GetPathValue passes
            /// that null through.
            /// </summary>
            public String GetChildValue(String name)
            {


                  QualifiedName attribute = FindAttribute(name);

                  return attribute == null ? null : attribute.R;
            }

            /// <summary>
            /// A linear scan by local name only, so a prefix plays no part. Of two attributes that
            /// differ only in prefix, the first one wins.
            /// </summary>
            private QualifiedName FindAttribute(string name)
            {
                  int index = 0;


                  while (index < Children.ItemCount())
                  {
                        if (((QualifiedName)Children.GetItem(index)).GetLocalName() == name)
                        {
                              return (QualifiedName)Children.GetItem(index);
                        }

                        index++;
                  }

                  return null;
            }
            /// <summary>
            /// Updates the first attribute with that local name, or appends a new entry carrying
            /// the name. It does not set IsDirty; SetPathValue does that.
            /// </summary>
            public void SetChildValue(String name, String text)
            {


                  object attribute = FindAttribute(name);

                  if (attribute as QualifiedName == null)
                  {
                        DavLockEntry.AddAndGetIndex<ArrayList, object>(this.Children, (attribute = new QualifiedName()), 'ř', 329);
                        ((QualifiedName)attribute).localName = name;
                  }

                  ((QualifiedName)attribute).R = text;
            }

            /// <summary>
            /// The explicit cast throws InvalidCastException if an item is not a FeedElement.
            /// </summary>
            public FeedElement ChildAt(int index)
            {
                  return (FeedElement)GetItem(index);
            }

            /// <summary>
            /// Children are tried in list order, each first for an exact name match and then for
            /// the bracket form. A name ending in ']' reaches a later child: at the first child
            /// that passes the test against name, the text between '[' and the last character
            /// becomes an offset added to that child's position. Null comes back when nothing
            /// matches.
            /// </summary>
            public FeedElement FindElement(string name)
            {


                  int index = 0;

                  while (index < ItemCount())
                  {
                        object child = ChildAt(index);

                        if ((child as FeedElement).GetName() == name)
                        {
                              return (FeedElement)child;
                        }
                        else if ((TripleDesHelper.MatchStrings<string, string>(name, ((FeedElement)child).GetName(), 453, 502)) && (Poly1305Mac.EndsWithText<string, string>(name, "]", 'ƙ', 'Ʊ')))
                        {
                              return ChildAt(index + KeyStoreEntry.LookupTableIndex<string>(TextCodec3.SubstringRange(name, nsoftware.core.CHTTPContextWrapper.IndexOfString<string, string>(name, "[", 705, '˪') + 1, StringLengthHelper.J<string>(name, 470, 501) - 1), 'Ǜ', 430));
                        }

                        index++;
                  }

                  return null;
            }

            /// <summary>
            /// Writes the opening tag with its attributes. When HasContent is true, the tag is left
            /// open, with a line break only when the content check fails. Otherwise the tag closes
            /// itself with '/&gt;' and WriteEnd adds nothing. HasContent here is always
            /// FeedElement's bool version, even on a subclass.
            /// </summary>
            public void WriteStart(TextBuilder builder)
            {

                  if ((TripleDesHelper.MatchStrings<string, string>(this.elementName.M, "image/", 823, 772)) || (TripleDesHelper.MatchStrings<string, string>(FileServer.ToLowerText<string>(this.elementName.M, 459, 'Ǉ'), "textinput/", 631, 580)))
                  {
                  }
                  else
                  {
                        builder.Append(AtomFeed.ConcatValues<string, string>("<", this.elementName.M, 134, 191));
                        WriteAttributes(builder);

                        if (this.HasContent())
                        {
                              builder.Append(StringLengthHelper.J<string>(content, 483, 448) > 0 ? ">" : ">\r\n");
                        }
                        else
                        {
                              builder.Append("/>\r\n");
                        }
                  }
            }
            /// <summary>
            /// True when content passes its check or there is at least one child. WriteStart,
            /// WriteContent and WriteEnd all test it, which keeps them agreeing on whether a
            /// closing tag exists.
            /// </summary>
            public bool HasContent()
            {

                  return (StringLengthHelper.J<string>(content, 850, 881) > 0 || ItemCount() > 0);
            }

            /// <summary>
            /// Erstellt XML für nicht descendant Properties
            /// </summary>
            public void WriteAttributes(TextBuilder builder)
            {

                  // Each pair is written as ` prefix:name="value"`; the prefix part is left out
                  // when it is empty, and the value is escaped with quotes turned into &quot;.
                  for (int index = 0, count = Children.ItemCount(); index < count; index++)
                  {
                        // The list read here is Children, which holds the attributes, not the
                        // Attributes field.
                        object attribute = Children.GetItem(index);

                        builder.Append(" ");

                        if (StringLengthHelper.J<string>(((QualifiedName)attribute).prefix, 139, 168) > 0)
                        {
                              builder.Append(AtomFeed.ConcatValues<string, string>(((QualifiedName)attribute).prefix, ":", 224, 217));
                        }
                        builder.Append(ErrorCodes3.JoinStrings<string, string, string, string>(((QualifiedName)attribute).localName, "=\"", EscapeXml(((QualifiedName)attribute).R, true), "\"", 417, 452));
                  }
            }
            /// <summary>
            /// Writes a closing tag exactly when WriteStart left a tag open, since both test the
            /// same prefixes and HasContent. Changing the content between the two calls would break
            /// that pairing.
            /// </summary>
            public void WriteEnd(TextBuilder builder)
            {
                  if ((TripleDesHelper.MatchStrings<string, string>(this.elementName.M, "image/", 375, 324)) || (TripleDesHelper.MatchStrings<string, string>(FileServer.ToLowerText<string>(this.elementName.M, 132, '\u0088'), "textinput/", 468, 487)))
                  {
                        return;
                  }


                  if (this.HasContent())
                  {
                        builder.Append("</" + this.elementName.M + ">\r\n");
                  }

            }
            /// <summary>
            /// Erstellt XML für descendant Properties
            /// </summary>
            public string ToXmlString()
            {
                  object builder = new TextBuilder();
                  this.WriteContent(builder as TextBuilder);


                  return (builder as TextBuilder).ToText() as String;
            }

            /// <summary>
            /// Content is escaped, without quote escaping, when EscapeMode is 0. Each child first
            /// receives this element's EscapeMode as a lasting change, then writes itself in full
            /// through WriteTo, which also clears the child's IsDirty.
            /// </summary>
            public virtual void WriteContent(TextBuilder builder)
            {
                  if ((TripleDesHelper.MatchStrings<string, string>(this.elementName.M, "image/", 231, 212)) || (TripleDesHelper.MatchStrings<string, string>(FileServer.ToLowerText<string>(this.elementName.M, 441, 'Ƶ'), "textinput/", 515, 560)))
                  {
                        return;
                  }

                  if (this.HasContent())
                  {
                        builder.Append(EscapeMode == 0 ? EscapeXml(content, false) : content);

                        for (int index = 0, count = ItemCount(); index < count; index++)
                        {
                              ChildAt(index).SetEscapeMode(EscapeMode);
                              ChildAt(index).WriteTo(builder);
                        }
                  }
            }

            public int GetEscapeMode()
            {
                  return EscapeMode;
            }

            public void SetEscapeMode(int mode)
            {
                  EscapeMode = mode;
            }

            /// <summary>
            /// Replaces &lt;, &gt; and &amp; with entities and, when escapeQuotes is set, a double
            /// quote with &amp;quot;. Apostrophes and every other character pass through. For
            /// example, a"&lt;b gives a"&amp;lt;b, or a&amp;quot;&amp;lt;b with escapeQuotes.
            /// </summary>
            private static String EscapeXml(String text, bool escapeQuotes)
            {
                  object builder = new TextBuilder();

                  for (int index = 0, length = StringLengthHelper.J<string>(text, 768, 803); index < length; index++)
                  {
                        char character = CryptoHelpers.GetCharAt<string>(text, index, 16, 59);

                        switch (character)
                        {
                              case '\t':
                              case '\n':
                              case '\r':
                              case ' ':
                                    (builder as TextBuilder).Append(character);
                                    break;
                              case '"':
                                    if (escapeQuotes)
                                    {
                                          (builder as TextBuilder).Append("&quot;");
                                    }
                                    else
                                    {
                                          (builder as TextBuilder).Append(character);
                                    }
                                    break;
                              case '<':
                                    (builder as TextBuilder).Append("&lt;");
                                    break;
                              case '>':
                                    (builder as TextBuilder).Append("&gt;");
                                    break;
                              case '&':
                                    (builder as TextBuilder).Append("&amp;");
                                    break;
                              default:
                                    (builder as TextBuilder).Append(character);
                                    break;
                        }
                  }

                  return ((builder as TextBuilder).ToText() as string);
            }

            /// <summary>
            /// IsDirty is cleared after writing, even for image/ and textinput/ elements that wrote
            /// nothing.
            /// </summary>
            public void WriteTo(TextBuilder builder)
            {

                  this.WriteStart(builder);
                  this.WriteContent(builder);
                  this.WriteEnd(builder);


                  IsDirty = false;
            }

            /// <summary>
            /// Empties the children, both attribute lists and the content. Only an element named
            /// item loses its name; any other name stays, so a reset channel is still named
            /// channel.
            /// </summary>
            public virtual void Reset()
            {
                  HashWriter.ClearArrayList<ArrayList>(this, 345, 314); HashWriter.ClearArrayList<ArrayList>(this.Children, 998, 901); HashWriter.ClearArrayList<ArrayList>(this.Attributes, 866, 769);

                  if (this.elementName.M == "item")
                  {
                        this.elementName.M = "";
                  }

                  this.content = "";


                  IsDirty = false;
            }

            public override object Clone()
            {
                  return base.Clone();
            }

      }
}
