namespace kwo170n
{
	/// <summary>
	/// The calls nEa offers to run a query in a context.
	/// </summary>
	internal interface pw
	{
		void IM(string query);

		void lM(Asn1Codec.RequestContext context, bool flag);
	}
}
