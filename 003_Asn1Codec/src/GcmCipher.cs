/*
 * Authenticated encryption that pairs ChaCha20Core with Poly1305Mac. Setup or Restart stores the
 * key, nonce, additional data, tag and tag size in context. The first Encrypt or Decrypt call then
 * feeds 64 cipher-processed zero bytes to the MAC as its key and authenticates the additional
 * data, zero-padded to 16 bytes. Each data chunk goes through both the cipher and the MAC, and
 * context.k counts its bytes. Finish processes a last slice, pads it, appends both lengths, and
 * then either writes the tag or checks it. context.B steps 0, 1, 2, and Finish returns it to 0, so
 * the next data call keys everything again.
 */
using System;
using System.Security;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Security.Principal;
using System.Runtime.Remoting.Messaging;
using System.Security.Policy;
using System.Runtime.CompilerServices;
using System.IO;
namespace Asn1Codec {
internal sealed class GcmCipher
{
  internal sealed class GcmState
  {
    internal int blockIndex;
    internal DigestAuthenticator cipher;
    internal int keySize;
    internal EntryList inputBlock;
    internal EntryList outputBlock;
    internal bool finalized;
    internal bool bypass;
    internal string algorithmName;
    internal string label;
    internal int tagLength;
    internal int ivLength;
    internal byte[] nonce;
    internal EntryList previousBlock;
    internal EntryList currentBlock;
    internal bool isStarted;
    internal string description;
    internal IPacketSink stream;
    internal GcmState()
    {
      }
    }
  /// <summary>
  /// Casts a to string and uses it as the file path, so a must be a string at run time or the cast
  /// throws.
  /// </summary>
  internal static void SaveToFile<T0>(T0 a, byte[] b, char c, char d)
  where T0: class
  {
    System.IO.File.WriteAllBytes((string)(object)a,b);
    }
  /// <summary>
  /// These are the values context.B takes: 0 before the keystream and MAC are keyed, 1 after the
  /// additional data is absorbed, and 2 while data chunks flow.
  /// </summary>
  const int StateInitial=0,StateAad=1,StateData=2;
    ChaCha20Core chacha;
    /// <summary>
    /// This flag is set by the last Encrypt or Decrypt call, and Finish reads it to choose between
    /// writing the tag and verifying it.
    /// </summary>
    bool encrypting;
    /// <summary>
    /// This is the block counter handed to chacha.SetKeyNonce each time ProcessData keys the
    /// cipher.
    /// </summary>
    long  counter;
    CertificateStore.GcmContext context;
  /// <summary>
  /// Sets the same defaults that Reset sets (128 tag bits, a 16-byte zero tag, and no key, nonce or
  /// additional data) and then calls Reset, so both paths leave identical state.
  /// </summary>
  public GcmCipher()
  {
    {
    context=new CertificateStore.GcmContext();
    }
    {
    chacha=new ChaCha20Core();
    }
    {
    context.A=(Poly1305Mac)(new Poly1305Mac());
    }
    {
    context.B=0;
    }
    {
    context.k=0L;
    }
    {
    encrypting=true;
    }
    {
    context.e=(byte[])(new byte[16]);
    }
    {
    context.y=128;
    }
    {
    context.r=(object)((object)null) as byte[];
    }
    {
    context.S=(byte[])(object)null;
    }
    {
    context.I=(byte[])(object)((object)null);
    }
    {
    counter=0L;
    }
    this.Reset();
    }
  /// <summary>
  /// Clears the cipher, the MAC, the phase, the byte count and all inputs, so Setup must run before
  /// any data; it always returns 0.
  /// </summary>
  public int Reset()
  {
    chacha.Reset();
    (context.A).Reset();
    {
    context.B=0;
    }
    {
    context.k=0L;
    }
    {
    encrypting=true;
    }
    {
    context.e=(object)new byte[16] as byte[];
    }
    {
    context.y=128;
    }
    {
    context.r=(object)((object)null) as byte[];
    }
    {
    context.S=(object)((object) null) as byte[];
    }
    {
    context.I=(object)((object)null) as byte[];
    }
    {
    counter=0L;
    }
    int result;
    {
    result=0;
    }
    return result;
  }
  /// <summary>
  /// Returns the stored array itself. After an encrypting Finish it holds y/8 computed tag bytes.
  /// </summary>
  public byte[] GetTag()
  {
    return (byte[])context.e;
    }
  /// <summary>
  /// Finish passes this array to FinishCore as the expected tag when decrypting.
  /// </summary>
  public void SetTag(byte[] a)
  {
    {
    context.e=(byte[])(object)a;
    }
    }
  /// <summary>
  /// Stores the key (a), nonce (b), additional data (f), tag (g), tag bits (h), counter (i) and
  /// direction (j). It leaves context.B and context.k untouched, so call it after Reset or a
  /// completed Finish; otherwise ProcessData skips keying.
  /// </summary>
  public void Setup(byte[] a, byte[] b, byte[] f, byte[] g, int h, long i, bool j)
  {
    {
    context.I=(byte[])a;
    }
    {
    context.S=(object)b as byte[];
    }
    {
    context.r=(object)f as byte[];
    }
    {
    context.e=(byte[])g;
    }
    {
    context.y=(h);
    }
    {
    counter=i;
    }
    {
    encrypting=j;
    }
    (context.A).ResetState();
    }
  /// <summary>
  /// Replaces the nonce, additional data, tag and tag bits but keeps the key and counter. It zeroes
  /// phase and byte count so the next chunk keys the cipher afresh.
  /// </summary>
  public void Restart(byte[] a, byte[] b, byte[] f, int g)
  {
    {
    context.S=(object)a as byte[];
    }
    {
    context.r=(byte[])b;
    }
    {
    context.e=(object)f as byte[];
    }
    {
    context.y=(g);
    }
    chacha.Reset();
    (context.A).Reset();
    {
    context.k=0L;
    }
    {
    context.B=0;
    }
    }
  /// <summary>
  /// ProcessData hands back the same array object it received.
  /// </summary>
  public byte[] Encrypt(byte[] a)
  {
    a=this.ProcessData(a,true);
    {
    encrypting=true;
    }
    return (byte[])a;
    }
  public byte[] Decrypt(byte[] a)
  {
    a=this.ProcessData(a,false);
    {
    encrypting=false;
    }
    return (byte[])(object)a as byte[];
    }
  public byte[] Finish(byte[] a, int b, int f)
  {
    return (byte[])(object)this.FinishCore(a,b,f,context.e,encrypting) as byte[];
    }
  /// <summary>
  /// Runs a 64-byte zero buffer through the freshly keyed cipher. Poly1305Mac.Finish then takes
  /// bytes 0–15 as its multiplier and bytes 16–31 as its pad.
  /// </summary>
  void InitializeKeyStream(byte[] a, byte[] b, long  f)
  {
    byte[] array=new byte[64];
(chacha).Reset();
(chacha).SetKeyNonce(a,b,f);
    (chacha).Update(array);
    (context.A).Finish(array);
    this.context.k=0L;
    {
    (this.context).B=0;
    }
    }

  /// <summary>
  /// For a 20-byte input, num is 4, so 12 zero bytes follow and the MAC stays on a 16-byte
  /// boundary. context.r must be non-null here because its length is read.
  /// </summary>
  void ProcessAad(byte[] a)
  {
    int num=a.Length%16;
(context.A).UpdateRange(a,0,a.Length);
    if(num>0)
    {
      byte[] array=new byte[16-num];
(context.A).UpdateRange(array,0,array.Length);
      }
    {
    (this.context).B=1;
    }
    }

  /// <summary>
  /// Keying runs whenever the phase is not 2, so only the first chunk after Setup, Restart or
  /// Finish derives the MAC key and absorbs the additional data.
  /// </summary>
  byte[] ProcessData(byte[] a, bool b)
  {
    if(context.B!=2)
    {
      this.InitializeKeyStream(context.I,context.S,this.counter);
      this.ProcessAad(context.r);
    }
    if(context.B==1)
    {
      (this.context).B=2;
    }
    if(context.B!=2)
    {
      throw new System.Security.Cryptography.CryptographicException("Invalid arguments.");
    }
    // A null chunk is treated as empty, so it still triggers keying without adding bytes.
    if(a==null)
    {
      a=new byte[0];
    }
    this.context.k=context.k+a.Length;
    // When encrypting, the MAC sees the chunk after the cipher has processed it; when decrypting,
    // it sees the chunk before.
    if(b)
    {
      (chacha).Update(a);
      (context.A).UpdateRange(a,0,a.Length);
    }
    else
    {
      (context.A).UpdateRange(a,0,a.Length);
      (chacha).Update(a);
    }
    return  (byte[])a;
  }

  /// <summary>
  /// Runs the slice a[b..b+f) through ProcessData, then closes the MAC and sets the phase back to 0
  /// once the tag is written or has matched.
  /// </summary>
  byte[] FinishCore(byte[] a, int b, int f, byte[] g, bool h)
  {
    if(b+f>a.Length)
    {
      throw new System.Exception("Offset and length combination goes beyond bounds of array.");
    }
    object obj=null;
    byte[] array=new byte[f];
    ServerEventForwarder.o<System.Array,System.Array>(a,b,(byte[])array,0,f,307,'\u0164');
    object obj2=obj=this.ProcessData(array,h);
    if(context.B!=2)
    {
      throw new System.Security.Cryptography.CryptographicException("Invalid arguments");
    }
    byte[] array2=new byte[8];
    // For context.k of 20, num is 4 and 12 zero bytes pad the data.
    int num=(int)(context.k%16L);
    if(num>0)
    {
      byte[] array3=new byte[16-num];
(context.A).UpdateRange(array3,0,(array3).Length);
      }
    // Both lengths go in as 8-byte little-endian values: first the additional-data length, then
    // the data length.
    GcmCipher.WriteLengthLE(array2,(ulong)context.r.Length) ;
(context.A).UpdateRange(array2,0,array2.Length);
    GcmCipher.WriteLengthLE(array2,(ulong)context.k) ;
(context.A).UpdateRange(array2,0,array2.Length);
(context.A).ComputeTag();
    if(h)
    {
      if(context.e==null)
      {
        this.context.e=new byte[context.y/8];
      }
      ServerEventForwarder.o<System.Array,System.Array>((context.A).GetTag(),0,context.e,0,context.y/8,606,'\u0209');
    }
    else
    {
      // g must be the full 16-byte MAC output to match, since TagEquals rejects differing lengths.
      if(g==null||g.Length==0)
      {
        throw new System.Security.Cryptography.CryptographicException("tag not exists.");
      }
      if(!GcmCipher.TagEquals(g,(context.A).GetTag()))
      {
        throw new OpmlException(2001,"Failed to decrypt: invalid cipher/tag.");
      }
    }
    {
    (this.context).B=0;
    }
    return (byte[])obj2 as byte[];
  }

  /// <summary>
  /// Compares both tags in time that does not depend on where they differ; tags of different
  /// lengths never match.
  /// </summary>
  static bool TagEquals(byte[] a, byte[] b)
  {
    // Seeding diff with the XOR of the lengths keeps it nonzero whenever the lengths differ.
    int diff=a.Length^b.Length;
    for(int i=0;i<a.Length&&i<b.Length;i++)
    {
      diff|=a[i]^b[i];
    }
    return diff==0;
  }

  /// <summary>
  /// Writes the low 32 bits and then the high 32 bits, each least-significant byte first; for
  /// example, 300 becomes 2C 01 00 00 00 00 00 00.
  /// </summary>
  static void WriteLengthLE(byte[] a, ulong  b)
  {
    int num=(int)(b>>32);
    if(a==null||a.Length<8)
    {
      a=new byte[8];
    }
    for(int num2=0;num2<4;num2++)
    {
      a[num2]=(byte)(b>>8*num2);
    }
    for(int num2=0;num2<4;num2++)
    {
      a[4+num2]=(byte)(num>>8*num2);
    }
  }
}
}
