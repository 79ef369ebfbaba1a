/*
 * Converts between vCard text and the context's inputs and outputs. WriteTo sorts the input
 * attributes into known properties, "params"-grouped entries that become line parameters, and
 * custom names, then writes one property line per value between BEGIN:VCARD and END:VCARD.
 * ReadFrom gathers the whole stream and hands it to a SettingsParser built on this instance, whose
 * SettingsStore callbacks forward to ProcessLine and SetIndexedOutput. ProcessLine turns each
 * property into output names, numbered by a per-name counter kept in elementCounts. Errors in both
 * directions are kept in lastError and thrown once the whole pass ends.
 */
using System;
using System.Collections;
using System.Net.Mail;
using System.IO;
using MelmeTro;
using System.Text;
using System.Web;
using System.Data.Common;
using System.Runtime.InteropServices;

using nsoftware.Sys;

namespace Ciphers {
  internal sealed class VCardFormatHandler : FeedFormatHandler, SettingsStore {
    private static string LineBreak;
    /// <summary>
    /// A set of property names: only the keys matter and every value is the shared Marker. WriteTo
    /// treats an attribute as standard when its formatted name is a key here.
    /// </summary>
    private static ArgumentTable KnownProperties;
    private static object Marker;
    /// <summary>
    /// Per-card state: name holds the current property name, owner maps parameter names to value
    /// lists, label names the pushed item, and isValid carries the cardpropertyonly flag.
    /// </summary>
    private DsaKeySpec.KeyMetadata card;

    static VCardFormatHandler() {
      LineBreak = "\r\n";
      KnownProperties = new ArgumentTable();
      Marker = new Object();
      KnownProperties.Put("BEGIN", Marker);
      KnownProperties.Put("END", Marker);
      KnownProperties.Put("SOURCE", Marker);
      KnownProperties.Put("KIND", Marker);
      KnownProperties.Put("BDAY", Marker);
      KnownProperties.Put("ANNIVERSARY", Marker);
      KnownProperties.Put("PRODID", Marker);
      KnownProperties.Put("REV", Marker);
      KnownProperties.Put("UID", Marker);
      KnownProperties.Put("VERSION", Marker);
      KnownProperties.Put("TITLE", Marker);
      KnownProperties.Put("ROLE", Marker);
      KnownProperties.Put("LANG", Marker);
      KnownProperties.Put("TZ", Marker);
      KnownProperties.Put("EMAIL", Marker);
      KnownProperties.Put("XML", Marker);
      KnownProperties.Put("NICKNAME", Marker);
      KnownProperties.Put("ORG", Marker);
      KnownProperties.Put("MEMBER", Marker);
      KnownProperties.Put("RELATED", Marker);
      KnownProperties.Put("CATEGORIES", Marker);
      KnownProperties.Put("NOTE", Marker);
      KnownProperties.Put("URL", Marker);
      KnownProperties.Put("FBURL", Marker);
      KnownProperties.Put("CALADRURI", Marker);
      KnownProperties.Put("CALURI", Marker);
      KnownProperties.Put("FN", Marker);
      KnownProperties.Put("N", Marker);
      KnownProperties.Put("PHOTO", Marker);
      KnownProperties.Put("LOGO", Marker);
      KnownProperties.Put("SOUND", Marker);
      KnownProperties.Put("KEY", Marker);
      KnownProperties.Put("GENDER", Marker);
      KnownProperties.Put("ADR", Marker);
      KnownProperties.Put("TEL", Marker);
      KnownProperties.Put("IMPP", Marker);
      KnownProperties.Put("GEO", Marker);
      KnownProperties.Put("CLIENTPIDMAP", Marker);
    }

    /// <summary>
    /// Resets per-card state. ProcessLine calls it on each BEGIN, so counters start over for every
    /// card, and the label stays "unnamed" until an FN line sets it.
    /// </summary>
    public override void Initialize() {
      secondaryBuffer = new TextBuilder();
      FeedFetchState.ClearTable<Hashtable>(this.elementCounts, 326, 352);
      FeedFetchState.ClearTable<Hashtable>(this.card.owner, 402, 436);
      lastError = null;
      this.card.name = "";
      this.card.isValid = false;
      this.card.label = "unnamed";
    }

    public override void WriteTo(StreamWriter writer) {
      this.RequireContext();
      MIRORELContext context = this.GetContext();
      // When true, custom attributes are neither collected nor written; only known properties and
      // parameters are.
      Boolean propertyOnly = LegacyBlockCipher.ParseBooleanArg(context.GetInput("cardpropertyonly"), 248, '\u00CF');
      // Any exception inside is replaced by a MIRORELException with the "mirorel:write" code and
      // only its message, then thrown after the try.
      try {
        TeaBlockCipher.WriteText<string, TextWriter>(writer, MelmeTro.BeldeVio.ListFeeds.ConcatStrings("BEGIN:VCARD", LineBreak, 107, 16), '\u0265', '\u0232');
        String prefix = context.GetInput("prefix");
        // A blank prefix becomes "*", which is passed to ListAttrs to select the attributes.
        if (StringUtil2.IsBlank(prefix)) {
          prefix = "*";
        }
        String[] attributes = context.GetInputItem().ListAttrs(prefix);
        ObjectList standard = new ObjectList();
        ObjectList custom = new ObjectList();
        for (Int32 index = 0; index < attributes.Length; index++) {
          String attribute = attributes[index];
          if (StringUtil2.IsBlank(attribute)) {
            continue;
          }
          // An attribute with a colon is split there: the transformed left part is the group and
          // the right part the parameter name, e.g. "params:TEL:TYPE" gives group "params" and
          // parameter "TEL:TYPE".
          String group = "";
          String paramName = "";
          paramName = attributes[index];
          Int32 colon = DotIndexFinder.IndexOfChar(attributes[index], ':', 60, 90);
          if (colon > -1) {
            group = CsvWriter.TransformValue(Encoder.ExtractSubstring(attributes[index], 0, colon, 650, '\u02CE'), 51, 41);
            paramName = NativeHelpers.SliceString(attributes[index], colon + 1, 322, 297);
          }
          // Checks run in a fixed order: known property first, then the params group, then custom.
          // So a known name is never treated as a parameter.
          if (RequestSettings.ContainsKeyOf<object, Hashtable>(KnownProperties, OtherPrimeInfoList.FormatText(attribute, 456, 429), 307, '\u014B')) {
            FinallyElement.AppendItem<object, ArrayList>(standard, attribute, 764, '\u02B9');
          } else if (ObjectStack.AreStringsEqual(group, "params", 797, 867)) {
            // Parameter values are read from attribute#1 through attribute#count. A blank
            // parameter name still stores an empty list under that name.
            Int32 count = context.GetInputCount(attribute);
            ObjectList values = new ObjectList(count);
            if (!(StringUtil2.IsBlank(paramName))) {
              for (Int32 i = 0; i < count; i++) {
                FinallyElement.AppendItem<object, ArrayList>(values, context.GetInput(FeedSource.ConcatParts<object, object, object>(attribute, "#", i + 1, '\u030D', 863)), 323, '\u0106');
              }
            }

            this.card.owner.Put(paramName, values);
          } else if (!(propertyOnly)) {
            FinallyElement.AppendItem<object, ArrayList>(custom, attribute, 920, '\u03DD');
          }
        }

        // Standard properties are written before custom ones, whatever their order among the input
        // attributes.
        for (Int32 i = 0; i < standard.GetCount(); i++) {
          this.WriteProperty(writer, (String)standard.Get(i), true);
        }

        if (!(propertyOnly)) {
          for (Int32 i = 0; i < custom.GetCount(); i++) {
            this.WriteProperty(writer, (String)custom.Get(i), false);
          }
        }

        writer.Write("END:VCARD" + LineBreak);
      } catch (Exception ex) {
        this.lastError = new MIRORELException("mirorel:write", ex.Message);
      }

      if (this.lastError != null) {
        throw this.lastError;
      }
    }

    /// <summary>
    /// With more than one value, one line is written per value. With zero or one, a single line at
    /// position 0 is still written.
    /// </summary>
    private void WriteProperty(StreamWriter writer, String attribute, Boolean known) {
      MIRORELContext context = this.GetContext();
      Int32 count = context.GetInputCount(attribute);
      if (count > 1) {
        for (Int32 i = 0; i < count; i++) {
          this.WritePropertyValue(writer, attribute, i, known);
        }
      } else {
        this.WritePropertyValue(writer, attribute, 0, known);
      }
    }

    private void WritePropertyValue(StreamWriter writer, String attribute, Int32 position, Boolean known) {
      MIRORELContext context = this.GetContext();
      String inputName = attribute;
      // Any group prefix before a colon is dropped from the written name, e.g. "work:TEL" is
      // written as TEL.
      String propertyName = OtherPrimeInfoList.FormatText(attribute, 402, 503);
      Int32 colon = DotIndexFinder.IndexOfChar(propertyName, ':', 107, 13);
      if (colon > -1) {
        propertyName = ByteConverter.SubstringFromIndex(propertyName, colon + 1);
      }

      // The first value comes from the bare input name. Position 1 reads name#2, position 2 reads
      // name#3.
      if (position > 0) {
        inputName = FeedSource.ConcatParts<object, object, object>(inputName, "#", position + 1, '\u02F8', 682);
      }

      if (!(known)) {
        // The check looks at the raw attribute, not at the name after its group is stripped.
        // Custom names failing it are written as X-CUSTOM- plus the formatted name.
        if (!(ZipEntryMetadata.EvaluateStringCondition(attribute, "X-", 977, 928))) {
          propertyName = MelmeTro.BeldeVio.ListFeeds.ConcatStrings("X-CUSTOM-", propertyName, 727, 684);
        }
      }

      ObjectList parameters = new ObjectList();
      this.CollectParameters(attribute, position, parameters);
      String value = context.GetInput(inputName);
      // Output line shape: NAME, then ;KEY=quoted value for each collected parameter, then a
      // colon, the value and CRLF.
      TeaBlockCipher.WriteText<string, TextWriter>(writer, propertyName, '\u0305', '\u0352');
      if (parameters.GetCount() > 0) {
        for (Int32 i = 0; i < parameters.GetCount(); i++) {
          StringLiteral parameter = (StringLiteral)parameters.Get(i);
          TeaBlockCipher.WriteText<string, TextWriter>(writer, ";", '\u0249', '\u021E');
          TeaBlockCipher.WriteText<string, TextWriter>(writer, parameter.Key, '\u0242', '\u0215');
          TeaBlockCipher.WriteText<string, TextWriter>(writer, "=", '\u0261', '\u0236');
          writer.Write(parameter.Quote());
        }
      }

      writer.Write(":" + value + LineBreak);
    }

    /// <summary>
    /// Picks the stored parameter lists that belong to this attribute. A key matches when it passes
    /// EvaluateStringCondition against the attribute, is longer than it, and has a non-letter,
    /// non-digit character right after the attribute's length. For example, with attribute TEL the
    /// key "TEL:TYPE" matches through its colon.
    /// </summary>
    private void CollectParameters(String attribute, Int32 position, ObjectList parameters) {
      ListEnumerator keys = this.card.owner.GetKeyEnumerator();
      while (keys.HasNext()) {
        String key = (String)keys.Next();
        if (ZipEntryMetadata.EvaluateStringCondition(key, attribute, 205, 188) && key.Length > attribute.Length && !char.IsLetterOrDigit(key[attribute.Length])) {
          ObjectList values = (ObjectList)this.card.owner.Get(key);
          // A value list shorter than the property's value count adds nothing to later lines. With
          // three TEL values and two TYPE values, the third TEL line has no TYPE.
          if (!(((position >= values.GetCount())) || !((AtomFeedWriter3.GetStringLength(attribute, '\u0157', 299) + 1) < AtomFeedWriter3.GetStringLength(key, '\u0354', 808)))) {
            StringLiteral parameter = new StringLiteral();
            // The parameter key is whatever follows the attribute and one separator character, so
            // "TEL:TYPE" yields FormatText("TYPE").
            parameter.Key = OtherPrimeInfoList.FormatText(ByteConverter.SubstringFromIndex(key, AtomFeedWriter3.GetStringLength(attribute, 'G', 59) + 1), 280, 381);
            parameter.RawValue = (String)values.Get(position);
            parameters.Add(parameter);
          }
        }
      }
    }

    public override void ReadFrom(StreamReader reader) {
      this.RequireContext();
      // During reading, isValid holds the cardpropertyonly flag, which ProcessLine checks for
      // unlisted properties.
      this.card.isValid = LegacyBlockCipher.ParseBooleanArg(this.GetContext().GetInput("cardpropertyonly"), 186, '\u008D');
      SettingsParser parser = new SettingsParser(this);
      Char[] buffer = new Char[1024];
      TextBuilder text = new TextBuilder();
      Int32 read = 0;
      try {
        // Reads 1024-character blocks until ReadBlock returns 0, so the whole file sits in memory
        // before parsing starts.
        while ((read = PatternFilter2.ReadBlock<TextReader>(reader, buffer, 0, 1024, '\u03D1', 935)) > 0) {
          text.AppendCharRange(buffer, 0, read);
        }
      } catch (Exception) {
        // Any read failure is reported with a fixed message; the original exception is dropped.
        throw new MIRORELException("mirorel:read", "Unable to read from the file.");
      }

      parser.ParseText(MelmeTro.FeedOps.MIRORELItemSorter.ConvertToString<object>(text, 532, 523));
      // Errors recorded by ProcessLine or AddOutput during parsing surface here, after the whole
      // text is parsed.
      if (this.lastError != null) {
        throw this.lastError;
      }
    }

    /// <summary>
    /// card.name keeps the transformed name used for counters and output names, while the
    /// FormatText form is matched against property names. The first occurrence of a name creates
    /// its counter and each later one calls Advance, so repeated properties get different index
    /// suffixes. The counter is updated before the null-context return below.
    /// </summary>
    public void ProcessLine(String name, String value) {
      this.card.name = CsvWriter.TransformValue(name, 527, 533);
      name = OtherPrimeInfoList.FormatText(name, 118, 19);
      Asn1Codec.PropertyCounter counter;
      if (!(RequestSettings.ContainsKeyOf<object, Hashtable>(this.elementCounts, this.card.name, 887, '\u030F'))) {
        counter = new Asn1Codec.PropertyCounter();
        this.elementCounts.Put(this.card.name, counter);
      } else {
        counter = (Asn1Codec.PropertyCounter)this.elementCounts.Get(this.card.name);
        counter.Advance();
      }

      MIRORELContext context = this.GetContext();
      Asn1Codec.TokenReader scanner = new Asn1Codec.TokenReader();
      if (context == null) {
        return;
      }

      try {
        // BEGIN opens a new item: it clears the per-card state and counters, starts the HTML table
        // text and clears the output attributes.
        if (ObjectStack.AreStringsEqual(name, "BEGIN", 378, 260)) {
          // Initialize clears the flag, but cardpropertyonly holds for every card of the file.
          Boolean propertyOnly = this.card.isValid;
          this.Initialize();
          this.card.isValid = propertyOnly;
          this.secondaryBuffer.AppendString("<table>");
          context.GetOutputItem().ClearAttrs("*");
        } else if (ObjectStack.AreStringsEqual(name, "END", 607, 545)) {
          // END closes the table and pushes the accumulated text under the FN value, or "unnamed"
          // if the card had no FN.
          this.secondaryBuffer.AppendString("</table>");
          context.PushItem(this.card.label, MelmeTro.FeedOps.MIRORELItemSorter.ConvertToString<object>(this.secondaryBuffer, 87, 72));
        } else if (ObjectStack.AreStringsEqual(name, "SOURCE", 829, 835) || ObjectStack.AreStringsEqual(name, "KIND", 232, 150) || ObjectStack.AreStringsEqual(name, "BDAY", 945, 975) || ObjectStack.AreStringsEqual(name, "ANNIVERSARY", 477, 419) || ObjectStack.AreStringsEqual(name, "PRODID", 747, 661) || ObjectStack.AreStringsEqual(name, "REV", 208, 174) || ObjectStack.AreStringsEqual(name, "UID", 78, 48) || ObjectStack.AreStringsEqual(name, "VERSION", 750, 656) || ObjectStack.AreStringsEqual(name, "TITLE", 774, 888) || ObjectStack.AreStringsEqual(name, "ROLE", 600, 550) || ObjectStack.AreStringsEqual(name, "LANG", 287, 353) || ObjectStack.AreStringsEqual(name, "TZ", 698, 708) || ObjectStack.AreStringsEqual(name, "EMAIL", 151, 233) || ObjectStack.AreStringsEqual(name, "XML", 702, 704) || ObjectStack.AreStringsEqual(name, "NICKNAME", 538, 612) || ObjectStack.AreStringsEqual(name, "ORG", 737, 671) || ObjectStack.AreStringsEqual(name, "MEMBER", 397, 499) || ObjectStack.AreStringsEqual(name, "RELATED", 778, 884) || ObjectStack.AreStringsEqual(name, "CATEGORIES", 668, 738) || ObjectStack.AreStringsEqual(name, "NOTE", 586, 564) || ObjectStack.AreStringsEqual(name, "URL", 283, 357) || ObjectStack.AreStringsEqual(name, "FBURL", 667, 741) || ObjectStack.AreStringsEqual(name, "CALADRURI", 775, 889) || ObjectStack.AreStringsEqual(name, "CALURI", 914, 1004)) {
          // These properties are passed through unchanged under name#index.
          AddOutput(context, FeedSource.ConcatParts<object, object, object>(this.card.name, "#", counter.Index, '\u0397', 965), value);
        } else if (ObjectStack.AreStringsEqual(name, "FN", 140, 242)) {
          this.card.label = value;
          AddOutput(context, FeedSource.ConcatParts<object, object, object>(this.card.name, "#", counter.Index, '\u01D9', 395), value);
        } else if (ObjectStack.AreStringsEqual(name, "N", 211, 173)) {
          // N is split on semicolons into up to five fixed output names without an index, so a
          // second N line overwrites the first. Empty components produce no output because
          // AddOutput skips blank values.
          ObjectList parts = new ObjectList(5);
          scanner.SetSeparator(';');
          scanner.SetText(value);
          while (scanner.HasMore()) {
            FinallyElement.AppendItem<object, ArrayList>(parts, scanner.ReadToken(), 273, '\u0154');
          }

          Int32 count = parts.GetCount();
          if (count > 0) {
            AddOutput(context, "familyname", StringUtil2.ToStringOrEmpty(parts.Get(0)));
            if (count > 1) {
              AddOutput(context, "givenname", StringUtil2.ToStringOrEmpty(parts.Get(1)));
              if (count > 2) {
                AddOutput(context, "additionalnames", StringUtil2.ToStringOrEmpty(parts.Get(2)));
                if (count > 3) {
                  AddOutput(context, "honorificprefixes", StringUtil2.ToStringOrEmpty(parts.Get(3)));
                  if (count > 4) {
                    AddOutput(context, "honorificsuffixes", StringUtil2.ToStringOrEmpty(parts.Get(4)));
                  }
                }
              }
            }
          }
        } else if (ObjectStack.AreStringsEqual(name, "PHOTO", 818, 844) || ObjectStack.AreStringsEqual(name, "LOGO", 497, 399) || ObjectStack.AreStringsEqual(name, "SOUND", 678, 728) || ObjectStack.AreStringsEqual(name, "KEY", 939, 981)) {
          // For a value like "data:image/png;base64,AAAA": the text before the first colon is
          // "data", the part up to the semicolon goes to _type#, and a part ending at a comma goes
          // to _encoding#. The remainder becomes the value. Anything not starting with data is
          // stored whole, with type URI.
          scanner.SetSeparator(':');
          scanner.SetText(value);
          if (scanner.HasMore() && ObjectStack.AreStringsEqual(CsvWriter.TransformValue(scanner.ReadToken(), 34, 56), "data", 792, 870)) {
            scanner.SetSeparator(';');
            if (scanner.HasMore()) {
              AddOutput(context, FeedSource.ConcatParts<object, object, object>(this.card.name, "_type#", counter.Index, '\u0368', 826), scanner.ReadToken());
            }

            if (DotIndexFinder.IndexOfChar(scanner.ReadRemainder(), ',', 775, 865) > -1) {
              scanner.SetSeparator(',');
              if (scanner.HasMore()) {
                AddOutput(context, FeedSource.ConcatParts<object, object, object>(this.card.name, "_encoding#", counter.Index, '\u01FC', 430), scanner.ReadToken());
              }
            }

            AddOutput(context, FeedSource.ConcatParts<object, object, object>(this.card.name, "#", counter.Index, '\u03DA', 904), scanner.ReadRemainder());
          } else {
            AddOutput(context, FeedSource.ConcatParts<object, object, object>(this.card.name, "_type#", counter.Index, '\u0134', 358), "URI");
            AddOutput(context, FeedSource.ConcatParts<object, object, object>(this.card.name, "#", counter.Index, '\u0254', 518), value);
          }
        } else if (ObjectStack.AreStringsEqual(name, "GENDER", 578, 572)) {
          String gender = "unknown";
          if (!(StringUtil2.IsBlank(value))) {
            // Only the first character of the formatted value counts. A blank value or an unlisted
            // letter gives "unknown".
            Char code = KeyParser.GetCharAt(OtherPrimeInfoList.FormatText(value, 442, 479), 0, 296, '\u012E');
            switch (code) {
              case 'M':
                gender = "male";
                break;
              case 'F':
                gender = "female";
                break;
              case 'O':
                gender = "other";
                break;
              case 'N':
                gender = "none";
                break;
              case 'U':
                gender = "unknown";
                break;
              default:
                gender = "unknown";
                break;
            }
          }

          AddOutput(context, "gender", gender);
        } else if (ObjectStack.AreStringsEqual(name, "ADR", 667, 741)) {
          // ADR has seven semicolon-separated components, mapped in order to pobox, ext, street,
          // locality, region, code and country, each numbered with the counter. The list capacity
          // of 5 is only a starting size.
          ObjectList parts = new ObjectList(5);
          scanner.SetSeparator(';');
          scanner.SetText(value);
          while (scanner.HasMore()) {
            FinallyElement.AppendItem<object, ArrayList>(parts, scanner.ReadToken(), 765, '\u02B8');
          }

          if (0 < parts.GetCount()) {
            AddOutput(context, Sha256Hash.ConcatPair<object, object>("adr_pobox#", counter.Index, '\u03D1', '\u03A6'), StringUtil2.ToStringOrEmpty(parts.Get(0)));
            if (1 < parts.GetCount()) {
              AddOutput(context, Sha256Hash.ConcatPair<object, object>("adr_ext#", counter.Index, '\u00E6', '\u0091'), StringUtil2.ToStringOrEmpty(parts.Get(1)));
              if (2 < parts.GetCount()) {
                AddOutput(context, Sha256Hash.ConcatPair<object, object>("adr_street#", counter.Index, '\u03A7', '\u03D0'), StringUtil2.ToStringOrEmpty(parts.Get(2)));
                if (3 < parts.GetCount()) {
                  AddOutput(context, Sha256Hash.ConcatPair<object, object>("adr_locality#", counter.Index, '\u036F', '\u0318'), StringUtil2.ToStringOrEmpty(parts.Get(3)));
                  if (4 < parts.GetCount()) {
                    AddOutput(context, Sha256Hash.ConcatPair<object, object>("adr_region#", counter.Index, '\u021F', '\u0268'), StringUtil2.ToStringOrEmpty(parts.Get(4)));
                    if (5 < parts.GetCount()) {
                      AddOutput(context, Sha256Hash.ConcatPair<object, object>("adr_code#", counter.Index, '\u0003', 't'), StringUtil2.ToStringOrEmpty(parts.Get(5)));
                      if (6 < parts.GetCount()) {
                        AddOutput(context, Sha256Hash.ConcatPair<object, object>("adr_country#", counter.Index, '\u0222', '\u0255'), StringUtil2.ToStringOrEmpty(parts.Get(6)));
                      }
                    }
                  }
                }
              }
            }
          }
        } else if (ObjectStack.AreStringsEqual(name, "TEL", 914, 1004)) {
          // The part before the first colon is dropped. When the rest contains ext, the number is
          // cut at the semicolon and the text after the equals sign goes to ext#index.
          scanner.SetText(value);
          scanner.SetSeparator(':');
          scanner.ReadToken();
          String number = StringUtil2.ToStringOrEmpty(scanner.ReadRemainder());
          if (CatchKeyword.CompareText(number, "ext", 726, 738) > -1) {
            scanner.SetSeparator(';');
            number = scanner.ReadToken();
            scanner.SetSeparator('=');
            scanner.ReadToken();
            AddOutput(context, "ext#" + counter.Index, StringUtil2.ToStringOrEmpty(scanner.ReadRemainder()));
          }

          AddOutput(context, "tel#" + counter.Index, number);
        } else if (name.Equals("IMPP")) {
          // The text before the colon is the protocol and the next token is the handle, both
          // numbered with the counter.
          scanner.SetSeparator(':');
          scanner.SetText(value);
          AddOutput(context, "impp_protocol#" + counter.Index, StringUtil2.ToStringOrEmpty(scanner.ReadToken()));
          AddOutput(context, "impp#" + counter.Index, StringUtil2.ToStringOrEmpty(scanner.ReadToken()));
        } else if (name.Equals("GEO")) {
          scanner.SetSeparator(':');
          scanner.SetText(value);
          // The scheme before a colon is skipped only when present; without a colon the whole
          // value is the coordinate text.
          if (StringUtil2.ToStringOrEmpty(value).IndexOf(':') > -1) {
            scanner.ReadToken();
          }
          AddOutput(context, "geo#" + counter.Index, StringUtil2.ToStringOrEmpty(scanner.ReadRemainder()));
        } else if (name.Equals("CLIENTPIDMAP")) {
          scanner.SetSeparator(';');
          scanner.SetText(value);
          // The first token becomes part of the output name, as card name, underscore, token, and
          // the second token is the value; no counter index is used.
          AddOutput(context, this.card.name + "_" + StringUtil2.ToStringOrEmpty(scanner.ReadToken()), StringUtil2.ToStringOrEmpty(scanner.ReadToken()));
        } else if (!(this.card.isValid)) {
          AddOutput(context, String.Concat(name, "#", counter.Index), value);
        }
      } catch (MIRORELException ex) {
        this.lastError = ex;
      }
    }

    /// <summary>
    /// A blank value is skipped entirely, so it neither reaches the table text nor sets an output.
    /// </summary>
    private void AddOutput(MIRORELContext context, String name, String value) {
      try {
        if (!(StringUtil2.IsBlank(value))) {
          this.secondaryBuffer.AppendString("");
          this.secondaryBuffer.AppendString(name);
          this.secondaryBuffer.AppendString("");
          this.secondaryBuffer.AppendString(value);
          this.secondaryBuffer.AppendString("");
          context.SetOutput(name, value);
        }
      } catch (MIRORELException ex) {
        this.lastError = ex;
      }
    }

    /// <summary>
    /// Uses the counter of the property most recently seen by ProcessLine, so the output becomes
    /// card name_param#index. If no counter exists yet for card.name, the counter is null.
    /// </summary>
    public void SetIndexedOutput(String name, String value) {
      MIRORELContext context = this.GetContext();
      if (context != null) {
        Asn1Codec.PropertyCounter counter = (Asn1Codec.PropertyCounter)this.elementCounts.Get(this.card.name);
        try {
          context.SetOutput(BreakException2.JoinParts(new Object[] { this.card.name, "_", name, "#", counter.Index }, 10, '^'), value);
        } catch (MIRORELException ex) {
          this.lastError = ex;
        }
      }
    }

    /// <summary>
    /// The parameter table becomes card.owner, which WriteTo fills and CollectParameters reads.
    /// </summary>
    public VCardFormatHandler() {
      this.card = new DsaKeySpec.KeyMetadata();
      this.elementCounts = new ArgumentTable();
      ArgumentTable parameters = new ArgumentTable();
      this.card.owner = parameters;
    }
    void SettingsStore.AddProperty(string name, string value)
    {
        ProcessLine(name, value);
    }

    void SettingsStore.AddParameter(string name, string value)
    {
        SetIndexedOutput(name, value);
    }
  }
}
