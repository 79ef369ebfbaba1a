/*
 * Carries an integer code and a message for an error event; both are set in the constructor and
 * exposed read-only.
 */
namespace SqlFunctions
{
  using System;
  using System.Security.Permissions;
  using System.Data.SqlTypes;
  using System.Data.Common;
  using EvdeFen.Sql;
public class ErrorEventArgs : EventArgs
{
public ErrorEventArgs(int c, string e)
{
 code = c; message = e; }
public int Code { get { { return code; } } }
public string Message { get { { return message; } } }
private int code;
private string message;
}
}
