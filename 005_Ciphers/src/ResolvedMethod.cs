namespace Ciphers
{
	/// <summary>
	/// A type a library found by name (TargetType); also the holder of a key buffer the callers
	/// name inside it.
	/// </summary>
	internal sealed class ResolvedMethod
	{
		internal System.Type TargetType;

		/// <summary>
		/// The public static method of that name taking the arguments as strings, or taking the
		/// script's context first and then the arguments; null where there is none.
		/// </summary>
		internal System.Reflection.MethodBase FindMethod(string name, string[] arguments)
		{
			int count = arguments == null ? 0 : arguments.Length;
			foreach (System.Reflection.MethodInfo method in TargetType.GetMethods(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static))
			{
				if (method.Name != name)
					continue;
				System.Reflection.ParameterInfo[] parameters = method.GetParameters();
				if (parameters.Length == count)
					return method;
				if (parameters.Length == count + 1 && parameters[0].ParameterType == typeof(MelmeTro.MIRORELContext))
					return method;
			}
			return null;
		}

		internal sealed class HashBuffer
		{
			internal uint[] Words;
		}
	}
}
