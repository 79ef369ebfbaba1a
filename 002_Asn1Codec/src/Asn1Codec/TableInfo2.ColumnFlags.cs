using System;
using System.Collections;
using System.Data.Common;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace Asn1Codec
{
	internal sealed partial class TableInfo2
	{
		internal sealed class ColumnFlags
		{
			internal int Level;

			internal bool IsRequired;

			internal bool IsHidden;

			internal long MinValue;

			internal long MaxValue;
		}
	}
}
