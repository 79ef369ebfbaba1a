/*
 * Represents a feed item: fixed keys map its properties to child elements or to attributes on
 * them, which are read and written through the base path methods. An item can be built from
 * values, from a parsed node, or from a markup string passed to CountMatches. GetXml returns
 * cached markup until an edit sets IsDirty, and then regenerates it through WriteTo. The guid's
 * isPermaLink attribute is kept in step with a bool field, and the order of calls matters. Several
 * members hide base names, so the item's own getters call base.GetPathValue explicitly.
 */
using nsoftware.Sys.Internal.Public;
using System;
using System.Collections;
using Asn1Codec;

namespace Asn1Codec
{
      internal sealed class FeedItem : FeedElement
      {
            #region Property names
            public const String ItemTitleKey = "title";
            public const String ItemDescriptionKey = "description";
            public const String ItemLinkKey = "link";
            public const String ItemAuthorKey = "author";
            public const String ItemCommentsKey = "comments";
            public const String ItemPubDateKey = "pubDate";
            public const String ItemSourceKey = "source";
            public const String ItemSourceUrlKey = "source@url";
            public const String ItemCategoryKey = "category";
            public const String ItemCategoryDomainKey = "category@domain";
            public const String ItemGuidKey = "guid";
            public const String ItemGuidIsPermaLinkKey = "guid@isPermaLink";
            /// <summary>
            /// The enclosure keys are all attributes of one enclosure child, so setting any of them
            /// creates that child with empty content.
            /// </summary>
            public const String ItemEnclosureLengthKey = "enclosure@length";
            public const String ItemEnclosureTypeKey = "enclosure@type";
            public const String ItemEnclosureUrlKey = "enclosure@url";


            #endregion

            #region Class members

            /// <summary>
            /// Defaults to true. SetGuid and SetIsPermaLink write it into the guid's isPermaLink
            /// attribute, and GetIsPermaLink refreshes it from that attribute.
            /// </summary>
            private bool isPermaLink = true;



            #endregion

            #region Constructors

            public FeedItem()
                  : this("", "", "")
            {
            }

            public FeedItem(String title, String description)
                  : this(title, description, "")
            {
            }

            /// <summary>
            /// Title, description and link children are always created, in that order, even for
            /// empty arguments.
            /// </summary>
            public FeedItem(String title, String description, String link)
                  : base("item", "")
            {

                  RawXml = "";
                  this.TrailingText = "";


                  this.isPermaLink = true;
                  IsDirty = true;
                  SetTitle(title);
                  SetDescription(description);
                  SetLink(link);

            }

            /// <summary>
            /// The base constructor parses the node. This constructor then builds RawXml as an item
            /// tag holding an xmlns declaration for each entry of the node's attribute list,
            /// wrapped around the node's source text. IsDirty stays false, so GetXml returns that
            /// text until an edit.
            /// </summary>
            internal FeedItem(MarkupParser parser, XPathNode element, bool includeChildren)
                  : base(parser, element, includeChildren)
            {
                  RawXml = "";
                  this.TrailingText = "";
                  this.isPermaLink = true;

                  object builder = new TextBuilder2("<item");


                  for (int index = 0, length = element.Attributes.ItemCount(); index < length; index++)
                  {
                        NameValueAttribute attribute = (NameValueAttribute)element.Attributes.GetItem(index);

                        // An entry whose GetTag value passes the check becomes xmlns:tag="value";
                        // any other entry becomes a default xmlns="value". Values from GetOsMajor
                        // are inserted without escaping.
                        if (StringLengthHelper.J<string>(attribute.GetTag(), 613, 582) > 0)
                        {
                              (builder as TextBuilder2).Append(" xmlns:" + attribute.GetTag() + "=\"" + attribute.GetOsMajor() + "\"");
                        }
                        else
                        {
                              (builder as TextBuilder2).Append(" xmlns=\"" + attribute.GetOsMajor() + "\"");
                        }

                  }

                  (builder as TextBuilder2).Append(">" + parser.GetSubstringAt(element.Rank, element.Weight) + "</item>");

                  RawXml = (builder as TextBuilder2).ToText();
            }

            #endregion

            #region Public Property Accessors

            /// <summary>
            /// Rebuilds only when dirty, and WriteTo clears IsDirty, so the rebuilt text is reused
            /// until the next edit. When the item is not dirty, RawXml comes back exactly as parsed
            /// or as passed to CountMatches.
            /// </summary>
            public String GetXml()
            {

                  if (IsDirty)
                  {
                        object builder = new TextBuilder2();
                        this.WriteTo(builder as TextBuilder2);
                        RawXml = (builder as TextBuilder2).ToText();
                  }



                  return RawXml;
            }

            /// <summary>
            /// Replaces this item's contents with those parsed from xml. Reset comes first so that
            /// earlier children are dropped and the item name is cleared. ParseNode then sets the
            /// name, attributes and text from the root. Each direct child becomes a FeedElement
            /// that keeps its own nested markup as content text.
            /// </summary>
            public new void CountMatches(String xml)
            {

                  this.Reset();


                  object parser = new MarkupParser(this, new object());

                  (parser as MarkupParser).WriteElement(xml, true);
                  ConnectionBase root = (parser as MarkupParser).currentNode;
                  ParseNode(parser as MarkupParser, root as XPathNode, false);
                  object child = (root as XPathNode).GetFirstChild();
                  while (child != null)
                  {


                        FeedElement element = new FeedElement(parser as MarkupParser, child as XPathNode, true);

                        DavLockEntry.AddAndGetIndex<ArrayList, object>(this, element, 'Ƥ', 436);

                        child = (child as XPathNode).GetNextSibling();
                  }


                  // The input string itself is cached and IsDirty is cleared, so GetXml returns
                  // xml unchanged until a setter runs.
                  RawXml = xml;
                  IsDirty = false;
            }




            public String GetAuthor()
            {
                  // The getters say base explicitly because this class hides GetPathValue with the
                  // author setter.
                  return (base.GetPathValue(ItemAuthorKey) as string);
            }

            /// <summary>
            /// Returns the category value, not this element's content.
            /// </summary>
            public new String GetValue()
            {
                  return (base.GetPathValue(ItemCategoryKey) as string);
            }

            public String GetCategoryDomain()
            {
                  return (base.GetPathValue(ItemCategoryDomainKey) as string);
            }

            /// <summary>
            /// Returns the comments value, not markup.
            /// </summary>
            public new String ToXmlString()
            {
                  return (base.GetPathValue(ItemCommentsKey) as string);
            }

            public String GetDescription()
            {
                  return (base.GetPathValue(ItemDescriptionKey) as string);
            }

            public String GetEnclosureLength()
            {
                  return base.GetPathValue(ItemEnclosureLengthKey);
            }
            public String GetEnclosureType()
            {
                  return (base.GetPathValue(ItemEnclosureTypeKey) as string);
            }
            public String GetEnclosureUrl()
            {
                  return (base.GetPathValue(ItemEnclosureUrlKey) as string);
            }
            /// <summary>
            /// Returns the guid value; SetIsPermaLink tests it under this name.
            /// </summary>
            public new String HasContent()
            {
                  return base.GetPathValue(ItemGuidKey);
            }
            public bool GetIsPermaLink()
            {


                  // When the isPermaLink attribute passes the check, the field is overwritten with
                  // whether the attribute equals "true" exactly, so "True" or "1" read as false.
                  // Otherwise the stored field, true by default, is returned. The overwrite means
                  // a later SetGuid writes the value just read.
                  if (base.GetPathValue(ItemGuidIsPermaLinkKey) != null && StringLengthHelper.J<string>(base.GetPathValue(ItemGuidIsPermaLinkKey), 740, 711) > 0)
                  {
                        isPermaLink = base.GetPathValue(ItemGuidIsPermaLinkKey) == "true";
                  }

                  return isPermaLink;
            }

            public String GetLink()
            {
                  return (base.GetPathValue(ItemLinkKey) as string);
            }

            public String GetPubDate()
            {
                  return (base.GetPathValue(ItemPubDateKey) as string);
            }

            public String GetSource()
            {
                  return base.GetPathValue(ItemSourceKey);
            }
            public String GetSourceUrl()
            {
                  return base.GetPathValue(ItemSourceUrlKey);
            }
            public String GetTitle()
            {
                  return (base.GetPathValue(ItemTitleKey) as string);
            }
            #endregion

            #region Property Accessors

            /// <summary>
            /// Sets the author. It hides the base path getter, which is why the getters above call
            /// base explicitly.
            /// </summary>
            public new void GetPathValue(String author)
            {
                  this.SetPathValue(ItemAuthorKey, author);
            }
            public new void SetValue(String category)
            {
                  this.SetPathValue(ItemCategoryKey, category);
            }
            /// <summary>
            /// Sets the category domain attribute, creating an empty category child if none exists.
            /// </summary>
            public new void GetChildValue(String domain)
            {
                  this.SetPathValue(ItemCategoryDomainKey, domain);
            }
            public void SetComments(String comments)
            {
                  this.SetPathValue(ItemCommentsKey, comments);
            }
            public void SetDescription(String description)
            {
                  this.SetPathValue(ItemDescriptionKey, description);
            }
            /// <summary>
            /// Sets the enclosure length attribute.
            /// </summary>
            public new void FindElement(String length)
            {
                  this.SetPathValue(ItemEnclosureLengthKey, length);
            }
            public void SetEnclosureType(String type)
            {
                  this.SetPathValue(ItemEnclosureTypeKey, type);
            }
            public void SetEnclosureUrl(String url)
            {
                  this.SetPathValue(ItemEnclosureUrlKey, url);
            }
            public void SetGuid(String guid)
            {
                  this.SetPathValue(ItemGuidKey, guid);

                  // A guid that fails the check still gets an isPermaLink attribute, with an empty
                  // value, and WriteAttributes writes it out. Any other guid gets "true" or
                  // "false" from the field.
                  if (StringLengthHelper.J<string>(guid, 656, 691) == 0)
                  {
                        this.SetPathValue(ItemGuidIsPermaLinkKey, "");
                  }
                  else
                  {
                        this.SetPathValue(ItemGuidIsPermaLinkKey, this.isPermaLink ? "true" : "false");
                  }

            }
            /// <summary>
            /// Stores the flag and writes the attribute only when a guid value passes the check. If
            /// this runs before SetGuid, the flag takes effect when SetGuid runs.
            /// </summary>
            public void SetIsPermaLink(bool permaLink)
            {

                  isPermaLink = permaLink;
                  if (StringLengthHelper.J<string>(HasContent(), 1009, 978) > 0)
                  {
                        this.SetPathValue(ItemGuidIsPermaLinkKey, permaLink ? "true" : "false");
                  }


            }
            public void SetLink(String link)
            {
                  this.SetPathValue(ItemLinkKey, link);
            }

            public void SetPubDate(String date)
            {
                  this.SetPathValue(ItemPubDateKey, date);
            }

            public void SetSource(String source)
            {
                  this.SetPathValue(ItemSourceKey, source);
            }
            public void SetSourceUrl(String url)
            {
                  this.SetPathValue(ItemSourceUrlKey, url);
            }
            public void SetTitle(String title)
            {
                  this.SetPathValue(ItemTitleKey, title);
            }
            #endregion

            /// <summary>
            /// Marks the item dirty so that GetXml rebuilds with the new text.
            /// </summary>
            public void SetTrailingText(String text)
            {

                  TrailingText = text;
                  IsDirty = true;
            }
            #region Protected Methods

            public override object Clone()
            {
                  // Trailing text is copied with the children; the permalink field and cached
                  // markup are not, and the copy starts dirty. The constructor's empty title,
                  // description and link are cleared first.
                  FeedElement przNews = new FeedItem();
                  HashWriter.ClearArrayList<ArrayList>(przNews, 345, 314);
                  for (int index = 0, length = base.ItemCount(); index < length; index++)
                  {
                        // Cloneable children are copied; any other child is shared with the copy
                        // as the same object.
                        if (GetItem(index) is ICloneable)
                        {
                              DavLockEntry.AddAndGetIndex<ArrayList, object>(przNews as FeedItem, ArrayListCloner.CloneArrayList<ArrayList>((FeedElement)GetItem(index), 340, 316), 'ż', 364);
                        }
                        else
                        {
                              DavLockEntry.AddAndGetIndex<ArrayList, object>(przNews as FeedItem, GetItem(index), '3', 35);
                        }
                  }
                  (przNews as FeedItem).SetTrailingText(this.TrailingText);

                  return przNews as FeedItem;
            }

            /// <summary>
            /// Appends the trailing text and a line break after the base content and children,
            /// unescaped, and only when the text passes the check.
            /// </summary>
            public override void WriteContent(TextBuilder2 builder)
            {
                  base.WriteContent(builder);

                  if (StringLengthHelper.J<string>(TrailingText, 691, 656) > 0)
                  {
                        builder.Append(AtomFeed.ConcatValues<string, string>(TrailingText, "\r\n", 195, 250));
                  }
            }

            #endregion
      }
}
