/*
 * A facade over one SmtpMailer, which the constructor creates and keeps in the state field. Its
 * get/set pairs, string-named enumeration accessors, index-based list accessors and action methods
 * each forward to that mailer. Setters and actions run the mailer call inside a try block that
 * turns an OpmlException into an AgentWrapperException, while plain getters have no handler, so
 * their OpmlExceptions reach the caller unchanged. Enumerations are stored as integer codes, and
 * each Get/Set pair maps them to and from names with its own switch or comparison table; an
 * unknown code or name raises the wrapped exception. Three certificate holders (the client
 * certificate, the owner and the cached SSL certificate) are reached through matching accessor
 * families. The session also receives sink callbacks and forwards them to an optional event sink,
 * and Dispose must come last because most members dereference the mailer it releases.
 */
namespace Asn1Codec
{
  using System;
  using System.Collections;
  using System.Data;
  using System.Data.SqlTypes;
  using System.IO;
  using MelmeTro;
  using EvdeFen.Functions;

  /// <summary>
  /// Implements IHintSink and IBaseSink so this object can serve as the mailer's callback target,
  /// and IDisposable so the mailer it owns is released through Dispose.
  /// </summary>
  public class MailSession : IHintSink, IBaseSink, System.IDisposable
  {
      /// <summary>
      /// Authentication codes used by GetAuthMethod and SetAuthMethod. The values skip 3 and 5, so
      /// if GetAuthMethodCode returns 3, GetAuthMethod throws instead of returning a name.
      /// </summary>
      public const System.Int32 AuthUserPassword = 0;
      public const System.Int32 AuthCramMd5 = 1;
      public const System.Int32 AuthNtlm = 2;
      public const System.Int32 AuthSaslPlain = 4;
      public const System.Int32 AuthKerberos = 6;
      public const System.Int32 AuthXOAuth2 = 7;
      /// <summary>
      /// Proxy type codes, contiguous from 0 to 3, mapped to NONE, TUNNEL, SOCKS4 and SOCKS5 by
      /// GetProxyType and SetProxyType.
      /// </summary>
      public const System.Int32 ProxyNone = 0;
      public const System.Int32 ProxyTunnel = 1;
      public const System.Int32 ProxySocks4 = 2;
      public const System.Int32 ProxySocks5 = 3;
      /// <summary>
      /// Priority codes. SetPriorityCode writes through the mailer's SetSensitivity, and the
      /// constructor calls SetSensitivity(0), so a new session starts at PriorityUnspecified.
      /// </summary>
      public const System.Int32 PriorityUnspecified = 0;
      public const System.Int32 PriorityHigh = 1;
      public const System.Int32 PriorityNormal = 2;
      public const System.Int32 PriorityLow = 3;
      /// <summary>
      /// Importance codes. SetImportanceCode writes through the mailer's SetPriority2, and the
      /// constructor calls SetPriority2(0), so a new session starts at ImportanceUnspecified.
      /// </summary>
      public const System.Int32 ImportanceUnspecified = 0;
      public const System.Int32 ImportanceNormal = 1;
      public const System.Int32 ImportanceUrgent = 2;
      public const System.Int32 ImportanceNonUrgent = 3;
      /// <summary>
      /// Sensitivity codes. SetSensitivityCode writes through the mailer's SetImportance, and the
      /// constructor calls SetImportance(0), so a new session starts at SensitivityUnspecified.
      /// </summary>
      public const System.Int32 SensitivityUnspecified = 0;
      public const System.Int32 SensitivityPersonal = 1;
      public const System.Int32 SensitivityPrivate = 2;
      public const System.Int32 SensitivityCompanyConfidential = 3;

      /// <summary>
      /// Per-session state. M is assigned the SmtpMailer built in the constructor and is set back
      /// to null by Dispose. x is assigned the event sink from the constructor or SetEventSink and
      /// may be null.
      /// </summary>
      private SlidingWindow.G state;

      /// <summary>
      /// Builds a session with no event sink, so callbacks are dropped until SetEventSink supplies
      /// one.
      /// </summary>
      public MailSession(): this(null) {}

      /// <summary>
      /// Stores the sink, creates the mailer and then pushes a fixed set of starting values into
      /// it, so the getters below report known values before the caller sets anything.
      /// </summary>
      public MailSession(IRecordReader obj)
      {
          state.M = null;
          // The sink is assigned before the mailer is constructed, so a callback raised while the
          // mailer is being built already finds it.
          state.x = obj;
          // If any call in this block throws OpmlException, the remaining defaults are skipped and
          // construction still succeeds. state.M keeps the mailer if it was created before the
          // failure, and stays null if the SmtpMailer constructor itself threw.
          try
          {
              // Passes this session twice, once for each sink interface it implements, so the
              // mailer holds a reference back to this object.
              state.M = new SmtpMailer(this, this);
              // Text settings below start as empty strings. The stage and the three message-level
              // codes start at 0, which SetAuthMethodCode, SetPriorityCode, SetImportanceCode and
              // SetSensitivityCode also write, so all four enumerations begin at their first
              // constant.
              state.M.SetStage(0);
              state.M.SetCcAddress("");
              state.M.SetCcList("");
              state.M.SetReturnReceipt("");
              state.M.SetSenderAddress("");
              state.M.SetSensitivity(0);
              state.M.SendRaw2("");
              state.M.SetMessageFile("");
              state.M.SetPriority2(0);
              state.M.SetDispositionTo("");
              state.M.SetReplyToAddress("");
              state.M.SetReturnPath("");
              state.M.SetFirstRecipient("");
              state.M.SetImportance(0);
              // Mode 3 is the value GetConnectionMode reports as "NONE", so a new session reports
              // no connection mode until one is set.
              state.M.SetConnectionMode(3);
              state.M.SetSubject("");
              // Starting timeout of 60. SetTimeout writes the same mailer setting later.
              state.M.SetTimeoutValue(60);
          }
          catch (OpmlException){}
      }

      /// <summary>
      /// Disposes the mailer only once: the null check plus the reset make a second Dispose a
      /// no-op. After this, any member that dereferences state.M throws NullReferenceException,
      /// which no handler here converts.
      /// </summary>
      public void Dispose()
      {
          if (state.M != null)
          {
              state.M.Dispose();
              state.M = null;
          }
      }

      /// <summary>
      /// Replaces the callback target at any time. Each sink callback below reads state.x when it
      /// fires, so the new sink takes effect for the next event, and passing null silences all of
      /// them.
      /// </summary>
      public void SetEventSink(IRecordReader obj)
      {
          state.x = obj;
      }

      /// <summary>
      /// Returns the mailer's HelloEnabled flag, the same flag SetDebugMode writes, so the two
      /// members read and write one setting.
      /// </summary>
      public System.Boolean IsConnected()
      {
          return state.M.GetHelloEnabled();
      }

      /// <summary>
      /// Writes the HelloEnabled flag that IsConnected reads back.
      /// </summary>
      public void SetDebugMode(System.Boolean value)
      {
          try
          {
              state.M.SetHelloEnabled(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Reads the raw authentication code through a cast of the mailer to FileTransferClient.
      /// There is no handler, so an InvalidCastException or OpmlException reaches the caller
      /// unwrapped.
      /// </summary>
      public System.Int32 GetAuthMethodCode()
      {
          return ((FileTransferClient)state.M).GetTls13KeyShareGroups();
      }

      /// <summary>
      /// Turns the stored code into its name. For example, code 6 returns "KERBEROS", while code 3
      /// matches no case and hits the default throw. That OpmlException is caught at the bottom and
      /// rewrapped, so callers see AgentWrapperException for an unknown code.
      /// </summary>
      public System.String GetAuthMethod()
      {
          try
          {
              System.Int32 value = GetAuthMethodCode();
              switch (value)
              {
              case AuthUserPassword:
                  return "USER_PASSWORD";
              case AuthCramMd5:
                  return "CRAMMD5";
              case AuthNtlm:
                  return "NTLM";
              case AuthSaslPlain:
                  return "SASLPLAIN";
              case AuthKerberos:
                  return "KERBEROS";
              case AuthXOAuth2:
                  return "XOAUTH2";
              default:
                  // The message is built from the offending numeric value, so the reported text
                  // carries the code that failed to map.
                  throw new OpmlException(MessageFormatter2.r<object, object, object>("The Enum value '", value, "' is invalid.", 'ό', 'υ'));
              }
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Writes the code through the mailer's SetStage without checking it against the constants
      /// here, so whether 3 or 5 is refused depends on the mailer alone.
      /// </summary>
      public void SetAuthMethodCode(System.Int32 value)
      {
          try
          {
              state.M.SetStage(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Maps a name to its code and stores it through SetAuthMethodCode. For example,
      /// "USER_PASSWORD" leads to SetAuthMethodCode(0).
      /// </summary>
      public void SetAuthMethod(System.String value)
      {
          try
          {
              // Null is refused explicitly, and the resulting OpmlException is rewrapped by the
              // catch below like any other failure.
              if (value == null)
              {
                  throw new OpmlException("The Enum string value can't be null.");
              }
              // The switch compares the result of NormalizeName, not the raw input, with the exact
              // case labels below. A null result matches no case and falls through to the throw.
              System.String name = MelmeTro.unauth_rst.NormalizeName<System.String>(value, 869, 819);
              switch (name)
              {
              case "USER_PASSWORD":
                  SetAuthMethodCode(AuthUserPassword);
                  return;
              case "CRAMMD5":
                  SetAuthMethodCode(AuthCramMd5);
                  return;
              case "NTLM":
                  SetAuthMethodCode(AuthNtlm);
                  return;
              case "SASLPLAIN":
                  SetAuthMethodCode(AuthSaslPlain);
                  return;
              case "KERBEROS":
                  SetAuthMethodCode(AuthKerberos);
                  return;
              case "XOAUTH2":
                  SetAuthMethodCode(AuthXOAuth2);
                  return;
              }
              // The error text quotes the caller's original value rather than the normalised name.
              throw new OpmlException(MessageFormatter.y<string, string, string>("The Enum string value '", value, "' is invalid.", 'Σ', 911));
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Reads the mailer's CcAddress value, which the constructor sets to "", so a new session
      /// returns an empty string.
      /// </summary>
      public System.String GetUserName()
      {
          return state.M.GetCcAddress();
      }

      /// <summary>
      /// Stores through SetCcAddress. Any OpmlException the mailer raises for the value is
      /// rewrapped.
      /// </summary>
      public void SetUserName(System.String value)
      {
          try
          {
              state.M.SetCcAddress(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Reads the mailer's CcList value, which the constructor initialises to "".
      /// </summary>
      public System.String GetPassword()
      {
          return state.M.GetCcList();
      }

      /// <summary>
      /// Stores through SetCcList, the setting the constructor clears to "".
      /// </summary>
      public void SetPassword(System.String value)
      {
          try
          {
              state.M.SetCcList(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Forwards to the mailer's SetBodyText. This is a separate call from SetBody, which uses
      /// SetBodyText2, and this class has no matching getter for it.
      /// </summary>
      public void SetBodyText(System.String value)
      {
          try
          {
              state.M.SetBodyText(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Reports the mailer's IsConnected result. SetSecure writes through StartConnection, so both
      /// sides must be checked together when either changes.
      /// </summary>
      public System.Boolean IsSecure()
      {
          return state.M.IsConnected();
      }

      /// <summary>
      /// Passes the flag to the mailer's StartConnection inside the usual wrapper.
      /// </summary>
      public void SetSecure(System.Boolean value)
      {
          try
          {
              state.M.StartConnection(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Reads the mailer's ReturnReceipt value, which the constructor initialises to "".
      /// </summary>
      public System.String GetHost()
      {
          return state.M.GetReturnReceipt();
      }

      /// <summary>
      /// Stores through SetReturnReceipt, the value GetHost reads back.
      /// </summary>
      public void SetHost(System.String value)
      {
          try
          {
              state.M.SetReturnReceipt(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Hands null to SetFirewallSettings. Every proxy accessor below works on whatever
      /// GetFirewallSettings returns at the time it is called.
      /// </summary>
      public void ClearProxy()
      {
          try
          {
              state.M.SetFirewallSettings(null);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Installs a new FirewallSettings object, which the proxy accessors below then read and
      /// modify until it is replaced or cleared.
      /// </summary>
      public void SetDefaultProxy()
      {
          try
          {
              state.M.SetFirewallSettings(new FirewallSettings());
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Reads the AutoDetect flag of the current firewall settings object. There is no handler
      /// here, so an OpmlException passes through unwrapped.
      /// </summary>
      public System.Boolean GetProxyEnabled()
      {
          return state.M.GetFirewallSettings().GetAutoDetect();
      }

      /// <summary>
      /// Writes the AutoDetect flag on the current firewall settings object, the flag
      /// GetProxyEnabled reads.
      /// </summary>
      public void SetProxyEnabled(System.Boolean value)
      {
          try
          {
              state.M.GetFirewallSettings().SetAutoDetect(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Reads the raw firewall type code, which GetProxyType translates.
      /// </summary>
      public System.Int32 GetProxyTypeCode()
      {
          return state.M.GetFirewallSettings().GetFirewallType();
      }

      /// <summary>
      /// Translates the firewall type code. For example, 3 returns "SOCKS5", while 4 hits the
      /// default throw and reaches the caller as AgentWrapperException.
      /// </summary>
      public System.String GetProxyType()
      {
          try
          {
              System.Int32 value = GetProxyTypeCode();
              switch (value)
              {
              case ProxyNone:
                  return "NONE";
              case ProxyTunnel:
                  return "TUNNEL";
              case ProxySocks4:
                  return "SOCKS4";
              case ProxySocks5:
                  return "SOCKS5";
              default:
                  throw new OpmlException(MessageFormatter2.r<object, object, object>("The Enum value '", value, "' is invalid.", 'Ρ', 'Ψ'));
              }
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Writes the type code straight to the firewall settings object with no range check here.
      /// </summary>
      public void SetProxyTypeCode(System.Int32 value)
      {
          try
          {
              state.M.GetFirewallSettings().SetFirewallType(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Maps a proxy type name to its code. Unlike SetAuthMethod, it tests the normalised name for
      /// null and then compares through StringsEqual one candidate at a time, so a null name skips
      /// every test and reaches the throw.
      /// </summary>
      public void SetProxyType(System.String value)
      {
          try
          {
              if (value == null)
              {
                  throw new OpmlException("The Enum string value can't be null.");
              }
              System.String name = MelmeTro.unauth_rst.NormalizeName<System.String>(value, 572, 618);
              if (name != null)
              {
                  // For example, a value whose normalised form equals "NONE" stores code 0 and
                  // returns at once; the later comparisons are not evaluated.
                  if (MelmeTro.unauth_rst.StringsEqual<System.String, System.String>(name, "NONE", 883, 781))
                  {
                      SetProxyTypeCode(ProxyNone);
                      return;
                  }
                  if (MelmeTro.unauth_rst.StringsEqual<System.String, System.String>(name, "TUNNEL", 385, 511))
                  {
                      SetProxyTypeCode(ProxyTunnel);
                      return;
                  }
                  if (MelmeTro.unauth_rst.StringsEqual<System.String, System.String>(name, "SOCKS4", 918, 1000))
                  {
                      SetProxyTypeCode(ProxySocks4);
                      return;
                  }
                  if (MelmeTro.unauth_rst.StringsEqual<System.String, System.String>(name, "SOCKS5", 657, 751))
                  {
                      SetProxyTypeCode(ProxySocks5);
                      return;
                  }
              }
              // The exception text is built by plain concatenation with the caller's original
              // value.
              throw new OpmlException("The Enum string value '" + value + "' is invalid.");
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Reads the host from the current firewall settings object.
      /// </summary>
      public System.String GetProxyHost()
      {
          return state.M.GetFirewallSettings().GetHost();
      }

      /// <summary>
      /// Stores the host on the current firewall settings object, so it is lost if ClearProxy or
      /// SetDefaultProxy later replaces that object.
      /// </summary>
      public void SetProxyHost(System.String value)
      {
          try
          {
              state.M.GetFirewallSettings().SetHost(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      public System.String GetProxyUser()
      {
          return state.M.GetFirewallSettings().GetPassword2();
      }

      public void SetProxyUser(System.String value)
      {
          try
          {
              state.M.GetFirewallSettings().SetPassword(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      public System.Int32 GetProxyPort()
      {
          return state.M.GetFirewallSettings().GetRoot();
      }

      /// <summary>
      /// Passes the port on without any range check in this class.
      /// </summary>
      public void SetProxyPort(System.Int32 value)
      {
          try
          {
              state.M.GetFirewallSettings().SetPort(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      public System.String GetProxyPassword()
      {
          return state.M.GetFirewallSettings().GetUser();
      }

      public void SetProxyPassword(System.String value)
      {
          try
          {
              state.M.GetFirewallSettings().SetUser(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Reads the mailer's SenderAddress value, which the constructor initialises to "".
      /// </summary>
      public System.String GetProxyDomain()
      {
          return state.M.GetSenderAddress();
      }

      /// <summary>
      /// Stores through SetSenderAddress, the value GetProxyDomain reads back.
      /// </summary>
      public void SetProxyDomain(System.String value)
      {
          try
          {
              state.M.SetSenderAddress(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Read-only: it returns the mailer's IsIdle2 result, and this class offers no setter for it.
      /// </summary>
      public System.Boolean GetUseProxyAuth()
      {
          return state.M.IsIdle2();
      }

      /// <summary>
      /// Reads the priority code from the mailer's Sensitivity setting, which SetPriorityCode
      /// writes.
      /// </summary>
      public System.Int32 GetPriorityCode()
      {
          return state.M.GetSensitivity();
      }

      /// <summary>
      /// Translates the priority code. For example, 1 returns "HIGH" and 2 returns "NORMAL", while
      /// any code above 3 raises the wrapped exception.
      /// </summary>
      public System.String GetPriority()
      {
          try
          {
              System.Int32 value = GetPriorityCode();
              switch (value)
              {
              case PriorityUnspecified:
                  return "UNSPECIFIED";
              case PriorityHigh:
                  return "HIGH";
              case PriorityNormal:
                  return "NORMAL";
              case PriorityLow:
                  return "LOW";
              default:
                  throw new OpmlException(MessageFormatter2.r<object, object, object>("The Enum value '", value, "' is invalid.", 'Ϋ', '\u03A2'));
              }
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Writes the code through SetSensitivity, the same mailer setting the constructor zeroes.
      /// </summary>
      public void SetPriorityCode(System.Int32 value)
      {
          try
          {
              state.M.SetSensitivity(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Maps a priority name to its code. For example, a value whose normalised form equals "LOW"
      /// stores 3, and anything unmatched is reported with the caller's original text.
      /// </summary>
      public void SetPriority(System.String value)
      {
          try
          {
              if (value == null)
              {
                  throw new OpmlException("The Enum string value can't be null.");
              }
              System.String name = MelmeTro.unauth_rst.NormalizeName<System.String>(value, 530, 580);
              if (name != null)
              {
                  if (MelmeTro.unauth_rst.StringsEqual<System.String, System.String>(name, "UNSPECIFIED", 760, 646))
                  {
                      SetPriorityCode(PriorityUnspecified);
                      return;
                  }
                  if (MelmeTro.unauth_rst.StringsEqual<System.String, System.String>(name, "HIGH", 458, 436))
                  {
                      SetPriorityCode(PriorityHigh);
                      return;
                  }
                  if (MelmeTro.unauth_rst.StringsEqual<System.String, System.String>(name, "NORMAL", 819, 845))
                  {
                      SetPriorityCode(PriorityNormal);
                      return;
                  }
                  if (MelmeTro.unauth_rst.StringsEqual<System.String, System.String>(name, "LOW", 737, 671))
                  {
                      SetPriorityCode(PriorityLow);
                      return;
                  }
              }
              throw new OpmlException("The Enum string value '" + value + "' is invalid.");
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Returns the string from IsSecurityBypassed, reached through a FileTransferClient cast.
      /// CheckSecurity calls the same-named mailer method but discards its result.
      /// </summary>
      public System.String GetCertificateStore()
      {
          return ((FileTransferClient)state.M).IsSecurityBypassed();
      }

      /// <summary>
      /// Reads the mailer's LocalHost value, which SetCertificateName writes.
      /// </summary>
      public System.String GetCertificateName()
      {
          return state.M.GetLocalHost();
      }

      public void SetCertificateName(System.String value)
      {
          try
          {
              state.M.SetLocalHost(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Reads the mailer's ServerCode. SetCertificateStoreCode writes through SetActionCode.
      /// </summary>
      public System.Int32 GetCertificateStoreCode()
      {
          return state.M.GetServerCode();
      }

      public void SetCertificateStoreCode(System.Int32 value)
      {
          try
          {
              state.M.SetActionCode(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Reads the mailer's ServerResponse value.
      /// </summary>
      public System.String GetCertificateThumbprint()
      {
          return state.M.GetServerResponse();
      }

      /// <summary>
      /// Forwards the value to SendRaw2, the call the constructor makes with an empty string.
      /// </summary>
      public void SetCertificateThumbprint(System.String value)
      {
          try
          {
              state.M.SendRaw2(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Returns the mailer's message bytes. SetCertificateData, SetCertificateDataRange and
      /// SetCertificateFile all write through SetMessageBytes, so they target one stored value.
      /// </summary>
      public System.Byte[] GetCertificateData()
      {
          return state.M.GetMessageBytes();
      }

      /// <summary>
      /// Passes the caller's array straight to SetMessageBytes, without the CloneValue step the
      /// certificate-holder setters below apply.
      /// </summary>
      public void SetCertificateData(System.Byte[] value)
      {
          try
          {
              state.M.SetMessageBytes(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Hands the array, start index and count to BufferHelper.F and stores its result through
      /// SetMessageBytes. No bounds check happens in this class.
      /// </summary>
      public void SetCertificateDataRange(System.Byte[] value, System.Int32 index, System.Int32 count)
      {
          try
          {
              state.M.SetMessageBytes(BufferHelper.F(value, index, count));
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Reads the mailer's current charset at call time and passes it, with the string, to
      /// TextBytes.F. The result goes to SetMessageBytes.
      /// </summary>
      public void SetCertificateFile(System.String value)
      {
          try
          {
              state.M.SetMessageBytes(TextBytes.F(value, state.M.GetCharset()));
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Reads the mailer's MessageId. SetClientId writes through SetDate.
      /// </summary>
      public System.String GetClientId()
      {
          return state.M.GetMessageId();
      }

      public void SetClientId(System.String value)
      {
          try
          {
              state.M.SetDate(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Counts the entries of the mailer's GetRecipients list. The index-based Message accessors
      /// below address that same list.
      /// </summary>
      public System.Int32 GetMessageCount()
      {
          return ColumnVisitor.CountItems<System.Collections.ArrayList>(state.M.GetRecipients(), 'ɝ', 'Ȳ');
      }

      /// <summary>
      /// Fetches the entry at the index and casts it to TextAccumulator. An entry of another type
      /// throws InvalidCastException, which none of these members converts.
      /// </summary>
      public System.String GetMessageAt(System.Int32 index)
      {
          return ((TextAccumulator)FileAttachment.GetListItem<System.Collections.ArrayList>(state.M.GetRecipients(), index, 'ȷ', 594)).GetName();
      }

      /// <summary>
      /// Sets the name of the entry at the index. Only an OpmlException is rewrapped; an
      /// InvalidCastException from the cast passes through.
      /// </summary>
      public void SetMessageAt(System.Int32 index, System.String value)
      {
          try
          {
              ((TextAccumulator)FileAttachment.GetListItem<System.Collections.ArrayList>(state.M.GetRecipients(), index, '͢', 775)).SetName(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Returns the value of the TextAccumulator entry at the index in the GetRecipients list.
      /// </summary>
      public System.String GetMessageHeader(System.Int32 index)
      {
          return ((TextAccumulator)FileAttachment.GetListItem<System.Collections.ArrayList>(state.M.GetRecipients(), index, 'ι', 988)).GetValue();
      }

      /// <summary>
      /// Sets the value of the TextAccumulator entry at the index. It uses the same list and cast
      /// as the other Message accessors.
      /// </summary>
      public void SetMessageHeader(System.Int32 index, System.String value)
      {
          try
          {
              ((TextAccumulator)FileAttachment.GetListItem<System.Collections.ArrayList>(state.M.GetRecipients(), index, 'ʀ', 741)).SetValue(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Returns the mailer's IsMasterThreadEnabled result as a string.
      /// </summary>
      public System.String GetMailboxName()
      {
          return state.M.IsMasterThreadEnabled();
      }

      public System.String GetMailboxPath()
      {
          return state.M.GetReplyTo();
      }

      /// <summary>
      /// Stores through the mailer's SetReplyTo, the value GetMailboxPath reads.
      /// </summary>
      public void SetMailboxName(System.String value)
      {
          try
          {
              state.M.SetReplyTo(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Removes the entry at the index from the GetRecipientList list. Like the other folder list
      /// operations, it has no handler, so mailer exceptions are not rewrapped.
      /// </summary>
      public void RemoveFolderAt(System.Int32 index)
      {
          MelmeTro.includes.signup_rst.RemoveEntryAt<System.Collections.ArrayList>(state.M.GetRecipientList(), index, 'ľ', 273);
      }

      /// <summary>
      /// Empties the GetRecipientList list that every Folder accessor indexes, so GetFolderCount
      /// returns 0 afterwards if the clear succeeds.
      /// </summary>
      public void ClearFolders()
      {
          TableInfoCollection.ClearList<System.Collections.ArrayList>(state.M.GetRecipientList(), 700, 667);
      }

      /// <summary>
      /// Adds a FilterCondition2 built with its parameterless constructor to the folder list.
      /// </summary>
      public void AddFolder()
      {
          EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(state.M.GetRecipientList(), new FilterCondition2(), 176, '¦');
      }

      /// <summary>
      /// Adds a FilterCondition2 built from the given string to the folder list.
      /// </summary>
      public void AddFolderNamed(System.String boundary)
      {
          EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(state.M.GetRecipientList(), new FilterCondition2(boundary), 114, 'd');
      }

      /// <summary>
      /// Despite the name, the integer goes to the FilterCondition2 constructor, not into a list
      /// position; the entry goes through the same AddToList call as AddFolder.
      /// </summary>
      public void InsertFolder(System.String boundary, System.Int32 content)
      {
          EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(state.M.GetRecipientList(), new FilterCondition2(boundary, content), 387, 'ƕ');
      }

      /// <summary>
      /// Counts the entries of the GetRecipientList list that the Folder accessors index.
      /// </summary>
      public System.Int32 GetFolderCount()
      {
          return ColumnVisitor.CountItems<System.Collections.ArrayList>(state.M.GetRecipientList(), 'Ƀ', 'Ȭ');
      }

      /// <summary>
      /// Casts the entry at the index to FilterCondition2 and returns its operator. A
      /// non-FilterCondition2 entry throws InvalidCastException.
      /// </summary>
      public System.String GetFolderAt(System.Int32 index)
      {
          return ((FilterCondition2)FileAttachment.GetListItem<System.Collections.ArrayList>(state.M.GetRecipientList(), index, 'Ƕ', 403)).GetOperator();
      }

      /// <summary>
      /// Sets the operator of the FilterCondition2 entry at the index. Only OpmlException is
      /// rewrapped.
      /// </summary>
      public void SetFolderAt(System.Int32 index, System.String value)
      {
          try
          {
              ((FilterCondition2)FileAttachment.GetListItem<System.Collections.ArrayList>(state.M.GetRecipientList(), index, 'Q', 52)).SetOperator(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Returns GetText4 of the FilterCondition2 entry at the index. SetFolderId writes through
      /// SetText.
      /// </summary>
      public System.String GetFolderId(System.Int32 index)
      {
          return ((FilterCondition2)FileAttachment.GetListItem<System.Collections.ArrayList>(state.M.GetRecipientList(), index, 'θ', 989)).GetText4();
      }

      public void SetFolderId(System.Int32 index, System.String value)
      {
          try
          {
              ((FilterCondition2)FileAttachment.GetListItem<System.Collections.ArrayList>(state.M.GetRecipientList(), index, 'ϣ', 902)).SetText(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Returns the value text of the FilterCondition2 entry at the index, the field SetFolderName
      /// writes.
      /// </summary>
      public System.String GetFolderName(System.Int32 index)
      {
          return ((FilterCondition2)FileAttachment.GetListItem<System.Collections.ArrayList>(state.M.GetRecipientList(), index, 'ũ', 268)).GetValueText();
      }

      public void SetFolderName(System.Int32 index, System.String value)
      {
          try
          {
              ((FilterCondition2)FileAttachment.GetListItem<System.Collections.ArrayList>(state.M.GetRecipientList(), index, 'Ȝ', 633)).SetValueText(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Returns GetPassword of the FilterCondition2 entry at the index. SetFolderFlags writes
      /// through SetFlags.
      /// </summary>
      public System.Int32 GetFolderFlags(System.Int32 index)
      {
          return ((FilterCondition2)FileAttachment.GetListItem<System.Collections.ArrayList>(state.M.GetRecipientList(), index, 'ɱ', 532)).GetPassword();
      }

      public void SetFolderFlags(System.Int32 index, System.Int32 value)
      {
          try
          {
              ((FilterCondition2)FileAttachment.GetListItem<System.Collections.ArrayList>(state.M.GetRecipientList(), index, 'Ǳ', 404)).SetFlags(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Reads GetMessageText, and SetSubject writes through SetMessageFile. This is a different
      /// value from GetMessageSubject and SetMessageSubject, which use the mailer's Subject
      /// accessors; the constructor empties both.
      /// </summary>
      public System.String GetSubject()
      {
          return state.M.GetMessageText();
      }

      public void SetSubject(System.String value)
      {
          try
          {
              state.M.SetMessageFile(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Returns the mailer's body. SetBody writes through SetBodyText2.
      /// </summary>
      public System.String GetBody()
      {
          return state.M.GetBody();
      }

      public void SetBody(System.String value)
      {
          try
          {
              state.M.SetBodyText2(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Reads the mailer's GetPassword value. The constructor does not initialise it.
      /// </summary>
      public System.String GetFrom()
      {
          return state.M.GetPassword();
      }

      public void SetFrom(System.String value)
      {
          try
          {
              state.M.SetPassword(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Reads the importance code from the mailer's Priority2 setting, which SetImportanceCode
      /// writes.
      /// </summary>
      public System.Int32 GetImportanceCode()
      {
          return state.M.GetPriority2();
      }

      /// <summary>
      /// Translates the importance code. For example, 3 returns "NON_URGENT" with its underscore,
      /// and 4 raises the wrapped exception.
      /// </summary>
      public System.String GetImportance()
      {
          try
          {
              System.Int32 value = GetImportanceCode();
              switch (value)
              {
              case ImportanceUnspecified:
                  return "UNSPECIFIED";
              case ImportanceNormal:
                  return "NORMAL";
              case ImportanceUrgent:
                  return "URGENT";
              case ImportanceNonUrgent:
                  return "NON_URGENT";
              default:
                  throw new OpmlException(MessageFormatter2.r<object, object, object>("The Enum value '", value, "' is invalid.", '̖', '̟'));
              }
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Writes the code through SetPriority2, the setting the constructor zeroes.
      /// </summary>
      public void SetImportanceCode(System.Int32 value)
      {
          try
          {
              state.M.SetPriority2(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Maps an importance name to its code. For example, a value normalising to "URGENT" stores
      /// 2; "NON_URGENT" must match with its underscore to store 3.
      /// </summary>
      public void SetImportance(System.String value)
      {
          try
          {
              if (value == null)
              {
                  throw new OpmlException("The Enum string value can't be null.");
              }
              System.String name = MelmeTro.unauth_rst.NormalizeName<System.String>(value, 892, 810);
              if (name != null)
              {
                  if (MelmeTro.unauth_rst.StringsEqual<System.String, System.String>(name, "UNSPECIFIED", 114, 12))
                  {
                      SetImportanceCode(ImportanceUnspecified);
                      return;
                  }
                  if (MelmeTro.unauth_rst.StringsEqual<System.String, System.String>(name, "NORMAL", 682, 724))
                  {
                      SetImportanceCode(ImportanceNormal);
                      return;
                  }
                  if (MelmeTro.unauth_rst.StringsEqual<System.String, System.String>(name, "URGENT", 131, 253))
                  {
                      SetImportanceCode(ImportanceUrgent);
                      return;
                  }
                  if (MelmeTro.unauth_rst.StringsEqual<System.String, System.String>(name, "NON_URGENT", 330, 308))
                  {
                      SetImportanceCode(ImportanceNonUrgent);
                      return;
                  }
              }
              throw new OpmlException("The Enum string value '" + value + "' is invalid.");
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Reads the mailer's DispositionTo value, which the constructor initialises to "".
      /// </summary>
      public System.String GetReplyTo()
      {
          return state.M.GetDispositionTo();
      }

      public void SetReplyTo(System.String value)
      {
          try
          {
              state.M.SetDispositionTo(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Reads the mailer's ReplyToAddress value, which the constructor initialises to "".
      /// </summary>
      public System.String GetSender()
      {
          return state.M.GetReplyToAddress();
      }

      public void SetSender(System.String value)
      {
          try
          {
              state.M.SetReplyToAddress(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Reads the mailer's ReturnPath value, which the constructor initialises to "".
      /// </summary>
      public System.String GetTo()
      {
          return state.M.GetReturnPath();
      }

      public void SetTo(System.String value)
      {
          try
          {
              state.M.SetReturnPath(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Reads the mailer's FirstRecipient value, which the constructor initialises to "".
      /// </summary>
      public System.String GetCc()
      {
          return state.M.GetFirstRecipient();
      }

      public void SetCc(System.String value)
      {
          try
          {
              state.M.SetFirstRecipient(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Reads the sensitivity code from the mailer's Importance setting, which SetSensitivityCode
      /// writes.
      /// </summary>
      public System.Int32 GetSensitivityCode()
      {
          return state.M.GetImportance();
      }

      /// <summary>
      /// Translates the sensitivity code. For example, 3 returns "COMPANY_CONFIDENTIAL", and
      /// anything outside 0 to 3 raises the wrapped exception.
      /// </summary>
      public System.String GetSensitivity()
      {
          try
          {
              System.Int32 value = GetSensitivityCode();
              switch (value)
              {
              case SensitivityUnspecified:
                  return "UNSPECIFIED";
              case SensitivityPersonal:
                  return "PERSONAL";
              case SensitivityPrivate:
                  return "PRIVATE";
              case SensitivityCompanyConfidential:
                  return "COMPANY_CONFIDENTIAL";
              default:
                  throw new OpmlException(MessageFormatter2.r<object, object, object>("The Enum value '", value, "' is invalid.", 'æ', 'ï'));
              }
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Writes the code through SetImportance, the setting the constructor zeroes.
      /// </summary>
      public void SetSensitivityCode(System.Int32 value)
      {
          try
          {
              state.M.SetImportance(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Maps a sensitivity name to its code. For example, a value normalising to "PRIVATE" stores
      /// 2, and an unmatched or null normalised name reaches the throw.
      /// </summary>
      public void SetSensitivity(System.String value)
      {
          try
          {
              if (value == null)
              {
                  throw new OpmlException("The Enum string value can't be null.");
              }
              System.String name = MelmeTro.unauth_rst.NormalizeName<System.String>(value, 132, 210);
              if (name != null)
              {
                  if (MelmeTro.unauth_rst.StringsEqual<System.String, System.String>(name, "UNSPECIFIED", 968, 950))
                  {
                      SetSensitivityCode(SensitivityUnspecified);
                      return;
                  }
                  if (MelmeTro.unauth_rst.StringsEqual<System.String, System.String>(name, "PERSONAL", 793, 871))
                  {
                      SetSensitivityCode(SensitivityPersonal);
                      return;
                  }
                  if (MelmeTro.unauth_rst.StringsEqual<System.String, System.String>(name, "PRIVATE", 266, 372))
                  {
                      SetSensitivityCode(SensitivityPrivate);
                      return;
                  }
                  if (MelmeTro.unauth_rst.StringsEqual<System.String, System.String>(name, "COMPANY_CONFIDENTIAL", 128, 254))
                  {
                      SetSensitivityCode(SensitivityCompanyConfidential);
                      return;
                  }
              }
              throw new OpmlException("The Enum string value '" + value + "' is invalid.");
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Passes null to SetClientCertificate. The Attachment and KeyStore accessors below call
      /// GetClientCertificate each time they run, so they see whatever the mailer holds afterwards.
      /// </summary>
      public void ClearAttachments()
      {
          try
          {
              state.M.SetClientCertificate(null);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Gives the mailer a CertificateHolder built with its parameterless constructor.
      /// </summary>
      public void AddEmptyAttachment()
      {
          try
          {
              state.M.SetClientCertificate(new CertificateHolder());
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Forwards the flag unchanged to the single-bool CertificateHolder constructor.
      /// </summary>
      public void AddAttachmentFlag(System.Boolean normalize)
      {
          try
          {
              state.M.SetClientCertificate(new CertificateHolder(normalize));
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Builds the holder from a single string.
      /// </summary>
      public void AddAttachmentFile(System.String text)
      {
          try
          {
              state.M.SetClientCertificate(new CertificateHolder(text));
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Builds the holder from the string and the flag.
      /// </summary>
      public void AddAttachmentFileInline(System.String text, System.Boolean normalize)
      {
          try
          {
              state.M.SetClientCertificate(new CertificateHolder(text, normalize));
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// A non-null array goes through EncryptingStream.CloneValue before it is handed to the
      /// holder; null is passed on as null without that call.
      /// </summary>
      public void AddAttachmentData(System.Byte[] bytes)
      {
          try
          {
              state.M.SetClientCertificate(new CertificateHolder(bytes != null ? (System.Byte[])EncryptingStream.CloneValue<System.Array>(bytes, 449, 390) : null));
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Same array handling as AddAttachmentData, with the flag added as the last constructor
      /// argument.
      /// </summary>
      public void AddAttachmentDataInline(System.Byte[] bytes, System.Boolean normalize)
      {
          try
          {
              state.M.SetClientCertificate(new CertificateHolder(bytes != null ? (System.Byte[])EncryptingStream.CloneValue<System.Array>(bytes, 468, 403) : null, normalize));
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Builds the holder from an integer followed by three strings, in the order encoding,
      /// charset, text, extra.
      /// </summary>
      public void AddAttachmentEntry(System.Int32 encoding, System.String charset, System.String text, System.String extra)
      {
          try
          {
              state.M.SetClientCertificate(new CertificateHolder(encoding, charset, text, extra));
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Same four values as AddAttachmentEntry, plus the flag.
      /// </summary>
      public void AddAttachmentEntryFlag(System.Int32 encoding, System.String charset, System.String text, System.String extra, System.Boolean normalize)
      {
          try
          {
              state.M.SetClientCertificate(new CertificateHolder(encoding, charset, text, extra, normalize));
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// The trailing byte array, when non-null, goes through CloneValue; the three leading values
      /// are passed unchanged.
      /// </summary>
      public void AddAttachmentBytes(System.Int32 encoding, System.String charset, System.String text, System.Byte[] data)
      {
          try
          {
              state.M.SetClientCertificate(new CertificateHolder(encoding, charset, text, data != null ? (System.Byte[])EncryptingStream.CloneValue<System.Array>(data, 405, 466) : null));
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Same as AddAttachmentBytes with the flag appended.
      /// </summary>
      public void AddAttachmentBytesFlag(System.Int32 encoding, System.String charset, System.String text, System.Byte[] data, System.Boolean normalize)
      {
          try
          {
              state.M.SetClientCertificate(new CertificateHolder(encoding, charset, text, data != null ? (System.Byte[])EncryptingStream.CloneValue<System.Array>(data, 320, 263) : null, normalize));
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Here the array comes second, before the two strings. This argument order selects a
      /// different CertificateHolder overload from AddAttachmentBytes.
      /// </summary>
      public void AddAttachmentRaw(System.Int32 encoding, System.Byte[] bytes, System.String charset, System.String text)
      {
          try
          {
              state.M.SetClientCertificate(new CertificateHolder(encoding, bytes != null ? (System.Byte[])EncryptingStream.CloneValue<System.Array>(bytes, 400, 471) : null, charset, text));
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Same as AddAttachmentRaw with the flag appended.
      /// </summary>
      public void AddAttachmentRawFlag(System.Int32 encoding, System.Byte[] bytes, System.String charset, System.String text, System.Boolean normalize)
      {
          try
          {
              state.M.SetClientCertificate(new CertificateHolder(encoding, bytes != null ? (System.Byte[])EncryptingStream.CloneValue<System.Array>(bytes, 268, 331) : null, charset, text, normalize));
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Both arrays are checked for null separately, so either may be null while the other still
      /// goes through CloneValue.
      /// </summary>
      public void AddAttachmentRawBytes(System.Int32 encoding, System.Byte[] bytes, System.String charset, System.Byte[] data)
      {
          try
          {
              state.M.SetClientCertificate(new CertificateHolder(encoding, bytes != null ? (System.Byte[])EncryptingStream.CloneValue<System.Array>(bytes, 425, 494) : null, charset, data != null ? (System.Byte[])EncryptingStream.CloneValue<System.Array>(data, 387, 452) : null));
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Same two-array handling as AddAttachmentRawBytes, with the flag appended.
      /// </summary>
      public void AddAttachmentRawBytesFlag(System.Int32 encoding, System.Byte[] bytes, System.String charset, System.Byte[] data, System.Boolean normalize)
      {
          try
          {
              state.M.SetClientCertificate(new CertificateHolder(encoding, bytes != null ? (System.Byte[])EncryptingStream.CloneValue<System.Array>(bytes, 991, 920) : null, charset, data != null ? (System.Byte[])EncryptingStream.CloneValue<System.Array>(data, 298, 365) : null, normalize));
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Each Attachment accessor fetches the holder afresh through GetClientCertificate, so
      /// replacing the holder through an Add or Clear call changes what all of them read.
      /// </summary>
      public System.String GetAttachmentName()
      {
          return state.M.GetClientCertificate().Wc();
      }

      public System.Byte[] GetAttachmentData()
      {
          return state.M.GetClientCertificate().P();
      }

      /// <summary>
      /// A non-null array goes through CloneValue before reaching the holder's K; null is forwarded
      /// as null.
      /// </summary>
      public void SetAttachmentData(System.Byte[] value)
      {
          try
          {
              state.M.GetClientCertificate().K(value != null ? (System.Byte[])EncryptingStream.CloneValue<System.Array>(value, 693, 754) : null);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Hands BufferHelper.F's result for the range to the same K call SetAttachmentData uses.
      /// </summary>
      public void AppendAttachmentData(System.Byte[] value, System.Int32 index, System.Int32 count)
      {
          try
          {
              state.M.GetClientCertificate().K(BufferHelper.F(value, index, count));
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Passes the string through BufferHelper.Ux and gives the result to K.
      /// </summary>
      public void SetAttachmentText(System.String value)
      {
          try
          {
              state.M.GetClientCertificate().K(BufferHelper.Ux(value));
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      public System.String GetAttachmentType()
      {
          return state.M.GetClientCertificate().Wo();
      }

      public System.String GetAttachmentFileName()
      {
          return state.M.GetClientCertificate().WB();
      }

      public void SetAttachmentFileName(System.String value)
      {
          try
          {
              state.M.GetClientCertificate().l(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      public System.String GetAttachmentContentId()
      {
          return state.M.GetClientCertificate().Tg();
      }

      public System.String GetAttachmentMime()
      {
          return state.M.GetClientCertificate().WP();
      }

      public System.String GetAttachmentCharset()
      {
          return state.M.GetClientCertificate().TQ();
      }

      public System.Boolean IsAttachmentInline()
      {
          return state.M.GetClientCertificate().Wz();
      }

      public System.String GetAttachmentEncoding()
      {
          return state.M.GetClientCertificate().WF();
      }

      public System.String GetAttachmentDisposition()
      {
          return state.M.GetClientCertificate().TW();
      }

      public System.String GetAttachmentLabel()
      {
          return state.M.GetClientCertificate().TB();
      }

      public void SetAttachmentLabel(System.String value)
      {
          try
          {
              state.M.GetClientCertificate().J(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      public System.Int32 GetAttachmentSize()
      {
          return state.M.GetClientCertificate().Tm();
      }

      public System.String GetAttachmentPath()
      {
          return state.M.GetClientCertificate().Ta();
      }

      public System.String GetAttachmentUri()
      {
          return state.M.GetClientCertificate().Tc();
      }

      public System.Byte[] GetAttachmentBytes()
      {
          return state.M.GetClientCertificate().c();
      }

      /// <summary>
      /// Uses the byte-array overload of c; the parameterless c() is what GetAttachmentBytes reads.
      /// </summary>
      public void SetAttachmentBytes(System.Byte[] value)
      {
          try
          {
              state.M.GetClientCertificate().c(value != null ? (System.Byte[])EncryptingStream.CloneValue<System.Array>(value, 816, 887) : null);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Hands BufferHelper.F's result for the range to the c overload used by SetAttachmentBytes.
      /// </summary>
      public void AppendAttachmentBytes(System.Byte[] value, System.Int32 index, System.Int32 count)
      {
          try
          {
              state.M.GetClientCertificate().c(BufferHelper.F(value, index, count));
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Gives BufferHelper.Ux's result for the string to the same c overload.
      /// </summary>
      public void SetAttachmentUri(System.String value)
      {
          try
          {
              state.M.GetClientCertificate().c(BufferHelper.Ux(value));
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      public System.String GetAttachmentHash()
      {
          return state.M.GetClientCertificate().o();
      }

      public void SetAttachmentHash(System.String value)
      {
          try
          {
              state.M.GetClientCertificate().F(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Reads the store code from the client certificate holder, which GetKeyStoreType translates.
      /// </summary>
      public System.Int32 GetKeyStoreCode()
      {
          return state.M.GetClientCertificate().r();
      }

      /// <summary>
      /// Translates the store code through an 18-entry table, 0 to 17. For example, 10 returns
      /// "SSHPUBLIC_KEY_BLOB" and 13 returns "SSHPUBLIC_KEY_FILE", so the codes are not paired by
      /// file and blob. This table must stay identical to SetKeyStoreType and to the Owner and SSL
      /// copies.
      /// </summary>
      public System.String GetKeyStoreType()
      {
          try
          {
              System.Int32 value = GetKeyStoreCode();
              switch (value)
              {
              case 0:
                  return "USER";
              case 1:
                  return "MACHINE";
              case 2:
                  return "PFXFILE";
              case 3:
                  return "PFXBLOB";
              case 4:
                  return "JKSFILE";
              case 5:
                  return "JKSBLOB";
              case 6:
                  return "PEMKEY_FILE";
              case 7:
                  return "PEMKEY_BLOB";
              case 8:
                  return "PUBLIC_KEY_FILE";
              case 9:
                  return "PUBLIC_KEY_BLOB";
              case 10:
                  return "SSHPUBLIC_KEY_BLOB";
              case 11:
                  return "P7BFILE";
              case 12:
                  return "P7BBLOB";
              case 13:
                  return "SSHPUBLIC_KEY_FILE";
              case 14:
                  return "PPKFILE";
              case 15:
                  return "PPKBLOB";
              case 16:
                  return "XMLFILE";
              case 17:
                  return "XMLBLOB";
              default:
                  // Any code outside 0 to 17 ends here and reaches the caller as
                  // AgentWrapperException.
                  throw new OpmlException(MessageFormatter2.r<object, object, object>("The Enum value '", value, "' is invalid.", 'Ȭ', 'ȥ'));
              }
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Writes the code to the client certificate holder through a, with no range check here.
      /// </summary>
      public void SetKeyStoreCode(System.Int32 value)
      {
          try
          {
              state.M.GetClientCertificate().a(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Inverse of GetKeyStoreType. For example, "PEMKEY_FILE" stores 6 and "XMLBLOB" stores 17.
      /// The normalised name must match a label exactly, and a null result lands on the throw.
      /// </summary>
      public void SetKeyStoreType(System.String value)
      {
          try
          {
              if (value == null)
              {
                  throw new OpmlException("The Enum string value can't be null.");
              }
              System.String name = MelmeTro.unauth_rst.NormalizeName<System.String>(value, 16, 70);
              switch (name)
              {
              case "USER":
                  SetKeyStoreCode(0);
                  return;
              case "MACHINE":
                  SetKeyStoreCode(1);
                  return;
              case "PFXFILE":
                  SetKeyStoreCode(2);
                  return;
              case "PFXBLOB":
                  SetKeyStoreCode(3);
                  return;
              case "JKSFILE":
                  SetKeyStoreCode(4);
                  return;
              case "JKSBLOB":
                  SetKeyStoreCode(5);
                  return;
              case "PEMKEY_FILE":
                  SetKeyStoreCode(6);
                  return;
              case "PEMKEY_BLOB":
                  SetKeyStoreCode(7);
                  return;
              case "PUBLIC_KEY_FILE":
                  SetKeyStoreCode(8);
                  return;
              case "PUBLIC_KEY_BLOB":
                  SetKeyStoreCode(9);
                  return;
              case "SSHPUBLIC_KEY_BLOB":
                  SetKeyStoreCode(10);
                  return;
              case "P7BFILE":
                  SetKeyStoreCode(11);
                  return;
              case "P7BBLOB":
                  SetKeyStoreCode(12);
                  return;
              case "SSHPUBLIC_KEY_FILE":
                  SetKeyStoreCode(13);
                  return;
              case "PPKFILE":
                  SetKeyStoreCode(14);
                  return;
              case "PPKBLOB":
                  SetKeyStoreCode(15);
                  return;
              case "XMLFILE":
                  SetKeyStoreCode(16);
                  return;
              case "XMLBLOB":
                  SetKeyStoreCode(17);
                  return;
              }
              // The error text quotes the caller's original string.
              throw new OpmlException(MessageFormatter.y<string, string, string>("The Enum string value '", value, "' is invalid.", 'Ǡ', 460));
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Reads Wx from the client certificate holder. SetKeyStorePassword writes through Y.
      /// </summary>
      public System.String GetKeyStorePassword()
      {
          return state.M.GetClientCertificate().Wx();
      }

      public void SetKeyStorePassword(System.String value)
      {
          try
          {
              state.M.GetClientCertificate().Y(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      public System.String GetKeyStoreAlias()
      {
          return state.M.GetClientCertificate().WT();
      }

      public System.String GetKeyStoreFile()
      {
          return state.M.GetClientCertificate().TE();
      }

      public System.String GetKeyStoreData()
      {
          return state.M.GetClientCertificate().TD();
      }

      public System.String GetKeyStoreSubject()
      {
          return state.M.GetClientCertificate().To();
      }

      public System.String GetKeyStoreIssuer()
      {
          return state.M.GetClientCertificate().Tr();
      }

      /// <summary>
      /// Writes through the string overload of o on the client certificate holder.
      /// </summary>
      public void SetKeyStoreAlias(System.String value)
      {
          try
          {
              state.M.GetClientCertificate().o(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      public System.Int32 GetKeyStoreFlags()
      {
          return state.M.GetClientCertificate().TH();
      }

      /// <summary>
      /// Writes through the integer overload of P; GetKeyStoreFlags reads TH.
      /// </summary>
      public void SetKeyStoreFlags(System.Int32 value)
      {
          try
          {
              state.M.GetClientCertificate().P(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      public System.String GetKeyStoreThumbprint()
      {
          return state.M.GetClientCertificate().Tu();
      }

      /// <summary>
      /// Passes null to the mailer's SetOwner. The Owner accessors below read through GetOwner.
      /// </summary>
      public void ClearKeyStore()
      {
          try
          {
              state.M.SetOwner(null);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Gives SetOwner a CertificateHolder from the parameterless constructor.
      /// </summary>
      public void AddKeyStoreEntry()
      {
          try
          {
              state.M.SetOwner(new CertificateHolder());
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Forwards the flag to the single-bool CertificateHolder constructor and installs the result
      /// through SetOwner.
      /// </summary>
      public void AddKeyStoreFlag(System.Boolean normalize)
      {
          try
          {
              state.M.SetOwner(new CertificateHolder(normalize));
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Builds the owner holder from a single string.
      /// </summary>
      public void AddKeyStoreFile(System.String text)
      {
          try
          {
              state.M.SetOwner(new CertificateHolder(text));
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Builds the owner holder from the string and the flag.
      /// </summary>
      public void AddKeyStoreFileFlag(System.String text, System.Boolean normalize)
      {
          try
          {
              state.M.SetOwner(new CertificateHolder(text, normalize));
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// A non-null array goes through CloneValue before the holder is built; null is passed on as
      /// null.
      /// </summary>
      public void AddKeyStoreData(System.Byte[] bytes)
      {
          try
          {
              state.M.SetOwner(new CertificateHolder(bytes != null ? (System.Byte[])EncryptingStream.CloneValue<System.Array>(bytes, 333, 266) : null));
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Same array handling as AddKeyStoreData, with the flag appended.
      /// </summary>
      public void AddKeyStoreDataFlag(System.Byte[] bytes, System.Boolean normalize)
      {
          try
          {
              state.M.SetOwner(new CertificateHolder(bytes != null ? (System.Byte[])EncryptingStream.CloneValue<System.Array>(bytes, 952, 1023) : null, normalize));
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Overloads the parameterless AddKeyStoreEntry; the call's arguments decide which one runs.
      /// </summary>
      public void AddKeyStoreEntry(System.Int32 encoding, System.String charset, System.String text, System.String extra)
      {
          try
          {
              state.M.SetOwner(new CertificateHolder(encoding, charset, text, extra));
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Same four values with the flag appended.
      /// </summary>
      public void AddKeyStoreEntryFlag(System.Int32 encoding, System.String charset, System.String text, System.String extra, System.Boolean normalize)
      {
          try
          {
              state.M.SetOwner(new CertificateHolder(encoding, charset, text, extra, normalize));
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// The trailing array goes through CloneValue when non-null.
      /// </summary>
      public void AddKeyStoreBytes(System.Int32 encoding, System.String charset, System.String text, System.Byte[] data)
      {
          try
          {
              state.M.SetOwner(new CertificateHolder(encoding, charset, text, data != null ? (System.Byte[])EncryptingStream.CloneValue<System.Array>(data, 778, 845) : null));
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Same as AddKeyStoreBytes plus the flag.
      /// </summary>
      public void AddKeyStoreBytesFlag(System.Int32 encoding, System.String charset, System.String text, System.Byte[] data, System.Boolean normalize)
      {
          try
          {
              state.M.SetOwner(new CertificateHolder(encoding, charset, text, data != null ? (System.Byte[])EncryptingStream.CloneValue<System.Array>(data, 661, 722) : null, normalize));
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// The array precedes the two strings, which selects the other CertificateHolder overload.
      /// </summary>
      public void AddKeyStoreRaw(System.Int32 encoding, System.Byte[] bytes, System.String charset, System.String text)
      {
          try
          {
              state.M.SetOwner(new CertificateHolder(encoding, bytes != null ? (System.Byte[])EncryptingStream.CloneValue<System.Array>(bytes, 920, 991) : null, charset, text));
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Same as AddKeyStoreRaw plus the flag.
      /// </summary>
      public void AddKeyStoreRawFlag(System.Int32 encoding, System.Byte[] bytes, System.String charset, System.String text, System.Boolean normalize)
      {
          try
          {
              state.M.SetOwner(new CertificateHolder(encoding, bytes != null ? (System.Byte[])EncryptingStream.CloneValue<System.Array>(bytes, 228, 163) : null, charset, text, normalize));
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Each of the two arrays is null-checked and passed through CloneValue on its own.
      /// </summary>
      public void AddKeyStoreRawBytes(System.Int32 encoding, System.Byte[] bytes, System.String charset, System.Byte[] data)
      {
          try
          {
              state.M.SetOwner(new CertificateHolder(encoding, bytes != null ? (System.Byte[])EncryptingStream.CloneValue<System.Array>(bytes, 53, 114) : null, charset, data != null ? (System.Byte[])EncryptingStream.CloneValue<System.Array>(data, 20, 83) : null));
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Same two-array handling as AddKeyStoreRawBytes, with the flag appended.
      /// </summary>
      public void AddKeyStoreRawBytesFlag(System.Int32 encoding, System.Byte[] bytes, System.String charset, System.Byte[] data, System.Boolean normalize)
      {
          try
          {
              state.M.SetOwner(new CertificateHolder(encoding, bytes != null ? (System.Byte[])EncryptingStream.CloneValue<System.Array>(bytes, 868, 803) : null, charset, data != null ? (System.Byte[])EncryptingStream.CloneValue<System.Array>(data, 448, 391) : null, normalize));
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Every Owner accessor calls GetOwner anew, so it sees the holder most recently installed
      /// through SetOwner.
      /// </summary>
      public System.String GetOwnerCertName()
      {
          return state.M.GetOwner().Wc();
      }

      public System.Byte[] GetOwnerCertData()
      {
          return state.M.GetOwner().P();
      }

      /// <summary>
      /// A non-null array goes through CloneValue before it reaches K on the owner holder.
      /// </summary>
      public void SetOwnerCertData(System.Byte[] value)
      {
          try
          {
              state.M.GetOwner().K(value != null ? (System.Byte[])EncryptingStream.CloneValue<System.Array>(value, 936, 1007) : null);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Gives the range result of BufferHelper.F to the owner holder's K.
      /// </summary>
      public void AppendOwnerCertData(System.Byte[] value, System.Int32 index, System.Int32 count)
      {
          try
          {
              state.M.GetOwner().K(BufferHelper.F(value, index, count));
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Gives BufferHelper.Ux's result for the string to the owner holder's K.
      /// </summary>
      public void SetOwnerCertText(System.String value)
      {
          try
          {
              state.M.GetOwner().K(BufferHelper.Ux(value));
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      public System.String GetOwnerCertType()
      {
          return state.M.GetOwner().Wo();
      }

      public System.String GetOwnerCertFileName()
      {
          return state.M.GetOwner().WB();
      }

      public void SetOwnerCertFileName(System.String value)
      {
          try
          {
              state.M.GetOwner().l(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      public System.String GetOwnerCertContentId()
      {
          return state.M.GetOwner().Tg();
      }

      public System.String GetOwnerCertMime()
      {
          return state.M.GetOwner().WP();
      }

      public System.String GetOwnerCertCharset()
      {
          return state.M.GetOwner().TQ();
      }

      public System.Boolean IsOwnerCertInline()
      {
          return state.M.GetOwner().Wz();
      }

      public System.String GetOwnerCertEncoding()
      {
          return state.M.GetOwner().WF();
      }

      public System.String GetOwnerCertDisposition()
      {
          return state.M.GetOwner().TW();
      }

      public System.String GetOwnerCertLabel()
      {
          return state.M.GetOwner().TB();
      }

      public void SetOwnerCertLabel(System.String value)
      {
          try
          {
              state.M.GetOwner().J(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      public System.Int32 GetOwnerCertSize()
      {
          return state.M.GetOwner().Tm();
      }

      public System.String GetOwnerCertPath()
      {
          return state.M.GetOwner().Ta();
      }

      public System.String GetOwnerCertUri()
      {
          return state.M.GetOwner().Tc();
      }

      public System.Byte[] GetOwnerCertBytes()
      {
          return state.M.GetOwner().c();
      }

      /// <summary>
      /// The array, when non-null, goes through CloneValue before reaching the byte-array overload
      /// of c.
      /// </summary>
      public void SetOwnerCertBytes(System.Byte[] value)
      {
          try
          {
              state.M.GetOwner().c(value != null ? (System.Byte[])EncryptingStream.CloneValue<System.Array>(value, 643, 708) : null);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Gives BufferHelper.F's range result to the owner holder's c.
      /// </summary>
      public void AppendOwnerCertBytes(System.Byte[] value, System.Int32 index, System.Int32 count)
      {
          try
          {
              state.M.GetOwner().c(BufferHelper.F(value, index, count));
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Gives BufferHelper.Ux's result to the owner holder's c.
      /// </summary>
      public void SetOwnerCertUri(System.String value)
      {
          try
          {
              state.M.GetOwner().c(BufferHelper.Ux(value));
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      public System.String GetOwnerCertHash()
      {
          return state.M.GetOwner().o();
      }

      public void SetOwnerCertHash(System.String value)
      {
          try
          {
              state.M.GetOwner().F(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Reads the owner holder's store code through r.
      /// </summary>
      public System.Int32 GetOwnerCertStoreCode()
      {
          return state.M.GetOwner().r();
      }

      /// <summary>
      /// Uses the same 0 to 17 table as GetKeyStoreType, so for example 2 returns "PFXFILE". An
      /// unknown code raises the wrapped exception.
      /// </summary>
      public System.String GetOwnerCertStoreType()
      {
          try
          {
              System.Int32 value = GetOwnerCertStoreCode();
              switch (value)
              {
              case 0:
                  return "USER";
              case 1:
                  return "MACHINE";
              case 2:
                  return "PFXFILE";
              case 3:
                  return "PFXBLOB";
              case 4:
                  return "JKSFILE";
              case 5:
                  return "JKSBLOB";
              case 6:
                  return "PEMKEY_FILE";
              case 7:
                  return "PEMKEY_BLOB";
              case 8:
                  return "PUBLIC_KEY_FILE";
              case 9:
                  return "PUBLIC_KEY_BLOB";
              case 10:
                  return "SSHPUBLIC_KEY_BLOB";
              case 11:
                  return "P7BFILE";
              case 12:
                  return "P7BBLOB";
              case 13:
                  return "SSHPUBLIC_KEY_FILE";
              case 14:
                  return "PPKFILE";
              case 15:
                  return "PPKBLOB";
              case 16:
                  return "XMLFILE";
              case 17:
                  return "XMLBLOB";
              default:
                  throw new OpmlException(MessageFormatter2.r<object, object, object>("The Enum value '", value, "' is invalid.", 'ʛ', 'ʒ'));
              }
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Writes the owner holder's store code through a, with no range check here.
      /// </summary>
      public void SetOwnerCertStoreCode(System.Int32 value)
      {
          try
          {
              state.M.GetOwner().a(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Inverse of GetOwnerCertStoreType. For example, "PPKBLOB" stores 15. The labels must match
      /// the getter's table one to one.
      /// </summary>
      public void SetOwnerCertStoreType(System.String value)
      {
          try
          {
              if (value == null)
              {
                  throw new OpmlException("The Enum string value can't be null.");
              }
              System.String name = MelmeTro.unauth_rst.NormalizeName<System.String>(value, 502, 416);
              switch (name)
              {
              case "USER":
                  SetOwnerCertStoreCode(0);
                  return;
              case "MACHINE":
                  SetOwnerCertStoreCode(1);
                  return;
              case "PFXFILE":
                  SetOwnerCertStoreCode(2);
                  return;
              case "PFXBLOB":
                  SetOwnerCertStoreCode(3);
                  return;
              case "JKSFILE":
                  SetOwnerCertStoreCode(4);
                  return;
              case "JKSBLOB":
                  SetOwnerCertStoreCode(5);
                  return;
              case "PEMKEY_FILE":
                  SetOwnerCertStoreCode(6);
                  return;
              case "PEMKEY_BLOB":
                  SetOwnerCertStoreCode(7);
                  return;
              case "PUBLIC_KEY_FILE":
                  SetOwnerCertStoreCode(8);
                  return;
              case "PUBLIC_KEY_BLOB":
                  SetOwnerCertStoreCode(9);
                  return;
              case "SSHPUBLIC_KEY_BLOB":
                  SetOwnerCertStoreCode(10);
                  return;
              case "P7BFILE":
                  SetOwnerCertStoreCode(11);
                  return;
              case "P7BBLOB":
                  SetOwnerCertStoreCode(12);
                  return;
              case "SSHPUBLIC_KEY_FILE":
                  SetOwnerCertStoreCode(13);
                  return;
              case "PPKFILE":
                  SetOwnerCertStoreCode(14);
                  return;
              case "PPKBLOB":
                  SetOwnerCertStoreCode(15);
                  return;
              case "XMLFILE":
                  SetOwnerCertStoreCode(16);
                  return;
              case "XMLBLOB":
                  SetOwnerCertStoreCode(17);
                  return;
              }
              throw new OpmlException(MessageFormatter.y<string, string, string>("The Enum string value '", value, "' is invalid.", '\u008C', 160));
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      public System.String GetOwnerCertPassword()
      {
          return state.M.GetOwner().Wx();
      }

      /// <summary>
      /// Writes through Y on the owner holder; GetOwnerCertPassword reads Wx.
      /// </summary>
      public void SetOwnerCertPassword(System.String value)
      {
          try
          {
              state.M.GetOwner().Y(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      public System.String GetOwnerCertAlias()
      {
          return state.M.GetOwner().WT();
      }

      public System.String GetOwnerCertFile()
      {
          return state.M.GetOwner().TE();
      }

      public System.String GetOwnerCertStoreData()
      {
          return state.M.GetOwner().TD();
      }

      public System.String GetOwnerCertSubject()
      {
          return state.M.GetOwner().To();
      }

      public System.String GetOwnerCertIssuer()
      {
          return state.M.GetOwner().Tr();
      }

      /// <summary>
      /// Uses the string overload of o on the owner holder.
      /// </summary>
      public void SetOwnerCertAlias(System.String value)
      {
          try
          {
              state.M.GetOwner().o(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      public System.Int32 GetOwnerCertFlags()
      {
          return state.M.GetOwner().TH();
      }

      /// <summary>
      /// Uses the integer overload of P; GetOwnerCertFlags reads TH.
      /// </summary>
      public void SetOwnerCertFlags(System.Int32 value)
      {
          try
          {
              state.M.GetOwner().P(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      public System.String GetOwnerCertThumbprint()
      {
          return state.M.GetOwner().Tu();
      }

      /// <summary>
      /// Returns the mailer's IsModeActive flag, which SetModeActive writes.
      /// </summary>
      public System.Boolean IsModeActive()
      {
          return state.M.IsModeActive();
      }

      public void SetModeActive(System.Boolean value)
      {
          try
          {
              state.M.SetModeActive(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// The SSL accessors act on whatever GetCachedSslCertificate returns; this class has no
      /// member that installs or clears that holder.
      /// </summary>
      public System.String GetSslCertName()
      {
          return state.M.GetCachedSslCertificate().Wc();
      }

      public System.Byte[] GetSslCertData()
      {
          return state.M.GetCachedSslCertificate().P();
      }

      /// <summary>
      /// A non-null array goes through CloneValue before reaching K on the cached holder.
      /// </summary>
      public void SetSslCertData(System.Byte[] value)
      {
          try
          {
              state.M.GetCachedSslCertificate().K(value != null ? (System.Byte[])EncryptingStream.CloneValue<System.Array>(value, 722, 661) : null);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Gives BufferHelper.F's range result to K on the cached holder.
      /// </summary>
      public void AppendSslCertData(System.Byte[] value, System.Int32 index, System.Int32 count)
      {
          try
          {
              state.M.GetCachedSslCertificate().K(BufferHelper.F(value, index, count));
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Gives BufferHelper.Ux's result to K on the cached holder.
      /// </summary>
      public void SetSslCertText(System.String value)
      {
          try
          {
              state.M.GetCachedSslCertificate().K(BufferHelper.Ux(value));
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      public System.String GetSslCertType()
      {
          return state.M.GetCachedSslCertificate().Wo();
      }

      public System.String GetSslCertFileName()
      {
          return state.M.GetCachedSslCertificate().WB();
      }

      public void SetSslCertFileName(System.String value)
      {
          try
          {
              state.M.GetCachedSslCertificate().l(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      public System.String GetSslCertContentId()
      {
          return state.M.GetCachedSslCertificate().Tg();
      }

      public System.String GetSslCertMime()
      {
          return state.M.GetCachedSslCertificate().WP();
      }

      public System.String GetSslCertCharset()
      {
          return state.M.GetCachedSslCertificate().TQ();
      }

      public System.Boolean IsSslCertInline()
      {
          return state.M.GetCachedSslCertificate().Wz();
      }

      public System.String GetSslCertEncoding()
      {
          return state.M.GetCachedSslCertificate().WF();
      }

      public System.String GetSslCertDisposition()
      {
          return state.M.GetCachedSslCertificate().TW();
      }

      public System.String GetSslCertLabel()
      {
          return state.M.GetCachedSslCertificate().TB();
      }

      public void SetSslCertLabel(System.String value)
      {
          try
          {
              state.M.GetCachedSslCertificate().J(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      public System.Int32 GetSslCertSize()
      {
          return state.M.GetCachedSslCertificate().Tm();
      }

      public System.String GetSslCertPath()
      {
          return state.M.GetCachedSslCertificate().Ta();
      }

      public System.String GetSslCertUri()
      {
          return state.M.GetCachedSslCertificate().Tc();
      }

      public System.Byte[] GetSslCertBytes()
      {
          return state.M.GetCachedSslCertificate().c();
      }

      /// <summary>
      /// A non-null array goes through CloneValue before reaching the byte-array overload of c.
      /// </summary>
      public void SetSslCertBytes(System.Byte[] value)
      {
          try
          {
              state.M.GetCachedSslCertificate().c(value != null ? (System.Byte[])EncryptingStream.CloneValue<System.Array>(value, 406, 465) : null);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Gives BufferHelper.F's range result to c on the cached holder.
      /// </summary>
      public void AppendSslCertBytes(System.Byte[] value, System.Int32 index, System.Int32 count)
      {
          try
          {
              state.M.GetCachedSslCertificate().c(BufferHelper.F(value, index, count));
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Gives BufferHelper.Ux's result to c on the cached holder.
      /// </summary>
      public void SetSslCertUri(System.String value)
      {
          try
          {
              state.M.GetCachedSslCertificate().c(BufferHelper.Ux(value));
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      public System.String GetSslCertHash()
      {
          return state.M.GetCachedSslCertificate().o();
      }

      public void SetSslCertHash(System.String value)
      {
          try
          {
              state.M.GetCachedSslCertificate().F(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Reads the cached holder's store code through r.
      /// </summary>
      public System.Int32 GetSslCertStoreCode()
      {
          return state.M.GetCachedSslCertificate().r();
      }

      /// <summary>
      /// Third copy of the 0 to 17 store table. For example, 11 returns "P7BFILE", and anything
      /// else raises the wrapped exception.
      /// </summary>
      public System.String GetSslCertStoreType()
      {
          try
          {
              System.Int32 value = GetSslCertStoreCode();
              switch (value)
              {
              case 0:
                  return "USER";
              case 1:
                  return "MACHINE";
              case 2:
                  return "PFXFILE";
              case 3:
                  return "PFXBLOB";
              case 4:
                  return "JKSFILE";
              case 5:
                  return "JKSBLOB";
              case 6:
                  return "PEMKEY_FILE";
              case 7:
                  return "PEMKEY_BLOB";
              case 8:
                  return "PUBLIC_KEY_FILE";
              case 9:
                  return "PUBLIC_KEY_BLOB";
              case 10:
                  return "SSHPUBLIC_KEY_BLOB";
              case 11:
                  return "P7BFILE";
              case 12:
                  return "P7BBLOB";
              case 13:
                  return "SSHPUBLIC_KEY_FILE";
              case 14:
                  return "PPKFILE";
              case 15:
                  return "PPKBLOB";
              case 16:
                  return "XMLFILE";
              case 17:
                  return "XMLBLOB";
              default:
                  throw new OpmlException(MessageFormatter2.r<object, object, object>("The Enum value '", value, "' is invalid.", 'ͮ', 'ͧ'));
              }
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Writes the cached holder's store code through a.
      /// </summary>
      public void SetSslCertStoreCode(System.Int32 value)
      {
          try
          {
              state.M.GetCachedSslCertificate().a(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Inverse of GetSslCertStoreType. For example, "JKSBLOB" stores 5. A null or unmatched
      /// normalised name reaches the throw.
      /// </summary>
      public void SetSslCertStoreType(System.String value)
      {
          try
          {
              if (value == null)
              {
                  throw new OpmlException("The Enum string value can't be null.");
              }
              System.String name = MelmeTro.unauth_rst.NormalizeName<System.String>(value, 258, 340);
              switch (name)
              {
              case "USER":
                  SetSslCertStoreCode(0);
                  return;
              case "MACHINE":
                  SetSslCertStoreCode(1);
                  return;
              case "PFXFILE":
                  SetSslCertStoreCode(2);
                  return;
              case "PFXBLOB":
                  SetSslCertStoreCode(3);
                  return;
              case "JKSFILE":
                  SetSslCertStoreCode(4);
                  return;
              case "JKSBLOB":
                  SetSslCertStoreCode(5);
                  return;
              case "PEMKEY_FILE":
                  SetSslCertStoreCode(6);
                  return;
              case "PEMKEY_BLOB":
                  SetSslCertStoreCode(7);
                  return;
              case "PUBLIC_KEY_FILE":
                  SetSslCertStoreCode(8);
                  return;
              case "PUBLIC_KEY_BLOB":
                  SetSslCertStoreCode(9);
                  return;
              case "SSHPUBLIC_KEY_BLOB":
                  SetSslCertStoreCode(10);
                  return;
              case "P7BFILE":
                  SetSslCertStoreCode(11);
                  return;
              case "P7BBLOB":
                  SetSslCertStoreCode(12);
                  return;
              case "SSHPUBLIC_KEY_FILE":
                  SetSslCertStoreCode(13);
                  return;
              case "PPKFILE":
                  SetSslCertStoreCode(14);
                  return;
              case "PPKBLOB":
                  SetSslCertStoreCode(15);
                  return;
              case "XMLFILE":
                  SetSslCertStoreCode(16);
                  return;
              case "XMLBLOB":
                  SetSslCertStoreCode(17);
                  return;
              }
              throw new OpmlException(MessageFormatter.y<string, string, string>("The Enum string value '", value, "' is invalid.", 'j', 70));
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      public System.String GetSslCertPassword()
      {
          return state.M.GetCachedSslCertificate().Wx();
      }

      /// <summary>
      /// Writes through Y on the cached holder; GetSslCertPassword reads Wx.
      /// </summary>
      public void SetSslCertPassword(System.String value)
      {
          try
          {
              state.M.GetCachedSslCertificate().Y(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      public System.String GetSslCertAlias()
      {
          return state.M.GetCachedSslCertificate().WT();
      }

      public System.String GetSslCertFile()
      {
          return state.M.GetCachedSslCertificate().TE();
      }

      public System.String GetSslCertStoreData()
      {
          return state.M.GetCachedSslCertificate().TD();
      }

      public System.String GetSslCertSubject()
      {
          return state.M.GetCachedSslCertificate().To();
      }

      public System.String GetSslCertIssuer()
      {
          return state.M.GetCachedSslCertificate().Tr();
      }

      /// <summary>
      /// Uses the string overload of o on the cached holder.
      /// </summary>
      public void SetSslCertAlias(System.String value)
      {
          try
          {
              state.M.GetCachedSslCertificate().o(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      public System.Int32 GetSslCertFlags()
      {
          return state.M.GetCachedSslCertificate().TH();
      }

      /// <summary>
      /// Uses the integer overload of P on the cached holder.
      /// </summary>
      public void SetSslCertFlags(System.Int32 value)
      {
          try
          {
              state.M.GetCachedSslCertificate().P(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      public System.String GetSslCertThumbprint()
      {
          return state.M.GetCachedSslCertificate().Tu();
      }

      /// <summary>
      /// Reads the raw connection mode, which the constructor sets to 3.
      /// </summary>
      public System.Int32 GetConnectionModeCode()
      {
          return state.M.GetConnectionMode();
      }

      /// <summary>
      /// Translates the mode. A new session reports "NONE" because of the constructor's
      /// SetConnectionMode(3); codes above 3 raise the wrapped exception.
      /// </summary>
      public System.String GetConnectionMode()
      {
          try
          {
              System.Int32 value = GetConnectionModeCode();
              switch (value)
              {
              case 0:
                  return "AUTOMATIC";
              case 1:
                  return "IMPLICIT";
              case 2:
                  return "EXPLICIT";
              case 3:
                  return "NONE";
              default:
                  throw new OpmlException(MessageFormatter2.r<object, object, object>("The Enum value '", value, "' is invalid.", 'ζ', 'ο'));
              }
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Writes the mode through the same mailer setter the constructor uses.
      /// </summary>
      public void SetConnectionModeCode(System.Int32 value)
      {
          try
          {
              state.M.SetConnectionMode(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Maps a mode name to its code. For example, a value normalising to "EXPLICIT" stores 2, and
      /// "AUTOMATIC" stores 0.
      /// </summary>
      public void SetConnectionMode(System.String value)
      {
          try
          {
              if (value == null)
              {
                  throw new OpmlException("The Enum string value can't be null.");
              }
              System.String name = MelmeTro.unauth_rst.NormalizeName<System.String>(value, 670, 712);
              if (name != null)
              {
                  if (MelmeTro.unauth_rst.StringsEqual<System.String, System.String>(name, "AUTOMATIC", 669, 739))
                  {
                      SetConnectionModeCode(0);
                      return;
                  }
                  if (MelmeTro.unauth_rst.StringsEqual<System.String, System.String>(name, "IMPLICIT", 502, 392))
                  {
                      SetConnectionModeCode(1);
                      return;
                  }
                  if (MelmeTro.unauth_rst.StringsEqual<System.String, System.String>(name, "EXPLICIT", 0, 126))
                  {
                      SetConnectionModeCode(2);
                      return;
                  }
                  if (MelmeTro.unauth_rst.StringsEqual<System.String, System.String>(name, "NONE", 208, 174))
                  {
                      SetConnectionModeCode(3);
                      return;
                  }
              }
              throw new OpmlException("The Enum string value '" + value + "' is invalid.");
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Reads the mailer's Subject, which the constructor initialises to "". It is separate from
      /// GetSubject.
      /// </summary>
      public System.String GetMessageSubject()
      {
          return state.M.GetSubject();
      }

      /// <summary>
      /// Writes the mailer's Subject through the same setter the constructor calls.
      /// </summary>
      public void SetMessageSubject(System.String value)
      {
          try
          {
              state.M.SetSubject(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Reads the value through a cast to ScriptSession. With no handler, an InvalidCastException
      /// or OpmlException reaches the caller unwrapped.
      /// </summary>
      public System.Int32 GetTimeout()
      {
          return ((ScriptSession)state.M).IsRunningOnMono();
      }

      /// <summary>
      /// Writes through SetTimeoutValue, the setter the constructor calls with 60.
      /// </summary>
      public void SetTimeout(System.Int32 value)
      {
          try
          {
              state.M.SetTimeoutValue(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Reads the mailer's UserName value. SetAccountName writes it.
      /// </summary>
      public System.String GetAccountName()
      {
          return state.M.GetUserName();
      }

      public void SetAccountName(System.String value)
      {
          try
          {
              state.M.SetUserName(value);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Passes the string to QueryProperty through a SessionBase cast and returns its result. Only
      /// OpmlException is rewrapped; a failed cast is not.
      /// </summary>
      public System.String Config(System.String configurationString)
      {
          try
          {
              return ((SessionBase)state.M).QueryProperty(configurationString);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Calls the mailer's GetThreadCulture and discards any result, so only its side effects and
      /// exceptions matter here.
      /// </summary>
      public void Connect()
      {
          try
          {
              state.M.GetThreadCulture();
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Forwards to the mailer's Disconnect. The mailer itself stays alive until Dispose.
      /// </summary>
      public void Disconnect()
      {
          try
          {
              state.M.Disconnect();
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Forwards to the mailer's WaitBriefly inside the usual wrapper.
      /// </summary>
      public void WaitBriefly()
      {
          try
          {
              state.M.WaitBriefly();
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Forwards the string unchanged to the mailer's QueueRecipient.
      /// </summary>
      public void QueueRecipient(System.String file)
      {
          try
          {
              state.M.QueueRecipient(file);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Forwards to the mailer's Interrupt. An OpmlException it raises arrives as
      /// AgentWrapperException.
      /// </summary>
      public void Interrupt()
      {
          try
          {
              state.M.Interrupt();
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Passes the string to the mailer's SetTls12SignatureAlgorithms.
      /// </summary>
      public void SetSignatureAlgorithms(System.String file)
      {
          try
          {
              state.M.SetTls12SignatureAlgorithms(file);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Returns the mailer's reply to WriteToQueue for the given values.
      /// </summary>
      public System.String WriteToQueue(System.String values)
      {
          try
          {
              return state.M.WriteToQueue(values);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Calls ResetState only. This class does not re-apply the constructor's starting values
      /// afterwards.
      /// </summary>
      public void Reset()
      {
          try
          {
              state.M.ResetState();
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Forwards to the mailer's ThrowPendingErrors, rewrapping any OpmlException it raises.
      /// </summary>
      public void ThrowPendingErrors()
      {
          try
          {
              state.M.ThrowPendingErrors();
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Forwards to the mailer's Send inside the usual wrapper.
      /// </summary>
      public void Send()
      {
          try
          {
              state.M.Send();
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Calls GetConnectTimeout and discards any result, so only exceptions or side effects of the
      /// call matter.
      /// </summary>
      public void CheckConnectTimeout()
      {
          try
          {
              state.M.GetConnectTimeout();
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Calls IsSecurityBypassed and discards the string, which GetCertificateStore instead
      /// returns through a FileTransferClient cast.
      /// </summary>
      public void CheckSecurity()
      {
          try
          {
              state.M.IsSecurityBypassed();
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Forwards to the mailer's SendSoml.
      /// </summary>
      public void SendSoml()
      {
          try
          {
              state.M.SendSoml();
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Casts the stream to StreamAdapter and passes it to SetTransport. If the cast fails, the
      /// InvalidCastException is not an OpmlException and escapes unwrapped.
      /// </summary>
      public void SendFromStream(System.IO.Stream data)
      {
          try
          {
              state.M.SetTransport((StreamAdapter)data);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// Forwards the string to the mailer's ParseNumber.
      /// </summary>
      public void ProcessNumber(System.String file)
      {
          try
          {
              state.M.ParseNumber(file);
          }
          catch (OpmlException err)
          {
              throw new AgentWrapperException(err);
          }
      }

      /// <summary>
      /// The sink callbacks are virtual so a subclass can intercept them. Each one reads state.x
      /// when called and drops the event when it is null, so callbacks with no sink are ignored
      /// rather than failing.
      /// </summary>
      public virtual void WriteHintNamed(System.String connectionEvent,System.Int32 statusCode,System.String description) {
        if (state.x != null) 
          state.x.ReadNamedValue(connectionEvent, statusCode, description);
      }
      /// <summary>
      /// Forwards the single integer to the sink's ReadCount.
      /// </summary>
      public virtual void WriteHintNumber(System.Int32 connectionEvent) {
        if (state.x != null) 
          state.x.ReadCount(connectionEvent);
      }
      /// <summary>
      /// Forwards the code and text to the sink's ReadTagText.
      /// </summary>
      public virtual void WriteHintKey(System.Int32 errorCode,System.String description) {
        if (state.x != null) 
          state.x.ReadTagText(errorCode, description);
      }
      /// <summary>
      /// Forwards the text to the sink's ReadText.
      /// </summary>
      public virtual void WriteHintText(System.String action) {
        if (state.x != null) 
          state.x.ReadText(action);
      }
      /// <summary>
      /// Forwards the integer and text pair to the sink's ReadKeyText.
      /// </summary>
      public virtual void WriteHintTag(System.Int32 headerType,System.String headerContents) {
        if (state.x != null) 
          state.x.ReadKeyText(headerType, headerContents);
      }
      /// <summary>
      /// The bool array is passed by reference, so any element the sink writes is visible to the
      /// code that raised the callback after it returns.
      /// </summary>
      public virtual void WriteBaseBinary(System.Byte[] certEncoded,System.String certSubject,System.String certIssuer,System.String status,System.Boolean[] accept) {
        if (state.x != null) 
          state.x.ReadBinaryRecord(certEncoded, certSubject, certIssuer, status, accept);
      }
      /// <summary>
      /// Forwards the message to the sink's ReadLabel.
      /// </summary>
      public virtual void WriteBase(System.String message) {
        if (state.x != null) 
          state.x.ReadLabel(message);
      }
      /// <summary>
      /// Forwards the integer to the sink's ReadNumber.
      /// </summary>
      public virtual void WriteHintCount(System.Int32 status) {
        if (state.x != null) 
          state.x.ReadNumber(status);
      }
      /// <summary>
      /// Forwards the index, the 64-bit size and the return code to the sink's ReadLargeNumber in
      /// the same order.
      /// </summary>
      public virtual void WriteHintSpan(System.Int32 index,System.Int64 discardSize,System.Int32 returnCode) {
        if (state.x != null) 
          state.x.ReadLargeNumber(index, discardSize, returnCode);
      }
  }
}
