/*
 * Maps mscs and mscss URLs to http and https and performs file operations on them through HTTP
 * requests signed with a shared key. ParseLocation turns a URL string into an HP, which holds
 * host, port, scheme, account, shared key, content type and resource path. An Hr builds one
 * HttpWebRequest from an HP in its constructor, and one verb method then sends it, so every
 * operation creates a new Hr. Before a request goes out, w adds the date header and SignRequest
 * adds the Authorization header. Error responses that carry a body become ua exceptions built from
 * the code and message in that XML body.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace kwo170n {
  internal sealed partial class nFj : iF
  {
    public const char Y = 'r';

    public const char v = 'w';

    public const char X = '+';

    public const char T = 'f';

    public const string K = "mscs";

    public const string H = "mscss";

    /// <summary>
    /// The mode string decides the action. 'f' first creates the parent path, 'r' returns the GET
    /// response stream, and any other mode returns an HW built on the location.
    /// </summary>
    public Stream M(string b, string c, bool e)
    {
      this.ValidateMode(c);
      nFj.HP location = this.ParseLocation(b);
      bool flag = c.IndexOf('f') >= 0;
      if (flag)
      {
        this.EnsureContainer(location.K());
      }
      bool flag2 = c.IndexOf('r') >= 0;
      Stream result;
      if (flag2)
      {
        nFj.Hr hr = new nFj.Hr(location);
        result = hr.u();
      }
      else
      {
        result = new nFj.HW(location);
      }
      return result;
    }

    /// <summary>
    /// Appends 'w' to the mode. For example, "f" becomes "fw", which returns an HW after the parent
    /// is ensured, while "r" becomes "rw", which ValidateMode rejects.
    /// </summary>
    public Stream F(string b, string c, bool e)
    {
      Stream result = this.M(b, c + "w", e);
      return result;
    }

    /// <summary>
    /// Copies source to target in chunks of at most 4096 bytes. The output stream is disposed
    /// before the input stream.
    /// </summary>
    public void lI(string b, string c)
    {
      nFj.HP source = this.ParseLocation(b);
      nFj.HP target = this.ParseLocation(c);
      nFj.Hr hr = new nFj.Hr(source);
      using (Stream input = hr.u())
      {
        using (Stream output = new nFj.HW(target))
        {
          byte[] array = new byte[4096];
          int count;
          while ((count = input.Read(array, 0, array.Length)) > 0)
          {
            output.Write(array, 0, count);
          }
        }
      }
    }

    /// <summary>
    /// Sends DELETE for the location and closes the response.
    /// </summary>
    public void II(string b)
    {
      nFj.HP location = this.ParseLocation(b);
      nFj.Hr hr = new nFj.Hr(location);
      hr.v();
    }

    /// <summary>
    /// Sends the PUT with the public-access header from Hr.g on the location itself, whereas
    /// EnsureContainer sends it on the parent.
    /// </summary>
    public void IR(string b)
    {
      nFj.HP location = this.ParseLocation(b);
      nFj.Hr hr = new nFj.Hr(location);
      hr.g();
    }

    public string IY(string b)
    {
      Uri uri = new Uri(b);
      string result = Path.GetFileName(uri.AbsolutePath);
      return result;
    }

    /// <summary>
    /// Sends HEAD and reads the Last-Modified value. The response is closed before its UTC ticks
    /// are handed to g.T.
    /// </summary>
    public long Ik(string b)
    {
      nFj.HP location = this.ParseLocation(b);
      nFj.Hr hr = new nFj.Hr(location);
      HttpWebResponse httpWebResponse = hr.S();
      DateTime dateTime = httpWebResponse.LastModified;
      httpWebResponse.Close();
      dateTime = dateTime.ToUniversalTime();
      long result = g.T(dateTime.Ticks);
      return result;
    }

    /// <summary>
    /// Any failure is swallowed, for example when the parent already exists, so opening continues
    /// and the real request reports errors itself.
    /// </summary>
    private void EnsureContainer(nFj.HP b)
    {
      try
      {
        nFj.Hr hr = new nFj.Hr(b);
        hr.g();
      }
      catch (Exception)
      {
      }
    }

    private nFj.HP ParseLocation(string b)
    {
      UriBuilder uriBuilder = new UriBuilder(b);
      if (uriBuilder.Scheme == nFj.K)
      {
        uriBuilder.Scheme = Uri.UriSchemeHttp;
      }
      else
      {
        if (uriBuilder.Scheme == nFj.H)
        {
          uriBuilder.Scheme = Uri.UriSchemeHttps;
        }
      }
      return new nFj.HP(uriBuilder.ToString());
    }

    /// <summary>
    /// Mode checks are substring checks. A mode with neither 'r' nor 'w' passes and is treated as a
    /// write by M.
    /// </summary>
    private void ValidateMode(string b)
    {
      bool flag = b.IndexOf('r') >= 0 && b.IndexOf('w') >= 0;
      if (flag)
      {
        throw new ua("mscs:FileService", "Opening a file in Read/Write mode is not supported.");
      }
      bool flag2 = b.IndexOf('+') >= 0;
      if (flag2)
      {
        throw new ua("mscs:FileService", "Append mode is not supported at this time.");
      }
    }

    /// <summary>
    /// The public constructor parses the path before the query. ParseQuery throws when SharedKey is
    /// absent, so every HP built from a string carries a key. The parameterless constructor exists
    /// for K.
    /// </summary>
    internal sealed class HP
    {
      public HP(string b)
      {
        this.resource = new nuZ.YJ.B();
        this.resource.w = "";
        Uri uri = new Uri(b);
        this.resource.i = uri.Host;
        this.port = uri.Port;
        this.scheme = uri.Scheme;
        this.ParsePath(uri.AbsolutePath);
        this.ParseQuery(uri);
      }

      public HP()
      {
        this.resource = new nuZ.YJ.B();
        this.resource.w = "";
      }

      public string t
      {
        get
        {
          string result = this.account;
          return result;
        }
      }

      public string v
      {
        get
        {
          string result = this.sharedKey;
          return result;
        }
      }

      public string P
      {
        get
        {
          string result = this.resource.w;
          return result;
        }
      }

      public string U
      {
        get
        {
          return this.comp;
        }
        set
        {
          this.comp = value;
        }
      }

      public string w
      {
        get
        {
          string result = this.resource.j;
          return result;
        }
      }

      /// <summary>
      /// Builds the comp suffix for both the request URI and the canonicalized resource. It returns
      /// "" when comp is null or empty.
      /// </summary>
      public string a()
      {
        string result = string.IsNullOrEmpty(this.comp) ? "" : ("?comp=" + this.U);
        return result;
      }

      /// <summary>
      /// Builds the parent location by cutting the path at its last '/'. For example, "/c/f.txt"
      /// gives "/c", and "/c" gives "" because the slash sits at index 0. Content type and comp are
      /// not copied.
      /// </summary>
      public HP K()
      {
        HP result = new HP();
        result.account = this.account;
        result.port = this.port;
        result.scheme = this.scheme;
        result.sharedKey = this.sharedKey;
        result.resource.i = this.resource.i;
        int num = this.resource.w.LastIndexOf('/');
        bool flag = num > 0;
        if (flag)
        {
          result.resource.w = this.resource.w.Substring(0, num);
        }
        else
        {
          result.resource.w = "";
        }
        return result;
      }

      public Uri u()
      {
        UriBuilder uriBuilder = new UriBuilder();
        uriBuilder.Host = this.resource.i;
        uriBuilder.Scheme = this.scheme;
        uriBuilder.Port = this.port;
        uriBuilder.Path = this.resource.w;
        // UriBuilder prepends its own '?', so the one returned by a() is removed to avoid "??".
        uriBuilder.Query = this.a().TrimStart('?');
        Uri result = uriBuilder.Uri;
        return result;
      }

      /// <summary>
      /// The account is taken from the host first. Otherwise it is the first path segment, but only
      /// when another '/' follows it. For example, "/acct/c/f" gives "acct", while "/acct" leaves
      /// the account null. The stored path keeps its leading slash.
      /// </summary>
      private void ParsePath(string q)
      {
        this.hostHasAccount = this.ParseAccountFromHost();
        this.resource.w = q;
        bool flag = !this.hostHasAccount;
        if (flag)
        {
          bool flag2 = q.StartsWith("/");
          if (flag2)
          {
            q = q.Substring(1);
          }
          int num = q.IndexOf('/');
          bool flag3 = num > 0;
          if (flag3)
          {
            this.account = q.Substring(0, num);
          }
        }
      }

      /// <summary>
      /// Matches the host suffix case-insensitively, then takes the text before the first dot. For
      /// example, "acct.blob.core.windows.net" leaves "acct.blob", which gives "acct".
      /// "acct.core.windows.net" leaves "acct", which has no dot, so it returns false.
      /// </summary>
      private bool ParseAccountFromHost()
      {
        bool flag = this.resource.i.EndsWith(HostSuffix, StringComparison.CurrentCultureIgnoreCase);
        if (flag)
        {
          string text = this.resource.i.Substring(0, this.resource.i.Length - HostSuffix.Length);
          int num = text.IndexOf('.');
          bool flag2 = num > 0;
          if (flag2)
          {
            this.account = text.Substring(0, num);
            return true;
          }
        }
        return false;
      }

      /// <summary>
      /// Only ContentType and SharedKey are read from the query. A later duplicate overwrites an
      /// earlier one.
      /// </summary>
      private void ParseQuery(Uri b)
      {
        foreach (CH item in CH.P(b.Query, '&'))
        {
          bool flag = item.v("ContentType");
          if (flag)
          {
            this.resource.j = item.g();
          }
          else
          {
            bool flag2 = item.v("SharedKey");
            if (flag2)
            {
              this.sharedKey = item.g();
            }
          }
        }
        bool flag3 = !string.IsNullOrEmpty(this.sharedKey);
        if (flag3)
        {
          // Turns spaces back into '+', the base64 character a form-decoded query turns into a
          // space.
          this.sharedKey = this.sharedKey.Replace(' ', '+');
        }
        else
        {
          throw new ua("mscs:FileService", "The Azure SharedKey is required on the query string");
        }
      }

      private const string HostSuffix = ".core.windows.net";

      private int port;

      private string account;

      private string sharedKey;

      private string comp;

      private bool hostHasAccount;

      private string scheme = Uri.UriSchemeHttp;

      private nuZ.YJ.B resource;
    }

    /// <summary>
    /// Each instance is single-use, because the request is created once in the constructor with a
    /// 500000 ms timeout.
    /// </summary>
    private sealed class Hr
    {
      public Hr(nFj.HP b)
      {
        this.location = b;
        this.CreateRequest();
      }

      private void CreateRequest()
      {
        this.request = (HttpWebRequest)WebRequest.Create(this.location.u());
        this.request.Timeout = 500000;
      }

      /// <summary>
      /// The caller owns the returned stream and must dispose it. The response itself is left open
      /// here.
      /// </summary>
      public Stream u()
      {
        this.request.Method = "GET";
        this.w();
        Stream result = this.response.GetResponseStream();
        return result;
      }

      /// <summary>
      /// Sets PUT and the optional content type, then hands back the request body stream without
      /// sending anything.
      /// </summary>
      public Stream X()
      {
        this.request.Method = "PUT";
        bool flag = !string.IsNullOrEmpty(this.location.w);
        if (flag)
        {
          this.request.ContentType = this.location.w;
        }
        Stream result = this.request.GetRequestStream();
        return result;
      }

      /// <summary>
      /// The caller must close the returned response, as Ik does.
      /// </summary>
      public HttpWebResponse S()
      {
        this.request.Method = "HEAD";
        this.w();
        HttpWebResponse webResponse = this.response;
        return webResponse;
      }

      public void v()
      {
        this.request.Method = "DELETE";
        this.w();
        this.response.Close();
      }

      /// <summary>
      /// Sends a bodyless PUT. The explicit zero length lets it go without a request stream.
      /// </summary>
      public void g()
      {
        this.request.Method = "PUT";
        this.request.Headers.Add(nFj.Hr.L, "true");
        this.request.ContentLength = 0L;
        this.w();
        this.response.Close();
      }

      public void w()
      {
        // The RFC 1123 date is added before signing because it is an x-ms- header and therefore
        // part of the signed string.
        this.request.Headers.Add(nFj.Hr.d, DateTime.UtcNow.ToString("R"));
        this.SignRequest();
        try
        {
          this.response = (HttpWebResponse)this.request.GetResponse();
        }
        catch (WebException ex)
        {
          // Transport failures without a response are rethrown unchanged, while service errors are
          // converted from their body.
          if (ex.Response == null)
          {
            throw;
          }
          throw this.CreateException(ex.Response);
        }
      }

      private void SignRequest()
      {
        bool flag = !string.IsNullOrEmpty(this.location.v);
        if (flag)
        {
          // The string to sign is the method, an empty line, the content type, another empty line,
          // then the header block and the resource. For example, a GET gives
          // "GET\n\n\n\nx-ms-date:…\n/acct/c/f".
          string str = new StringBuilder().Append(this.request.Method).Append('\n').Append('\n').Append(this.request.ContentType).Append('\n').Append('\n').Append(this.GetCanonicalizedHeaders()).Append(this.GetCanonicalizedResource()).ToString();
          this.request.Headers[nFj.Hr.T] = "SharedKey " + this.location.t + ":" + this.ComputeSignature(str);
        }
      }

      /// <summary>
      /// Collects only x-ms- headers and sorts them with the default string comparer. Each line is
      /// written as lowercase-name:value, with the value trimmed, line breaks replaced by spaces
      /// and the line ending in '\n'.
      /// </summary>
      private string GetCanonicalizedHeaders()
      {
        List<string> list = new List<string>();
        foreach (string text in this.request.Headers.Keys)
        {
          bool flag = text.StartsWith(nFj.Hr.x);
          if (flag)
          {
            list.Add(text);
          }
        }
        list.Sort();
        StringBuilder stringBuilder = new StringBuilder();
        for (int i = 0; i < list.Count; i++)
        {
          string text2 = this.request.Headers[list[i]];
          stringBuilder.Append(list[i].ToLower()).Append(':');
          text2 = text2.Trim(new char[0]);
          text2 = text2.Replace("\r\n", " ");
          text2 = text2.Replace("\r", " ");
          text2 = text2.Replace("\n", " ");
          stringBuilder.Append(text2).Append('\n');
        }
        return stringBuilder.ToString();
      }

      /// <summary>
      /// Prefixes the path with "/" and the account and adds a '/' only when the path lacks one.
      /// For example, account "acct" with path "c/f" gives "/acct/c/f", followed by any comp
      /// suffix.
      /// </summary>
      private string GetCanonicalizedResource()
      {
        string text = "/" + this.location.t;
        string path = this.location.P;
        bool flag = !string.IsNullOrEmpty(path);
        if (flag)
        {
          bool flag2 = !path.StartsWith("/");
          if (flag2)
          {
            text = text + '/';
          }
          text += path;
        }
        return text + this.location.a();
      }

      /// <summary>
      /// The key is base64-decoded, so a malformed key throws FormatException here, before any
      /// request is sent.
      /// </summary>
      private string ComputeSignature(string q)
      {
        byte[] key = Convert.FromBase64String(this.location.v);
        string result;
        using (HMACSHA256 hmacsha = new HMACSHA256(key))
        {
          byte[] bytes = Encoding.UTF8.GetBytes(q);
          result = Convert.ToBase64String(hmacsha.ComputeHash(bytes));
        }
        return result;
      }

      /// <summary>
      /// Scans for the first element named "code" or "Code", reads its text, moves to "Message" if
      /// needed and reads that as well. Missing parts appear empty, as in "() ".
      /// </summary>
      private Exception CreateException(WebResponse b)
      {
        string code = null;
        string message = null;
        using (Stream input = b.GetResponseStream())
        {
          using (XmlTextReader xmlTextReader = new XmlTextReader(input))
          {
            // DTDs are ignored and no resolver is set, so the error body cannot make the reader
            // fetch external references.
            xmlTextReader.DtdProcessing = DtdProcessing.Ignore;
            xmlTextReader.XmlResolver = null;
            while (xmlTextReader.Read())
            {
              bool flag = xmlTextReader.NodeType != XmlNodeType.Element;
              if (!flag)
              {
                string name = xmlTextReader.Name;
                if (name != null)
                {
                  if (name != "code" && name != "Code")
                  {
                    continue;
                  }
                  code = xmlTextReader.ReadString();
                  if (xmlTextReader.NodeType != XmlNodeType.Element)
                  {
                    xmlTextReader.ReadToFollowing("Message");
                  }
                  message = xmlTextReader.ReadString();
                }
              }
            }
          }
        }
        return new ua("rd:FileService", string.Format("({0}) {1}", code, message));
      }

      public const string T = "Authorization";

      public const string B = "SharedKey";

      /// <summary>
      /// Prefix that selects which headers enter the canonicalized header block.
      /// </summary>
      public const string x = "x-ms-";

      public const string L = "x-ms-prop-publicaccess";

      public const string d = "x-ms-date";

      private HttpWebRequest request;

      private HttpWebResponse response;

      private nFj.HP location;
    }
  }
}
