/*
 * Relays settings and messages to a SyslogSender built in the constructor, and passes events on to
 * an EventSinkBase2 owner that can be swapped. The setters, SetBroadcast, Query, Open, Close and
 * Send rethrow OpmlException wrapped in AgentWrapperException. Call Dispose to release the sender.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using MelmeTro.help.odata;

namespace Asn1Codec{
public class SyslogForwarder:ConfigSource, IDisposable {
  /// <summary>
  /// Created in the constructor and set to null by Dispose; most other members call through it.
  /// </summary>
  private SyslogSender DupService;
  /// <summary>
  /// Holds the event owner; SetListener replaces it, and the Raise methods read it and skip the
  /// call when it is null.
  /// </summary>
  private pg_apiformats_rst.ValueHolder DupService_Xea;
  
	/// <summary>
	/// Passes a null owner, so events are dropped until SetListener supplies one.
	/// </summary>
	public SyslogForwarder():this((EventSinkBase2)null) {}
	
	public SyslogForwarder(EventSinkBase2 owner) {
    DupService = null;
    DupService_Xea.Value = null;
    DupService_Xea.Value = owner;
    
    // Defaults: local port 514 and remote port 514 (the standard syslog port), sending to the
    // limited broadcast address.
    try {
      DupService = new SyslogSender(this, this);
      DupService.SetLocalPort(514);
      DupService.SetRemoteHost("255.255.255.255");
      DupService.SetRemotePort(514);
    }
    catch (OpmlException) {}
  }
  
  /// <summary>
  /// The null check makes a second call do nothing.
  /// </summary>
  public void Dispose() {
    if (DupService != null) {
      DupService.Dispose();
      DupService = null;
    }
  }
  
  public void SetListener(EventSinkBase2 owner) {
    DupService_Xea.Value = owner;
  }
  
  /// <summary>
  /// Unlike the setters, the getters and IsOpen do not wrap the sender's exceptions.
  /// </summary>
  public bool IsOpen(){
    return DupService.IsActive();
  }
  
  public void SetBroadcast(bool val) {
    try {
      DupService.SetMasterThreadEnabled(val);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }
  
  public string GetHost(){
    return DupService.GetLocalHost();
  }
  
  public void SetHost(string val) {
    try {
      DupService.SetLocalHost(val);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }
  
  public int GetPort(){
    return DupService.GetLocalPort();
  }
  
  public void SetPort(int val) {
    try {
      DupService.SetLocalPort(val);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }
  
  public string GetAddress(){
    return DupService.GetRemoteHost();
  }
  
  public void SetAddress(string val) {
    try {
      DupService.SetRemoteHost(val);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }
  
  /// <summary>
  /// Returns the sender's remote port, the value SetTtl writes.
  /// </summary>
  public int GetTtl(){
    return DupService.GetRemotePort();
  }
  
  public void SetTtl(int val) {
    try {
      DupService.SetRemotePort(val);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }
  
  public string Query(string configStr) {
    System.Object retVal;
    try {
      retVal = DupService.QueryProperty(configStr);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
    // A null result comes back as null; a non-string result makes the cast throw
    // InvalidCastException.
    return (string)retVal;
  }
  
  public void Open() {
    try {
      DupService.WaitBriefly();
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }
  
  public void Close() {
    try {
      DupService.ResetOptions();
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }
  
  public void Send(int reserved1, int reserved2, string message) {
    try {
      DupService.WriteMessage(reserved1, reserved2, message);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }
  
  /// <summary>
  /// Reads the owner at call time, so a SetListener call applies to the next event.
  /// </summary>
  public virtual void RaiseMessage(int DupType, string Directive) {
    if (DupService_Xea.Value != null) {
      DupService_Xea.Value.OnMessage(DupType, Directive);
    }
  }
  
  /// <summary>
  /// Hands all eleven values to the owner's OnPacket unchanged and in the same order.
  /// </summary>
  public virtual void RaisePacket(int DupType, string DupID, int TTL, string Dupvalue, string DupSource, string DupIP, string DupPort, bool dnsresolved, byte[] DupData, string DupStatus, int reserved) {
    if (DupService_Xea.Value != null) {
      DupService_Xea.Value.OnPacket(DupType, DupID, TTL, Dupvalue, DupSource, DupIP, DupPort, dnsresolved, DupData, DupStatus, reserved);
    }
  }
}
  
}
