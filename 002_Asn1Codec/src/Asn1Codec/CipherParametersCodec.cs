using System;
using System.Security.Cryptography;

namespace Asn1Codec
{
	/// <summary>
	/// Algorithm parameters; coding is inherited, and the helpers (in a piece beside this file)
	/// ignore their extra arguments.
	/// </summary>
	internal sealed partial class CipherParametersCodec : SubjectPublicKeyCoder
	{
		public CipherParametersCodec()
		{
		}

	}
}
