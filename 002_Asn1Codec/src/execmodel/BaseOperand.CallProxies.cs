namespace execmodel {
  public abstract partial class BaseOperand {
    internal static byte ConvertToByte(long value, int key1, int key2) {
      return System.Convert.ToByte(value);
    }
  }
}
