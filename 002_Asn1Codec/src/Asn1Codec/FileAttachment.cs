/*
 * Represents a form-data MIME part whose content comes from a file path, a caller stream or a byte
 * array. The main constructor applies the path first, then the name, then one content source, and
 * finally sets the "form-data" disposition. Bytes are wrapped in a private stream, which is closed
 * and replaced each time new bytes are set.
 */
using System;
using MelmeTro;

namespace Asn1Codec{
  internal sealed partial class FileAttachment:MimePart{
    private string alternateName;
    private ByteStream2 byteStream;
    public FileAttachment (): this("","",(StreamAdapter)null,(byte[])null){}
    public FileAttachment(string name,string path):this(name,path,(StreamAdapter)null,(byte[])null){}
    public FileAttachment(string name,StreamAdapter stream):this(name,"",stream,(byte[])null){}
    public FileAttachment(string name,byte[] byteValue):this(name,"",(StreamAdapter)null,byteValue){}
    public FileAttachment(string name,string path,StreamAdapter stream,byte[] byteValue){
      byteStream=null;
      alternateName="";
      if (ValueHelper.MeasureStringLength<string>(path, 188, 169)>0){
        this.ParseDispositionParameters(path);
      }
      if (ValueHelper.MeasureStringLength<string>(name, 76, 89)>0){
        SetName(name);
      }
      // A non-empty byte array wins over the stream; an empty array given together with a stream
      // falls through to the stream.
      if (null!=byteValue&&byteValue.Length>0){
        SetBytes(byteValue);
      }else if (null!=stream){
        SetStream(stream);
      }
      this.SetDisposition("form-data");
    }
    protected internal override string BuildTypeParams(){
      return "";
    }
    public string GetPassword(){
      return base.GetSourceText();
    }
    public StreamAdapter GetContentStream(){
      // While bytes are held, the content lives in the private byte stream, so null is returned
      // instead of the input source.
      return (byteStream == null) ? GetInputSource() : null;
    }
    public void ParseDispositionParameters(string path){
      SetSource(path);
      SetFileName(new FileNode(path).GetFileName());
      this.SetDisposition("form-data");
    }
    public void SetStream(StreamAdapter stream){
      SetInputSource(stream);
    }
    public void SetBytes(byte[] byteValue){
      this.SetBytesRange(byteValue, 0, (null != byteValue) ? byteValue.Length : 0);
    }
    public void SetBytesRange(byte[] byteValue, int index, int count){
      // The previous byte stream is closed first. A null array or a count of zero or less
      // therefore leaves no byte stream at all; for example, SetBytes(null) passes count 0 and
      // stops here.
      CloseByteStream();
      if (byteValue == null || count <= 0){
        return;
      }
      byteStream = new ByteStream2(byteValue, index, count);
      SetInputSource(byteStream);
    }
    private void CloseByteStream(){
      if (byteStream != null){
        try{
          byteStream.Close();
        }catch (Exception){
        }
        byteStream = null;
      }
    }
    public string GetFileName2(){
      return alternateName;
    }
    public void SetFileName2(string name){
      if (name == null){
        alternateName = "";
        return;
      }
      alternateName = name;
    }
    public override object Clone(){
      // MemberwiseClone makes a shallow copy, so the clone refers to the same byte stream object
      // as the original.
      return this.MemberwiseClone();
    }
    internal sealed class AttachmentState{
      internal CertificateObserver state;
      internal AttachmentState(){
      }
    }
  }
}
