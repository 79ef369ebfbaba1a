/*
 * Declares a public delegate for handlers that receive a sender and System.Data.Common's
 * RowUpdatingEventArgs.
 */
using System.Data.Common;
using System.Data.Common;
namespace Asn1Codec
{
  public delegate void RowUpdatingHandler (object sender, RowUpdatingEventArgs e);
}
