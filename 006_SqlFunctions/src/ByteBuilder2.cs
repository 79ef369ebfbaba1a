/*
 * Growable byte buffer. Bytes are appended at length, and ToArray copies out exactly the filled
 * part. The default constructor starts with 256 bytes, and the other constructor starts with the
 * given size.
 */
using System;
using System.Data.OleDb;
using System.Runtime.Remoting.Messaging;
using System.Security.Cryptography;
using System.Resources;

namespace SqlFunctions {
  internal class ByteBuilder2 {
    private byte[] buffer;
    private int length;
    private int capacity;
    private string encoding = "utf-8";
    private bool collectOnGrow = false;
    public ByteBuilder2() {
      buffer = new byte[256];
      capacity = -1;
    }
    public ByteBuilder2(int capacity) {
      buffer = new byte[capacity];
      this.capacity = capacity;
    }
    /// <summary>
    /// Copies source from start up to, but not including, end. A null source is ignored, and the
    /// builder is returned for chaining.
    /// </summary>
    public ByteBuilder2 AppendBytes(byte[] source, int start, int end) {
      if ((source != null)) {
        int count = end - start;
        this.EnsureCapacity(count);
        SystemHelper.CopyArray(source, start, buffer, length, count);
        length += count;
      }
      return this;
    }
    public ByteBuilder2 AppendByte(byte value) {
      EnsureCapacity(1);
      buffer[length++] = value;
      return this;
    }
    private void EnsureCapacity(int extra) {
      int required = length + extra;
      if ((buffer.Length < required)) {
        // Grows to the needed size plus a quarter: 256 filled bytes plus one more gives 257 + 64 =
        // 321.
        byte[] grown = new byte[required + required / 4];
        SystemHelper.CopyArray(buffer, 0, grown, 0, length);
        buffer = grown;
        if ((collectOnGrow)) {
          GC.Collect();
        }
      }
    }
    public byte[] ToArray() {
      byte[] result = new byte[length];
      SystemHelper.CopyArray(buffer, 0, result, 0, length);
      return result;
    }
    public static byte[] Empty = new byte[0];
    private static byte multiByteMarker = 192;
    private static byte[] leadByteMarkers = new byte[] { 192, 224, 240, 248, 252 };
  }
}
