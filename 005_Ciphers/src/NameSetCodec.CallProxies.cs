using System.IO;
using System.Reflection;
using System;

namespace Ciphers
{
	internal sealed partial class NameSetCodec
	{
        internal static bool DirectoryExists<T0>(T0 path, int check1, char check2) where T0 : class
        {
            return Directory.Exists((string)(object)path);
        }
	        internal static string GetMemberName<T0>(T0 member, int check1, char check2) where T0 : MemberInfo
        {
            return member.Name;
        }
}
}
