/*
 * Controls the current HTTP response under "_response". AppendValue splits "prefix:key" at the
 * colon. A "header" prefix adds a response header, and then the key alone picks one action:
 * setting the status code or description, redirecting, writing a file or base64 bytes, or
 * switching buffering. ResolveValue reads back the redirect location and the buffer setting.
 * FindMatching returns four fixed names. Each action is skipped when no host was found.
 */
namespace Ciphers {
  using System;
  using System.IO;
  using System.Runtime.InteropServices;
  using MelmeTro.FileOps;
  using MelmeTro.BeldeVio;

  internal sealed partial class ResponseHandler:ItemAttributeBase
  {
    public const string ResponseName = "_response";
    /// <summary>
    /// Defaults to "*" and is set by CloneWithValues.
    /// </summary>
    public string Filter = "*";
    /// <summary>
    /// Used by the "writefile" action to resolve paths against this context.
    /// </summary>
    private FeedContext context = null;
    private IServiceHost host = null;

    public ResponseHandler(FeedContext context) {
      this.context = context;
      this.host = ConfigurationStore.GetHost();

      this.DynamicTempName = ResponseName;
    }

    public override AnnotationSource CloneWithValues(string filter, bool flag) {
      ResponseHandler handler = new ResponseHandler(this.context);

      handler.Filter = filter;
      AnnotationSource result = (AnnotationSource)handler;

      return result;
    }

    /// <summary>
    /// "redirect" returns the redirect location and "buffer" returns the buffer setting's string
    /// form through string.Concat. Any other key gives null.
    /// </summary>
    public override string ResolveValue(string name, bool flag) {
      string prefix = "";
      string key = name;
      object value = null;
      int colon = DotIndexFinder.IndexOf<string>(name, ':', 411, 509);

      if(colon != -1) {
        prefix = CsvWriter.TransformValue<string>(ByteConverter.Substring(name, 0, colon), 936, 946);
        key = ByteConverter.SubstringFromIndex(name, colon + 1);
      }

      if(ObjectStack.AreStringsEqual<string, string>(key, "redirect", 903, 1017)) {
        if(this.host != null) {
          value = this.host.GetResponse().GetRedirectLocation();
        }
      } else if(ObjectStack.AreStringsEqual<string, string>(key, "buffer", 135, 249)) {
        if(this.host != null) {
          value = string.Concat("", this.host.GetResponse().GetBuffer());
        }
      }

      return value as string;
    }

    /// <summary>
    /// Each call returns a new list holding "writefile", "header", "redirect" and "statuscode", in
    /// that order.
    /// </summary>
    public override ObjectList FindMatching(string pattern, bool flag) {
      ObjectList names;

      if(pattern == null) {
        pattern = "*";
      }
      names = new ObjectList();
      string[] attrs = new string[4];

      attrs[0] = "writefile";
      attrs[1] = "header";
      attrs[2] = "redirect";
      attrs[3] = "statuscode";

      for(int i = 0; i < attrs.Length; i++) {
        FinallyElement.AppendItem<object, System.Collections.ArrayList>(names, attrs[i], 350, 'ě');
      }

      return names;
    }

    public override void AppendValue(string name, string value) {
      string prefix = "";
      string key = name;
      int colon = DotIndexFinder.IndexOf<string>(name, ':', 822, 848);

      if(colon != -1) {
        prefix = CsvWriter.TransformValue<string>(ByteConverter.Substring(name, 0, colon), 407, 397);
        key = ByteConverter.SubstringFromIndex(name, colon + 1);
      }

      // The header step does not stop the key checks below, so "header:redirect" adds a header
      // named "redirect" and then also redirects.
      if(ObjectStack.AreStringsEqual<string, string>(prefix, "header", 836, 826)) {
        if(this.host != null) {
          this.host.GetResponse().AddHeader(key, value);
        }
      }

      if(ObjectStack.AreStringsEqual<string, string>(key, "statuscode", 875, 789)) {
        if(this.host != null) {
          // The value is parsed as a long and cast to int.
          this.host.GetResponse().SetStatusCode((int)ReadLine.ParseAsLong<string>(value, 993, 'χ'));
        }
      } else if(ObjectStack.AreStringsEqual<string, string>(key, "statusdescription", 903, 1017)) {
        if(this.host != null) {
          this.host.GetResponse().SetStatusDescription(value);
        }
      } else if(ObjectStack.AreStringsEqual<string, string>(key, "redirect", 184, 198)) {
        if(this.host != null) {
          try {
            // An IOException from the redirect is rethrown as a MIRORELException tagged
            // "_response.redirect" with the original message appended.
            this.host.GetResponse().Redirect(value);
          } catch(IOException ex) {
            throw new MelmeTro.MIRORELException("_response.redirect", ListFeeds.ConcatStrings<string, string>("Could not redirect.", CodecException.GetMessage(ex), 172, 215));
          }
        }
      } else if(ObjectStack.AreStringsEqual<string, string>(key, "writefile", 798, 864)) {
        if(this.host != null) {
          // Relative paths are resolved against the handler's FeedContext before the file is
          // written.
          string path = StringUtil.ResolveFullPath(this.context, value);

          try {
            this.host.GetResponse().WriteFile(path);
          } catch(IOException ex) {
            throw new MelmeTro.MIRORELException("_response.writefile", ListFeeds.ConcatStrings<string, string>("Could not write the file to response.", CodecException.GetMessage(ex), 445, 454));
          }
        }
      } else if(ObjectStack.AreStringsEqual<string, string>(key, "writebase64", 420, 474)) {
        // Malformed base64 throws FormatException from Convert.FromBase64String outside the try,
        // so that exception is not wrapped.
        if(this.host != null) {
          // The base64 text is decoded and the bytes written raw to the response body.
          byte[] data = Convert.FromBase64String(value);

          try {
            this.host.GetResponse().Write(data, 0, data.Length);
          } catch(IOException ex) {
            throw new MelmeTro.MIRORELException("_response.writefile", ListFeeds.ConcatStrings<string, string>("Could not write the file to response.", CodecException.GetMessage(ex), 375, 268));
          }
        }
      } else if(key.Equals("buffer")) {
        if(this.host != null) {
          // The text is converted with MIRORELUtils.GetAsBool. This key is compared with
          // string.Equals rather than AreStringsEqual.
          this.host.GetResponse().SetBuffer(MelmeTro.MIRORELUtils.GetAsBool(value));
        }
      }
    }

  }
}
