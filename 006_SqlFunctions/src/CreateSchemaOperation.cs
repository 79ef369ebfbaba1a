/*
 * Generates a schema script for one table and writes it to the file named by the FileName input.
 * RunCreateSchema drives the work: BuildSchema looks up the table and its columns through the
 * connection stored in the context, then gathers any extra attributes from the inputs.
 * SchemaHelper.BuildScript turns all of this, plus the optional operation names, into the script
 * text. The result is then written out, and the output is set and pushed. GetInfoXml returns the
 * description of the accepted inputs and the output.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
	internal class CreateSchemaOperation : Definition {
		public string GetInfoXml() {
			string info = "<mirorel:info title=\"CreateSchema\" desc=\"Creates a schema file for the specified table.\">\r\n  <input name=\"TableName\"       desc=\"The name of the table.\" required=\"True\"/>\r\n  <input name=\"FileName\"        desc=\"The full file path and name of the schema to generate.\" required=\"True\"/>\r\n  <input name=\"GetOp\"           desc=\"The name of the op used for executing a get.\"/>\r\n  <input name=\"PostOp\"          desc=\"The name of the op used for executing an insert.\"/>\r\n  <input name=\"MergeOp\"         desc=\"The name of the op used for executing an update.\"/>\r\n  <input name=\"DeleteOp\"        desc=\"The name of the op used for executing a delete.\"/>\r\n  <input name=\"GetDeletedOp\"    desc=\"The name of the op used for executing a getdeleted.\"/>\r\n  <output name=\"Result\"      desc=\"Returns Success or Failure.\"/>\r\n</mirorel:info>";
			return info;
		}
	
		/// <summary>
		/// Writing happens only after the whole script is built, so a failure while building leaves
		/// the file untouched and sets no output.
		/// </summary>
		public void RunCreateSchema(ElementFactory context) {
			string script = BuildSchema(context);
			Utilities.WriteFileContent(context, script, context.GetInput("FileName"), false);
			context.SetOutput("result", "success");
			context.Push();
		}

		/// <summary>
		/// The connection must already be stored in the context under "connection"; the cast fails
		/// if that object has another type.
		/// </summary>
		private string BuildSchema(ElementFactory context) {
			IDataConnection connection = (IDataConnection)context.GetObject("connection");
			string tableName = context.GetInput("TableName");
			try {
				// Keeps this property set only while the table and columns are read. Errors from
				// setting it are swallowed, so connections that reject the property still work.
				connection.SetConnectionProperty("_ignore_generateschemafiles", "true");
			} catch (System.Exception) {
			}
			TableInfo table = SchemaHelper.GetTableInfo(context, tableName, true);
			ColumnInfo[] columns = SchemaHelper.GetColumns(connection, tableName);
			try {
				connection.SetConnectionProperty("_ignore_generateschemafiles", "false");
			} catch (System.Exception) {
			}
			Binding attributes = context.CreateBinding();
			// Every input whose name starts with "rsdattr:" becomes an attribute with that prefix
			// removed, so an input named "rsdattr:title" is added as "title" with the same value.
			string[] names = context.GetInputItem().FindNames("rsdattr:*");
			for (int index = 0; index < names.Length; index++) {
				string name = names[index];
				attributes.Add(StringUtil.SubstringFrom(name, "rsdattr:".Length), context.GetInput(name));
			}
			string script = SchemaHelper.BuildScript(table, columns, attributes, context.GetInput("GetOp"), context.GetInput("PostOp"), context.GetInput("MergeOp"), context.GetInput("DeleteOp"), context.GetInput("GetDeletedOp"), true);
			return script;
		}
	}
}
