using System;
using System.Collections;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using Asn1Codec;

namespace Asn1Codec
{
	internal sealed partial class HashSeedDeriver
	{
        /// <summary>
        /// create an instance of the given type
        /// </summary>
        /// <typeparam name="T0"></typeparam>
        /// <param name="type_for_reflection">T0 the type to instantiate</param>
        /// <param name="guardValue">short unused</param>
        /// <param name="guardState">int unused</param>
        /// <returns>object</returns>
        internal static object CreateInstanceOfType<T0>(T0 type_for_reflection, short guardValue, int guardState) where T0:Type
        {
            return Activator.CreateInstance(type_for_reflection);
        }

        internal static void AppendCollectionRange<T0, T1>(T1 target, T0 items, short guardValue, int guardState) where T0:ICollection where T1:ArrayList
        {
            target.AddRange(items);
        }
	}
}
