/*
 * Converts between vCard text and the MIRORELContext key/value store. ReadFrom reads the whole
 * stream and gives it to a SettingsParser. That parser calls back through PushbackSource: PushItem
 * goes to ParseLine and PushAttribute goes to SetIndexedOutput. ParseLine turns each property into
 * context outputs and HTML table rows, and keeps one PropertyCounter per property so that repeats
 * get the suffixes #1, #2 and so on. WriteTo goes the other way: it lists the input item's
 * attributes, writes known properties first and custom ones after, and gives each property line
 * the parameters gathered into Attributes. Errors caught inside the callbacks are stored in
 * state.F and thrown once the read or write has finished.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using MelmeTro;
using MelmeTro.Formatters;

namespace Asn1Codec {
  internal sealed class VCardItemFormatter : ItemFormatter, PushbackSource  {
    void PushbackSource.PushItem(string name, string value) { this.ParseLine(name, value); }
    void PushbackSource.PushAttribute(string parameter, string value) { this.SetIndexedOutput(parameter, value); }
    
     /// <summary>
     /// Collects the HTML table rows for the card being read; AddOutput appends to it and END hands
     /// the finished text to the context.
     /// </summary>
     private TextBuilder table;
     /// <summary>
     /// Maps each key taken from state.h to its PropertyCounter; BEGIN clears it through
     /// Initialize.
     /// </summary>
     private ObjectHashtable counters;
     /// <summary>
     /// vCard lines end in CRLF.
     /// </summary>
     private static string LineBreak;
     /// <summary>
     /// Used only as a set; only the presence of a key counts, and every value is the same Marker
     /// object. The names match the properties that ParseLine handles by name.
     /// </summary>
     private static ObjectHashtable KnownProperties;
     private static object Marker;
     private RsaPublicKey.alr state;
    
    
    static VCardItemFormatter() {
      LineBreak = "\r" + "\n";
      KnownProperties = new ObjectHashtable();
      Marker = new object();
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
    /// Resets the per-card state before a new card: fresh table, empty counters and Attributes, no
    /// stored error, and "unnamed" as the item name until an FN line sets one. The constructor must
    /// have created counters and Attributes first.
    /// </summary>
    public override void Initialize() {
      this.table = new TextBuilder();
      this.counters.Clear();
      Attributes.Clear();
      this.state.F = null;
      this.state.h = "";
      this.IsSet = false;
      this.state.m = "unnamed";
    }

    /// <summary>
    /// Writes one card from the current input item. Known properties go first, then the rest. Any
    /// failure is rethrown as "mirorel:write" after the card has been partly written.
    /// </summary>
    public override void WriteTo(StreamWriter writer) {
      EnsureContext();
      MIRORELContext context = this.GetContext();
      // When the input "cardpropertyonly" is exactly "true", attributes that are neither known nor
      // params are skipped entirely.
      bool propertiesOnly = (context.GetInput("cardpropertyonly") == "true");
      try {
        writer.Write("BEGIN:VCARD" + LineBreak);
        string prefix = context.GetInput("prefix");
        // A blank or whitespace-only prefix falls back to "*" when attributes are listed.
        if (VCardValues.IsBlank(prefix))
        {
          prefix = "*";
        }
        string[] attrs = context.GetInputItem().ListAttrs(prefix);
        ArrayList known = new ObjectStack2();
        ArrayList custom = new ObjectStack2();
        for (int index = 0; index < attrs.Length; index++)
        {
          string attr = attrs[index];
          if (VCardValues.IsBlank(attr))
          {
            continue;
          }
          // Without a colon the qualifier stays "" and the whole attribute is the property name.
          string qualifier = "";
          string propertyName = "";
          propertyName = attrs[index];
          // The split happens at the first colon, so for "a:b:c" the qualifier comes from "a" and
          // the property name is "b:c".
          int colon = attrs[index].IndexOf(':');
          if (colon > -1)
          {
            qualifier = MelmeTro.includes.infoModal_rst.GetPathPart<string>(attrs[index].Substring(0, colon), 308, 259);
            propertyName = attrs[index].Substring(colon + 1);
          }
          // The known-property test uses the whole attribute, not the part after the colon, and it
          // runs before the params test.
          if (KnownProperties.ContainsKey(MelmeTro.unauth_rst.NormalizeName<string>(attr, 483, 437)))
          {
            known.Add(attr);
          }
          else if (qualifier.Equals("params"))
          {
            // A params entry named X with a count of 3 reads the inputs X#1, X#2 and X#3, in
            // order. If the property name after the colon is blank, an empty list is stored
            // instead.
            int count = context.GetInputCount(attr);
            ArrayList values = new ObjectStack2(count);
            if (VCardValues.IsBlank(propertyName) == false)
            {
              for (int item = 0; item < count; item++)
              {
                values.Add(context.GetInput(attr + "#" + (item + 1)));
              }
            }
            // Every params list lands in Attributes during this loop, and the writing starts only
            // after the loop. This means parameters are ready whatever order ListAttrs returns the
            // attributes in.
            Attributes.Put(propertyName, values);
          }
          else if (propertiesOnly == false)
          {
            custom.Add(attr);
          }
        }
        // Known properties are written first, in listing order, and custom ones follow.
        for (int item = 0; item < known.Count; item++)
        {
          this.WriteProperty(writer, (string)known[item], true);
        }
        if (propertiesOnly == false)
        {
          for (int item = 0; item < custom.Count; item++)
          {
            this.WriteProperty(writer, (string)custom[item], false);
          }
        }
        writer.Write("END:VCARD" + LineBreak);
      } catch (Exception ex) {
        // Only the message of the failure is kept in the new MIRORELException with code
        // "mirorel:write".
        this.state.F = new MIRORELException("mirorel:write", ex.Message);
      }
      if (this.state.F != null)
      {
        throw this.state.F;
      }
    }

    /// <summary>
    /// A count above 1 writes one line per occurrence. A count of 0 or 1 still writes a single line
    /// at index 0, which reads the plain input name.
    /// </summary>
    private void WriteProperty(StreamWriter writer, string name, bool known) {
      MIRORELContext context = this.GetContext();
      int count = context.GetInputCount(name);
      if (count > 1)
      {
        for (int index = 0; index < count; index++)
        {
          this.WriteProperty(writer, name, index, known);
        }
      }
      else
      {
        this.WriteProperty(writer, name, 0, known);
      }
    }

    /// <summary>
    /// Writes one property line in the form LABEL;PARAM=value...:value followed by CRLF. Index 0
    /// reads the input under the bare name, and index n reads name#(n+1): index 1 of "TEL" reads
    /// "TEL#2".
    /// </summary>
    private void WriteProperty(StreamWriter writer, string name, int index, bool known) {
      MIRORELContext context = this.GetContext();
      string inputName = name;
      string label = MelmeTro.unauth_rst.NormalizeName<string>(name, 882, 804);
      int colon = label.IndexOf(':');
      // Anything up to and including the first colon is dropped from the label, so only the
      // property part is written.
      if (colon > -1)
      {
        label = label.Substring(colon + 1);
      }
      if (index > 0)
      {
        inputName = name + "#" + (index + 1);
      }
      // The test looks at the raw name, not the normalized label. A custom attribute "FOO" is
      // written as "X-CUSTOM-" followed by its label, while "X-FOO" keeps its label unchanged.
      if (known == false && name.StartsWith("X-") == false)
      {
        label = "X-CUSTOM-" + label;
      }
      ArrayList parameters = new ObjectStack2();
      // Parameters are matched by the raw attribute name and this occurrence index.
      this.CollectParameters(name, index, parameters);
      string value = context.GetInput(inputName);
      writer.Write(label);
      if (parameters.Count > 0)
      {
        for (int item = 0; item < parameters.Count; item++)
        {
          VCardParameter parameter = (VCardParameter)parameters[item];
          writer.Write(";");
          writer.Write(parameter.Name);
          writer.Write("=");
          // Quote wraps the value in double quotes only when it holds a comma.
          writer.Write(parameter.Quote());
        }
      }
      writer.Write(":" + value + LineBreak);
    }

    /// <summary>
    /// Finds the Attributes keys that belong to this property. A key counts when it starts with the
    /// name and the next character is not a letter or digit. With name "TEL", the keys "TEL_TYPE"
    /// and "TEL-TYPE" match, but "TELEX" does not.
    /// </summary>
    private void CollectParameters(string name, int index, ArrayList result) {
      ArrayListEnumerator keys = (ArrayListEnumerator)Attributes.GetKeyList();
      while (keys.HasNext())
      {
        string key = (string)keys.Next();
        if (key.StartsWith(name) && key.Length > name.Length && char.IsLetterOrDigit(key[name.Length]) == false)
        {
          ArrayList values = (ObjectStack2)Attributes.Get(key);
          // A parameter list shorter than the occurrence index adds nothing for that occurrence. A
          // key with nothing after the separator, such as "TEL_", is skipped.
          if (index < values.Count && name.Length + 1 < key.Length)
          {
            VCardParameter parameter = new VCardParameter();
            // The parameter name comes from the key text after the separator. For key "TEL_TYPE"
            // with values ["home","work"] and index 1, the text "TYPE" is normalized and the value
            // is "work".
            parameter.Name = MelmeTro.unauth_rst.NormalizeName<string>(key.Substring(name.Length + 1), 38, 112);
            parameter.Value = (string)values[index];
            result.Add(parameter);
          }
        }
      }
    }

    /// <summary>
    /// Loads the whole stream into memory before parsing. Any read error becomes "mirorel:read"
    /// with a fixed message, and the original error is not kept.
    /// </summary>
    public override void ReadFrom(StreamReader reader) {
      EnsureContext();
      this.IsSet = (this.GetContext().GetInput("cardpropertyonly") == "true");
      // The parser calls back into this object through PushbackSource, so ParseLine and
      // SetIndexedOutput run during ParseText.
      SettingsParser parser = new SettingsParser(this);
      char[] buffer = new char[1024 * 1];
      TextBuilder text = new TextBuilder();
      int read = 0;
      try {
        while ((read = reader.Read(buffer, 0, 1024)) > 0)
        {
          text.AppendCharsRange(buffer, 0, read);
        }
      } catch (Exception) {
        throw new MIRORELException("mirorel:read", "Unable to read from the file.");
      }
      parser.ParseText(text.ToString());
      // Errors from ParseLine, AddOutput or SetIndexedOutput do not stop parsing. An error stored
      // in state.F is thrown once here, after the text has been parsed.
      if (this.state.F != null)
      {
        throw this.state.F;
      }
    }

    /// <summary>
    /// Handles one parsed property line. state.h, taken from the raw name, is the key for counters
    /// and output names. The normalized name chooses the branch.
    /// </summary>
    public void ParseLine(string name, string value) {
      PropertyCounter counter;
      this.state.h = MelmeTro.includes.infoModal_rst.GetPathPart<string>(name, 525, 570);
      name = MelmeTro.unauth_rst.NormalizeName<string>(name, 341, 259);
      // The first time a key appears its counter starts at 1, and each repeat moves it up by one.
      // A third EMAIL line is therefore stored as "<key>#3". The counter moves even when the
      // context is null and the line is then skipped.
      if (this.counters.ContainsKey(this.state.h) == false)
      {
        counter = new PropertyCounter();
        this.counters.Put(this.state.h, counter);
      }
      else
      {
        counter = (PropertyCounter)this.counters.Get(this.state.h);
        counter.Advance();
      }
      MIRORELContext context = this.GetContext();
      TokenReader tokens = new TokenReader();
      if (context == null)
      {
        return;
      }
      try {
        if (name.Equals("BEGIN"))
        {
          // BEGIN resets all card state and clears every attribute of the output item, so nothing
          // from an earlier card carries over.
          this.Initialize();
          this.table.Append("<table>");
          context.GetOutputItem().ClearAttrs("*");
        }
        else if (name.Equals("END"))
        {
          this.table.Append("</table>");
          // The card is pushed under the FN value seen most recently, or "unnamed" if there was
          // none, with the finished HTML table as its content.
          context.PushItem(this.state.m, this.table.ToString());
        }
        else if (name.Equals("SOURCE") || name.Equals("KIND") || name.Equals("BDAY") || name.Equals("ANNIVERSARY") || name.Equals("PRODID") || name.Equals("REV") || name.Equals("UID") || name.Equals("VERSION") || name.Equals("TITLE") || name.Equals("ROLE") || name.Equals("LANG") || name.Equals("TZ") || name.Equals("EMAIL") || name.Equals("XML") || name.Equals("NICKNAME") || name.Equals("ORG") || name.Equals("MEMBER") || name.Equals("RELATED") || name.Equals("CATEGORIES") || name.Equals("NOTE") || name.Equals("URL") || name.Equals("FBURL") || name.Equals("CALADRURI") || name.Equals("CALURI"))
        {
          // These properties are stored as text, unchanged, one output per occurrence.
          this.AddOutput(context, this.state.h + "#" + counter.Index, value);
        }
        else if (name.Equals("FN"))
        {
          // FN also names the item that is pushed at END.
          this.state.m = value;
          this.AddOutput(context, this.state.h + "#" + counter.Index, value);
        }
        else if (name.Equals("N"))
        {
          // The ';' components are stored in order as family, given, additional, prefixes and
          // suffixes, with no occurrence index. Components beyond the fifth are ignored, and
          // missing ones produce no output.
          ArrayList parts = new ObjectStack2(5);
          tokens.SetSeparator(';');
          tokens.SetText(value);
          while (tokens.HasMore())
          {
            parts.Add(tokens.ReadToken());
          }
          int count = parts.Count;
          if (count > 0)
          {
            this.AddOutput(context, "familyname", VCardValues.ToStringOrEmpty(parts[0]));
          }
          if (count > 1)
          {
            this.AddOutput(context, "givenname", VCardValues.ToStringOrEmpty(parts[1]));
          }
          if (count > 2)
          {
            this.AddOutput(context, "additionalnames", VCardValues.ToStringOrEmpty(parts[2]));
          }
          if (count > 3)
          {
            this.AddOutput(context, "honorificprefixes", VCardValues.ToStringOrEmpty(parts[3]));
          }
          if (count > 4)
          {
            this.AddOutput(context, "honorificsuffixes", VCardValues.ToStringOrEmpty(parts[4]));
          }
        }
        else if (name.Equals("PHOTO") || name.Equals("LOGO") || name.Equals("SOUND") || name.Equals("KEY"))
        {
          tokens.SetSeparator(':');
          tokens.SetText(value);
          // A value whose scheme part resolves to "data" is split into its parts. Any other value
          // is stored whole with type "URI".
          if (tokens.HasMore() && MelmeTro.includes.infoModal_rst.GetPathPart<string>(tokens.ReadToken(), 564, 515).Equals("data"))
          {
            tokens.SetSeparator(';');
            if (tokens.HasMore())
            {
              // The token after the scheme, up to ';', is stored as the _type output.
              this.AddOutput(context, this.state.h + "_type#" + counter.Index, tokens.ReadToken());
            }
            // An encoding is read only when a comma remains. What is left after it, or after the
            // type when there is no comma, becomes the main value.
            if (tokens.ReadRemainder().IndexOf(',') > -1)
            {
              tokens.SetSeparator(',');
              if (tokens.HasMore())
              {
                this.AddOutput(context, this.state.h + "_encoding#" + counter.Index, tokens.ReadToken());
              }
            }
            this.AddOutput(context, this.state.h + "#" + counter.Index, tokens.ReadRemainder());
          }
          else
          {
            this.AddOutput(context, this.state.h + "_type#" + counter.Index, "URI");
            this.AddOutput(context, this.state.h + "#" + counter.Index, value);
          }
        }
        else if (name.Equals("GENDER"))
        {
          string gender = "unknown";
          if (VCardValues.IsBlank(value) == false)
          {
            // Only the first character of the normalized value counts. Anything other than M, F, O
            // or N, and any blank value, gives "unknown". The output "gender" has no index.
            char code = MelmeTro.unauth_rst.NormalizeName<string>(value, 723, 645)[0];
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
          this.AddOutput(context, "gender", gender);
        }
        else if (name.Equals("ADR"))
        {
          // Up to seven ';' components go, in order, to the box, extension, street, locality,
          // region, code and country outputs, each with the occurrence suffix. Extra components
          // are ignored.
          ArrayList address = new ObjectStack2(5);
          tokens.SetSeparator(';');
          tokens.SetText(value);
          while (tokens.HasMore())
          {
            address.Add(tokens.ReadToken());
          }
          if (0 < address.Count)
          {
            this.AddOutput(context, "adr_pobox#" + counter.Index, VCardValues.ToStringOrEmpty(address[0]));
          }
          if (1 < address.Count)
          {
            this.AddOutput(context, "adr_ext#" + counter.Index, VCardValues.ToStringOrEmpty(address[1]));
          }
          if (2 < address.Count)
          {
            this.AddOutput(context, "adr_street#" + counter.Index, VCardValues.ToStringOrEmpty(address[2]));
          }
          if (3 < address.Count)
          {
            this.AddOutput(context, "adr_locality#" + counter.Index, VCardValues.ToStringOrEmpty(address[3]));
          }
          if (4 < address.Count)
          {
            this.AddOutput(context, "adr_region#" + counter.Index, VCardValues.ToStringOrEmpty(address[4]));
          }
          if (5 < address.Count)
          {
            this.AddOutput(context, "adr_code#" + counter.Index, VCardValues.ToStringOrEmpty(address[5]));
          }
          if (6 < address.Count)
          {
            this.AddOutput(context, "adr_country#" + counter.Index, VCardValues.ToStringOrEmpty(address[6]));
          }
        }
        else if (name.Equals("TEL"))
        {
          // The first token, up to ':', is skipped, and the rest becomes the number.
          tokens.SetText(value);
          tokens.SetSeparator(':');
          tokens.ReadToken();
          string number = VCardValues.ToStringOrEmpty(tokens.ReadRemainder());
          // When "ext" appears anywhere in the number, the number is cut at ';' and the text after
          // the next '=' becomes the extension. For "tel:+1-555;ext=12" the number is "+1-555" and
          // the extension is "12".
          if (number.IndexOf("ext") > -1)
          {
            tokens.SetSeparator(';');
            number = tokens.ReadToken();
            tokens.SetSeparator('=');
            tokens.ReadToken();
            this.AddOutput(context, "ext#" + counter.Index, VCardValues.ToStringOrEmpty(tokens.ReadRemainder()));
          }
          this.AddOutput(context, "tel#" + counter.Index, number);
        }
        else if (name.Equals("IMPP"))
        {
          tokens.SetSeparator(':');
          tokens.SetText(value);
          // The text before ':' is the protocol and the next token is the address.
          this.AddOutput(context, "impp_protocol#" + counter.Index, VCardValues.ToStringOrEmpty(tokens.ReadToken()));
          this.AddOutput(context, "impp#" + counter.Index, VCardValues.ToStringOrEmpty(tokens.ReadToken()));
        }
        else if (name.Equals("GEO"))
        {
          tokens.SetSeparator(':');
          tokens.SetText(value);
          // A scheme prefix before ':' is skipped only when the value has a colon, so a bare
          // "1.5,2.5" is stored whole.
          if (VCardValues.ToStringOrEmpty(value).IndexOf(':') > -1)
          {
            tokens.ReadToken();
          }
          this.AddOutput(context, "geo#" + counter.Index, VCardValues.ToStringOrEmpty(tokens.ReadRemainder()));
        }
        else if (name.Equals("CLIENTPIDMAP"))
        {
          tokens.SetSeparator(';');
          tokens.SetText(value);
          // The first ';' token becomes part of the output name and the second token becomes the
          // value. "1;x" is stored as "<key>_1" = "x", with no occurrence suffix.
          this.AddOutput(context, this.state.h + "_" + VCardValues.ToStringOrEmpty(tokens.ReadToken()), VCardValues.ToStringOrEmpty(tokens.ReadToken()));
        }
        else if (this.IsSet == false)
        {
          // Other properties use the normalized name rather than state.h for the output key. They
          // are kept only when IsSet is false.
          this.AddOutput(context, name + "#" + counter.Index, value);
        }
      }
      catch (MIRORELException ex){
        this.state.F = ex;
      }
    }

    /// <summary>
    /// Blank or whitespace-only values are dropped from both the table and the context. Name and
    /// value are HTML-encoded for the table but stored raw in the context.
    /// </summary>
    private void AddOutput(MIRORELContext context, string name, string value) {
      try {
        if (VCardValues.IsBlank(value) == false)
        {
          this.table.Append("<tr><td>");
          this.table.Append(WebUtility.HtmlEncode(name));
          this.table.Append("</td><td>");
          this.table.Append(WebUtility.HtmlEncode(value));
          this.table.Append("</td></tr>");
          context.SetOutput(name, value);
        }
      } catch (MIRORELException ex) {
        this.state.F = ex;
      }
    }

    public void SetIndexedOutput(string parameter, string value) {
      MIRORELContext context = this.GetContext();
      if (context != null)
      {
        PropertyCounter counter = (PropertyCounter)this.counters.Get(this.state.h);
        try {
          context.SetOutput(this.state.h + "_" + parameter + "#" + counter.Index, value);
        } catch (MIRORELException ex) {
          this.state.F = ex;
        }
      }
    }

    /// <summary>
    /// counters and Attributes are created here because Initialize only clears them.
    /// </summary>
    public VCardItemFormatter() {
      this.state = new RsaPublicKey.alr();
      this.counters = new ObjectHashtable();
      Attributes = new ObjectHashtable();
    }
  }
}
