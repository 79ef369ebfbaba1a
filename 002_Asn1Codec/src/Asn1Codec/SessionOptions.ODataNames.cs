namespace Asn1Codec
{
	internal sealed partial class SessionOptions
	{
		/// <summary>The OData service's name for the output format (odata, odata_json, dsmetadata, ...): the writer it picks.</summary>
		public string ServiceName { get { return o; } set { o = value; } }

		/// <summary>The OData service's name for the pages being run (V), the innermost last.</summary>
		public TypedStack2<object> Scopes { get { return V; } }
	}
}
