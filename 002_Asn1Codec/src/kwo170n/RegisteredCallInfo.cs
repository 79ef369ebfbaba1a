/*
 * Holds one registered call's fields; K returns F when it is set, and otherwise creates an
 * instance of w and invokes its public Info method.
 */
using System;
using System.Reflection;

namespace kwo170n
{
	internal struct RegisteredCallInfo
	{
		public int T;

		public string x;

		public string y;

		public string k;

		public Type w;

		public string F;

		public string K()
		{
			object instance;
			string str;
			bool _null = this.F == null;
			if (_null)
			{
				instance = Activator.CreateInstance(this.w);
				str = (string)this.w.GetMethod("Info").Invoke(instance, null);
			}
			else
			{
				str = this.F;
			}
			return str;
		}
	}
}
