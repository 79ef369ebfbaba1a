using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using MelmeTro;

using Asn1Codec;
namespace MelmeTro.BeldeVio {
  public class Profile : MIRORELOperation {
    public const string OperationName = "MIRORELProfileOperation";
    public const string AdminUsersKey = "admin_users";
    public string Info() {
      return "<mirorel:info desc='Manages MelmeTro profile settings.'>" + Asn1Codec.ProfileSpecStrings.NamespaceDecl + Asn1Codec.ProfileSpecStrings.ActionInputSpec + Asn1Codec.ProfileSpecStrings.ProfileInputSpec + Asn1Codec.ProfileSpecStrings.ProfileOutputSpec + "</mirorel:info>";
    }
    public void Exec(MIRORELContext b) {
      ICloneable c = MelmeTro.includes.infoModal_rst.GetPathPart<string>(b.GetInput("action"), 774, 817);
      object d;
      object f;
      object g;
      ICloneable i;
      bool cq = unauth_rst.StringsEqual<string,string>((string)(c), "refresh", 539, 614);
      if (cq) {
        
      }
	  else {
        d = ((Asn1Codec.OperationContext)(object)b).GetSource();
        f = ((Asn1Codec.RequestContext)d).GetOutputSettings().T;
        g = new Asn1Codec.ProfileStore(f as string);
        i = ((Asn1Codec.ProfileStore)g).GetProfileValue(AdminUsersKey);
        cq = (string)(i) != null && Asn1Codec.ValueHelper.MeasureStringLength<string>((object)i as string, 229, 240) > 0;
        if (cq) {
          adminUsers = Asn1Codec.Utilities2.SplitWords((object)i as string, ",");
        }
        cq = unauth_rst.StringsEqual<string,string>((string)(c), "get", 1021, 896);
        if (cq) {
          (g as Asn1Codec.ProfileStore).HandleAction(b);
        }
		else {
          throw new MIRORELException("mirorel:profile", "MelmeTro profile entries cannot be modified.");
        }
      }
    }
    private string GetCurrentUserName() {
      IEnumerable<char> b = null;
      object c = Asn1Codec.ContextHolder.J();
      IComparable<string> d;
      bool cq = c as Asn1Codec.WebContext != null;
      if (cq) {
        cq = (c as Asn1Codec.WebContext).IsSecureRequest();
        if (cq) {
          b = (c as Asn1Codec.WebContext).GetUserName();
        }
      }
	  else {
        cq = Asn1Codec.QueuedFileMatcher.CheckIdentity<System.Security.Principal.WindowsIdentity>(Asn1Codec.FileSystemWriter.GetCurrentIdentity(456, 458), 'Ɏ', 616);
        if (cq) {
          b = Asn1Codec.FileSystemWriter.GetCurrentIdentity(762, 760).Name;
        }
      }
      d = (object)b as string;
      return(string)(d);    
    }
    private bool IsAdminUser(string b) {
      int c = 0;
      while (c < adminUsers.GetCount()) {
        IEquatable<string> d = (string)adminUsers.GetAt(c);
        bool cq = unauth_rst.StringsEqual<string,string>((object)d as string, b, 86, 43);
        if (cq) {
          return true;
        }
        c++;
      }
      return false;
    }
    private string currentUser = null;
    private Asn1Codec.ObjectStack2 adminUsers = new Asn1Codec.ObjectStack2();
  }
}
namespace Asn1Codec {
  internal sealed class ProfileSpecStrings {
    public const string AdminRole = "admin";
    public const string NamespaceDecl = "<ns prefix='profile' name='http://www.melmetro.com/ns?ProfileOps/v1'/>";
    public const string ActionInputSpec = "<input name=action desc='The action to be performed on the profile.' values='get, update, delete, replace, refresh' default='get' req='true'/>";
    public const string ProfileInputSpec = "<input name=profile:* desc='The profile attribute to be manipulated.'/>";
    public const string ProfileOutputSpec = "<output name=profile:* desc='The profile as a result of the action.'/>";
  }
}
