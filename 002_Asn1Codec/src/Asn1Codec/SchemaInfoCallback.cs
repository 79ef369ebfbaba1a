using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using MelmeTro;

using Asn1Codec;
namespace Asn1Codec {
  internal sealed class AttrCaptureCallback : MIRORELCallback {
    public string AttrName;
    public string AttrValue;
    public void FireItem(MIRORELItem c) {
      AttrValue = c.GetAttr(this.AttrName);
    }
  }
}
namespace Asn1Codec {
  internal sealed class ColumnInfo2 {
    internal string ColumnName = "";
    internal string Alias = "";
    internal string DataType = "";
    internal string ColumnSize = "";
    internal string Description = "";
    internal string IsKey = "";
    internal string Value = "";
    internal string IsReadOnly = "";
    internal string IsNullable = "";
  }
  internal sealed class OperationParameter {
    internal string Name = "";
    internal string Description = "";
    internal string Required = "";
    internal string ParameterType = "";
    internal string DefaultValue = "";
  }
}
namespace Asn1Codec {
  internal sealed class SchemaInfoCallback : MIRORELCallback {
    public ObjectHashtable ColumnMap = new ObjectHashtable();
    public ObjectStack2 ParameterList = new ObjectStack2();
    public string Title = "";
    public string Connection = "";
    public string Description = "";
    public string Properties = "";
    public string Methods = "";

    public void FireItem(MIRORELItem c) {
      FeedElement tr = ((AttributeItem)(object)c).GetNode();
      bool cq = tr.nt("info:type",false) == null;
      if (cq) {
        object d = new ColumnInfo2();
        ((ColumnInfo2)(d)).ColumnName = Utilities2.GetAfterColon(tr.nt("columnname",false));
        ((ColumnInfo2)(d)).DataType = tr.nt("datatype",false);
        ((ColumnInfo2)d).Description = tr.nt("description",false);
        ((ColumnInfo2)d).IsKey = (tr).nt("iskey",false);
        ColumnMap.Put(StringUtil.RD(((ColumnInfo2)(d)).ColumnName), (ColumnInfo2)d);
      }
	  else {
        cq = StringUtil.rP(tr.nt("info:type",false),"summary");
        if (cq) {
          this.Title = tr.nt("info:title",false);
          Connection = (tr).nt("info:connection",false);
          Description = tr.nt("info:description",false);
          Properties = tr.nt("info:properties",false);
          Methods = tr.nt("info:methods",false);
        }
		else {
          cq = unauth_rst.StringsEqual<string,string>((tr).nt("info:type",false),"data", 828, 833);
          if (cq) {
            object dddd = new ColumnInfo2();
            ((ColumnInfo2)(dddd)).ColumnName = Utilities2.GetAfterColon(tr.nt("info:name",false));
            ((ColumnInfo2)(dddd)).Alias = tr.nt("info:alias",false);
            ((ColumnInfo2)(dddd)).DataType = tr.nt("info:datatype",false);
            ((ColumnInfo2)(dddd)).ColumnSize = (tr).nt("info:columnsize",false);
            (((ColumnInfo2)(dddd))).Description = tr.nt("info:description",false);
            ((ColumnInfo2)(dddd)).IsKey = (tr).nt("info:iskey",false);
            ((ColumnInfo2)(dddd)).Value = tr.nt("info:value",false);
            (((ColumnInfo2)(dddd))).IsReadOnly = (tr).nt("info:isreadonly",false);
            ((ColumnInfo2)(dddd)).IsNullable = tr.nt("info:isnullable",false);
            ColumnMap.Put(StringUtil.RD(((ColumnInfo2)(dddd)).ColumnName), (ColumnInfo2)dddd);
          }
		  else {
            cq = StringUtil.rP(tr.nt("info:type",false),"input") || StringUtil.rP((tr).nt("info:type",false),"output");
            if (cq) {
              object dddd = new OperationParameter();
              ((OperationParameter)(dddd)).Name = (tr).nt("info:name",false);
              ((OperationParameter)(dddd)).Description = tr.nt("info:description",false);
              ((OperationParameter)(dddd)).Required = tr.nt("info:required",false);
              ((OperationParameter)(dddd)).ParameterType = tr.nt("info:type",false);
              ((OperationParameter)(dddd)).DefaultValue = (tr).nt("info:default",false);
              cq = (((OperationParameter)(dddd)).Name) == null;
              if (cq) {
                return;
              }
			  else {
                cq = ((OperationParameter)(dddd)).Description == null;
                if (cq) {
                  ((OperationParameter)(dddd)).Description = "";
                }
                cq = ((OperationParameter)(dddd)).Required == null;
                if (cq) {
                  ((OperationParameter)(dddd)).Required = "false";
                }
                cq = ((OperationParameter)(dddd)).ParameterType == null;
                if (cq) {
                  ((OperationParameter)(dddd)).ParameterType = "";
                }
                cq = ((OperationParameter)(dddd)).Description == null;
                if (cq) {
                  ((OperationParameter)(dddd)).Description = "";
                }
                EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(ParameterList, (OperationParameter)dddd, 250, 'ì');
              }
            }
          }
        }
      }
    }

    internal sealed class CapturedState {
      internal TypedList<object> Captured;
    }
  }
}
