namespace MelmeTro
{
	/// <summary>
	/// The set of operations a session was told it may call (FeedSession.GetKnownOperations and
	/// SetKnownOperations keep it); its callers only store and hand it on.
	/// </summary>
	public interface MIRORELKnownOperations
	{
	}
}
