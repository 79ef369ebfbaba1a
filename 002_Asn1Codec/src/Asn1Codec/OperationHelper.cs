using MelmeTro;

namespace Asn1Codec
{
  /// <summary>
  /// Common function to avoid code duplication.
  /// </summary>
  public class OperationHelper
  {
    /// <summary>
    /// Application Operation namespace.
    /// </summary>
    public const string NamespaceDeclaration = "<ns prefix='app' name='http://www.melmetro.com/ns?AppOps/v1/'/>";

    /// <summary>
    /// Deliver warning messages.
    /// </summary>
    /// <param name="context">Request context.</param>
    /// <param name="warn">Warning message.</param>
    public void SetWarning(MIRORELContext context, string warn)
    {
      // Warnings go to the "warning#" output of the current item.
      context.SetOutput("warning#", warn);
    }

    /// <summary>
    /// Begin a transaction and get its identifier.
    /// </summary>
    /// <param name="context">Request context.</param>
    /// <param name="connection">Connection name.</param>
    /// <param name="provider">Provider name.</param>
    /// <param name="transactionId">Current transaction identifier.</param>
    /// <returns>The transaction identifier of the first result, or the current one.</returns>
    protected internal string GetTransactionId(MIRORELContext context, string connection, string provider, string transactionId)
    {
      object items = SqliteQueries.BeginTransaction(context, connection, provider, transactionId);
      // When the begin call returns no items, the identifier passed in is returned unchanged.
      if (items is MIRORELItem[] && ((MIRORELItem[])items).Length > 0)
      {
        return ((MIRORELItem[])items)[0].GetAttr("transactionid");
      }
      return transactionId;
    }

    /// <summary>
    /// End a transaction.
    /// </summary>
    /// <param name="context">Request context.</param>
    /// <param name="connection">Connection name.</param>
    /// <param name="provider">Provider name.</param>
    /// <param name="transactionId">Transaction identifier.</param>
    /// <param name="commit">Whether to commit the transaction.</param>
    protected internal void ApplyConnectionInfo(MIRORELContext context, string connection, string provider, string transactionId, bool commit)
    {
      // Ends the transaction with the given identifier; commit chooses between committing and the
      // alternative EndTransaction applies.
      SqliteQueries.EndTransaction(context, connection, provider, transactionId, commit);
    }
  }
}
