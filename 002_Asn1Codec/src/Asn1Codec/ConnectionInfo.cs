/*
 * Provides a sealed TarHeader subtype and two generic static helpers: one reads a DbConnection's
 * ServerVersion, the other returns the method a StackFrame is executing.
 */
namespace Asn1Codec
{
  using System.Data.SqlClient;
  
  /// <summary>
  /// Adds no state of its own; each constructor passes its arguments straight to the matching
  /// TarHeader constructor.
  /// </summary>
  internal sealed class ConnectionInfo:TarHeader
  {
   public ConnectionInfo()
   {
   }
   public ConnectionInfo(string text):base(text)
   {
   }
   public ConnectionInfo(string text, string extra):base(text,extra)
   {
   }
   public ConnectionInfo(string text, StreamAdapter adapter):base(text,adapter)
   {
   }
   
   internal static string GetServerVersion<T>(T connection, char first, char second)where T:System.Data.Common.DbConnection
   {
    return connection.ServerVersion;
   }
   
   internal static System.Reflection.MethodBase GetCallingMethod<T>(T frame, char first, char second)where T:System.Diagnostics.StackFrame
   {
    return frame.GetMethod();
   }
  }
}
