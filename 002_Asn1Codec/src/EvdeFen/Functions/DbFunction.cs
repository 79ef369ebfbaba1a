/*
 * Abstract base for functions under EvdeFen.Functions. It keeps the name and return type in
 * nameInfo and the argument bounds in fields, and offers CheckParameters for subclasses to
 * validate an argument count before using the arguments in Evaluate. By default it reports local
 * evaluation and no predictable return type, and it shares one ValueTypeConverter among
 * subclasses.
 */
using System;
using EvdeFen.Sql;

namespace EvdeFen.Functions
{
	public abstract class DbFunction : IFunction
	{

		/// <summary>
		/// The name is kept in nameInfo.y and the return type in nameInfo.a.
		/// </summary>
		private global::Asn1Codec.OutputWindow.CommandInfo nameInfo = new global::Asn1Codec.OutputWindow.CommandInfo();

		private readonly int minArgs;

		private readonly int maxArgs;

		internal ATN2 Context;

		internal DAY Owner;

		internal global::Asn1Codec.JsonDocumentWriter Registry;

		internal string ErrorText;

		internal int Position;

		internal global::Asn1Codec.JsonItem Handler;

		public DbFunction(string name, int returnDataType, int minArgs, int maxArgs)
		{
			DbFunction self = this;
			System.Collections.IEnumerable text = name;
			self.nameInfo.y = (object)text as string;
			DbFunction target = this;
			int dataType = returnDataType;
			target.nameInfo.a = dataType;
			this.minArgs = minArgs;
			this.maxArgs = maxArgs;
		}

		/// <summary>
		/// The return type given as a System.Data.DbType, whose numbers are the type codes.
		/// </summary>
		public DbFunction(string name, System.Data.DbType returnDataType, int minArgs, int maxArgs)
			: this(name, (int)returnDataType, minArgs, maxArgs)
		{
		}

		public string GetName()
		{
			object value = nameInfo.y;
			return (string)value;
		}

		public int GetReturnDataType()
		{
			int value = nameInfo.a;
			return value;
		}

		/// <summary>
		/// Returns false here; subclasses override it to report a fixed return type.
		/// </summary>
		public virtual bool IsPredictableReturnDataType()
		{
			bool value = false;
			return value;
		}

		public int GetMaxArgs()
		{
			int value = maxArgs;
			return value;
		}

		public int GetMinArgs()
		{
			int value = minArgs;
			return value;
		}

		public virtual bool IsEvaluatedOnServer()
		{
			bool value = false;
			return value;
		}

		public abstract object Evaluate(object[] parameters);

		protected void CheckParameters(object[] parameters)
		{
			// A null array counts as zero arguments.
			int count = parameters == null ? 0 : parameters.Length;
			// Equal bounds mean fixed arity, which is checked for counts 0 to 5, 7 and 8, each
			// with its own message.
			if (minArgs == maxArgs) {
				if (minArgs == 0 && count != 0) {
					throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("No parameters are accepted.", new object[0]), new object[0]);
				}
				if (minArgs == 1 && count != 1) {
					throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("You must set one parameter.", new object[0]), new object[0]);
				}
				if (minArgs == 2 && count != 2) {
					throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("Two parameters are required.", new object[0]), new object[0]);
				}
				if (minArgs == 3 && count != 3) {
					throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("You must set three parameters.", new object[0]), new object[0]);
				}
				if (minArgs == 4 && count != 4) {
					throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("You must set four parameters.", new object[0]), new object[0]);
				}
				if (minArgs == 5 && count != 5) {
					throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("You must set five parameters.", new object[0]), new object[0]);
				}
				if (minArgs == 7 && count != 7) {
					throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("You must set seven parameters.", new object[0]), new object[0]);
				}
				if (minArgs == 8 && count != 8) {
					throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("Eight parameters are required.", new object[0]), new object[0]);
				}
			} else {
				// A bound of -1 or less leaves that side open. For example, min 1 and max 3 with 4
				// arguments throws, passing 1 and 3 for the {0} and {1} placeholders.
				if (minArgs > -1 && count < minArgs) {
					throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("You must set {0} to {1} parameters.", new object[2] {minArgs, maxArgs}), new object[0]);
				}
				if (maxArgs > -1 && count > maxArgs) {
					throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("You must set {0} to {1} parameters.", new object[2] {minArgs, maxArgs}), new object[0]);
				}
			}
		}

		/// <summary>
		/// Static, so one converter instance serves every DbFunction subclass.
		/// </summary>
		protected static global::EvdeFen.Functions.ValueTypeConverter Converter = new global::EvdeFen.Functions.ValueTypeConverter();

	}
}
