/*
 * Generates a schema file for one table as a pipeline operation. Exec builds the schema text from
 * the table and column metadata of the context's connection, writes it to the path in the FileName
 * input, and reports success by pushing an output item. Inputs prefixed with rsdattr: are copied,
 * prefix removed, into extra attributes, which are handed to the schema builder together with the
 * optional op names.
 */
using System;
using MelmeTro;
using EvdeFen.Sql;
using MelmeTro.help.odata;
using MelmeTro.help;
using Asn1Codec;

namespace MelmeTro.core
{
  public class CreateSchema : MIRORELOperation
  {
    #region Member Variables
    /// <summary>
    /// Input names read from the context; the same names appear in the Info description.
    /// </summary>
    public const string TableName = "TableName";
    public const string FileName = "FileName";
    public const string GetOp = "GetOp";
    public const string PostOp = "PostOp";
    public const string MergeOp = "MergeOp";
    public const string DeleteOp = "DeleteOp";
    public const string GetDeletedOp = "GetDeletedOp";

    /// <summary>
    /// The prefix to use when copying attributes from the input. This provides you
    /// the option of using non-Info elements as a configuration - so you can use the
    /// config elements on a source element (CopyData, CopyAndMapData)
    /// </summary>
    public const string AttributePrefix = "rsdattr:";
    #endregion

    #region MIRORELOperation Interface Methods
    /// <summary>
    /// Describes the inputs and output as XML; TableName and FileName are marked required.
    /// </summary>
    public String Info()
    {
      return
        "<mirorel:info title=\"CreateSchema\" desc=\"Creates a schema file for the specified table.\">\r\n" +
        "  <input name=\"TableName\"       desc=\"The name of the table.\" required=\"True\"/>\r\n" +
        "  <input name=\"FileName\"        desc=\"The full file path and name of the schema to generate.\" required=\"True\"/>\r\n" +
        "  <input name=\"GetOp\"           desc=\"The name of the op used for executing a get.\"/>\r\n" +
        "  <input name=\"PostOp\"          desc=\"The name of the op used for executing an insert.\"/>\r\n" +
        "  <input name=\"MergeOp\"         desc=\"The name of the op used for executing an update.\"/>\r\n" +
        "  <input name=\"DeleteOp\"        desc=\"The name of the op used for executing a delete.\"/>\r\n" +
        "  <input name=\"GetDeletedOp\"    desc=\"The name of the op used for executing a getdeleted.\"/>\r\n" +
        "  <output name=\"Result\"      desc=\"Returns Success or Failure.\"/>\r\n" +
        "</mirorel:info>";
    }

    public void Exec(MIRORELContext context)
    {
      string data = GeneratedSchemaData(context);

      StringUtil.t(context, data, context.GetInput(FileName), false);

      context.SetOutput("result", "success");
      // The item is pushed only after the file write returns, so a write that throws produces no
      // result item.
      context.PushItem();
    }

    string GeneratedSchemaData(MIRORELContext context)
    {
      IDataConnection c = (IDataConnection)context.GetObject("connection");

      string tableName = context.GetInput(TableName);

      // The _ignore_generateschemafiles property is set to true around the two metadata lookups
      // and back to false after them; errors from setting it are swallowed, so connections that
      // reject the property still work.
      try
      {
        c.SetConnectionProperty("_ignore_generateschemafiles", "true");
      }
      catch (Exception)
      {
      }

      TableInfo table = ParameterBinder.w(context, tableName, true);
      ColumnInfo[] columns = ParameterBinder.jj(c, tableName);

      try
      {
        c.SetConnectionProperty("_ignore_generateschemafiles", "false");
      }
      catch (Exception)
      {
      }

      MIRORELItem definedAttrs = context.CreateItem();
      //  Copy over defined attribs, so we can create a schema with extra keywords
      foreach (string definedAttrib in context.GetInputItem().ListAttrs(AttributePrefix + "*"))
      {
        // Strips the prefix, so an input named rsdattr:foo is stored as attribute foo with that
        // input's value.
        definedAttrs.SetAttr(definedAttrib.Substring(AttributePrefix.Length), context.GetInput(definedAttrib));
      }

      return ParameterBinder.U(table, columns, definedAttrs, context.GetInput(GetOp), context.GetInput(PostOp), context.GetInput(MergeOp), context.GetInput(DeleteOp), context.GetInput(GetDeletedOp), true);
    }
    #endregion
  }
}
