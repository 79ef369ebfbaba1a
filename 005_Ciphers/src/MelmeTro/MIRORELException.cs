using System;

namespace MelmeTro
{
  /// <summary>
  /// The error every operation, script and engine call raises: a code (such as "file:read"),
  /// a message, and optional details.
  /// </summary>
  public partial class MIRORELException : Exception
  {
    private readonly string code;
    private string details;

    public MIRORELException(string code, string message) : base(message)
    {
      this.code = code;
    }

    public MIRORELException(string code, string message, string details) : base(message)
    {
      this.code = code;
      this.details = details;
    }

    public MIRORELException(string code, string message, Exception inner) : base(message, inner)
    {
      this.code = code;
      details = inner == null ? null : inner.ToString();
    }

    public string ErrorCode { get { return code; } }

    public string MessageId { get { return code; } }

    public string GetCode() { return code; }

    public string GetMessage() { return Message; }

    public string GetDetails() { return details; }
  }
}
