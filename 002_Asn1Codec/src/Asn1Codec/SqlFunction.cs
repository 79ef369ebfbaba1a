/*
 * Abstract base for the functions in this namespace. It stores the name, return type code and
 * minimum and maximum argument counts, and by default reports local evaluation.
 */
using System;

namespace Asn1Codec
{
	internal abstract class SqlFunction : global::EvdeFen.Sql.IFunction
	{

		private readonly string name;

		private readonly int minArgs;

		public abstract object Evaluate(object[] parameters);

		/// <summary>
		/// The return type lives in info.Offset and the maximum argument count in info.Count;
		/// GetReturnDataType and GetMaxArgs read them back from there.
		/// </summary>
		private SafeBag.ParseState info = new SafeBag.ParseState();

		public SqlFunction(string name, int returnDataType, int minArgs, int maxArgs)
		{
			this.name = name;
			global::Asn1Codec.SqlFunction self = this;
			int dataType = returnDataType;
			self.info.Offset = dataType;
			this.minArgs = minArgs;
			global::Asn1Codec.SqlFunction target = this;
			int maximum = maxArgs;
			target.info.Count = maximum;
		}

		public string GetName()
		{
			System.ICloneable value = name;
			return (string)(object)value;
		}

		public int GetReturnDataType()
		{
			return info.Offset;
		}

		public int GetMaxArgs()
		{
			return info.Count;
		}

		public int GetMinArgs()
		{
			return minArgs;
		}

		public virtual bool IsEvaluatedOnServer()
		{
			return false;
		}
	}
}
