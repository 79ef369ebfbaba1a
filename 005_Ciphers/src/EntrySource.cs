/*
 * Gives EntrySource constructors that pass g and v unchanged to the matching TarEntry
 * constructors.
 */
using System.Security.Cryptography;
namespace Ciphers{
internal sealed partial class EntrySource:TarEntry{public EntrySource(){}
public EntrySource(string g):base(g){}
public EntrySource(string g,string v):base(g,v){}
public EntrySource(string g,StreamWrapper v):base(g,v){}
}}
