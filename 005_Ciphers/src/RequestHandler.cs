/*
 * Exposes the current HTTP request under "_request", using names of the form "prefix:key". No
 * prefix reads "body" or a general request item. The "qstring" or "querystring" prefix reads the
 * query string, and "form" reads one indexed form value. The "server" prefix reads server
 * variables, while "auth" and "other" each answer a single key. FindMatching lists query, form and
 * server names plus "body", filtered by pattern. ResolveValues returns all values of a form field
 * through FindFormValues, and AppendValue supports only "transfer". Every path uses the host
 * fetched in the constructor.
 */
namespace Ciphers {
  using System;
  using System.IO;
  using MelmeTro.BeldeVio;

  internal sealed class RequestHandler:ItemAttributeBase
  {
    public const string RequestName = "_request";

    public RequestHandler() {
      this.Holder = null;

      this.Holder = ConfigurationStore.GetHost();

      base.DynamicTempName = RequestName;
    }

    /// <summary>
    /// Returns a new handler with its own host lookup; filter and flag are not kept.
    /// </summary>
    public override AnnotationSource CloneWithValues(string filter, bool flag) {
      AnnotationSource result;
      RequestHandler handler = new RequestHandler();

      result = (AnnotationSource)handler;

      return result;
    }

    public override string ResolveValue(string name, bool flag) {
      string prefix = "";
      string key = name;
      object value = null;
      int colon = DotIndexFinder.IndexOf<string>(name, ':', 986, 956);

      if(colon != -1) {
        // The prefix is normalised through StringUtil.ReadText before it is compared with the
        // known prefixes below.
        prefix = StringUtil.ReadText(ByteConverter.Substring(name, 0, colon));
        key = ByteConverter.SubstringFromIndex(name, colon + 1);
      }

      if(this.Holder != null) {
        object request = this.Holder.GetRequest();

        if(ObjectStack.AreStringsEqual<string, string>(prefix, "", 498, 396)) {
          // With no prefix, key equals name. A name starting with "body" reads the whole body, and
          // an IOException is rethrown as a MIRORELException tagged "_request.body" that carries
          // the original message.
          if(StringUtil.HasPrefix(name, "body")) {
            try {
              value = ((RequestReader)request).ReadBody();
            } catch(IOException ex) {
              throw new MelmeTro.MIRORELException("_request.body", ListFeeds.ConcatStrings<string, string>("Could not read request body.", CodecException.GetMessage(ex), 596, 559));
            }

            return (string)value;
          } else {
            value = ((RequestReader)request).GetItem(key);
          }
        } else if(ObjectStack.AreStringsEqual<string, string>(prefix, "qstring", 465, 431) || ObjectStack.AreStringsEqual<string, string>(prefix, "querystring", 599, 553)) {
          value = ((RequestReader)request).GetQueryString(key);
        } else if(ObjectStack.AreStringsEqual<string, string>(prefix, "form", 455, 441)) {
          // The key is parsed into a ParseState whose Owner names the form field. Any other parse
          // result gives null.
          object route = StringUtil.ParseRoute(key);

          if(!(route is ParseState)) {
            return null;
          }
          ObjectList values = this.FindFormValues((route as ParseState).Owner);

          if(!(values != null && values.GetCount() > 0)) {
            return null;
          }
          int index = 0;

          // A closed route treats Position as 1-based: Position 2 selects values.Get(1). Otherwise
          // the first value is used, and an index out of range gives null.
          if((route as ParseState).IsClosed) {
            index = (route as ParseState).Position - 1;
          }

          if(!(index >= 0 && index < values.GetCount())) {
            return null;
          }

          return ExpressionEvaluator.ToText(values.Get(index));
        } else if(ObjectStack.AreStringsEqual<string, string>(prefix, "server", 360, 278)) {
          value = (request as RequestReader).GetServerVariable(key);
        } else if(ObjectStack.AreStringsEqual<string, string>(prefix, "auth", 969, 951)) {
          if(StringUtil.HasPrefix(key, "isauthenticated")) {
            // Returns the boolean's string form. Keys not starting with "isauthenticated" leave
            // value null.
            value = (request as RequestReader).IsAuthenticated().ToString();
          }
        } else if(ObjectStack.AreStringsEqual<string, string>(prefix, "other", 296, 342)) {
          if(StringUtil.HasPrefix(key, "applicationpath")) {
            // string.Concat with "" turns a null application path into "".
            value = string.Concat("", ((RequestReader)request).GetApplicationPath());
          }
        }
      }

      return (string)value;
    }

    public override ObjectList ResolveValues(string name, bool flag) {
      ObjectList list;

      // Falls back to the base class when there is no host or request, when name is null, or when
      // the lowercased name fails the "form:" check. Otherwise the text after the five characters
      // of "form:" is the field name.
      list = this.Holder == null || this.Holder.GetRequest() == null || name == null || !ZipEntryMetadata.EvaluateStringCondition<string, string>(ExpressionEvaluator.ToLowerText(name), "form:", 159, 238)
      ?base.ResolveValues(name, flag)
      :this.FindFormValues(ByteConverter.SubstringFromIndex(name, 5));

      return list;
    }

    /// <summary>
    /// Results come in a fixed order: query keys, then form keys, then server variables, then
    /// "body". Each entry is kept only if it matches pattern, and with no host the list is empty.
    /// </summary>
    public override ObjectList FindMatching(string pattern, bool flag) {
      ObjectList names;
      string attr;

      if(pattern == null) {
        pattern = "*";
      }
      names = new ObjectList();

      string[] bodyNames = new string[1];

      bodyNames[0] = "body";

      if(this.Holder != null) {
        string[] queryKeys = this.Holder.GetRequest().GetQueryStringKeys() as string[];

        for(int i = 0; i < queryKeys.Length; i++) {
          attr = ListFeeds.ConcatStrings<string, string>("qstring:", queryKeys[i], 328, 307);

          if(WildcardMatcher.MatchPattern(attr, pattern)) {
            FinallyElement.AppendItem<object, System.Collections.ArrayList>(names, attr, 16, 'U');
          }
        }

        string[] formKeys = this.Holder.GetRequest().GetFormKeys() as string[];

        for(int i = 0; i < formKeys.Length; i++) {
          attr = ListFeeds.ConcatStrings<string, string>("form:", formKeys[i], 665, 738);

          if(WildcardMatcher.MatchPattern(attr, pattern)) {
            FinallyElement.AppendItem<object, System.Collections.ArrayList>(names, attr, 234, '¯');
          }
        }

        string[] serverKeys = this.Holder.GetRequest().GetServerVariableNames() as string[];

        for(int i = 0; i < serverKeys.Length; i++) {
          attr = ListFeeds.ConcatStrings<string, string>("server:", serverKeys[i], 104, 19);

          if(WildcardMatcher.MatchPattern(attr, pattern)) {
            FinallyElement.AppendItem<object, System.Collections.ArrayList>(names, attr, 744, 'ʭ');
          }
        }

        for(int i = 0; i < bodyNames.Length; i++) {
          attr = bodyNames[i];

          if(WildcardMatcher.MatchPattern(attr, pattern)) {
            FinallyElement.AppendItem<object, System.Collections.ArrayList>(names, attr, 165, 'à');
          }
        }
      }

      return names;
    }

    /// <summary>
    /// Only the key decides the action: "transfer", with any prefix, hands the value to the
    /// request's Transfer, and any other key throws. When the host is null, "transfer" does
    /// nothing.
    /// </summary>
    public override void AppendValue(string name, string value) {
      string prefix = "";
      string key = name;
      int colon = DotIndexFinder.IndexOf<string>(name, ':', 986, 956);

      if(colon != -1) {
        prefix = CsvWriter.TransformValue<string>(ByteConverter.Substring(name, 0, colon), 585, 595);
        key = ByteConverter.SubstringFromIndex(name, colon + 1);
      }

      if(ObjectStack.AreStringsEqual<string, string>(key, "transfer", 893, 771)) {
        if(this.Holder != null) {
          this.Holder.GetRequest().Transfer(value);
        }
      } else {
        throw new MelmeTro.MIRORELException("mirorel:item", "You cannot set this attribute of the http request.");
      }
    }

    /// <summary>
    /// Scans the form keys in order and uses ExpressionEvaluator.MatchesName to find the field. The
    /// first matching key that has at least one value returns all its values in order. Matching
    /// keys without values are skipped, and null comes back when nothing is found or host, request
    /// or name is missing.
    /// </summary>
    private ObjectList FindFormValues(string name) {
      if(!(this.Holder != null && this.Holder.GetRequest() != null && !ExpressionEvaluator.IsNullOrEmpty(name))) {
        return null;
      }

      object request = this.Holder.GetRequest();
      string[] keys = ((RequestReader)request).GetFormKeys() as string[];

      for(int i = 0; i < keys.Length; i++) {
        if(ExpressionEvaluator.MatchesName(name, keys[i])) {
          string[] values = (request as RequestReader).GetFormValues(keys[i]) as string[];

          if(values != null && values.Length > 0) {
            ObjectList list = new ObjectList();

            for(int j = 0; j < values.Length; j++) {
              FinallyElement.AppendItem<object, System.Collections.ArrayList>(list, values[j], 516, 'Ɂ');
            }

            return list;
          }
        }
      }

      return null;
    }
  }
}
