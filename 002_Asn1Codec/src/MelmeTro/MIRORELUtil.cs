using System;
using System.IO;
using System.Text;
using Asn1Codec;

namespace MelmeTro
{
  /// <summary>The string, file and message helpers of the publish operation (apiserverPublishImpl).</summary>
  public static class MIRORELUtil
  {
    public static bool IsNullOrEmpty(string value)
    {
      return string.IsNullOrEmpty(value);
    }

    public static string ValueOf(object value)
    {
      return value == null ? "" : value.ToString();
    }

    public static string ToStr(int value)
    {
      return value.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    public static string str_replace(string text, string search, string replace)
    {
      return text == null ? null : text.Replace(search, replace);
    }

    /// <summary>The text as an XML attribute or element value.</summary>
    public static string Escape(string text)
    {
      return Utilities2.XmlEscape(text);
    }

    public static byte[] GetBytes(string text, string encoding)
    {
      return Encoding.GetEncoding(encoding).GetBytes(text);
    }

    public static string GetFileName(string path)
    {
      return Path.GetFileName(path);
    }

    /// <summary>The message of the innermost exception.</summary>
    public static string GetInnerMessage(Exception e)
    {
      while (e.InnerException != null) e = e.InnerException;
      return e.Message;
    }

    /// <summary>The bytes of a file, read through the request's file services (a path or a URL they serve).</summary>
    public static byte[] LoadFromSource(MIRORELContext ctx, string path)
    {
      using (Stream stream = ((MIRORELFileService)new FileServiceRouter(((OperationContext)ctx).GetSource())).Open(path, "r", false))
      using (MemoryStream bytes = new MemoryStream())
      {
        stream.CopyTo(bytes);
        return bytes.ToArray();
      }
    }
  }
}
