namespace Ciphers
{
	/// <summary>
	/// A feed or operation the script engine runs (the role of 002's StoreBase).
	/// </summary>
	internal interface FunctionCall
	{
		void Load(string path);
		void Execute(FeedContext context, bool includeOutput);
		OperationInfo GetInfo(FeedContext context);
	}
}
