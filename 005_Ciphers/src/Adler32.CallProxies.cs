using AnnotationSource = Asn1Codec.FeedElement;
using IMetadataHandler = Asn1Codec.DateBound;
using MelmeTro;
using System.Globalization;
using System.Text;
using System;

namespace Ciphers
{
	 partial class Adler32
	{
		internal static int GetListCount<T0>(T0 list, int key1, int key2) where T0 : System.Collections.ArrayList
		{
			return list.Count;
		}
	}
}
