/*
 * Holds a message type and a payload and converts them to and from a binary form: a 32-bit type, a
 * 32-bit length, then the payload bytes. The integer constants name numbered states, and the class
 * also has three small static helpers for time, file timestamps and queues.
 */
using System;
using System.Collections;
using System.IO;

namespace Asn1Codec {
  internal sealed class TokenBuffer {
    public const int Initial = 0;
    public const int Pending = 1;
    public const int Sending = 2;
    public const int Received = 3;
    public const int Completed = 4;
    public const int Failed = 5;
    public const int Cancelled = 6;
    public const int TimedOut = 7;
    public const int Closed = 8;
    public const int Reset = 9;
    public const int Aborted = 10;

    public int MessageType = 0;
    public byte[] Payload = Defaults.EmptyBytes;
    /// <summary>
    /// Reads in the same order that ToBytes writes. For example, type 3 with a 2-byte payload reads
    /// 3, then 2, then two bytes.
    /// </summary>
    internal TokenBuffer(ByteBuffer reader) {
      MessageType = reader.ReadInt32();
      int payloadSize = reader.ReadInt32();
      Payload = reader.ReadBytes(payloadSize);
    }
    public TokenBuffer() {
      MessageType = 0;
    }
    public TokenBuffer(int type, byte[] payload) {
      this.MessageType = type;
      this.Payload = payload;
    }
    public byte[] ToBytes() {
      TypedPacketBuffer writer = new TypedPacketBuffer();
      writer.WriteInt32(MessageType);
      // A null payload is written as length 0 with no bytes after it.
      int payloadSize = Payload != null ? Payload.Length : 0;
      writer.WriteInt32(payloadSize);
      if (payloadSize > 0) {
        writer.WriteBytes(Payload);
      }
      return writer.ToArray();
    }

    /// <summary>
    /// DateTime.Now gives local time, not UTC.
    /// </summary>
    internal static DateTime CurrentTimestamp(int tag, short seed) {
      return DateTime.Now;
    }

    internal static void SetModifiedTime<T0>(T0 file, DateTime time, short tag, char seed) where T0 : FileSystemInfo {
      file.LastWriteTime = time;
    }

    /// <summary>
    /// Queue.Dequeue throws InvalidOperationException when the queue is empty.
    /// </summary>
    internal static object DequeueItem<T0>(T0 queue, int tag, int seed) where T0 : Queue {
      return queue.Dequeue();
    }
  }
}
