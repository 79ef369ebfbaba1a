namespace execmodel
{
	public partial class SelectStatement
	{
		public partial class SourceMap
		{
			public partial class SourceNode
			{
				/// <summary>The holder of an OData client component: its engine and its listener.</summary>
				internal struct PathState
				{
					internal Asn1Codec.ODataRequestClient Handle;
					internal Asn1Codec.ISessionListener Tag;
				}
			}
		}
	}
}
