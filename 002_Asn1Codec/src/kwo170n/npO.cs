/*
 * Wraps a keyed collection of IScriptItem entries, built from the caller's keys and the ten field
 * names in J, and reads each entry's fields as strings. Each accessor pair fetches an entry by
 * position through P(int) or by name through X(string), then reads one field through YY. Accessors
 * that cast throw InvalidCastException when the field is not a string, while those using as return
 * null. eo orders entries by Category and then Name, tj gives an entry's name, and tG and td raise
 * the errors for a bad index or name.
 */
using System;
using System.Data.Common;
using System.Reflection.Emit;
using System.Security.Permissions;

namespace kwo170n
{
	internal partial class npO : npT<IScriptItem>
	{
		/// <summary>
		/// J is read here, and the static constructor has already run before any use of it, so J
		/// holds the ten field names by this point.
		/// </summary>
		public npO(string[] keys) : this(keys, J)
		{
		}

		public string y(int index)
		{
			return (string)this.P(index).YY("Name");
		}

		public string P(string name)
		{
			return (string)this.X(name).YY("Name");
		}

		public string a(int index)
		{
			return (string)this.P(index).YY("ShortDescription");
		}

		public string L(string name)
		{
			return (string)this.X(name).YY("ShortDescription");
		}

		public string C(int index)
		{
			return this.P(index).YY("Type") as string;
		}

		public string m(string name)
		{
			return (string)this.X(name).YY("Type");
		}

		public string B(int index)
		{
			return (string)this.P(index).YY("Values");
		}

		public string yx(string name)
		{
			return (string)this.X(name).YY("Values");
		}

		public string yy(int index)
		{
			return (string)this.P(index).YY("Default");
		}

		public string yk(string name)
		{
			return (string)this.X(name).YY("Default");
		}

		public string yF(int index)
		{
			return (string)this.P(index).YY("Category");
		}

		public string ys(string name)
		{
			return this.X(name).YY("Category") as string;
		}

		public string yP(int index)
		{
			return this.P(index).YY("Required") as string;
		}

		public string yn(string name)
		{
			return this.X(name).YY("Required") as string;
		}

		public string yU(int index)
		{
			return (string)this.P(index).YY("Value");
		}

		public string yq(string name)
		{
			return (string)this.X(name).YY("Value");
		}

		public string yt(int index)
		{
			return this.P(index).YY("IsSessionProperty") as string;
		}

		public string yW(string name)
		{
			return this.X(name).YY("IsSessionProperty") as string;
		}

		public string ya(int index)
		{
			return (string)this.P(index).YY("PropertyName");
		}

		public string yj(string name)
		{
			return this.X(name).YY("PropertyName") as string;
		}

		/// <summary>
		/// Returns 0 when either entry is null. Otherwise it returns the first nonzero HY.f result,
		/// checking Category and then Name. If ua is thrown mid-loop, the last result computed is
		/// kept, or 0 if there was none.
		/// </summary>
		public override int eo(IScriptItem first, IScriptItem second)
		{
			checked
			{
				int result;
				if (first != null && second != null)
				{
					string[] sortKeys = new string[2];
					sortKeys[0] = "Category";
					sortKeys[1] = "Name";
					int comparison = 0;
					try
					{
						for (int i = 0; i < sortKeys.Length; i++)
						{
							string left = (string)first.YY(sortKeys[i]);
							string right = (string)second.YY(sortKeys[i]);
							comparison = HY.f<string, string>(left, right, 453, 'ǿ');
							bool flag = comparison != 0;
							if (flag)
							{
								break;
							}
						}
					}
					catch (ua)
					{
					}
					result = comparison;
				}
				else
				{
					result = 0;
				}
				return result;
			}
		}

		/// <summary>
		/// Falls back to an empty string if reading Name throws ua.
		/// </summary>
		protected internal override string tj(IScriptItem entry)
		{
			string result;
			try
			{
				result = (string)entry.YY("Name");
			}
			catch (ua)
			{
				result = "";
			}
			return result;
		}

		protected internal override void tG(int index)
		{
			throw new ua("SqlException", ProviderMessages.f("Invalid porperty index [{0}].", new object[]
			{
				index
			}));
		}

		protected internal override void td(string name)
		{
			throw new ua("SqlException", ProviderMessages.f("Invalid property name '{0}'.", new object[]
			{
				name
			}));
		}

		static npO()
		{
			// The order of these names is the order of J, which the instance constructor passes on
			// together with the caller's keys.
			string[] names = new string[10];
			names[0] = "Name";
			names[1] = "ShortDescription";
			names[2] = "Type";
			names[3] = "Values";
			names[4] = "Default";
			names[5] = "Category";
			names[6] = "Required";
			names[7] = "Value";
			names[8] = "IsSessionProperty";
			names[9] = "PropertyName";
			J = names;
		}

		public static string[] J;
	}
}
