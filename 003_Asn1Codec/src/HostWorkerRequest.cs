/*
 * Adapts ASP.NET's HttpWorkerRequest to a host object and a per-request connection wrapper.
 * Request queries (verb, URL, headers, body, client certificate) and response calls (status,
 * headers, bytes, files) go to the wrapper in context.Server, while application paths come from
 * the host. MapPath turns virtual URLs into physical paths for GetPhysicalFilePath,
 * GetScriptTranslatedPath and some server variables. File responses are copied by SendStream in 16
 * KB chunks, and EndOfRequest closes and then disposes the wrapper.
 */
using System;
using System.Web;
using System.IO;
using System.Collections;
using System.Text;
using Microsoft.Win32.SafeHandles;

namespace Asn1Codec
{
  internal sealed partial class HostWorkerRequest : HttpWorkerRequest
  {
    /// <summary>
    /// Supplies the application-level values: virtual and physical paths, config paths and server
    /// software.
    /// </summary>
    private nsoftware.core.CAspNetHost host;
    /// <summary>
    /// Holds the per-request wrapper in Server; nearly every override forwards straight to it.
    /// </summary>
    private Asn1IPAddressReader.ConfigHolder context;

    public HostWorkerRequest(nsoftware.core.CAspNetHost aspNetHost, nsoftware.core.CHTTPContextWrapper ctx)
    {
      context = new Asn1IPAddressReader.ConfigHolder();
      // The result is cast to StringComparer, so any other IComparer type throws
      // InvalidCastException in the constructor.
      IComparer comparer = SignerInfo.GetStringComparer(581, 558);
      context.Comparer = (StringComparer)comparer;
      context.Server = ctx;
      host = aspNetHost;
    }

    public override string RootWebConfigPath
    {
      get { return host.RootWebConfigPath; }
    }
    public override string MachineInstallDirectory
    {
      get { return host.AspNetDir; }
    }
    public override string MachineConfigPath
    {
      get { return host.MachineConfigPath; }
    }

    public override void EndOfRequest()
    {
      this.context.Server.Close3();
      this.context.Server.Dispose();
    }

    public override void FlushResponse(bool finalFlush)
    {
      try
      {
        this.context.Server.FlushResponse();
      }
      catch
      {
        // A failed flush is swallowed and treated as final, so the context is closed rather than
        // left open.
        finalFlush = true;
      }
      if (finalFlush)
        this.context.Server.CloseContext();
    }

    public override string GetHttpVerbName()
    {
      return this.context.Server.GetHttpMethod();
    }

    public override string GetHttpVersion()
    {
      return this.context.Server.GetHttpVersion();
    }

    public override string GetLocalAddress()
    {
      return this.context.Server.GetLocalAddress();
    }

    public override int GetLocalPort()
    {
      return this.context.Server.GetServerPort();
    }

    public override string GetQueryString()
    {
      return this.context.Server.GetQueryString();
    }

    public override string GetRawUrl()
    {
      return this.context.Server.GetRawUrl();
    }

    public override string GetRemoteAddress()
    {
      return this.context.Server.GetRemoteAddress();
    }

    public override int GetRemotePort()
    {
      return this.context.Server.GetRemotePort();
    }

    public override string GetUriPath()
    {
      return this.context.Server.GetRequestUrlPath();
    }

    /// <summary>
    /// The base class maps the header index to its standard name before the wrapper adds it.
    /// </summary>
    public override void SendKnownResponseHeader(int index, string value)
    {
      this.context.Server.AddHeader(GetKnownResponseHeaderName(index), value);
    }

    public override void SendResponseFromFile(IntPtr hFile, long offset, long len)
    {
      // With ownsHandle false, disposing the stream leaves the caller's handle open.
      System.IO.Stream fileStream = new System.IO.FileStream(new SafeFileHandle(hFile, false), FileAccess.Read);
      try
      {
        fileStream.Seek(offset, SeekOrigin.Begin);
        len = SendStream(len, fileStream as FileStream);
      }
      finally
      {
        if (fileStream != null)
          fileStream.Dispose();
      }
    }

    /// <summary>
    /// Copies up to len bytes in 16384-byte chunks and returns the count not sent. For len = 40000
    /// it writes 16384, 16384, then 7232 and returns 0. If the file holds only 20000 bytes, a zero
    /// read ends the loop and 20000 is returned. A len of zero or less sends nothing.
    /// </summary>
    private long SendStream(long len, FileStream fs)
    {
      byte[] bytestoread = new byte[16 * 1024];
      int bytesread = 0;
      while (len > 0)
      {
        // Min caps the request at 16384, so the cast to int cannot overflow.
        bytesread = (int)Math.Min((long)bytestoread.Length, len);
        bytesread = fs.Read(bytestoread, 0, bytesread);
        if (bytesread <= 0)
          break;
        this.context.Server.WriteBytes(bytestoread, 0, bytesread);
        len -= bytesread;
      }
      return len;
    }

    /// <summary>
    /// file is an extension with its dot, as FileInfo.Extension gives it. ToLower makes the match
    /// case-insensitive, and an extension not listed leaves the content type as it was.
    /// </summary>
    private void SetType(string file)
    {
      string ext = file.ToLower();
      if (ext != null)
      {
        switch (ext)
        {
        case ".avi": this.context.Server.SetContentType("video/avi"); break;
        case ".bmp": this.context.Server.SetContentType("image/bmp"); break;
        case ".com":
        case ".exe": this.context.Server.SetContentType("application/octet-stream"); break;
        case ".css": this.context.Server.SetContentType("text/css"); break;
        case ".doc": this.context.Server.SetContentType("application/msword"); break;
        case ".gif": this.context.Server.SetContentType("image/gif"); break;
        case ".htm":
        case ".html": this.context.Server.SetContentType("text/html"); break;
        case ".jpg":
        case ".jpeg": this.context.Server.SetContentType("image/jpeg"); break;
        case ".mid":
        case ".midi": this.context.Server.SetContentType("audio/midi"); break;
        case ".mjpg": this.context.Server.SetContentType("video/x-motion-jpeg"); break;
        case ".mov": this.context.Server.SetContentType("video/quicktime"); break;
        case ".mp2":
        case ".mp3": this.context.Server.SetContentType("audio/mpeg"); break;
        case ".mpg":
        case ".mpeg": this.context.Server.SetContentType("video/mpeg"); break;
        case ".pdf": this.context.Server.SetContentType("application/pdf"); break;
        case ".png": this.context.Server.SetContentType("image/png"); break;
        case ".ppt": this.context.Server.SetContentType("application/mspowerpoint"); break;
        case ".sgm":
        case ".sgml": this.context.Server.SetContentType("text/sgml"); break;
        case ".svg": this.context.Server.SetContentType("");  break;
        case ".swf": this.context.Server.SetContentType("application/x-shockwave-flash"); break;
        case ".tar": this.context.Server.SetContentType("application/x-tar"); break;
        case ".tif":
        case ".tiff": this.context.Server.SetContentType("image/tiff");  break;
        case ".txt": this.context.Server.SetContentType("text/plain");  break;
        case ".wav": this.context.Server.SetContentType("audio/wav"); break;
        case ".wma": this.context.Server.SetContentType("audio/x-ms-wma"); break;
        case ".wmv": this.context.Server.SetContentType(""); break;
        case ".xml": this.context.Server.SetContentType("text/xml"); break;
        case ".zip": this.context.Server.SetContentType("application/x-compressed"); break;
        }
      }
    }

    /// <summary>
    /// The content type is set before the file is opened, so it is already applied if opening
    /// throws.
    /// </summary>
    public override void SendResponseFromFile(string filename, long offset, long length)
    {
      FileInfo info = new FileInfo(filename);
      SetType(info.Extension);
      // FileShare.Read lets other readers keep the file open while it is sent.
      System.IO.Stream fileStream = new System.IO.FileStream(filename, System.IO.FileMode.Open, FileAccess.Read, FileShare.Read);
      try
      {
        fileStream.Seek(offset, SeekOrigin.Begin);
        length = SendStream(length, fileStream as System.IO.FileStream);
      }
      finally
      {
        if (fileStream != null)
          fileStream.Dispose();
      }
    }

    public override void SendResponseFromMemory(byte[] data, int length)
    {
      this.context.Server.WriteBytes(data, 0, length);
    }

    public override void SendStatus(int statusCode, string statusDescription)
    {
      this.context.Server.SendStatus(statusCode, statusDescription);
    }

    public override void SendUnknownResponseHeader(string name, string value)
    {
      this.context.Server.AddHeader(name, value);
    }

    public override void CloseConnection()
    {
      this.context.Server.CloseContext();
    }

    public override string GetAppPath()
    {
      return host.VirtualPath;
    }

    public override string GetAppPathTranslated()
    {
      return host.PhysicalPath;
    }

    public override string GetFilePath()
    {
      // The framework's base answers the URI path; Mono's answers null.
      string file = GetUriPath();
      // Cuts the path after ".rsc", dropping the slash: "/app/x.rsc/img/a.png" becomes
      // "/app/x.rsc".
      if (file.Contains(".rsc/"))
        file = file.Substring(0, file.IndexOf(".rsc/") + 4);
      return file;
    }

    public override string GetFilePathTranslated()
    {
      return GetPhysicalFilePath();
    }

    /// <summary>
    /// Maps a virtual URI under the host's root to a physical path, comparing the virtual-path
    /// prefix without regard to case.
    /// </summary>
    public override string MapPath(string uri)
    {
      string VirtualPath = host.VirtualPath.ToLower();
      string result = "";
      // An empty uri, "/" or the virtual path itself maps to the physical root. A uri under the
      // root has the prefix cut off: virtual "/App" with "/app/css/a.css" gives
      // SecureCombine(PhysicalPath, "/css/a.css"). Any other uri is combined whole.
      if (uri.Length == 0 || uri.Equals("/"))
        result = host.PhysicalPath;
      else if (VirtualPath.Equals(uri.ToLower()))
        result = host.PhysicalPath;
      else if (uri.ToLower().StartsWith(VirtualPath))
        result = SecureCombine(host.PhysicalPath, uri.Substring(VirtualPath.Length));
      else
        result = SecureCombine(host.PhysicalPath, uri);
      // The platform's folder separator (a backslash on Windows).
      string separator = Path.DirectorySeparatorChar.ToString();
      // Slashes from the uri and from SecureCombine's fallback all become the platform separator,
      // so the .rsc check below looks for that separator.
      result = result.Replace("/", separator);
      // Trims the physical path after ".rsc" just as GetFilePath trims the virtual one.
      if (result.Contains(".rsc" + separator))
        result = result.Substring(0, result.IndexOf(".rsc" + separator) + 4);
      return result;
    }

    /// <summary>
    /// The base class maps the index to the standard request header name.
    /// </summary>
    public override string GetKnownRequestHeader(int index)
    {
      return this.context.Server.GetHeader(GetKnownRequestHeaderName(index));
    }

    public override string GetUnknownRequestHeader(string name)
    {
      return this.context.Server.GetHeader(name);
    }

    /// <summary>
    /// Re-encodes the wrapper's query string text as UTF-8.
    /// </summary>
    public override byte[] GetQueryStringRawBytes()
    {
      return Encoding.UTF8.GetBytes(this.GetQueryString());
    }

    /// <summary>
    /// Gives this machine's DNS host name, not a name taken from the request.
    /// </summary>
    public override string GetServerName()
    {
      return System.Net.Dns.GetHostName();
    }

    public override string[][] GetUnknownRequestHeaders()
    {
      return this.context.Server.GetHeaders();
    }

    public override IntPtr GetUserToken()
    {
      return (IntPtr)this.context.Server.GetUserToken();
    }

    public override bool IsSecure()
    {
      return this.context.Server.IsSecure();
    }

    /// <summary>
    /// The wrapper's position is reported as the count of body bytes read.
    /// </summary>
    public override long GetBytesRead()
    {
      return this.context.Server.GetPosition();
    }

    /// <summary>
    /// ReadBody receives the array by ref and may hand back a different one. Its count bytes at
    /// offset are then copied into the caller's buffer; when the array is unchanged, the copy lands
    /// on itself.
    /// </summary>
    public override int ReadEntityBody(byte[] buffer, int offset, int size)
    {
      byte[] data = buffer;
      int count = this.context.Server.ReadBody(ref data, offset, size);
      Array.Copy((Array)data, offset, (Array)buffer, offset, count);
      return count;
    }

    public override int ReadEntityBody(byte[] buffer, int size)
    {
      return this.ReadEntityBody(buffer, 0, size);
    }

    public override byte[] GetClientCertificate()
    {
      return this.context.Server.ExportCertificate();
    }

    public override byte[] GetClientCertificateBinaryIssuer()
    {
      return this.context.Server.GetCertificateEncodedData();
    }

    /// <summary>
    /// Always 0, whatever certificate the wrapper holds.
    /// </summary>
    public override int GetClientCertificateEncoding()
    {
      return 0;
    }

    public override byte[] GetClientCertificatePublicKey()
    {
      return this.context.Server.GetPublicKeyData();
    }

    public override DateTime GetClientCertificateValidFrom()
    {
      return this.context.Server.GetCertificateEffectiveDate();
    }

    public override DateTime GetClientCertificateValidUntil()
    {
      return this.context.Server.GetCertificateExpiration();
    }

    public override string GetServerVariable(string name)
    {
      // Matching is on the upper-cased name, so "server_name" hits a local case. Names not listed
      // are forwarded with their original case.
      switch (name.ToUpper())
      {
      case "APPL_MD_PATH": return "";
      case "APPL_PHYSICAL_PATH": return host.PhysicalPath;
      case "SERVER_NAME": return GetServerName();
      case "SERVER_SOFTWARE": return host.ServerSoftware;
      case "PATH_TRANSLATED": return GetPhysicalFilePath();
      case "SCRIPT_TRANSLATED": return GetScriptTranslatedPath();
      default: return this.context.Server.GetServerVariable(name);
      }
    }

    /// <summary>
    /// Decodes only when a '%' is present, and then HttpUtility.UrlDecode also turns '+' into a
    /// space. A path with '+' and no '%' keeps its '+'.
    /// </summary>
    public string GetPhysicalFilePath()
    {
      string tembuf = this.context.Server.GetRequestUrlPath();
      if (tembuf.IndexOf('%') >= 0)
        tembuf = HttpUtility.UrlDecode(tembuf);
      return MapPath(tembuf);
    }

    public string GetScriptTranslatedPath()
    {
      string tembuf = this.context.Server.GetScriptName();
      if (tembuf.IndexOf('%') >= 0)
        tembuf = HttpUtility.UrlDecode(tembuf);
      return MapPath(tembuf);
    }

    /// <summary>
    /// Joins a request path to the physical base. The leading slashes or backslashes are stripped
    /// first, so Path.Combine appends the path instead of taking it as a root.
    /// </summary>
    private string SecureCombine(string baseDirectory, string path)
    {
      try
      {
        // Mono asks for the application's paths with a doubled slash ("//bin"): the path stays
        // under the base folder, as it does when Combine fails below.
        return Path.Combine(baseDirectory, path.TrimStart('/', '\\'));
      }
      catch (ArgumentException)
      {
        // The fallback trims whitespace and one separator on each side, then joins with '/'.
        // "C:\site\" and "/x" give "C:\site/x", which MapPath then turns into platform separators.
        baseDirectory = baseDirectory.Trim();
        path = path.Trim();
        if (baseDirectory.EndsWith("/") || baseDirectory.EndsWith("\\"))
          baseDirectory = baseDirectory.Substring(0, baseDirectory.Length - 1);
        if (path.StartsWith("/") || path.StartsWith("\\"))
          path = path.Substring(1);
        return baseDirectory + "/" + path;
      }
    }
  }
}
