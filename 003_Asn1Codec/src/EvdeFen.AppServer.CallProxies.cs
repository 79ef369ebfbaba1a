using System;
using System.Runtime.Serialization;

namespace Asn1Codec
{
	internal partial class SourceReadStream
	{
		/// <summary>Call proxy: a value of the serialized data.</summary>
		internal static object R<T0, T1, T2>(T0 info, T2 name, T1 type, char key1, int key2) where T0 : class where T1 : Type where T2 : class
		{
			return ((SerializationInfo)(object)info).GetValue((string)(object)name, type);
		}
	}

	internal sealed partial class EncryptedKeyInserter
	{
		/// <summary>Call proxy: adds a value to the serialized data.</summary>
		internal static void l<T0, T1>(T1 info, T0 name, int value, int key1, int key2) where T0 : class where T1 : class
		{
			((SerializationInfo)(object)info).AddValue((string)(object)name, value);
		}
	}

	internal sealed partial class SetOfWriter
	{
		/// <summary>Call proxy: the exception's inner exception.</summary>
		internal static Exception GetInnerException<T0>(T0 exception, int key1, char key2) where T0 : Exception
		{
			return exception.InnerException;
		}
	}

	internal sealed partial class Support
	{
		/// <summary>StatusException's and PrimeSieve's count holder.</summary>
		internal sealed class ParseState
		{
			internal int k;
		}
	}
}
