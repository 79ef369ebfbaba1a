/*
 * Holds a channel's properties as child elements and attributes, reading and writing each one
 * through the base path methods; in a key such as category@domain, the part after '@' names an
 * attribute on a child. The constructor and Reset seed the child list with generator and docs
 * entries, and the constructor then adds title and description. Image and text-input values live
 * in children whose names carry an image/ or textInput/ prefix. The base write methods skip those
 * children, and WriteImage and WriteTextInput build their blocks from the same values. Several
 * members reuse base member names with new, so a name alone does not show whether a call reads,
 * writes or counts.
 */
using nsoftware.Sys.Internal.Public;
using System;
using System.Collections;
using Asn1Codec;

namespace Asn1Codec
{
      internal sealed class FeedChannel : FeedElement
      {
            #region Channel Properties

            /// <summary>
            /// Keys are paths for GetPathValue and SetPathValue: the part before '@' is a child
            /// element name, and the part after it is an attribute on that child. A slash is simply
            /// part of the child's name. It matches the prefixes ParseNode gives to children of
            /// image and textInput elements.
            /// </summary>
            private const String CategoryKey = "category";
            private const String CategoryDomainKey = "category@domain";
            private const String CopyrightKey = "copyright";
            private const String DescriptionKey = "description";
            private const String DocsKey = "docs";
            private const String GeneratorKey = "generator";
            private const String ImageDescriptionKey = "image/description";
            private const String ImageHeightKey = "image/height";
            private const String ImageLinkKey = "image/link";
            private const String ImageTitleKey = "image/title";
            private const String ImageUrlKey = "image/url";
            private const String ImageWidthKey = "image/width";
            private const String LanguageKey = "language";
            private const String LastBuildDateKey = "lastBuildDate";
            private const String LinkKey = "link";
            private const String ManagingEditorKey = "managingEditor";
            private const String PubDateKey = "pubDate";
            private const String SkipDaysKey = "skipDays";
            private const String SkipHoursKey = "skipHours";
            private const String TextInputDescriptionKey = "textInput/description";
            private const String TextInputLinkKey = "textInput/link";
            private const String TextInputNameKey = "textInput/name";
            private const String TextInputTitleKey = "textInput/title";
            private const String TitleKey = "title";
            private const String TtlKey = "ttl";
            private const String WebMasterKey = "webMaster";

            #endregion

            public FeedChannel()
                  : this("", "")
            {
            }

            public FeedChannel(String title, String description)
                  : base("channel", "")
            {



                  // Reset has to come first because base.Reset empties the child list, so a title
                  // set before it would be lost. The children end up in the order generator, docs,
                  // title, description.
                  this.Reset();
                  IsDirty = true;
                  // An empty title still adds a title child, because SetPathValue creates the
                  // element before it stores the value.
                  SetTitle(title);
                  // FindElement here resolves to this class's setter, which stores the
                  // description. GetPathValue and SetPathValue still call the base lookup of the
                  // same name, because they are compiled in FeedElement.
                  FindElement(description);




            }

            /// <summary>
            /// After base.Reset clears everything, this puts the generator and docs children back,
            /// so a reset channel still holds two children. CountMatches here is the generator
            /// setter, not the base count.
            /// </summary>
            public override void Reset()
            {
                  base.Reset();
                  this.CountMatches("IP*Works! Version 8.0 RSS Component");
                  SetDocs("http://backend.userland.com/rss2");
            }

            #region Public Property (get) Accessors

            public String GetCategory()
            {
                  // Each getter returns "" when no child has the key's element name. For a key
                  // with '@', it returns null when the child exists but lacks that attribute,
                  // following GetPathValue and GetChildValue.
                  return (GetPathValue(CategoryKey) as string);
            }
            /// <summary>
            /// Returns the category domain attribute. It hides FeedElement's bool HasContent only
            /// for callers that hold a FeedChannel reference. FeedElement's own writers still call
            /// the bool version.
            /// </summary>
            public new String HasContent()
            {
                  return (GetPathValue(CategoryDomainKey) as string);
            }
            public new String GetLast()
            {
                  return (GetPathValue(CopyrightKey) as string);
            }
            public String GetDescription()
            {
                  return (GetPathValue(DescriptionKey) as string);
            }
            public String GetDocs()
            {
                  return GetPathValue(DocsKey);
            }
            /// <summary>
            /// Returns the generator value. Because it hides the base child count, code in this
            /// class that needs the number of children must call base.ItemCount, as Clone does.
            /// </summary>
            public new String ItemCount()
            {
                  return (GetPathValue(GeneratorKey) as string);
            }

            /// <summary>
            /// Returns the image description. WriteContent still reads the EscapeMode field
            /// directly, so hiding the int getter does not change output.
            /// </summary>
            public new String GetEscapeMode()
            {
                  return (GetPathValue(ImageDescriptionKey) as string);
            }
            /// <summary>
            /// Returns the image height, not markup. EscapeValue reaches the base ToXmlString only
            /// because it calls it on a plain FeedElement.
            /// </summary>
            public new String ToXmlString()
            {
                  return GetPathValue(ImageHeightKey);
            }
            public String GetImageLink()
            {
                  return (GetPathValue(ImageLinkKey) as string);
            }
            public String GetImageTitle()
            {
                  return GetPathValue(ImageTitleKey);
            }
            /// <summary>
            /// Returns the image URL that WriteImage writes into the url element.
            /// </summary>
            public new String GetValue()
            {
                  return (GetPathValue(ImageUrlKey) as string);
            }
            /// <summary>
            /// Returns the image width, not the element name. FindElement and CountMatches call
            /// GetName through FeedElement references, so on a channel they still get element
            /// names.
            /// </summary>
            public new String GetName()
            {
                  return GetPathValue(ImageWidthKey);
            }
            public String GetLanguage()
            {
                  return GetPathValue(LanguageKey);
            }
            public String GetLastBuildDate()
            {
                  return GetPathValue(LastBuildDateKey);
            }
            public String GetLink()
            {
                  return GetPathValue(LinkKey);
            }
            public String GetManagingEditor()
            {
                  return (GetPathValue(ManagingEditorKey) as string);
            }
            public String GetPubDate()
            {
                  return GetPathValue(PubDateKey);
            }
            public String GetSkipDays()
            {
                  return (GetPathValue(SkipDaysKey) as string);
            }
            public String GetSkipHours()
            {
                  return GetPathValue(SkipHoursKey);
            }
            public String GetTextInputDescription()
            {
                  return (GetPathValue(TextInputDescriptionKey) as string);
            }
            public String GetTextInputLink()
            {
                  return GetPathValue(TextInputLinkKey);
            }
            public String GetTextInputName()
            {
                  return GetPathValue(TextInputNameKey);
            }
            public String GetTextInputTitle()
            {
                  return GetPathValue(TextInputTitleKey);
            }
            public String GetTitle()
            {
                  return GetPathValue(TitleKey);
            }
            public String GetTtl()
            {
                  return (GetPathValue(TtlKey) as string);
            }
            public String GetWebMaster()
            {
                  return GetPathValue(WebMasterKey);
            }
            #endregion

            #region Public Property (set) Accessors

            public void SetCategory(String category)
            {
                  // A setter adds the child element when it is missing and marks the channel
                  // dirty, but not the child itself. For a key with '@', only the attribute is
                  // set, and the child's content stays as it was, empty when just created.
                  SetPathValue(CategoryKey, category);
            }
            public void SetCategoryDomain(String domain)
            {
                  this.SetPathValue(CategoryDomainKey, domain);
            }
            public void SetCopyright(String copyright)
            {
                  this.SetPathValue(CopyrightKey, copyright);
            }
            /// <summary>
            /// Stores the description; the constructor calls it under this name.
            /// </summary>
            public new void FindElement(String description)
            {
                  this.SetPathValue(DescriptionKey, description);
            }
            public void SetDocs(String docs)
            {
                  this.SetPathValue(DocsKey, docs);
            }
            /// <summary>
            /// Stores the generator value; Reset calls it under this name.
            /// </summary>
            public new void CountMatches(String generator)
            {
                  this.SetPathValue(GeneratorKey, generator);
            }


            public void SetImageDescription(String description)
            {
                  this.SetPathValue(ImageDescriptionKey, description);
            }
            public void SetImageHeight(String height)
            {
                  this.SetPathValue(ImageHeightKey, height);
            }
            public void SetImageLink(String link)
            {
                  this.SetPathValue(ImageLinkKey, link);
            }
            public void SetImageTitle(String title)
            {
                  this.SetPathValue(ImageTitleKey, title);
            }
            /// <summary>
            /// Stores the image URL, which WriteImage reads back through GetValue.
            /// </summary>
            public new void SetValue(String url)
            {
                  this.SetPathValue(ImageUrlKey, url);
            }
            public void SetImageWidth(String width)
            {
                  this.SetPathValue(ImageWidthKey, width);
            }
            public void SetLanguage(String language)
            {
                  this.SetPathValue(LanguageKey, language);
            }
            public void SetLastBuildDate(String date)
            {
                  this.SetPathValue(LastBuildDateKey, date);
            }
            public void SetLink(String link)
            {
                  this.SetPathValue(LinkKey, link);
            }
            public void SetManagingEditor(String editor)
            {
                  this.SetPathValue(ManagingEditorKey, editor);
            }
            public void SetPubDate(String date)
            {
                  this.SetPathValue(PubDateKey, date);
            }
            public void SetSkipDays(String days)
            {
                  this.SetPathValue(SkipDaysKey, days);
            }
            public void SetSkipHours(String hours)
            {
                  this.SetPathValue(SkipHoursKey, hours);
            }
            public void SetTextInputDescription(String description)
            {
                  this.SetPathValue(TextInputDescriptionKey, description);
            }
            public void SetTextInputLink(String link)
            {
                  this.SetPathValue(TextInputLinkKey, link);
            }
            public void SetTextInputName(String name)
            {
                  this.SetPathValue(TextInputNameKey, name);
            }
            public void SetTextInputTitle(String title)
            {
                  this.SetPathValue(TextInputTitleKey, title);
            }
            public void SetTitle(String title)
            {
                  this.SetPathValue(TitleKey, title);
            }
            public void SetTtl(String ttl)
            {
                  this.SetPathValue(TtlKey, ttl);
            }
            public void SetWebMaster(String webMaster)
            {
                  this.SetPathValue(WebMasterKey, webMaster);
            }
            #endregion

            /// <summary>
            /// Writes an image block from the image/ children, which the base writers skip. Nothing
            /// is written unless title, URL and link all pass their checks. Description and height
            /// are added only when their own checks pass.
            /// </summary>
            public void WriteImage(TextBuilder2 builder)
            {

                  if ((StringLengthHelper.J<string>(GetImageTitle(), 243, 208) == 0) || (StringLengthHelper.J<string>(GetValue(), 195, 224) == 0) || (StringLengthHelper.J<string>(GetImageLink(), 371, 336) == 0))
                  {
                        return;
                  }

                  // The text values are escaped as in the normal element output; height and width
                  // are not.
                  builder.Append("<image>\r\n<title>" + EscapeValue(GetImageTitle()) + "</title>\r\n");
                  builder.Append("<url>" + EscapeValue(GetValue()) + "</url>\r\n");
                  builder.Append("<link>" + EscapeValue(GetImageLink()) + "</link>\r\n");

                  if (StringLengthHelper.J<string>(GetEscapeMode(), 623, 588) > 0)
                  {
                        builder.Append("<description>" + EscapeValue(GetEscapeMode()) + "</description>\r\n");
                  }

                  if (StringLengthHelper.J<string>(ToXmlString(), 462, 493) > 0)
                  {
                        builder.Append("<height>" + ToXmlString() + "</height>\r\n");
                  }

                  if (GetName().Length > 0)
                        builder.Append("<width>" + GetName() + "</width>\r\n");

                  builder.Append("</image>\r\n");
            }

            /// <summary>
            /// Writes a textinput block only when all four values pass their checks. Unlike
            /// WriteImage, the block has no optional parts, so one value failing its check drops
            /// the whole block. Each value goes through EscapeValue.
            /// </summary>
            public void WriteTextInput(TextBuilder2 builder)
            {


                  if ((StringLengthHelper.J<string>(this.GetTextInputDescription(), 853, 886) == 0) || (StringLengthHelper.J<string>(this.GetTextInputLink(), 134, 165) == 0) || (StringLengthHelper.J<string>(this.GetTextInputName(), 523, 552) == 0) || (StringLengthHelper.J<string>(this.GetTextInputTitle(), 654, 685) == 0))
                  {
                        return;
                  }

                  builder.Append("<textinput>\r\n<description>" + EscapeValue(this.GetTextInputDescription()) + "</description>\r\n");
                  builder.Append("<link>" + EscapeValue(this.GetTextInputLink()) + "</link>\r\n");
                  builder.Append("<name>" + EscapeValue(this.GetTextInputName()) + "</name>\r\n");
                  builder.Append("<title>" + EscapeValue(this.GetTextInputTitle()) + "</title>\r\n</textinput>\r\n");
            }

            /// <summary>
            /// Escapes a value by wrapping it in a throwaway unnamed FeedElement and taking its
            /// inner markup. With EscapeMode 0 and no children, that markup is the value with &lt;,
            /// &gt; and &amp; replaced and quotes left alone: a&lt;b&amp;c becomes
            /// a&amp;lt;b&amp;amp;c. A value for which HasContent is false yields an empty string.
            /// </summary>
            private static String EscapeValue(String value)
            {
                  return new FeedElement("", value).ToXmlString();
            }
            public override object Clone()
            {
                  // The new channel comes from the default constructor; its reset defaults are
                  // cleared before the children are copied in.
                  FeedChannel channel = new FeedChannel();
                  HashWriter.ClearArrayList<ArrayList>(channel, 345, 314);

                  // base.ItemCount is needed here because this class hides ItemCount with the
                  // generator getter. The loop bound is the number of child elements.
                  for (int index = 0, length = base.ItemCount(); index < length; index++)
                  {


                        // Cloneable children are copied through CloneArrayList. Any other child is
                        // added as the same object, so the two channels share it.
                        if (GetItem(index) is ICloneable)
                        {
                              DavLockEntry.AddAndGetIndex<ArrayList, object>(channel as FeedChannel, ArrayListCloner.CloneArrayList<ArrayList>((FeedElement)GetItem(index), 476, 436), '̋', 795);
                        }
                        else
                        {
                              DavLockEntry.AddAndGetIndex<ArrayList, object>(channel as FeedChannel, GetItem(index), '͈', 856);
                        }

                  }
                  // Only child elements carry over. The copy's attribute list and EscapeMode are
                  // those of a freshly constructed channel.
                  return (FeedChannel)channel;
            }
      }
}
