/*
 * Wraps a CLR type for script calls and finds a method by its name and script argument count. Each
 * method found is cached under "name:count".
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

#nullable disable
namespace Asn1Codec;

internal sealed class TypeBinding
{
  private ObjectHashtable cache = (ObjectHashtable) null;
  public Type clrType;
  public string label;
  public string name;

  public MethodInfo FindMethod(string c, string[] d)
  {
    if (this.cache == null)
      this.cache = new ObjectHashtable();
    // Without a type no lookup is possible, and the cache stays empty.
    if (this.clrType == null)
      return (MethodInfo) null;
    // Calling "Trim" with two arguments uses the key "Trim:2". Only methods that are found get
    // cached, so a miss rescans the methods on every call.
    string key = MessageFormatter2.Concat<object, object, object>(c, ":", (object) d.Length, '˖', '˟');
    if (MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(this.cache, key, 1023, 960))
      return (MethodInfo) this.cache.Get(key);
    MethodInfo[] methods = (MethodInfo[]) SignerInfoEntry.ReflectMethods<Type>(this.clrType, 1014, 'ξ');
    for (int index = 0; index < methods.Length; ++index)
    {
      MethodInfo methodInfo = methods[index];
      if (MelmeTro.unauth_rst.StringsEqual<string, string>(StoreEntry.GetMemberName<MemberInfo>(methodInfo, 294, 'ĸ'), c, 332, 305))
      {
        ParameterInfo[] parameters = TypedValuePacket.GetMethodParameters<MethodBase>(methodInfo, 'à', 'Ç');
        int length = parameters.Length;
        // A leading MIRORELContext parameter is supplied by the engine and not counted against the
        // script arguments.
        if (parameters.Length >= 1 && (object) MetadataWriter.ResolveParameterType<ParameterInfo>(parameters[0], 336, 'ŭ') == (object) typeof (MelmeTro.MIRORELContext))
          --length;
        // The first method of that name whose count fits wins.
        if (length == d.Length)
        {
          this.cache.Put((object) key, (object) methodInfo);
          return methodInfo;
        }
      }
    }
    return (MethodInfo) null;
  }

  [StructLayout(LayoutKind.Auto)]
  internal struct CipherState
  {
    internal SymmetricAlgorithm algorithm;
    internal ICryptoTransform transform;
    internal int blockSize;
    internal int offset;
    internal int count;
  }
}
