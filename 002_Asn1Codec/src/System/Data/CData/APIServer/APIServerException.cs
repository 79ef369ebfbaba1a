/*
 * Exception that carries a numeric error code and puts the code in brackets before the message
 * text. For example, code 302 gives "[302] Cannot read past the last record in the result set."
 * GetObjectData stores the code under the key "code", and the serialization constructor reads it
 * back.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.CData.APIServer;
using System.Runtime.Serialization;

namespace System.Data.CData.APIServer {

  /// <summary>
  /// Exceptions connecting to or reading from a APIServer data source.
  /// </summary>
  [Serializable]
  public class APIServerException : DbException {

    internal int ErrorCode;
    public APIServerException(int code, string message)
      : base("[" + code + "] " + message) {

      this.ErrorCode = code;
    }

    public APIServerException(int code, string message, Exception innerException)
      : base("[" + code + "] " + message, innerException) {
      this.ErrorCode = code;
    }

    protected APIServerException(SerializationInfo info, StreamingContext ctxt)
      : base(info, ctxt) {

      // Must use the same "code" key that GetObjectData writes, or the code is lost on
      // deserialization.
      this.ErrorCode = (int)info.GetValue("code", typeof(int));
    }

    [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      // Written before the base data so that the round trip through the serialization constructor
      // keeps the code.
      info.AddValue("code", ErrorCode);
      base.GetObjectData(info, context);
    }
  }
}
