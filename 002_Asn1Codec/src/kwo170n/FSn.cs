/*
 * Presents an FLg bit reader as a byte stream. bM takes the next 8 bits with X(8), but first calls
 * the FLd callback's w whenever the reader's L() reports true. The static helpers j and t look up
 * a method or an encoding by a name that must be a string at runtime.
 */
using System;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Reflection;
using System.Management;
using System.Text;
using System.Web;

namespace kwo170n
{
	internal sealed class FSn : StreamWrapperBase
	{
		public FSn(FLg reader, FLd callback)
		{
			this.state = new EZE.q();
			this.state.L = null;
			this.state.j = null;
			object obj = reader;
			this.state.L = (obj as FLg);
			object obj2 = callback;
			this.state.j = (FLd)obj2;
		}

		public override int bM()
		{
			if (this.state.L.L())
			{
				this.state.j.w();
			}
			return this.state.L.X(8);
		}

		/// <summary>
		/// A name that is not a string makes the cast throw InvalidCastException.
		/// </summary>
		internal static System.Reflection.MethodInfo j<T0, T1>(T1 type, T0 name, Type[] types, short token, short seed) where T0 : class where T1 : Type
		{
			return type.GetMethod((string)(object)name, types);
		}

		internal static Encoding t<T0>(T0 name, short token, short seed) where T0 : class
		{
			return Encoding.GetEncoding((string)(object)name);
		}

		private EZE.q state;
	}
}
