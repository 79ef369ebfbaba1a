namespace MelmeTro
{
  /// <summary>
  /// What an operation sees of the call that runs it: its inputs, its output item, the services of its host,
  /// and the way to call other operations. Asn1Codec.OperationContext and Ciphers.MirorelCallContext implement it.
  /// </summary>
  public interface MIRORELContext
  {
    void Call(string operation);
    void Call(MIRORELOperation operation);
    void CallAsync(string operation);
    void Call(MIRORELOperation operation, MIRORELItem input);
    void Call(string operation, MIRORELItem input);
    void CallAsync(string operation, MIRORELItem input);
    void Call(string operation, MIRORELItem input, MIRORELCallback callback);
    void Call(MIRORELOperation operation, MIRORELItem input, MIRORELCallback callback);
    void CallAsync(string operation, MIRORELItem input, MIRORELCallback callback);
    void Call(string operation, MIRORELItem input, MIRORELCallback callback, MIRORELItem output);
    void Call(MIRORELOperation operation, MIRORELItem input, MIRORELCallback callback, MIRORELItem output);
    void CallAsync(string operation, MIRORELItem input, MIRORELCallback callback, MIRORELItem output);
    void Call(string operation, MIRORELItem input, MIRORELCallback callback, MIRORELItem output, MIRORELItem meta);
    void CallOperationWithOutputs(MIRORELOperation operation, MIRORELItem input, MIRORELCallback callback, MIRORELItem output, MIRORELItem meta);
    void CallAsync(string operation, MIRORELItem input, MIRORELCallback callback, MIRORELItem output, MIRORELItem meta);
    void Clear(string name);
    MIRORELItem CreateItem();
    MIRORELItem[] GetFeed(string operation, MIRORELItem input);
    MIRORELItem[] GetFeed(string operation, MIRORELItem input, MIRORELItem output);
    MIRORELItem[] GetFeed(MIRORELOperation operation, MIRORELItem input);
    MIRORELItem[] GetFeed(MIRORELOperation operation, MIRORELItem input, MIRORELItem output);
    MIRORELIterator Iterate(MIRORELOperation operation, MIRORELItem input);
    MIRORELIterator Iterate(string operation, MIRORELItem input);
    string GetInput(string name);
    string GetInput(string name, int index);
    int GetInputCount(string name);
    MIRORELItem GetInputItem();
    MIRORELItem GetMetaItem();
    MIRORELItem GetOutputItem();
    string MapPath(string path);
    void PushItem();
    void PushItem(string title, string body);
    void SetOutput(string name, string value);
    void SetOutput(string name, string value, int index);
    object GetService(string name);
    object GetObject(string name);
    void SetObject(string name, object value);
  }
}
