using System;
using System.Web;
using System.Xml;
using System.Data;
using System.Security;
using System.Data.Common;
using System.Collections;
using System.Web.SessionState;
using MelmeTro;
using System.ComponentModel;

namespace Ciphers {
  // Session attributes.
  internal sealed partial class SessionProvider : Asn1Codec.ItemBase {
    public const string SessionKey = "_session";
    public string Pattern = "*";
    private IServiceHost host = null;

    public SessionProvider() {
      this.host = ConfigurationStore.GetCurrentHost();
      this.ItemName = SessionKey;
    }

    // Creates a copy limited to the given pattern.
    public override Asn1Codec.FeedElement CloneSelected(string pattern, bool flag) {
      SessionProvider scoped = new SessionProvider();
      scoped.Pattern = pattern;
      return scoped as Asn1Codec.FeedElement;
    }

    // Get the matching session property value based on the name.
    public override string ResolveValue(string name, bool flag) {
      if (this.host != null && this.host.GetSession() != null) {
        return this.host.GetSession().GetValue(CsvWriter.TransformValue<string>(name, 813, 823)) as string;
      }
      else {
        throw new MIRORELException("mirorel:session", "An http session is not associated with the current request.");
      }
    }

    // Get all the matching session properties.
    public override Asn1Codec.ObjectStack2 SelectItems(string pattern, bool flag) {
      if (pattern == null) pattern = "*";

      Asn1Codec.ObjectStack2 sess = new Asn1Codec.ObjectStack2();
      if (this.host != null && this.host.GetSession() != null) {
        string[] keys = this.host.GetSession().GetKeys();
        for (int i = 0; i < keys.Length; i++) {
          if (WildcardMatcher.MatchPattern(keys[i], pattern) && WildcardMatcher.MatchPattern(keys[i], Pattern)) {
            FinallyElement.AppendItem<object, ArrayList>(sess, keys[i], 276, 'ő');
          }
        }
      }

      return sess;
    }

    // Populate the matching parameter object.
    public override void SetAttribute(string name, string value) {
      if (this.host != null && this.host.GetSession() != null) {
        this.host.GetSession().SetValue(CsvWriter.TransformValue<string>(name, 753, 747), value);
      } else {
        throw new MIRORELException("mirorel:session", "An http session is not associated with the current request.");
      }
    }

    internal static double PowerScaled(double value, double exponent, int key1, int key2) {
      if ((key1 ^ key2) - 109 == 0) {
        return System.Math.Pow(value, exponent);
      }
      return 0.6899548311673461;
    }

    internal sealed class ByteHolder {
      internal byte [] Bytes;
      internal ByteHolder() {}
    } // END class ByteHolder

  } // END class SessionProvider
}
