/*
 * Infers and records a type for each named column, keeping one FieldDescriptor2 per column name in
 * the fields table. ParseFieldValue creates a column's descriptor on its first value, configured
 * from this collection's check flags, culture and date formats. It then passes every later value
 * to that same descriptor, so the column's type can only narrow. SetFieldType forces a type
 * instead, and GetFieldType reads the current result, giving "unknown" for a column never seen.
 * SetCulture and SetDateFormats only reach descriptors created after they are called.
 */
using System;
using System.Collections;

namespace Asn1Codec
{
  public partial class FieldCollection //collects the inferred type of each column
  {
    //data type tags
    public const string StringType = @"string";
    public const string BooleanType = @"boolean";
    public const string IntegerType = @"integer";
    public const string LongType = @"long";
    public const string DoubleType = @"double";
    public const string DateType = @"date";
    public const string DateTimeType = @"datetime";
    public const string CurrencyType = @"currency";
    public const string UnknownType = @"unknown";

    /* type inference objects per column
     * key, column name
     * object, inference object
     * */
    private TypedHashtable<string, FieldDescriptor2> fields;
    private bool isNumberCheck;
    private bool isDoubleCheck;
    private bool isBooleanCheck;
    private bool isDateCheck;
    private qS.ParserOptions options;

    public FieldCollection() : this(true, true, true, true, true, true, true) { }

    public FieldCollection(bool aIsNumberCheck, bool aIsIntCheck, bool aIsLongCheck, bool aIsDoubleCheck, bool aIsBooleanCheck,
      bool aIsDateCheck, bool aIsCurrencyCheck)
    {
      // options holds the culture, the date formats and the integer, long and currency check
      // flags; the other four flags are plain fields, and ParseFieldValue reads all of them when
      // it builds a descriptor.
      options = new qS.ParserOptions();
      options.a = "";
      options.y = new String[] { };
      isNumberCheck = true;
      options.t = true;
      options.m = true;
      isDoubleCheck = true;
      isBooleanCheck = true;
      isDateCheck = true;
      options.D = true;

      fields = new TypedHashtable<string, FieldDescriptor2>();

      this.isNumberCheck = aIsNumberCheck;
      options.t = aIsIntCheck;
      options.m = aIsLongCheck;
      isDoubleCheck = aIsDoubleCheck;
      isBooleanCheck = aIsBooleanCheck;
      isDateCheck = aIsDateCheck;
      options.D = aIsCurrencyCheck;
    }

    public void SetCulture(string aCulture)
    {
      options.a = aCulture;
    }

    public void SetDateFormats(string[] aDateTimeFormats)
    {
      // Stored as given; ParseFieldValue reads its Length, so it must not be null.
      options.y = aDateTimeFormats;
    }

    public TypedHashtable<string, FieldDescriptor2> GetFieldMap()
    {
      return fields;
    }

    public bool ContainsField(string aColumnName)
    {
      return MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(fields, aColumnName, 91, 100);
    }

    public string GetFieldType(string aColumnName)
    {
      if (MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(fields, aColumnName, 456, 503))
      {
        return fields.Get2(aColumnName).InferredType();
      }
      else
      {
        return UnknownType;
      }
    }

    public string ParseFieldValue(string aColumnName, string aColumnValue)
    {
      if (MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(fields, aColumnName, 962, 1021))
      {
        return fields.Get2(aColumnName).ParseValue(aColumnValue);
      }
      else
      {
        // The first value for this column builds a descriptor from the collection's current
        // settings.
        var t1 = new FieldDescriptor2(
          aColumnName, 
          isNumberCheck, 
          this.options.t, 
          options.m, 
          isDoubleCheck, 
          isBooleanCheck, 
          isDateCheck, 
          options.D);
        if (!StringUtil.aR(options.a))
        {
          t1.ApplyCulture(options.a);
        }
        if (options.y.Length > 0)
        {
          t1.SetDateFormats(options.y);
        } 

        // Parsing happens before Put, so if it throws the column stays unrecorded.
        var t2 = t1.ParseValue(aColumnValue);
        fields.Put(aColumnName, t1);
        return t2;
      } 
    }

    public void SetFieldType(string aColumnName, string aTypeName)
    {
      if (MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(fields, aColumnName, 73, 118))
      {
        fields.Get2(aColumnName).SetType(aTypeName);
      }
      else
      {
        // A descriptor made here has every check on and no culture or date formats, whatever this
        // collection holds; later values passed to ParseFieldValue can still narrow the forced
        // type.
        var t = new FieldDescriptor2(aColumnName);
        t.SetType(aTypeName);
        fields.Put(aColumnName, t);
      }
    }

    internal sealed class FieldSetRefs
    {
      internal OutputWriter fieldCache;
      internal FieldLookup schema;

      internal FieldSetRefs()
      {
      }
    }
  }//class
}
