using MelmeTro;

namespace Asn1Codec
{
	internal abstract partial class EncryptModeBase
	{
		/// <summary>
		/// The request a profile item works in, its operation and the values the profile operation gave.
		/// </summary>
		internal sealed class EncryptState
		{
			internal RequestContext Owner;
			internal MIRORELOperation Operation;
			internal ObjectHashtable Values;
		}
	}
}
