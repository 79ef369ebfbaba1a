/*
 * Extends TarEntry with constructors that pass their arguments to the base class, plus a helper
 * that reads a text reader to its end, a wrapper over a WinSSL decode call, and two small holder
 * types.
 */
using System.ComponentModel.Design;
using System.IO;
using MelmeTro;
using System.Web.SessionState;
using System.Resources;

namespace Ciphers {
  internal sealed partial class ReaderService : TarEntry {
    public ReaderService() : base() {
    }
    
    public ReaderService(string g) : base(g) {
    }
    
    public ReaderService(string g, string v) : base(g, v) {
    }
    
    public ReaderService(string g, StreamWrapper v) : base(g, v) {
    }
    /// <summary>
    /// Returns all text from the reader's current position onward, leaving the reader at its end.
    /// </summary>
    internal static string ReadText<T0>(T0 g, char v, int z) where T0 : System.IO.TextReader {
      return g.ReadToEnd();
    }
    
    /// <summary>
    /// Returns the WinSSL decode call's result; an is passed by reference, so any change the call
    /// makes reaches the caller.
    /// </summary>
    internal static bool DecodeObject(int g, int v, byte[] z, int ag, int ai, byte[] am, ref int an, short ao, int aq) {
      return nsoftware.Sys.Internal.Public.WinSSL.CryptDecodeObject(g, v, z, ag, ai, am, ref an);
    }
    
    internal sealed class LibraryLoader {
      internal Library Source;
      internal LibraryLoader() {
      }
    }
    
    /// <summary>
    /// Auto layout lets the runtime reorder these fields, so this struct has no fixed memory layout
    /// for native calls.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
    internal struct DecodeRange {
      internal TreeNode Start;
      internal TreeNode End;
      internal int Offset;
      internal int Length;
    }
  }
}
