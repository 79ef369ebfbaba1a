namespace Ciphers
{
	/// <summary>
	/// A keyword that takes the nodes of its body (else, catch, sections) as the parser meets them.
	/// </summary>
	internal interface ICallNode
	{
		void AddChild(FeedNode child);
	}
}
