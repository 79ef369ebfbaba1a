using System.Runtime.InteropServices;

namespace Asn1Codec
{
	internal partial class AsnPrimitive
	{
		[StructLayout(LayoutKind.Auto)]
		internal struct UserRow
		{
			internal string UserName;

			internal bool IsActive;

			internal string DisplayName;

			internal string Role;
		}
	}
}
