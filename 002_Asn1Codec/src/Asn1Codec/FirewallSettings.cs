/*
 * Holds firewall settings: host, port, type, user, password, a derived authorization string, and
 * auto-detect, domain, passphrase and enabled values. The setters that check the connected flag
 * refuse changes while it is set, throwing code 211, and store null strings as empty. Setting the
 * user or the password rebuilds the authorization string. Setting a nonzero type fills in a
 * default port when none is set.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using MelmeTro;

namespace Asn1Codec{  
  internal sealed class FirewallSettings : KeyBase{
    private bool autoDetect;
    private bool enabled;
    private bool connected;
    private string authorization;
    private string host;
    private int port;
    private int firewallType;
    private string domain;
    private string passphrase;

    public FirewallSettings(){
      connected=false;
      authorization="";
      host="";
      base.Y="";
      port=0;
      firewallType=0;
      this.V="";
      autoDetect=false;
      domain="";
      passphrase="";
      enabled=true;
    }

    /// <summary>
    /// The setters run in this order. A nonzero port argument is therefore kept, and only a zero
    /// port is replaced by the type's default in SetFirewallType.
    /// </summary>
    public FirewallSettings(string host, string password, int port, int type, string user){
      connected=false;
      authorization="";
      this.host="";
      base.Y="";
      this.port=0;
      firewallType=0;
      this.V="";
      autoDetect=false;
      domain="";
      passphrase="";
      enabled=true;

      SetHost(host);
      SetPassword(password);
      SetPort(port);
      SetFirewallType(type);
      SetUser(user);
    }
    public string GetAuthorization(){
      return authorization;
    }
    
    public string GetHost(){
      return host;
    }
    
    public string GetPassword2(){
      return base.Y;
    }
    
    public int GetRoot(){
      return port;
    }
    
    public int GetFirewallType(){
      return firewallType;
    }
    
    public string GetUser(){
      return this.V;
    }
    
    public bool IsConnected(){
      return connected;
    }
    
    public bool GetAutoDetect(){
      return autoDetect;
    }
    
    public string GetDomain(){
      return domain;
    }
    
    public string GetPassphrase(){
      return passphrase;
    }
    
    public void SetAuthorization(string a){
      if (connected){
        throw new OpmlException(211, "Cannot change Firewall Authorization while connected.");
      }
      authorization = ((a == null) ? "" : a);
    }
    
    public void SetHost(string a){
      if (connected){
        throw new OpmlException(211, "Cannot change Firewall Host while connected.");
      }
      host = ((a == null) ? "" : a);
    }
    
    public void SetPassword(string a){
      if (connected){
        throw new OpmlException(211, "Cannot change Firewall Password while connected.");
      }
      base.Y = ((a == null) ? "" : a);
      UpdateAuthorization();
    }

    public void SetPort(int a){
      if (connected){
        throw new OpmlException(211, "Cannot change Firewall Port while connected.");
      }
      port = a;
    }
    
    public void SetFirewallType(int a){
      if (connected){
        throw new OpmlException(211, "Cannot change Firewall Type while connected.");
      }
      firewallType = a;
      // Only an unset port gets a default. Type 1 gives 80 and any other nonzero type gives 1080,
      // so port 0 with type 2 becomes 1080. Type 0 leaves the port at 0.
      if (port == 0 && a != 0){
        port = ((a == 1) ? 80 : 1080);
      }
    }
    
    public void SetUser(string a){
      if (connected){
        throw new OpmlException(211, "Cannot change Firewall User while connected.");
      }
      this.V = ((a == null) ? "" : a);
      UpdateAuthorization();
    }
    
    public void SetAutoDetect(bool a){
      if (connected){
        throw new OpmlException(211, "Cannot change Firewall AutoDetect while connected.");
      }
      autoDetect = a;
    }
    
    /// <summary>
    /// Unlike the guarded setters, this one has no connected check and keeps null as given;
    /// SetPassphrase behaves the same way.
    /// </summary>
    public void SetDomain(string p){
      domain = p;
    }

    public void SetPassphrase(string p){
      passphrase = p;
    }

    /// <summary>
    /// When both the user and the password are empty, the authorization is cleared. Otherwise the
    /// value built from the user, ":" and the password is run through the codec with line length
    /// 65535, and the output bytes become the authorization text.
    /// </summary>
    private void UpdateAuthorization(){
      if (ValueHelper.MeasureStringLength<string>(this.V, 578, 599) == 0 &&
          ValueHelper.MeasureStringLength<string>(base.Y, 751, 762) == 0){
        authorization = "";
        return;
      }
      TextCodec2 codec = new TextCodec2(null, new object());
      codec.SetProgressState(1);
      codec.SetLineLengthValue(65535);
      codec.SetInputBytes(BufferHelper.Ux(MessageFormatter.y<string, string, string>(this.V, ":", base.Y, 'ȼ', 528)));
      try{
        // An OpmlException from the run is ignored, and whatever output the codec holds afterwards
        // is still used.
        codec.RunOperation(2);
      }catch (OpmlException) {}
      authorization = BufferHelper.Uk(codec.GetOutputBytes());
    }
    
    public bool GetDivFlag(){
      return enabled;
    }

    public void SetEnabled(bool value){
      enabled = value;
    }

    /// <summary>
    /// This setter has no guard. While the flag is true, every setter that checks it throws.
    /// </summary>
    public void SetConnected(bool a){
      connected = a;
    }
  }
}
