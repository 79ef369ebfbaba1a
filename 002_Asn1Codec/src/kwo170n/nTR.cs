/*
 * Holds a table name, a Type and two cultures that callers set and read through paired accessors.
 * The culture getters substitute a default while their field is null, so they never return null.
 */
namespace kwo170n
{
	using System;
	using System.Web;

	public class nTR
	{
		public const int j = 0;
		public const int t = 2;

		private string tableName;
		private System.Globalization.CultureInfo culture;
		private System.Globalization.CultureInfo formatCulture;
		private FSZ.U typeHolder;

		public string y()
		{
			var table = this.tableName;
			return (object)table as string;
		}

		public void Q(string titleTS)
		{
			this.tableName = titleTS;
		}

		public System.Type D()
		{
			// Reads the type from field k of typeHolder. The constructor sets it to null, so D()
			// gives null until T is called.
			var type = this.typeHolder.k;
			return (object)type as System.Type;
		}

		public void T(System.Type stVal)
		{
			nTR nTRVar = this;
			System.Reflection.IReflect type = stVal;
			nTRVar.typeHolder.k = (System.Type)(object)type;
		}

		/// <summary>
		/// Gives the current UI culture while none is set, and J(null) brings that fallback back.
		/// </summary>
		public System.Globalization.CultureInfo X()
		{
			if (this.culture == null)
			{
				return System.Globalization.CultureInfo.CurrentUICulture;
			}

			return this.culture;
		}

		public void J(System.Globalization.CultureInfo toCAu)
		{
			this.culture = toCAu;
		}

		/// <summary>
		/// Falls back to the invariant culture, not the UI culture used by X(), and w(null)
		/// restores that fallback.
		/// </summary>
		public System.Globalization.CultureInfo C()
		{
			if (this.formatCulture == null)
			{
				return System.Globalization.CultureInfo.InvariantCulture;
			}

			return this.formatCulture;
		}

		public void w(System.Globalization.CultureInfo wtcIf)
		{
			this.formatCulture = wtcIf;
		}

		public nTR()
		{
			this.tableName = null;

			var type = default(System.Type);
			this.typeHolder.k = (System.Type)(object)type;
		}
	}
} // End namespace
