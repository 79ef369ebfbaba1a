using AnnotationSource = Asn1Codec.FeedElement;
using System;

namespace Ciphers
{
	internal sealed partial class TextUtilities
	{
        static internal int IndexOfChar<T0>(T0 text, char value, int startIndex, int key1, short key2) where T0 : class {
            return ((string)((object)text)).IndexOf(value, startIndex);
        }
	}
}
