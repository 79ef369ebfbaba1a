/*
 * Implements IEventListener with empty virtual handlers, so a subclass overrides only the
 * callbacks it handles and every other one does nothing.
 */
namespace Asn1Codec{
public abstract class RecordListenerBase:IEventListener {

  
    public virtual void OnStatus(int status){}
  
    public virtual void OnText(int code, string text){}
  
    public virtual void OnLabel(string label, int code, string text){}
  
    public virtual void OnChunk(byte[] data){}
  
    public virtual void OnNotice(int code, string text){}
  
    public virtual void OnCount(int count){}
  
    public virtual void OnCode(int code){}
  
    public virtual void OnWarning(int code, string text){}
  
    public virtual void OnReset(){}

    
    /// <summary>
    /// The default body ignores the array and the three strings, so null arguments pass without
    /// error.
    /// </summary>
    public virtual void OnFrame(byte[] data, string first, string second, string third, bool[] flags)
    {
    }

    
    public virtual void OnTag(string tag)
    {
    }

    
    public virtual void OnBlock(byte[] data)
    {
    }

    
    public virtual void OnLevel(int level)
    {
    }

    
    public virtual void OnIndex(int index)
    {
    }
 }

}
