namespace Asn1Codec
{
	internal sealed partial class SessionOptions
	{
		/// <summary>Resource calls go through the compiled script store instead of the script file store.</summary>
		public bool AllowRedirects = false;

		/// <summary>The names of the parameters set on the request; a cloned request copies their items.</summary>
		public ObjectStack2 Payload = new ObjectStack2();
	}
}
