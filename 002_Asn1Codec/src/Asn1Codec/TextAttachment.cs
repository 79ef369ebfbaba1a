/*
 * A form-data MIME part whose text content is stored in Description, which GetBoundary returns.
 */
using MelmeTro;

namespace Asn1Codec{
  internal sealed class TextAttachment:MimePart{
    
    public TextAttachment():this("",""){ }
    public TextAttachment(string name,string p){
      HasChanged=false;
      SetName(name);
      SetContent(p);
      SetDisposition("form-data");
    }
    protected internal override string BuildTypeParams(){
      return "";
    }
    public string GetBoundary(){
      return Description;
    }
    public void SetContent(string p){
      Description=p;
    }
    public override void SetMediaType(string type){
      // HasChanged becomes true only for a null or empty type, and the header list is cleared.
      // SetRawContentType sets the type without either effect.
      HasChanged=BufferHelper.IsNullOrEmpty(type);
      base.SetMediaType(type);
      TableInfoCollection.ClearList<System.Collections.ArrayList>(Headers, 684, 651);
    }
    public void SetRawContentType(string type){
      base.SetMediaType(type);
    }
    public bool GetSourceText(){
      return HasChanged;
    }
    public override object Clone(){
      return this.MemberwiseClone();
    }
  }
}
