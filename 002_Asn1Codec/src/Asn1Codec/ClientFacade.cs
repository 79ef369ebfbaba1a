/*
 * Wraps a MultipartFormRequest kept in state.Source behind a flat set of getters, setters and
 * actions, and relays calls made on this object's On* and WriteBase* methods to an optional
 * SessionState3 listener under different method names. The constructor creates the request with
 * this object for both arguments and then seeds its defaults. Setters and actions catch
 * OpmlException and rethrow it wrapped in AgentWrapperException, while plain getters let errors
 * through unwrapped. Enum-like settings come in index and name forms: names map to indexes through
 * switch statements, StringsEqual chains, or static dictionaries in EnumCache that are built on
 * first use. Dispose releases the request, so members that read state.Source belong before it.
 */
using System;
using MelmeTro;
using MelmeTro.includes;
using EvdeFen.Functions;
namespace Asn1Codec {
/// <summary>
/// Inherits ReportSink and implements IBaseSink; the constructor hands this instance to the request
/// in both argument positions, and IDisposable is met by Dispose, which releases that request.
/// </summary>
public class ClientFacade : ReportSink, IBaseSink, IDisposable
{
	/// <summary>
	/// Chains to the listener constructor with null, so relayed calls are dropped until SetListener
	/// supplies a listener.
	/// </summary>
	public ClientFacade():this((SessionState3) null)
	{}
	
	/// <summary>
	/// Stores the listener, creates the request and seeds it with defaults. An OpmlException from
	/// the request's constructor or from any seeding call is swallowed; seeding stops at the
	/// failing call, so the defaults after it in the list are not applied.
	/// </summary>
	public ClientFacade(SessionState3 listener) 
	{
		// state is created before the try because the first statement inside it assigns
		// state.Source.
		state = new DAYOFWEEK.ConverterState();
		this.listener = null;
		this.listener = listener;
		try
		{
			// Both constructor arguments are this object, which is both a ReportSink and an
			// IBaseSink.
			state.Source = new MultipartFormRequest(this, this);
			// Each seeding call uses the same request method as a public setter: @in as SetAccept,
			// iJ as SetAuthorization, @if as SetAuthTypeIndex, SetEncodingMode as
			// SetPostTypeIndex, ic as SetRedirectPolicyIndex, ParseInteger as SetLocalFile, iL as
			// SetPassword, SetTimeoutValue as SetTimeout, iT as SetTransferredDataLimit, hR as
			// SetUrl and iV as SetUser. Strings start empty and indexes start at 0.
			state.Source.@in("");
			state.Source.iJ("");
			// Index 0 is AuthBasic, named "BASIC" by GetAuthTypeName.
			state.Source.@if(0);
			// Index 0 is PostUrlEncoding, named "URLENCODING".
			state.Source.SetEncodingMode(0);
			// Index 0 is RedirectNever, named "NEVER".
			state.Source.ic(0);
			state.Source.ParseInteger("");
			state.Source.iL("");
			// The timeout starts at 60, the only nonzero default in this list.
			state.Source.SetTimeoutValue(60);
			state.Source.iT(0L);
			state.Source.hR("");
			state.Source.iV("");
		}
		catch(OpmlException)
		{}
	}
	
	/// <summary>
	/// Disposes the request once and then nulls the reference, so a second Dispose does nothing.
	/// Members that read state.Source need it to be non-null, so they belong before Dispose.
	/// SetListener and the relay methods do not touch Source.
	/// </summary>
	public void Dispose() 
	{
		if(state.Source != null)
		{
			state.Source.Dispose();
			state.Source = null;
		}
	}
	
	/// <summary>
	/// Replaces the listener at any time, and null stops relaying. Each relay reads the field on
	/// every call, so the change applies to the next relayed call.
	/// </summary>
	public void SetListener(SessionState3 listener) 
	{
		this.listener = listener;
	}
	
	/// <summary>
	/// Relays to listener.OnConnected with code and text unchanged, and does nothing when there is
	/// no listener. Each relay below follows the same null check and maps to a differently named
	/// listener method.
	/// </summary>
	public virtual void OnProgressChanged(int code, string text) 
	{
		if(this.listener != null)
			this.listener.OnConnected(code, text);
	}
	
	/// <summary>
	/// Maps to OnConnectionStatus and keeps the argument order name, code, text.
	/// </summary>
	public virtual void OnHeaderReceived(string name, int code, string text) 
	{
		if(this.listener != null)
			this.listener.OnConnectionStatus(name, code, text);
	}
	
	/// <summary>
	/// Maps to OnDisconnected with the same code and text.
	/// </summary>
	public virtual void OnItemChanged(int code, string text) 
	{
		if(this.listener != null)
			this.listener.OnDisconnected(code, text);
	}
	
	/// <summary>
	/// Maps to OnEndTransfer. OnCodeReceived below maps its single int to OnStartTransfer instead.
	/// </summary>
	public virtual void OnStatusChanged(int code) 
	{
		if(this.listener != null)
			this.listener.OnEndTransfer(code);
	}
	
	/// <summary>
	/// Maps to OnError.
	/// </summary>
	public virtual void OnItemAdded(int code, string text) 
	{
		if(this.listener != null)
			this.listener.OnError(code, text);
	}
	
	/// <summary>
	/// Maps to OnHeader and passes the name and value as given.
	/// </summary>
	public virtual void OnPairReceived(string name, string value) 
	{
		if(this.listener != null)
			this.listener.OnHeader(name, value);
	}
	
	/// <summary>
	/// Maps to OnLog with the code and both strings in their original order.
	/// </summary>
	public virtual void OnTripleReceived(int code, string first, string second) 
	{
		if(this.listener != null)
			this.listener.OnLog(code, first, second);
	}
	
	/// <summary>
	/// Maps to OnRedirect. The bool array is a reference type, so any entries the listener writes
	/// are visible to the caller after the call returns.
	/// </summary>
	public virtual void OnFlagsReceived(string text, bool[] flags)
	{
		if(this.listener != null)
			this.listener.OnRedirect(text, flags);
	}
	
	/// <summary>
	/// Maps to OnSetCookie and keeps the order of all six arguments. The bool is passed by value,
	/// so the listener cannot change the caller's copy through this call.
	/// </summary>
	public virtual void OnCertificateReceived(string encoded, string subject, string issuer, string status, string text, bool accept)
	{
		if(this.listener != null)
			this.listener.OnSetCookie(encoded, subject, issuer, status, text, accept);
	}
	
	/// <summary>
	/// Maps to OnSSLServerAuthentication. As with OnFlagsReceived, the accept array is shared with
	/// the listener, so its writes reach the caller.
	/// </summary>
	public virtual void WriteBaseBinary(byte[] data, string subject, string issuer, string status, bool[] accept)
	{
		if(this.listener != null)
			this.listener.OnSSLServerAuthentication(data, subject, issuer, status, accept);
	}
	
	/// <summary>
	/// Maps to OnSSLStatus.
	/// </summary>
	public virtual void WriteBase(string text)
	{
		if(this.listener != null)
			this.listener.OnSSLStatus(text);
	}
	
	/// <summary>
	/// Maps to OnStartTransfer.
	/// </summary>
	public virtual void OnCodeReceived(int code)
	{
		if(this.listener != null)
			this.listener.OnStartTransfer(code);
	}
	
	/// <summary>
	/// Maps to OnStatus and keeps the order name, code, text.
	/// </summary>
	public virtual void OnErrorReceived(string name, int code, string text)
	{
		if(this.listener != null)
			this.listener.OnStatus(name, code, text);
	}
	
	/// <summary>
	/// Maps to OnTransfer and passes count as long, percent as int and the data array by reference.
	/// </summary>
	public virtual void OnDataReceived(int code, long count, int percent, byte[] data)
	{
		if(this.listener != null)
			this.listener.OnTransfer(code, count, percent, data);
	}
	
	/// <summary>
	/// Getters like this one read from the request without a try block, so their errors reach the
	/// caller unwrapped. The (string) cast passes null through but throws InvalidCastException when
	/// the returned object is not a string.
	/// </summary>
	public string GetAccept()
	{
		object result;
		result = state.Source.fE();
		return (string) result;
	}
	
	/// <summary>
	/// Setter pattern used throughout: forward the value to the request and turn an OpmlException
	/// into an AgentWrapperException that wraps the original, so callers of setters only need to
	/// catch one exception type.
	/// </summary>
	public void SetAccept(string value)
	{
		try
		{
			state.Source.@in(value);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}
	
	/// <summary>
	/// Reads fr. SetAuthorization writes through iJ, which the constructor seeds with an empty
	/// string.
	/// </summary>
	public string GetAuthorization()
	{
		object result;
		result = state.Source.fr();
		return (string) result;
	}
	
	public void SetAuthorization(string value)
	{
		try
		{
			state.Source.iJ(value);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}
	
	/// <summary>
	/// Returns the raw int from fh. GetAuthTypeName turns it into a name and rejects any value
	/// outside 0 to 6.
	/// </summary>
	public int GetAuthTypeIndex()
	{
		int result;
		result = state.Source.fh();
		return result;
	}

	/// <summary>
	/// Maps the index to a name by switching on the Auth* constants. For example, index 4 matches
	/// AuthNtlm and returns "NTLM". Any other value builds an OpmlException through
	/// MessageFormatter2.r, and the catch rethrows it as AgentWrapperException.
	/// </summary>
	public string GetAuthTypeName()
	{
		int index;
		object name;
		
		
		try
		{
			// GetAuthTypeIndex does not wrap its own errors, so an OpmlException from it is
			// converted by this method's catch.
			index = this.GetAuthTypeIndex();
			switch(index)
			{
				case AuthBasic:
					name = "BASIC";
					break;
				case AuthDigest:
					name = "DIGEST";
					break;
				case AuthProprietary:
					name = "PROPRIETARY";
					break;
				case AuthNone:
					name = "NONE";
					break;
				case AuthNtlm:
					name = "NTLM";
					break;
				case AuthNegotiate:
					name = "NEGOTIATE";
					break;
				case AuthOauth:
					name = "OAUTH";
					break;
				default:
					// Reached only when the index is outside 0 to 6.
					throw new OpmlException(MessageFormatter2.r<object, object, object>("The Enum value '", index, "' is invalid.", '4', '='));
			}
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
		// Reached only after a case has assigned name, because default throws.
		return (string) name;
	}

	/// <summary>
	/// Passes the index to the request with no range check here; any rejection arrives as
	/// OpmlException and is wrapped.
	/// </summary>
	public void SetAuthTypeIndex(int value)
	{
		try
		{
			state.Source.@if(value);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}
	
	/// <summary>
	/// Resolves a name to an index and applies it through SetAuthTypeIndex. null is rejected first.
	/// The value then goes through unauth_rst.NormalizeName, and the lookup uses that result. A
	/// result that is not a string, or is not a key in the table, ends in the invalid-value
	/// exception, which quotes the caller's original value. Example: "NEGOTIATE" finds 5 and calls
	/// SetAuthTypeIndex(5).
	/// </summary>
	public void SetAuthTypeName(string value)
	{
		try
		{
			// This OpmlException is caught below and rethrown wrapped.
			if(value == null)
				throw new OpmlException("The Enum string value can't be null.");
			object name;
			name = unauth_rst.NormalizeName<string>(value, 208, 134);
			// The is test also fails on null, so a null result from NormalizeName ends in the
			// invalid-value exception.
			if(name is string)
			{
				// The dictionary is built on the first call and kept in the static EnumCache.lkv,
				// so all instances share it. Its keys and values must match the Auth* constants
				// and the names in GetAuthTypeName. The capacity of 7 equals the number of
				// entries.
				if(EnumCache.lkv == null)
				{
					EnumCache.lkv = new System.Collections.Generic.Dictionary<string, int>(7)
					{
						{
							"BASIC", 0
						}
						, {
							"DIGEST", 1
						}
						, {
							"PROPRIETARY", 2
						}
						, {
							"NONE", 3
						}
						, {
							"NTLM", 4
						}
						, {
							"NEGOTIATE", 5
						}
						, {
							"OAUTH", 6
						}
					}
					;
				}
				int index;
				// TryGetValue avoids a KeyNotFoundException for unknown names; on a miss the
				// switch is skipped.
				if(EnumCache.lkv.TryGetValue((string) name, out index))
				{
					// Each case passes on the index it matched. A new table entry therefore also
					// needs a case here, or the new name falls through to the exception.
					switch(index)
					{
						case 0:
							SetAuthTypeIndex(0);
							return;
						case 1:
							SetAuthTypeIndex(1);
							return;
						case 2:
							SetAuthTypeIndex(2);
							return;
						case 3:
							SetAuthTypeIndex(3);
							return;
						case 4:
							SetAuthTypeIndex(4);
							return;
						case 5:
							SetAuthTypeIndex(5);
							return;
						case 6:
							SetAuthTypeIndex(6);
							return;
					}
				}
			}
			// Reached for a non-string normalized result, a missing key, or a found index without
			// a case. MessageFormatter.y builds the message from the original value.
			throw new OpmlException(MessageFormatter.y<string, string, string>("The Enum string value '", value, "' is invalid.", 'Ϣ', 974));
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}
	
	/// <summary>
	/// Reads IsConnected on the request, and SetAuthFlag writes through StartConnection. Neither
	/// one touches the auth type index.
	/// </summary>
	public bool GetAuthFlag()
	{
		bool result;
		result = state.Source.IsConnected();
		return result;
	}
	
	public void SetAuthFlag(bool value)
	{
		try
		{
			state.Source.StartConnection(value);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}
	
	public string GetContentType()
	{
		object result;
		result = state.Source.fD();
		return (string) result;
	}
	
	public void SetContentType(string value) 
	{
		try
		{
			state.Source.hs(value);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}
	
	/// <summary>
	/// The cookie members work on the ArrayList returned by Source.QU(), which is fetched again on
	/// every call. Removing, clearing, adding, counting and item access go through helper classes.
	/// Items are cast to Cookie, so an entry of another type makes the cast throw
	/// InvalidCastException. These list members have no try block, so their errors are not wrapped.
	/// </summary>
	public void RemoveCookieAt(int index)
	{
		signup_rst.RemoveEntryAt<System.Collections.ArrayList>(state.Source.QU(), index, 'N', 97);
	}
	
	public void ClearCookies()
	{
		TableInfoCollection.ClearList<System.Collections.ArrayList>(state.Source.QU(), 960, 999);
	}
	
	/// <summary>
	/// Appends a Cookie made by its parameterless constructor; its name and value can be filled in
	/// later by index through SetCookieName and SetCookieValue.
	/// </summary>
	public void AddEmptyCookie()
	{
		SIGN.AddToList<System.Collections.ArrayList, object>(state.Source.QU(), new Cookie(), 663, 'ʁ');
	}
	/// <summary>
	/// Appends a Cookie built from the name and value. AddCookie calls this method inside a try
	/// block.
	/// </summary>
	public void AddCookieItem(string name, string value)
	{
		SIGN.AddToList<System.Collections.ArrayList, object>(state.Source.QU(), new Cookie(name, value), 178, '¤');
	}
	
	/// <summary>
	/// Counts entries through ColumnVisitor.CountItems on the same list that the index-based cookie
	/// members read.
	/// </summary>
	public int GetCookieCount()
	{
		int result;
		result = ColumnVisitor.CountItems<System.Collections.ArrayList>(state.Source.QU(), 'à', '\u008F');
		return result;
	}
	
	/// <summary>
	/// Fetches the entry by index through FileAttachment.GetListItem and casts it to Cookie before
	/// reading. Domain, expiration, path and the secure flag have getters only.
	/// </summary>
	public string GetCookieDomain(int index)
	{
		string result;
		result = ((Cookie) FileAttachment.GetListItem<System.Collections.ArrayList>(state.Source.QU(), index, 'Ĕ', 369)).GetDomain();
		return result;
	}
	
	public string GetCookieExpiration(int index)
	{
		object result;
		result = ((Cookie) FileAttachment.GetListItem<System.Collections.ArrayList>(state.Source.QU(), index, 'ȥ', 576)).GetExpires();
		return (string) result;
	}
	
	/// <summary>
	/// The name is read through Cookie.GetDivFlag, while SetCookieName writes through SetName.
	/// </summary>
	public string GetCookieName(int index)
	{
		object result;
		result = ((Cookie) FileAttachment.GetListItem<System.Collections.ArrayList>(state.Source.QU(), index, 'ǘ', 445)).GetDivFlag();
		return (string) result;
	}
	
	/// <summary>
	/// Both the lookup and SetName sit inside the try, so an OpmlException from either one becomes
	/// AgentWrapperException.
	/// </summary>
	public void SetCookieName(int index, string value)
	{
		try
		{
			((Cookie) FileAttachment.GetListItem<System.Collections.ArrayList>(state.Source.QU(), index, 'S', 54)).SetName(value);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}
	
	public string GetCookiePath(int index)
	{
		string result;
		result = ((Cookie) FileAttachment.GetListItem<System.Collections.ArrayList>(state.Source.QU(), index, '˄', 673)).GetPath();
		return result;
	}
	
	public bool GetCookieSecure(int index)
	{
		bool result;
		result = ((Cookie) FileAttachment.GetListItem<System.Collections.ArrayList>(state.Source.QU(), index, 'ƌ', 489)).IsSecure();
		return result;
	}
	
	public string GetCookieValue(int index)
	{
		object result;
		result = ((Cookie) FileAttachment.GetListItem<System.Collections.ArrayList>(state.Source.QU(), index, 'ǣ', 390)).GetValue();
		return (string) result;
	}
	
	public void SetCookieValue(int index, string value)
	{
		try
		{
			((Cookie) FileAttachment.GetListItem<System.Collections.ArrayList>(state.Source.QU(), index, '̹', 860)).SetValue(value);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}
	
	/// <summary>
	/// Reads GetEncodingMode, the same request value that SetPostTypeIndex writes through
	/// SetEncodingMode.
	/// </summary>
	public int GetPostTypeIndex()
	{
		int result;
		result = state.Source.GetEncodingMode();
		return result;
	}

	/// <summary>
	/// Names indexes 0, 1 and 2 by the Post* constants; for example, 1 returns
	/// "MULTIPART_FORM_DATA". Any other value is rethrown as AgentWrapperException.
	/// </summary>
	public string GetPostTypeName()
	{
		int index;
		object name;
		
		
		try
		{
			index = this.GetPostTypeIndex();
			switch(index)
			{
				case PostUrlEncoding:
					name = "URLENCODING";
					break;
				case PostMultipartFormData:
					name = "MULTIPART_FORM_DATA";
					break;
				case PostQueryString:
					name = "QUERY_STRING";
					break;
				default:
					throw new OpmlException(MessageFormatter2.r<object, object, object>("The Enum value '", index, "' is invalid.", 'Ų', 'Ż'));
			}
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
		return (string) name;
	}

	public void SetPostTypeIndex(int value)
	{
		try
		{
			state.Source.SetEncodingMode(value);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	/// <summary>
	/// Unlike SetAuthTypeName, this method matches names with a chain of unauth_rst.StringsEqual
	/// calls against each literal and stops at the first match; it uses no cached dictionary.
	/// Example: "QUERY_STRING" fails the first two tests and sets index 2. The invalid-value
	/// message is built by plain concatenation, and null never reaches it because null is rejected
	/// first.
	/// </summary>
	public void SetPostTypeName(string value)
	{
		try
		{
			if(value == null)
				throw new OpmlException("The Enum string value can't be null.");
			object name;
			name = unauth_rst.NormalizeName<string>(value, 792, 846);
			if(name is string)
			{
				// The literal indexes 0, 1 and 2 must stay in step with PostUrlEncoding,
				// PostMultipartFormData and PostQueryString, which the getter uses.
				if(unauth_rst.StringsEqual<string, string>((string) name, "URLENCODING", 559, 593))
				{
					SetPostTypeIndex(0);
					return;
				}
				if(unauth_rst.StringsEqual<string, string>((string) name, "MULTIPART_FORM_DATA", 300, 338))
				{
					SetPostTypeIndex(1);
					return;
				}
				if(unauth_rst.StringsEqual<string, string>((string) name, "QUERY_STRING", 344, 294))
				{
					SetPostTypeIndex(2);
					return;
				}
			}
			throw new OpmlException("The Enum string value '" + value + "' is invalid.");
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	/// <summary>
	/// Passes null to SetFirewallSettings, whereas ResetFirewall installs a new FirewallSettings.
	/// The firewall members below call methods on whatever GetFirewallSettings returns, so a null
	/// there makes them throw NullReferenceException.
	/// </summary>
	public void ClearFirewall()
	{
		try
		{
			state.Source.SetFirewallSettings(null);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	public void ResetFirewall()
	{
		try
		{
			state.Source.SetFirewallSettings(new FirewallSettings());
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	/// <summary>
	/// Each firewall member calls GetFirewallSettings() anew, so it acts on whatever settings
	/// object the request returns at that moment.
	/// </summary>
	public bool GetFirewallAutoDetect()
	{
		bool result;
		result = state.Source.GetFirewallSettings().GetAutoDetect();
		return result;
	}
	
	public void SetFirewallAutoDetect(bool value)
	{
		try
		{
			state.Source.GetFirewallSettings().SetAutoDetect(value);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	/// <summary>
	/// The proxy type index is read from the firewall settings through GetFirewallType, not from
	/// the fW() object that the ProxyServer and ProxyPort members use.
	/// </summary>
	public int GetProxyTypeIndex()
	{
		int result;
		result = state.Source.GetFirewallSettings().GetFirewallType();
		return result;
	}

	/// <summary>
	/// Maps 0 to NONE, 1 to TUNNEL, 2 to SOCKS4 and 3 to SOCKS5 with literal cases and no named
	/// constants, so this switch and SetProxyTypeName must be edited together.
	/// </summary>
	public string GetProxyTypeName()
	{
		int index;
		object name;
		
		
		try
		{
			index = this.GetProxyTypeIndex();
			switch(index)
			{
				case 0:
					name = "NONE";
					break;
				case 1:
					name = "TUNNEL";
					break;
				case 2:
					name = "SOCKS4";
					break;
				case 3:
					name = "SOCKS5";
					break;
				default:
					throw new OpmlException(MessageFormatter2.r<object, object, object>("The Enum value '", index, "' is invalid.", 'Ʀ', 'Ư'));
			}
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
		return (string) name;
	}

	public void SetProxyTypeIndex(int value)
	{
		try
		{
			state.Source.GetFirewallSettings().SetFirewallType(value);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	/// <summary>
	/// Uses the same StringsEqual chain as SetPostTypeName. For example, "SOCKS5" passes the fourth
	/// test and calls SetProxyTypeIndex(3).
	/// </summary>
	public void SetProxyTypeName(string value)
	{
		try
		{
			if(value == null)
				throw new OpmlException("The Enum string value can't be null.");
			object name;
			name = unauth_rst.NormalizeName<string>(value, 995, 949);
			if(name is string)
			{
				if(unauth_rst.StringsEqual<string, string>((string) name, "NONE", 874, 788))
				{
					SetProxyTypeIndex(0);
					return;
				}
				if(unauth_rst.StringsEqual<string, string>((string) name, "TUNNEL", 828, 834))
				{
					SetProxyTypeIndex(1);
					return;
				}
				if(unauth_rst.StringsEqual<string, string>((string) name, "SOCKS4", 720, 686))
				{
					SetProxyTypeIndex(2);
					return;
				}
				if(unauth_rst.StringsEqual<string, string>((string) name, "SOCKS5", 638, 512))
				{
					SetProxyTypeIndex(3);
					return;
				}
			}
			throw new OpmlException("The Enum string value '" + value + "' is invalid.");
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	/// <summary>
	/// The firewall host, password, port and user all go through GetFirewallSettings(), which is
	/// resolved on each call.
	/// </summary>
	public string GetFirewallHost()
	{
		object result;
		result = state.Source.GetFirewallSettings().GetHost();
		return (string) result;
	}

	public void SetFirewallHost(string value)
	{
		try
		{
			state.Source.GetFirewallSettings().SetHost(value);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	/// <summary>
	/// Reads GetPassword2 on the firewall settings and writes through SetPassword.
	/// </summary>
	public string GetFirewallPassword()
	{
		object result;
		result = state.Source.GetFirewallSettings().GetPassword2();
		return (string) result;
	}

	public void SetFirewallPassword(string value)
	{
		try
		{
			state.Source.GetFirewallSettings().SetPassword(value);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	/// <summary>
	/// The port is read through GetRoot and written through SetPort.
	/// </summary>
	public int GetFirewallPort()
	{
		int result;
		result = state.Source.GetFirewallSettings().GetRoot();
		return result;
	}

	public void SetFirewallPort(int value)
	{
		try
		{
			state.Source.GetFirewallSettings().SetPort(value);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	public string GetFirewallUser()
	{
		object result;
		result = state.Source.GetFirewallSettings().GetUser();
		return (string) result;
	}

	public void SetFirewallUser(string value)
	{
		try
		{
			state.Source.GetFirewallSettings().SetUser(value);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	/// <summary>
	/// Reads QJ on the request. The setter writes through ic, which the constructor seeds with 0,
	/// RedirectNever.
	/// </summary>
	public int GetRedirectPolicyIndex()
	{
		int result;
		result = state.Source.QJ();
		return result;
	}

	/// <summary>
	/// Maps 0 to NEVER, 1 to ALWAYS and 2 to SAME_SCHEME through the Redirect* constants.
	/// </summary>
	public string GetRedirectPolicyName()
	{
		int index;
		object name;
		
		
		try
		{
			index = this.GetRedirectPolicyIndex();
			switch(index)
			{
				case RedirectNever:
					name = "NEVER";
					break;
				case RedirectAlways:
					name = "ALWAYS";
					break;
				case RedirectSameScheme:
					name = "SAME_SCHEME";
					break;
				default:
					throw new OpmlException(MessageFormatter2.r<object, object, object>("The Enum value '", index, "' is invalid.", 'ǝ', 'ǔ'));
			}
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
		return (string) name;
	}

	public void SetRedirectPolicyIndex(int value)
	{
		try
		{
			state.Source.ic(value);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	/// <summary>
	/// Example: "SAME_SCHEME" fails the NEVER and ALWAYS tests and sets index 2. Matching uses the
	/// normalized string, while the error message quotes the original value.
	/// </summary>
	public void SetRedirectPolicyName(string value)
	{
		try
		{
			if(value == null)
				throw new OpmlException("The Enum string value can't be null.");
			object name;
			name = unauth_rst.NormalizeName<string>(value, 511, 425);
			if(name is string)
			{
				if(unauth_rst.StringsEqual<string, string>((string) name, "NEVER", 479, 417))
				{
					SetRedirectPolicyIndex(0);
					return;
				}
				if(unauth_rst.StringsEqual<string, string>((string) name, "ALWAYS", 935, 985))
				{
					SetRedirectPolicyIndex(1);
					return;
				}
				if(unauth_rst.StringsEqual<string, string>((string) name, "SAME_SCHEME", 422, 472))
				{
					SetRedirectPolicyIndex(2);
					return;
				}
			}
			throw new OpmlException("The Enum string value '" + value + "' is invalid.");
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}
	
	/// <summary>
	/// The form variable members mirror the cookie members but work on the ArrayList from
	/// Source.GetFormVars(), and its items are cast to TextAttachment.
	/// </summary>
	public void RemoveFormVarAt(int index)
	{
		signup_rst.RemoveEntryAt<System.Collections.ArrayList>(state.Source.GetFormVars(), index, 'Ã', 236);
	}
	
	public void ClearFormVars()
	{
		TableInfoCollection.ClearList<System.Collections.ArrayList>(state.Source.GetFormVars(), 213, 242);
	}
	
	public void AddEmptyFormVar()
	{
		SIGN.AddToList<System.Collections.ArrayList, object>(state.Source.GetFormVars(), new TextAttachment(), 891, 'ͭ');
	}
	/// <summary>
	/// Appends a TextAttachment directly to the list. AddFormVar instead calls Source.AddFormVar
	/// and wraps its errors.
	/// </summary>
	public void AddFormVarItem(string name, string value)
	{
		SIGN.AddToList<System.Collections.ArrayList, object>(state.Source.GetFormVars(), new TextAttachment(name, value), 173, '»');
	}
	
	public int GetFormVarCount()
	{
		int result;
		result = ColumnVisitor.CountItems<System.Collections.ArrayList>(state.Source.GetFormVars(), 'ů', 'Ā');
		return result;
	}
	
	/// <summary>
	/// The content type is read with GetRoot and written with SetMediaType.
	/// </summary>
	public string GetFormVarContentType(int index)
	{
		object result;
		result = ((TextAttachment) FileAttachment.GetListItem<System.Collections.ArrayList>(state.Source.GetFormVars(), index, 'Ř', 317)).GetRoot();
		return (string) result;
	}
	
	public void SetFormVarContentType(int index, string value)
	{
		try
		{
			((TextAttachment) FileAttachment.GetListItem<System.Collections.ArrayList>(state.Source.GetFormVars(), index, 'ą', 352)).SetMediaType(value);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}
	
	public string GetFormVarName(int index)
	{
		object result;
		result = ((TextAttachment) FileAttachment.GetListItem<System.Collections.ArrayList>(state.Source.GetFormVars(), index, '®', 203)).GetName();
		return (string) result;
	}
	
	public void SetFormVarName(int index, string value)
	{
		try
		{
			((TextAttachment) FileAttachment.GetListItem<System.Collections.ArrayList>(state.Source.GetFormVars(), index, 'Ʈ', 459)).SetName(value);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}
	
	/// <summary>
	/// The value is read with GetBoundary and written with SetContent.
	/// </summary>
	public string GetFormVarValue(int index)
	{
		object result;
		result = ((TextAttachment) FileAttachment.GetListItem<System.Collections.ArrayList>(state.Source.GetFormVars(), index, 'ƕ', 496)).GetBoundary();
		return (string) result;
	}
	
	public void SetFormVarValue(int index, string value)
	{
		try
		{
			((TextAttachment) FileAttachment.GetListItem<System.Collections.ArrayList>(state.Source.GetFormVars(), index, 'ʋ', 750)).SetContent(value);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}
	
	/// <summary>
	/// From reads fl and writes through iK. Unlike most string settings here, the constructor does
	/// not seed iK.
	/// </summary>
	public string GetFrom()
	{
		object result;
		result = state.Source.fl();
		return (string) result;
	}
	
	public void SetFrom(string value)
	{
		try
		{
			state.Source.iK(value);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}
	
	/// <summary>
	/// Returns ff() from the request without wrapping.
	/// </summary>
	public bool IsIdle()
	{
		bool result;
		result = state.Source.ff();
		return result;
	}
	
	/// <summary>
	/// Casts the request to FileTransferClient to call GetRecordFile, and the cast throws
	/// InvalidCastException if the request object is not of that type. SetLocalFile calls
	/// ParseInteger on the request instead, the same call the constructor makes with an empty
	/// string.
	/// </summary>
	public string GetLocalFile()
	{
		object result;
		result = ((FileTransferClient) state.Source).GetRecordFile();
		return (string) result;
	}
	
	public void SetLocalFile(string value)
	{
		try
		{
			state.Source.ParseInteger(value);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}
	
	/// <summary>
	/// The local host is read and written through the request's GetLocalHost and SetLocalHost.
	/// </summary>
	public string GetLocalHost()
	{
		object result;
		result = state.Source.GetLocalHost();
		return (string) result;
	}
	
	public void SetLocalHost(string value)
	{
		try
		{
			state.Source.SetLocalHost(value);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}
	
	/// <summary>
	/// Reads QP, and SetOtherHeaders writes through iA.
	/// </summary>
	public string GetOtherHeaders()
	{
		object result;
		result = state.Source.QP();
		return (string) result;
	}
	
	public void SetOtherHeaders(string value)
	{
		try
		{
			state.Source.iA(value);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}
	
	/// <summary>
	/// The parsed header members work on the ArrayList from Source.Qi(), with items cast to
	/// TextAccumulator. The name goes through GetName and SetName, and the value through GetValue
	/// and SetValue.
	/// </summary>
	public int GetParsedHeaderCount()
	{
		int result;
		result = ColumnVisitor.CountItems<System.Collections.ArrayList>(state.Source.Qi(), 'ˢ', 'ʍ');
		return result;
	}
	
	public string GetParsedHeaderField(int index)
	{
		object result;
		result = ((TextAccumulator) FileAttachment.GetListItem<System.Collections.ArrayList>(state.Source.Qi(), index, '̕', 880)).GetName();
		return (string) result;
	}
	
	public void SetParsedHeaderField(int index, string value)
	{
		try
		{
			((TextAccumulator) FileAttachment.GetListItem<System.Collections.ArrayList>(state.Source.Qi(), index, '̾', 859)).SetName(value);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}
	
	public string GetParsedHeaderValue(int index)
	{
		object result;
		result = ((TextAccumulator) FileAttachment.GetListItem<System.Collections.ArrayList>(state.Source.Qi(), index, 'ǧ', 386)).GetValue();
		return (string) result;
	}
	
	public void SetParsedHeaderValue(int index, string value)
	{
		try
		{
			((TextAccumulator) FileAttachment.GetListItem<System.Collections.ArrayList>(state.Source.Qi(), index, 'ʀ', 741)).SetValue(value);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}
	
	/// <summary>
	/// The password is read through fc and written through iL, which the constructor seeds with an
	/// empty string.
	/// </summary>
	public string GetPassword()
	{
		object result;
		result = state.Source.fc();
		return (string) result;
	}
	
	public void SetPassword(string value)
	{
		try
		{
			state.Source.iL(value);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}
	
	/// <summary>
	/// Proxy settings are applied by passing an AuthSettings to hp: null here, a parameterless one
	/// in ResetProxy, and server, port and optional credentials in the SetProxy overloads. The
	/// proxy getters and setters further down act on the object from fW() instead.
	/// </summary>
	public void ClearProxy()
	{
		try
		{
			state.Source.hp(null);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}
	
	public void ResetProxy()
	{
		try
		{
			state.Source.hp(new AuthSettings());
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}
	
	public void SetProxy(string server, int port)
	{
		try
		{
			state.Source.hp(new AuthSettings(server, port));
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}
	
	/// <summary>
	/// This overload adds the user and password to the same kind of AuthSettings call.
	/// </summary>
	public void SetProxy(string server, int port, string user, string password)
	{
		try
		{
			state.Source.hp(new AuthSettings(server, port, user, password));
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}
	
	/// <summary>
	/// Returns fW().GetScheme(), which GetCertStoreTypeName names through the Auth* constants.
	/// </summary>
	public int GetCertStoreTypeIndex()
	{
		int result;
		result = state.Source.fW().GetScheme();
		return result;
	}

	/// <summary>
	/// Only indexes 0 to 5 have names here; any other value, including 6, throws.
	/// </summary>
	public string GetCertStoreTypeName()
	{
		int index;
		object name;
		
		
		try
		{
			index = this.GetCertStoreTypeIndex();
			switch(index)
			{
				case AuthBasic:
					name = "BASIC";
					break;
				case AuthDigest:
					name = "DIGEST";
					break;
				case AuthProprietary:
					name = "PROPRIETARY";
					break;
				case AuthNone:
					name = "NONE";
					break;
				case AuthNtlm:
					name = "NTLM";
					break;
				case AuthNegotiate:
					name = "NEGOTIATE";
					break;
				default:
					throw new OpmlException(MessageFormatter2.r<object, object, object>("The Enum value '", index, "' is invalid.", 'ǥ', 'Ǭ'));
			}
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
		return (string) name;
	}

	public void SetCertStoreTypeIndex(int value)
	{
		try
		{
			state.Source.fW().SetScheme(value);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	/// <summary>
	/// Uses the lookup table EnumCache.gH, built once with six entries, BASIC through NEGOTIATE,
	/// mapped to 0 to 5. "OAUTH" is not a key in it, so that name ends in the invalid-value
	/// exception.
	/// </summary>
	public void SetCertStoreTypeName(string value)
	{
		try
		{
			if(value == null)
				throw new OpmlException("The Enum string value can't be null.");
			object name;
			name = unauth_rst.NormalizeName<string>(value, 497, 423);
			if(name is string)
			{
				if(EnumCache.gH == null)
				{
					EnumCache.gH = new System.Collections.Generic.Dictionary<string, int>(6)
					{
						{
							"BASIC", 0
						}
						, {
							"DIGEST", 1
						}
						, {
							"PROPRIETARY", 2
						}
						, {
							"NONE", 3
						}
						, {
							"NTLM", 4
						}
						, {
							"NEGOTIATE", 5
						}
					}
					;
				}
				int index;
				if(EnumCache.gH.TryGetValue((string) name, out index))
				{
					switch(index)
					{
						case 0:
							SetCertStoreTypeIndex(0);
							return;
						case 1:
							SetCertStoreTypeIndex(1);
							return;
						case 2:
							SetCertStoreTypeIndex(2);
							return;
						case 3:
							SetCertStoreTypeIndex(3);
							return;
						case 4:
							SetCertStoreTypeIndex(4);
							return;
						case 5:
							SetCertStoreTypeIndex(5);
							return;
					}
				}
			}
			throw new OpmlException(MessageFormatter.y<string, string, string>("The Enum string value '", value, "' is invalid.", 'ǃ', 495));
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	/// <summary>
	/// Reads IsOptionsFlagSet on the fW() object, and the setter changes it through SetOptionsFlag.
	/// </summary>
	public bool GetProxyAutoDetect()
	{
		bool result;
		result = state.Source.fW().IsOptionsFlagSet();
		return result;
	}

	public void SetProxyAutoDetect(bool value)
	{
		try
		{
			state.Source.fW().SetOptionsFlag(value);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	public string GetProxyPassword()
	{
		object result;
		result = state.Source.fW().GetPassword3();
		return (string) result;
	}

	public void SetProxyPassword(string value)
	{
		try
		{
			state.Source.fW().SetPassword(value);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	/// <summary>
	/// The port comes from fW().GetPassword(), which returns an int, and is written through
	/// SetPort.
	/// </summary>
	public int GetProxyPort()
	{
		int result;
		result = state.Source.fW().GetPassword();
		return result;
	}

	public void SetProxyPort(int value)
	{
		try
		{
			state.Source.fW().SetPort(value);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	/// <summary>
	/// The proxy server is read through GetHostName and written through SetHostName on fW().
	/// </summary>
	public string GetProxyServer()
	{
		object result;
		result = state.Source.fW().GetHostName();
		return (string) result;
	}

	public void SetProxyServer(string value)
	{
		try
		{
			state.Source.fW().SetHostName(value);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	/// <summary>
	/// Reads GetOptionsMode on fW(); GetProxySslName turns it into a name.
	/// </summary>
	public int GetProxySslIndex()
	{
		int result;
		result = state.Source.fW().GetOptionsMode();
		return result;
	}

	/// <summary>
	/// Maps 0 to AUTOMATIC, 1 to ALWAYS, 2 to NEVER and 3 to TUNNEL. This order differs from the
	/// redirect names, where NEVER is 0 and ALWAYS is 1.
	/// </summary>
	public string GetProxySslName()
	{
		int index;
		object name;
		
		
		try
		{
			index = this.GetProxySslIndex();
			switch(index)
			{
				case 0:
					name = "AUTOMATIC";
					break;
				case 1:
					name = "ALWAYS";
					break;
				case 2:
					name = "NEVER";
					break;
				case 3:
					name = "TUNNEL";
					break;
				default:
					throw new OpmlException(MessageFormatter2.r<object, object, object>("The Enum value '", index, "' is invalid.", 'ʗ', 'ʞ'));
			}
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
		return (string) name;
	}

	public void SetProxySslIndex(int value)
	{
		try
		{
			state.Source.fW().SetOptionsMode(value);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	/// <summary>
	/// Example: "NEVER" passes the third test and sets index 2, while the same word in
	/// SetRedirectPolicyName sets 0.
	/// </summary>
	public void SetProxySslName(string value)
	{
		try
		{
			if(value == null)
				throw new OpmlException("The Enum string value can't be null.");
			object name;
			name = unauth_rst.NormalizeName<string>(value, 262, 336);
			if(name is string)
			{
				if(unauth_rst.StringsEqual<string, string>((string) name, "AUTOMATIC", 51, 77))
				{
					SetProxySslIndex(0);
					return;
				}
				if(unauth_rst.StringsEqual<string, string>((string) name, "ALWAYS", 114, 12))
				{
					SetProxySslIndex(1);
					return;
				}
				if(unauth_rst.StringsEqual<string, string>((string) name, "NEVER", 654, 752))
				{
					SetProxySslIndex(2);
					return;
				}
				if(unauth_rst.StringsEqual<string, string>((string) name, "TUNNEL", 237, 147))
				{
					SetProxySslIndex(3);
					return;
				}
			}
			throw new OpmlException("The Enum string value '" + value + "' is invalid.");
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	/// <summary>
	/// The proxy user is read through GetUserName and written through SetUserName on fW().
	/// </summary>
	public string GetProxyUser()
	{
		object result;
		result = state.Source.fW().GetUserName();
		return (string) result;
	}

	public void SetProxyUser(string value)
	{
		try
		{
			state.Source.fW().SetUserName(value);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	/// <summary>
	/// The referer is read through fb and written through iM.
	/// </summary>
	public string GetReferer()
	{
		object result;
		result = state.Source.fb();
		return (string) result;
	}

	public void SetReferer(string value)
	{
		try
		{
			state.Source.iM(value);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	/// <summary>
	/// SetClientCertificate replaces the whole client certificate: with null here, with an empty
	/// CertificateHolder in ResetAcceptedCert, and with a CertificateHolder built from the
	/// arguments in each SetAcceptedCert overload. The AcceptedCert getters and field setters act
	/// on the object that GetClientCertificate returns.
	/// </summary>
	public void ClearAcceptedCert()
	{
		try
		{
			state.Source.SetClientCertificate(null);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	public void ResetAcceptedCert()
	{
		try
		{
			state.Source.SetClientCertificate(new CertificateHolder());
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	/// <summary>
	/// Overloads that take a bool pass it as the last CertificateHolder argument, after whatever
	/// source they name.
	/// </summary>
	public void SetAcceptedCert(bool flag)
	{
		try
		{
			state.Source.SetClientCertificate(new CertificateHolder(flag));
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	/// <summary>
	/// The string form passes encoded to CertificateHolder as given, with no CloneValue step,
	/// unlike the byte[] forms.
	/// </summary>
	public void SetAcceptedCert(string encoded)
	{
		try
		{
			state.Source.SetClientCertificate(new CertificateHolder(encoded));
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	public void SetAcceptedCert(string encoded, bool flag)
	{
		try
		{
			state.Source.SetClientCertificate(new CertificateHolder(encoded, flag));
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	/// <summary>
	/// A non-null array goes through EncryptingStream.CloneValue, and the result is cast back to
	/// byte[] before it reaches CertificateHolder; null is passed as null and skips the cast. Every
	/// byte[] overload uses the same null guard.
	/// </summary>
	public void SetAcceptedCert(byte[] encoded)
	{
		try
		{
			state.Source.SetClientCertificate(new CertificateHolder(encoded != null ? (byte[]) EncryptingStream.CloneValue<System.Array>(encoded, 119, 48) : null));
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	public void SetAcceptedCert(byte[] encoded, bool flag)
	{
		try
		{
			state.Source.SetClientCertificate(new CertificateHolder(encoded != null ? (byte[]) EncryptingStream.CloneValue<System.Array>(encoded, 293, 354) : null, flag));
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	/// <summary>
	/// In these overloads the store is passed as a string; the overloads from SetAcceptedCert(int,
	/// byte[], ...) on pass it as byte[].
	/// </summary>
	public void SetAcceptedCert(int storeType, string store, string storePassword, string subject)
	{
		try
		{
			state.Source.SetClientCertificate(new CertificateHolder(storeType, store, storePassword, subject));
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	public void SetAcceptedCert(int storeType, string store, string storePassword, string subject, bool flag)
	{
		try
		{
			state.Source.SetClientCertificate(new CertificateHolder(storeType, store, storePassword, subject, flag));
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	public void SetAcceptedCert(int storeType, string store, string storePassword, byte[] encoded)
	{
		try
		{
			state.Source.SetClientCertificate(new CertificateHolder(storeType, store, storePassword, encoded != null ? (byte[]) EncryptingStream.CloneValue<System.Array>(encoded, 278, 337) : null));
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	public void SetAcceptedCert(int storeType, string store, string storePassword, byte[] encoded, bool flag)
	{
		try
		{
			state.Source.SetClientCertificate(new CertificateHolder(storeType, store, storePassword, encoded != null ? (byte[]) EncryptingStream.CloneValue<System.Array>(encoded, 24, 95) : null, flag));
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	/// <summary>
	/// storeBlob and encoded each have their own null guard, so either one can be null on its own.
	/// </summary>
	public void SetAcceptedCert(int storeType, byte[] storeBlob, string storePassword, string subject)
	{
		try
		{
			state.Source.SetClientCertificate(new CertificateHolder(storeType, storeBlob != null ? (byte[]) EncryptingStream.CloneValue<System.Array>(storeBlob, 733, 666) : null, storePassword, subject));
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	public void SetAcceptedCert(int storeType, byte[] storeBlob, string storePassword, string subject, bool flag)
	{
		try
		{
			state.Source.SetClientCertificate(new CertificateHolder(storeType, storeBlob != null ? (byte[]) EncryptingStream.CloneValue<System.Array>(storeBlob, 656, 727) : null, storePassword, subject, flag));
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	public void SetAcceptedCert(int storeType, byte[] storeBlob, string storePassword, byte[] encoded)
	{
		try
		{
			state.Source.SetClientCertificate(new CertificateHolder(storeType, storeBlob != null ? (byte[]) EncryptingStream.CloneValue<System.Array>(storeBlob, 914, 981) : null, storePassword, encoded != null ? (byte[]) EncryptingStream.CloneValue<System.Array>(encoded, 664, 735) : null));
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	public void SetAcceptedCert(int storeType, byte[] storeBlob, string storePassword, byte[] encoded, bool flag)
	{
		try
		{
			state.Source.SetClientCertificate(new CertificateHolder(storeType, storeBlob != null ? (byte[]) EncryptingStream.CloneValue<System.Array>(storeBlob, 23, 80) : null, storePassword, encoded != null ? (byte[]) EncryptingStream.CloneValue<System.Array>(encoded, 842, 781) : null, flag));
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	/// <summary>
	/// Reads Wc on the client certificate holder. Every AcceptedCert getter has the form
	/// state.Source.GetClientCertificate().member() and calls GetClientCertificate again each time.
	/// </summary>
	public string GetAcceptedCertEffectiveDate()
	{
		object result;
		result = state.Source.GetClientCertificate().Wc();
		return (string) result;
	}

	/// <summary>
	/// Returns P() cast to byte[]; SetAcceptedCertEncoded writes through K.
	/// </summary>
	public byte[] GetAcceptedCertEncoded()
	{
		object result;
		result = state.Source.GetClientCertificate().P();
		return (byte[]) result;
	}

	/// <summary>
	/// Uses the same null guard and CloneValue step as the SetAcceptedCert byte[] overloads, but
	/// applies the result to K on the existing holder rather than creating a new one.
	/// </summary>
	public void SetAcceptedCertEncoded(byte[] value)
	{
		try
		{
			state.Source.GetClientCertificate().K(value != null ? (byte[]) EncryptingStream.CloneValue<System.Array>(value, 431, 488) : null);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	/// <summary>
	/// Passes BufferHelper.F(buffer, offset, length) to K, with no check of offset or length in
	/// this method.
	/// </summary>
	public void SetAcceptedCertEncoded(byte[] buffer, int offset, int length)
	{
		try
		{
			state.Source.GetClientCertificate().K(BufferHelper.F(buffer, offset, length));
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	/// <summary>
	/// The text form gives K the result of BufferHelper.Ux(value).
	/// </summary>
	public void SetAcceptedCertEncodedText(string value)
	{
		try
		{
			state.Source.GetClientCertificate().K(BufferHelper.Ux(value));
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	/// <summary>
	/// as string returns null, instead of throwing InvalidCastException, when Wo returns a
	/// non-string; most getters here use a hard cast.
	/// </summary>
	public string GetAcceptedCertExpirationDate()
	{
		object result;
		result = state.Source.GetClientCertificate().Wo();
		return result as string;
	}

	public string GetAcceptedCertExtendedKeyUsage()
	{
		object result;
		result = state.Source.GetClientCertificate().WB();
		return (string) result;
	}

	public void SetAcceptedCertExtendedKeyUsage(string value)
	{
		try
		{
			state.Source.GetClientCertificate().l(value);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	/// <summary>
	/// The fingerprint is read through Tg; the MD5, SHA-1 and SHA-256 thumbprints further down read
	/// WT, TE and TD.
	/// </summary>
	public string GetAcceptedCertFingerprint()
	{
		object result;
		result = state.Source.GetClientCertificate().Tg();
		return (string) result;
	}

	public string GetAcceptedCertIssuer()
	{
		object result;
		result = state.Source.GetClientCertificate().WP();
		return (string) result;
	}

	public string GetAcceptedCertPrivateKey()
	{
		object result;
		result = state.Source.GetClientCertificate().TQ();
		return (string) result;
	}

	/// <summary>
	/// Returns Wz as a bool with no cast needed.
	/// </summary>
	public bool GetAcceptedCertPrivateKeyAvailable()
	{
		bool result;
		result = state.Source.GetClientCertificate().Wz();
		return result;
	}

	public string GetAcceptedCertPrivateKeyContainer()
	{
		object result;
		result = state.Source.GetClientCertificate().WF();
		return (string) result;
	}

	public string GetAcceptedCertPublicKey()
	{
		object result;
		result = state.Source.GetClientCertificate().TW();
		return (string) result;
	}

	public string GetAcceptedCertPublicKeyAlgorithm()
	{
		object result;
		result = state.Source.GetClientCertificate().TB();
		return (string) result;
	}

	public void SetAcceptedCertPublicKeyAlgorithm(string value)
	{
		try
		{
			state.Source.GetClientCertificate().J(value);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	/// <summary>
	/// The public key length is read from Tm as an int.
	/// </summary>
	public int GetAcceptedCertPublicKeyLength()
	{
		int result;
		result = state.Source.GetClientCertificate().Tm();
		return result;
	}

	public string GetAcceptedCertSerialNumber()
	{
		object result;
		result = state.Source.GetClientCertificate().Ta();
		return (string) result;
	}

	public string GetAcceptedCertSignatureAlgorithm()
	{
		object result;
		result = state.Source.GetClientCertificate().Tc();
		return result as string;
	}

	/// <summary>
	/// The store bytes are read through c() and written through c(byte[]), one name overloaded by
	/// parameter.
	/// </summary>
	public byte[] GetAcceptedCertStore()
	{
		object result;
		result = state.Source.GetClientCertificate().c();
		return (byte[]) result;
	}

	public void SetAcceptedCertStore(byte[] value)
	{
		try
		{
			state.Source.GetClientCertificate().c(value != null ? (byte[]) EncryptingStream.CloneValue<System.Array>(value, 621, 554) : null);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	public void SetAcceptedCertStore(byte[] buffer, int offset, int length)
	{
		try
		{
			state.Source.GetClientCertificate().c(BufferHelper.F(buffer, offset, length));
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	public void SetAcceptedCertStoreText(string value)
	{
		try
		{
			state.Source.GetClientCertificate().c(BufferHelper.Ux(value));
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	/// <summary>
	/// The store password is read through o() and written through F(string). o(string) is a
	/// separate overload, which SetAcceptedCertSubject uses to set the subject.
	/// </summary>
	public string GetAcceptedCertStorePassword()
	{
		object result;
		result = state.Source.GetClientCertificate().o();
		return (string) result;
	}

	public void SetAcceptedCertStorePassword(string value)
	{
		try
		{
			state.Source.GetClientCertificate().F(value);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	/// <summary>
	/// Reads r on the client certificate holder; writes go through a.
	/// </summary>
	public int GetKeyStoreTypeIndex()
	{
		int result;
		result = state.Source.GetClientCertificate().r();
		return result;
	}

	/// <summary>
	/// Maps store types 0 to 17: USER 0, MACHINE 1, PFXFILE 2, and so on up to XMLBLOB 17. The same
	/// 18 names appear in the SslCert and ServerCert name methods and in three separate
	/// dictionaries, so all of them must be edited together.
	/// </summary>
	public string GetKeyStoreTypeName()
	{
		int index;
		object name;
		
		
		try
		{
			index = this.GetKeyStoreTypeIndex();
			switch(index)
			{
				case 0:
					name = "USER";
					break;
				case 1:
					name = "MACHINE";
					break;
				case 2:
					name = "PFXFILE";
					break;
				case 3:
					name = "PFXBLOB";
					break;
				case 4:
					name = "JKSFILE";
					break;
				case 5:
					name = "JKSBLOB";
					break;
				case 6:
					name = "PEMKEY_FILE";
					break;
				case 7:
					name = "PEMKEY_BLOB";
					break;
				case 8:
					name = "PUBLIC_KEY_FILE";
					break;
				case 9:
					name = "PUBLIC_KEY_BLOB";
					break;
				case 10:
					name = "SSHPUBLIC_KEY_BLOB";
					break;
				case 11:
					name = "P7BFILE";
					break;
				case 12:
					name = "P7BBLOB";
					break;
				case 13:
					name = "SSHPUBLIC_KEY_FILE";
					break;
				case 14:
					name = "PPKFILE";
					break;
				case 15:
					name = "PPKBLOB";
					break;
				case 16:
					name = "XMLFILE";
					break;
				case 17:
					name = "XMLBLOB";
					break;
				default:
					throw new OpmlException(MessageFormatter2.r<object, object, object>("The Enum value '", index, "' is invalid.", 'Ð', 'Ù'));
			}
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
		return (string) name;
	}

	public void SetKeyStoreTypeIndex(int value)
	{
		try
		{
			state.Source.GetClientCertificate().a(value);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	/// <summary>
	/// Uses EnumCache.lkw, built on first use with 18 entries. For example, "PEMKEY_BLOB" finds 7
	/// and calls SetKeyStoreTypeIndex(7).
	/// </summary>
	public void SetKeyStoreTypeName(string value)
	{
		try
		{
			if(value == null)
				throw new OpmlException("The Enum string value can't be null.");
			object name;
			name = unauth_rst.NormalizeName<string>(value, 604, 522);
			if(name is string)
			{
				// This static table is separate from lkx and gV, which serve the SslCert and
				// ServerCert store types, although all three hold the same keys.
				if(EnumCache.lkw == null)
				{
					EnumCache.lkw = new System.Collections.Generic.Dictionary<string, int>(18)
					{
						{
							"USER", 0
						}
						, {
							"MACHINE", 1
						}
						, {
							"PFXFILE", 2
						}
						, {
							"PFXBLOB", 3
						}
						, {
							"JKSFILE", 4
						}
						, {
							"JKSBLOB", 5
						}
						, {
							"PEMKEY_FILE", 6
						}
						, {
							"PEMKEY_BLOB", 7
						}
						, {
							"PUBLIC_KEY_FILE", 8
						}
						, {
							"PUBLIC_KEY_BLOB", 9
						}
						, {
							"SSHPUBLIC_KEY_BLOB", 10
						}
						, {
							"P7BFILE", 11
						}
						, {
							"P7BBLOB", 12
						}
						, {
							"SSHPUBLIC_KEY_FILE", 13
						}
						, {
							"PPKFILE", 14
						}
						, {
							"PPKBLOB", 15
						}
						, {
							"XMLFILE", 16
						}
						, {
							"XMLBLOB", 17
						}
					}
					;
				}
				int index;
				if(EnumCache.lkw.TryGetValue((string) name, out index))
				{
					switch(index)
					{
						case 0:
							SetKeyStoreTypeIndex(0);
							return;
						case 1:
							SetKeyStoreTypeIndex(1);
							return;
						case 2:
							SetKeyStoreTypeIndex(2);
							return;
						case 3:
							SetKeyStoreTypeIndex(3);
							return;
						case 4:
							SetKeyStoreTypeIndex(4);
							return;
						case 5:
							SetKeyStoreTypeIndex(5);
							return;
						case 6:
							SetKeyStoreTypeIndex(6);
							return;
						case 7:
							SetKeyStoreTypeIndex(7);
							return;
						case 8:
							SetKeyStoreTypeIndex(8);
							return;
						case 9:
							SetKeyStoreTypeIndex(9);
							return;
						case 10:
							SetKeyStoreTypeIndex(10);
							return;
						case 11:
							SetKeyStoreTypeIndex(11);
							return;
						case 12:
							SetKeyStoreTypeIndex(12);
							return;
						case 13:
							SetKeyStoreTypeIndex(13);
							return;
						case 14:
							SetKeyStoreTypeIndex(14);
							return;
						case 15:
							SetKeyStoreTypeIndex(15);
							return;
						case 16:
							SetKeyStoreTypeIndex(16);
							return;
						case 17:
							SetKeyStoreTypeIndex(17);
							return;
					}
				}
			}
			throw new OpmlException(MessageFormatter.y<string, string, string>("The Enum string value '", value, "' is invalid.", '=', 17));
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	/// <summary>
	/// Subject alternative names are read through Wx and written through Y.
	/// </summary>
	public string GetAcceptedCertSubjectAltNames()
	{
		object result;
		result = state.Source.GetClientCertificate().Wx();
		return (string) result;
	}

	public void SetAcceptedCertSubjectAltNames(string value)
	{
		try
		{
			state.Source.GetClientCertificate().Y(value);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	/// <summary>
	/// MD5 thumbprint from WT; the SHA-1 and SHA-256 thumbprints below come from TE and TD.
	/// </summary>
	public string GetAcceptedCertThumbprintMd5()
	{
		object result;
		result = state.Source.GetClientCertificate().WT();
		return (string) result;
	}

	public string GetAcceptedCertThumbprintSha1()
	{
		object result;
		result = state.Source.GetClientCertificate().TE();
		return (string) result;
	}

	public string GetAcceptedCertThumbprintSha256()
	{
		object result;
		result = state.Source.GetClientCertificate().TD();
		return (string) result;
	}

	public string GetAcceptedCertUsage()
	{
		object result;
		result = state.Source.GetClientCertificate().To();
		return (string) result;
	}

	/// <summary>
	/// The subject is read through Tr, and the setter uses o(string), an overload of the name the
	/// store-password getter uses.
	/// </summary>
	public string GetAcceptedCertSubject()
	{
		object result;
		result = state.Source.GetClientCertificate().Tr();
		return (string) result;
	}

	public void SetAcceptedCertSubject(string value)
	{
		try
		{
			state.Source.GetClientCertificate().o(value);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	/// <summary>
	/// The usage flags are an int read with TH and written with P(int), an overload separate from
	/// P(), which returns the encoded bytes.
	/// </summary>
	public int GetAcceptedCertUsageFlags()
	{
		int result;
		result = state.Source.GetClientCertificate().TH();
		return result;
	}

	public void SetAcceptedCertUsageFlags(int value)
	{
		try
		{
			state.Source.GetClientCertificate().P(value);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	/// <summary>
	/// The version is read through Tu and has no setter.
	/// </summary>
	public string GetAcceptedCertVersion()
	{
		object result;
		result = state.Source.GetClientCertificate().Tu();
		return (string) result;
	}

	/// <summary>
	/// The SslCert group mirrors AcceptedCert but goes through SetOwner and GetOwner on the
	/// request.
	/// </summary>
	public void ClearSslCert()
	{
		try
		{
			state.Source.SetOwner(null);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	public void ResetSslCert()
	{
		try
		{
			state.Source.SetOwner(new CertificateHolder());
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	/// <summary>
	/// These overloads build the same CertificateHolder variants as the SetAcceptedCert overloads
	/// but install them with SetOwner.
	/// </summary>
	public void SetSslCert(bool flag)
	{
		try
		{
			state.Source.SetOwner(new CertificateHolder(flag));
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	public void SetSslCert(string encoded)
	{
		try
		{
			state.Source.SetOwner(new CertificateHolder(encoded));
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	public void SetSslCert(string encoded, bool flag)
	{
		try
		{
			state.Source.SetOwner(new CertificateHolder(encoded, flag));
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	public void SetSslCert(byte[] encoded)
	{
		try
		{
			state.Source.SetOwner(new CertificateHolder(encoded != null ? (byte[]) EncryptingStream.CloneValue<System.Array>(encoded, 440, 511) : null));
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	public void SetSslCert(byte[] encoded, bool flag)
	{
		try
		{
			state.Source.SetOwner(new CertificateHolder(encoded != null ? (byte[]) EncryptingStream.CloneValue<System.Array>(encoded, 356, 291) : null, flag));
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	public void SetSslCert(int storeType, string store, string storePassword, string subject)
	{
		try
		{
			state.Source.SetOwner(new CertificateHolder(storeType, store, storePassword, subject));
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	public void SetSslCert(int storeType, string store, string storePassword, string subject, bool flag)
	{
		try
		{
			state.Source.SetOwner(new CertificateHolder(storeType, store, storePassword, subject, flag));
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	public void SetSslCert(int storeType, string store, string storePassword, byte[] encoded)
	{
		try
		{
			state.Source.SetOwner(new CertificateHolder(storeType, store, storePassword, encoded != null ? (byte[]) EncryptingStream.CloneValue<System.Array>(encoded, 865, 806) : null));
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	public void SetSslCert(int storeType, string store, string storePassword, byte[] encoded, bool flag)
	{
		try
		{
			state.Source.SetOwner(new CertificateHolder(storeType, store, storePassword, encoded != null ? (byte[]) EncryptingStream.CloneValue<System.Array>(encoded, 871, 800) : null, flag));
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	public void SetSslCert(int storeType, byte[] storeBlob, string storePassword, string subject)
	{
		try
		{
			state.Source.SetOwner(new CertificateHolder(storeType, storeBlob != null ? (byte[]) EncryptingStream.CloneValue<System.Array>(storeBlob, 704, 647) : null, storePassword, subject));
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	public void SetSslCert(int storeType, byte[] storeBlob, string storePassword, string subject, bool flag)
	{
		try
		{
			state.Source.SetOwner(new CertificateHolder(storeType, storeBlob != null ? (byte[]) EncryptingStream.CloneValue<System.Array>(storeBlob, 341, 274) : null, storePassword, subject, flag));
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	public void SetSslCert(int storeType, byte[] storeBlob, string storePassword, byte[] encoded)
	{
		try
		{
			state.Source.SetOwner(new CertificateHolder(storeType, storeBlob != null ? (byte[]) EncryptingStream.CloneValue<System.Array>(storeBlob, 1018, 957) : null, storePassword, encoded != null ? (byte[]) EncryptingStream.CloneValue<System.Array>(encoded, 992, 935) : null));
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	public void SetSslCert(int storeType, byte[] storeBlob, string storePassword, byte[] encoded, bool flag)
	{
		try
		{
			state.Source.SetOwner(new CertificateHolder(storeType, storeBlob != null ? (byte[]) EncryptingStream.CloneValue<System.Array>(storeBlob, 333, 266) : null, storePassword, encoded != null ? (byte[]) EncryptingStream.CloneValue<System.Array>(encoded, 921, 990) : null, flag));
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	/// <summary>
	/// Each SslCert getter calls the same holder member as its AcceptedCert counterpart, but on
	/// GetOwner().
	/// </summary>
	public string GetSslCertEffectiveDate()
	{
		object result;
		result = state.Source.GetOwner().Wc();
		return (string) result;
	}

	public byte[] GetSslCertEncoded()
	{
		object result;
		result = state.Source.GetOwner().P();
		return (byte[]) result;
	}

	/// <summary>
	/// Applies the same null guard and CloneValue step to K on the holder that GetOwner returns.
	/// </summary>
	public void SetSslCertEncoded(byte[] value)
	{
		try
		{
			state.Source.GetOwner().K(value != null ? (byte[]) EncryptingStream.CloneValue<System.Array>(value, 1000, 943) : null);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	public void SetSslCertEncoded(byte[] buffer, int offset, int length)
	{
		try
		{
			state.Source.GetOwner().K(BufferHelper.F(buffer, offset, length));
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	public void SetSslCertEncodedText(string value)
	{
		try
		{
			state.Source.GetOwner().K(BufferHelper.Ux(value));
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	public string GetSslCertExpirationDate()
	{
		object result;
		result = state.Source.GetOwner().Wo();
		return result as string;
	}

	public string GetSslCertExtendedKeyUsage()
	{
		object result;
		result = state.Source.GetOwner().WB();
		return (string) result;
	}

	public void SetSslCertExtendedKeyUsage(string value)
	{
		try
		{
			state.Source.GetOwner().l(value);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	/// <summary>
	/// Uses as string here, so a non-string result gives null; GetAcceptedCertFingerprint uses a
	/// hard cast for the same member.
	/// </summary>
	public string GetSslCertFingerprint()
	{
		object result;
		result = state.Source.GetOwner().Tg();
		return result as string;
	}

	public string GetSslCertIssuer()
	{
		object result;
		result = state.Source.GetOwner().WP();
		return (string) result;
	}

	public string GetSslCertPrivateKey()
	{
		object result;
		result = state.Source.GetOwner().TQ();
		return (string) result;
	}

	public bool GetSslCertPrivateKeyAvailable()
	{
		bool result;
		result = state.Source.GetOwner().Wz();
		return result;
	}

	public string GetSslCertPrivateKeyContainer()
	{
		object result;
		result = state.Source.GetOwner().WF();
		return (string) result;
	}

	public string GetSslCertPublicKey()
	{
		object result;
		result = state.Source.GetOwner().TW();
		return (string) result;
	}

	public string GetSslCertPublicKeyAlgorithm()
	{
		object result;
		result = state.Source.GetOwner().TB();
		return (string) result;
	}

	public void SetSslCertPublicKeyAlgorithm(string value)
	{
		try
		{
			state.Source.GetOwner().J(value);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	public int GetSslCertPublicKeyLength()
	{
		int result;
		result = state.Source.GetOwner().Tm();
		return result;
	}

	public string GetSslCertSerialNumber()
	{
		object result;
		result = state.Source.GetOwner().Ta();
		return (string) result;
	}

	public string GetSslCertSignatureAlgorithm()
	{
		object result;
		result = state.Source.GetOwner().Tc();
		return (string) result;
	}

	public byte[] GetSslCertStore()
	{
		object result;
		result = state.Source.GetOwner().c();
		return (byte[]) result;
	}

	public void SetSslCertStore(byte[] value)
	{
		try
		{
			state.Source.GetOwner().c(value != null ? (byte[]) EncryptingStream.CloneValue<System.Array>(value, 14, 73) : null);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	public void SetSslCertStore(byte[] buffer, int offset, int length)
	{
		try
		{
			state.Source.GetOwner().c(BufferHelper.F(buffer, offset, length));
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	public void SetSslCertStoreText(string value)
	{
		try
		{
			state.Source.GetOwner().c(BufferHelper.Ux(value));
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	/// <summary>
	/// Also uses as string, so a non-string store password comes back as null rather than throwing.
	/// </summary>
	public string GetSslCertStorePassword()
	{
		object result;
		result = state.Source.GetOwner().o();
		return result as string;
	}

	public void SetSslCertStorePassword(string value)
	{
		try
		{
			state.Source.GetOwner().F(value);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	public int GetSslCertStoreTypeIndex()
	{
		int result;
		result = state.Source.GetOwner().r();
		return result;
	}

	/// <summary>
	/// Uses the same 18-name table as GetKeyStoreTypeName, applied to GetOwner().r().
	/// </summary>
	public string GetSslCertStoreTypeName()
	{
		int index;
		object name;
		
		
		try
		{
			index = this.GetSslCertStoreTypeIndex();
			switch(index)
			{
				case 0:
					name = "USER";
					break;
				case 1:
					name = "MACHINE";
					break;
				case 2:
					name = "PFXFILE";
					break;
				case 3:
					name = "PFXBLOB";
					break;
				case 4:
					name = "JKSFILE";
					break;
				case 5:
					name = "JKSBLOB";
					break;
				case 6:
					name = "PEMKEY_FILE";
					break;
				case 7:
					name = "PEMKEY_BLOB";
					break;
				case 8:
					name = "PUBLIC_KEY_FILE";
					break;
				case 9:
					name = "PUBLIC_KEY_BLOB";
					break;
				case 10:
					name = "SSHPUBLIC_KEY_BLOB";
					break;
				case 11:
					name = "P7BFILE";
					break;
				case 12:
					name = "P7BBLOB";
					break;
				case 13:
					name = "SSHPUBLIC_KEY_FILE";
					break;
				case 14:
					name = "PPKFILE";
					break;
				case 15:
					name = "PPKBLOB";
					break;
				case 16:
					name = "XMLFILE";
					break;
				case 17:
					name = "XMLBLOB";
					break;
				default:
					throw new OpmlException(MessageFormatter2.r<object, object, object>("The Enum value '", index, "' is invalid.", '\u0012', '\u001B'));
			}
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
		return (string) name;
	}

	public void SetSslCertStoreTypeIndex(int value)
	{
		try
		{
			state.Source.GetOwner().a(value);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	/// <summary>
	/// Uses EnumCache.lkx, this method's own table, built on first use. For example, "XMLFILE" maps
	/// to 16.
	/// </summary>
	public void SetSslCertStoreTypeName(string value)
	{
		try
		{
			if(value == null)
				throw new OpmlException("The Enum string value can't be null.");
			object name;
			name = unauth_rst.NormalizeName<string>(value, 265, 351);
			if(name is string)
			{
				if(EnumCache.lkx == null)
				{
					EnumCache.lkx = new System.Collections.Generic.Dictionary<string, int>(18)
					{
						{
							"USER", 0
						}
						, {
							"MACHINE", 1
						}
						, {
							"PFXFILE", 2
						}
						, {
							"PFXBLOB", 3
						}
						, {
							"JKSFILE", 4
						}
						, {
							"JKSBLOB", 5
						}
						, {
							"PEMKEY_FILE", 6
						}
						, {
							"PEMKEY_BLOB", 7
						}
						, {
							"PUBLIC_KEY_FILE", 8
						}
						, {
							"PUBLIC_KEY_BLOB", 9
						}
						, {
							"SSHPUBLIC_KEY_BLOB", 10
						}
						, {
							"P7BFILE", 11
						}
						, {
							"P7BBLOB", 12
						}
						, {
							"SSHPUBLIC_KEY_FILE", 13
						}
						, {
							"PPKFILE", 14
						}
						, {
							"PPKBLOB", 15
						}
						, {
							"XMLFILE", 16
						}
						, {
							"XMLBLOB", 17
						}
					}
					;
				}
				int index;
				if(EnumCache.lkx.TryGetValue((string) name, out index))
				{
					switch(index)
					{
						case 0:
							SetSslCertStoreTypeIndex(0);
							return;
						case 1:
							SetSslCertStoreTypeIndex(1);
							return;
						case 2:
							SetSslCertStoreTypeIndex(2);
							return;
						case 3:
							SetSslCertStoreTypeIndex(3);
							return;
						case 4:
							SetSslCertStoreTypeIndex(4);
							return;
						case 5:
							SetSslCertStoreTypeIndex(5);
							return;
						case 6:
							SetSslCertStoreTypeIndex(6);
							return;
						case 7:
							SetSslCertStoreTypeIndex(7);
							return;
						case 8:
							SetSslCertStoreTypeIndex(8);
							return;
						case 9:
							SetSslCertStoreTypeIndex(9);
							return;
						case 10:
							SetSslCertStoreTypeIndex(10);
							return;
						case 11:
							SetSslCertStoreTypeIndex(11);
							return;
						case 12:
							SetSslCertStoreTypeIndex(12);
							return;
						case 13:
							SetSslCertStoreTypeIndex(13);
							return;
						case 14:
							SetSslCertStoreTypeIndex(14);
							return;
						case 15:
							SetSslCertStoreTypeIndex(15);
							return;
						case 16:
							SetSslCertStoreTypeIndex(16);
							return;
						case 17:
							SetSslCertStoreTypeIndex(17);
							return;
					}
				}
			}
			throw new OpmlException(MessageFormatter.y<string, string, string>("The Enum string value '", value, "' is invalid.", '\u00A0', 140));
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	public string GetSslCertSubjectAltNames()
	{
		object result;
		result = state.Source.GetOwner().Wx();
		return (string) result;
	}

	public void SetSslCertSubjectAltNames(string value)
	{
		try
		{
			state.Source.GetOwner().Y(value);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	public string GetSslCertThumbprintMd5()
	{
		object result;
		result = state.Source.GetOwner().WT();
		return (string) result;
	}

	public string GetSslCertThumbprintSha1()
	{
		object result;
		result = state.Source.GetOwner().TE();
		return (string) result;
	}

	public string GetSslCertThumbprintSha256()
	{
		object result;
		result = state.Source.GetOwner().TD();
		return (string) result;
	}

	public string GetSslCertUsage()
	{
		object result;
		result = state.Source.GetOwner().To();
		return (string) result;
	}

	public string GetSslCertSubject()
	{
		object result;
		result = state.Source.GetOwner().Tr();
		return (string) result;
	}

	public void SetSslCertSubject(string value)
	{
		try
		{
			state.Source.GetOwner().o(value);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	public int GetSslCertUsageFlags()
	{
		int result;
		result = state.Source.GetOwner().TH();
		return result;
	}

	public void SetSslCertUsageFlags(int value)
	{
		try
		{
			state.Source.GetOwner().P(value);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	public string GetSslCertVersion()
	{
		object result;
		result = state.Source.GetOwner().Tu();
		return (string) result;
	}
	
	/// <summary>
	/// The ServerCert group reads and writes through the holder that GetCachedSslCertificate
	/// returns, which is fetched again on each call.
	/// </summary>
	public string GetServerCertEffectiveDate()
	{
		object result;
		result = state.Source.GetCachedSslCertificate().Wc();
		return (string) result;
	}

	public byte[] GetServerCertEncoded()
	{
		object result;
		result = state.Source.GetCachedSslCertificate().P();
		return (byte[]) result;
	}

	/// <summary>
	/// Writes go to the holder from GetCachedSslCertificate, with the same null guard as the other
	/// Encoded setters.
	/// </summary>
	public void SetServerCertEncoded(byte[] value)
	{
		try
		{
			state.Source.GetCachedSslCertificate().K(value != null ? (byte[]) EncryptingStream.CloneValue<System.Array>(value, 184, 255) : null);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	public void SetServerCertEncoded(byte[] buffer, int offset, int length)
	{
		try
		{
			state.Source.GetCachedSslCertificate().K(BufferHelper.F(buffer, offset, length));
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	public void SetServerCertEncodedText(string value)
	{
		try
		{
			state.Source.GetCachedSslCertificate().K(BufferHelper.Ux(value));
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	public string GetServerCertExpirationDate()
	{
		object result;
		result = state.Source.GetCachedSslCertificate().Wo();
		return (string) result;
	}

	/// <summary>
	/// Uses as string, so a non-string extended key usage comes back as null.
	/// </summary>
	public string GetServerCertExtendedKeyUsage()
	{
		object result;
		result = state.Source.GetCachedSslCertificate().WB();
		return result as string;
	}

	public void SetServerCertExtendedKeyUsage(string value)
	{
		try
		{
			state.Source.GetCachedSslCertificate().l(value);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	public string GetServerCertFingerprint()
	{
		object result;
		result = state.Source.GetCachedSslCertificate().Tg();
		return (string) result;
	}

	public string GetServerCertIssuer()
	{
		object result;
		result = state.Source.GetCachedSslCertificate().WP();
		return (string) result;
	}

	public string GetServerCertPrivateKey()
	{
		object result;
		result = state.Source.GetCachedSslCertificate().TQ();
		return (string) result;
	}

	public bool GetServerCertPrivateKeyAvailable()
	{
		bool result;
		result = state.Source.GetCachedSslCertificate().Wz();
		return result;
	}

	public string GetServerCertPrivateKeyContainer()
	{
		object result;
		result = state.Source.GetCachedSslCertificate().WF();
		return (string) result;
	}

	public string GetServerCertPublicKey()
	{
		object result;
		result = state.Source.GetCachedSslCertificate().TW();
		return (string) result;
	}

	public string GetServerCertPublicKeyAlgorithm()
	{
		object result;
		result = state.Source.GetCachedSslCertificate().TB();
		return (string) result;
	}

	public void SetServerCertPublicKeyAlgorithm(string value)
	{
		try
		{
			state.Source.GetCachedSslCertificate().J(value);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	public int GetServerCertPublicKeyLength()
	{
		int result;
		result = state.Source.GetCachedSslCertificate().Tm();
		return result;
	}

	public string GetServerCertSerialNumber()
	{
		object result;
		result = state.Source.GetCachedSslCertificate().Ta();
		return (string) result;
	}

	public string GetServerCertSignatureAlgorithm()
	{
		object result;
		result = state.Source.GetCachedSslCertificate().Tc();
		return (string) result;
	}

	public byte[] GetServerCertStore()
	{
		object result;
		result = state.Source.GetCachedSslCertificate().c();
		return (byte[]) result;
	}

	public void SetServerCertStore(byte[] value)
	{
		try
		{
			state.Source.GetCachedSslCertificate().c(value != null ? (byte[]) EncryptingStream.CloneValue<System.Array>(value, 127, 56) : null);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	public void SetServerCertStore(byte[] buffer, int offset, int length)
	{
		try
		{
			state.Source.GetCachedSslCertificate().c(BufferHelper.F(buffer, offset, length));
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	public void SetServerCertStoreText(string value)
	{
		try
		{
			state.Source.GetCachedSslCertificate().c(BufferHelper.Ux(value));
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	public string GetServerCertStorePassword()
	{
		object result;
		result = state.Source.GetCachedSslCertificate().o();
		return (string) result;
	}

	public void SetServerCertStorePassword(string value)
	{
		try
		{
			state.Source.GetCachedSslCertificate().F(value);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	/// <summary>
	/// GetServerCertStoreTypeName names this index with the shared 18-entry table, and
	/// SetServerCertStoreTypeName sets it by name through EnumCache.gV.
	/// </summary>
	public int GetServerCertStoreTypeIndex()
	{
		int result;
		result = state.Source.GetCachedSslCertificate().r();
		return result;
	}

	public string GetServerCertStoreTypeName()
	{
		int index;
		object name;
		
		
		try
		{
			index = this.GetServerCertStoreTypeIndex();
			switch(index)
			{
				case 0:
					name = "USER";
					break;
				case 1:
					name = "MACHINE";
					break;
				case 2:
					name = "PFXFILE";
					break;
				case 3:
					name = "PFXBLOB";
					break;
				case 4:
					name = "JKSFILE";
					break;
				case 5:
					name = "JKSBLOB";
					break;
				case 6:
					name = "PEMKEY_FILE";
					break;
				case 7:
					name = "PEMKEY_BLOB";
					break;
				case 8:
					name = "PUBLIC_KEY_FILE";
					break;
				case 9:
					name = "PUBLIC_KEY_BLOB";
					break;
				case 10:
					name = "SSHPUBLIC_KEY_BLOB";
					break;
				case 11:
					name = "P7BFILE";
					break;
				case 12:
					name = "P7BBLOB";
					break;
				case 13:
					name = "SSHPUBLIC_KEY_FILE";
					break;
				case 14:
					name = "PPKFILE";
					break;
				case 15:
					name = "PPKBLOB";
					break;
				case 16:
					name = "XMLFILE";
					break;
				case 17:
					name = "XMLBLOB";
					break;
				default:
					throw new OpmlException(MessageFormatter2.r<object, object, object>("The Enum value '", index, "' is invalid.", 'ä', 'í'));
			}
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
		return (string) name;
	}

	public void SetServerCertStoreTypeIndex(int value)
	{
		try
		{
			state.Source.GetCachedSslCertificate().a(value);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	/// <summary>
	/// Example: "USER" finds 0 and calls SetServerCertStoreTypeIndex(0). A name not in the table
	/// skips the switch and throws.
	/// </summary>
	public void SetServerCertStoreTypeName(string value)
	{
		try
		{
			if(value == null)
				throw new OpmlException("The Enum string value can't be null.");
			object name;
			name = unauth_rst.NormalizeName<string>(value, 959, 1001);
			if(name is string)
			{
				if(EnumCache.gV == null)
				{
					EnumCache.gV = new System.Collections.Generic.Dictionary<string, int>(18)
					{
						{
							"USER", 0
						}
						, {
							"MACHINE", 1
						}
						, {
							"PFXFILE", 2
						}
						, {
							"PFXBLOB", 3
						}
						, {
							"JKSFILE", 4
						}
						, {
							"JKSBLOB", 5
						}
						, {
							"PEMKEY_FILE", 6
						}
						, {
							"PEMKEY_BLOB", 7
						}
						, {
							"PUBLIC_KEY_FILE", 8
						}
						, {
							"PUBLIC_KEY_BLOB", 9
						}
						, {
							"SSHPUBLIC_KEY_BLOB", 10
						}
						, {
							"P7BFILE", 11
						}
						, {
							"P7BBLOB", 12
						}
						, {
							"SSHPUBLIC_KEY_FILE", 13
						}
						, {
							"PPKFILE", 14
						}
						, {
							"PPKBLOB", 15
						}
						, {
							"XMLFILE", 16
						}
						, {
							"XMLBLOB", 17
						}
					}
					;
				}
				int index;
				if(EnumCache.gV.TryGetValue((string) name, out index))
				{
					switch(index)
					{
						case 0:
							SetServerCertStoreTypeIndex(0);
							return;
						case 1:
							SetServerCertStoreTypeIndex(1);
							return;
						case 2:
							SetServerCertStoreTypeIndex(2);
							return;
						case 3:
							SetServerCertStoreTypeIndex(3);
							return;
						case 4:
							SetServerCertStoreTypeIndex(4);
							return;
						case 5:
							SetServerCertStoreTypeIndex(5);
							return;
						case 6:
							SetServerCertStoreTypeIndex(6);
							return;
						case 7:
							SetServerCertStoreTypeIndex(7);
							return;
						case 8:
							SetServerCertStoreTypeIndex(8);
							return;
						case 9:
							SetServerCertStoreTypeIndex(9);
							return;
						case 10:
							SetServerCertStoreTypeIndex(10);
							return;
						case 11:
							SetServerCertStoreTypeIndex(11);
							return;
						case 12:
							SetServerCertStoreTypeIndex(12);
							return;
						case 13:
							SetServerCertStoreTypeIndex(13);
							return;
						case 14:
							SetServerCertStoreTypeIndex(14);
							return;
						case 15:
							SetServerCertStoreTypeIndex(15);
							return;
						case 16:
							SetServerCertStoreTypeIndex(16);
							return;
						case 17:
							SetServerCertStoreTypeIndex(17);
							return;
					}
				}
			}
			throw new OpmlException(MessageFormatter.y<string, string, string>("The Enum string value '", value, "' is invalid.", '\u0088', 164));
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	public string GetServerCertSubjectAltNames()
	{
		object result;
		result = state.Source.GetCachedSslCertificate().Wx();
		return (string) result;
	}

	public void SetServerCertSubjectAltNames(string value)
	{
		try
		{
			state.Source.GetCachedSslCertificate().Y(value);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	public string GetServerCertThumbprintMd5()
	{
		object result;
		result = state.Source.GetCachedSslCertificate().WT();
		return (string) result;
	}

	public string GetServerCertThumbprintSha1()
	{
		object result;
		result = state.Source.GetCachedSslCertificate().TE();
		return (string) result;
	}

	public string GetServerCertThumbprintSha256()
	{
		object result;
		result = state.Source.GetCachedSslCertificate().TD();
		return (string) result;
	}

	public string GetServerCertUsage()
	{
		object result;
		result = state.Source.GetCachedSslCertificate().To();
		return (string) result;
	}

	public string GetServerCertSubject()
	{
		object result;
		result = state.Source.GetCachedSslCertificate().Tr();
		return (string) result;
	}

	public void SetServerCertSubject(string value)
	{
		try
		{
			state.Source.GetCachedSslCertificate().o(value);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	public int GetServerCertUsageFlags()
	{
		int result;
		result = state.Source.GetCachedSslCertificate().TH();
		return result;
	}

	/// <summary>
	/// Sets the usage flags through P(int), which is separate from P(), the member the Encoded
	/// getter reads.
	/// </summary>
	public void SetServerCertUsageFlags(int value)
	{
		try
		{
			state.Source.GetCachedSslCertificate().P(value);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	public string GetServerCertVersion()
	{
		object result;
		result = state.Source.GetCachedSslCertificate().Tu();
		return (string) result;
	}

	/// <summary>
	/// Reads Qf on the request and has no setter.
	/// </summary>
	public string GetStatusLine()
	{
		object result;
		result = state.Source.Qf();
		return (string) result;
	}

	/// <summary>
	/// Casts the request to ScriptSession and returns its IsRunningOnMono int as the timeout, while
	/// SetTimeout writes through SetTimeoutValue. The cast throws InvalidCastException if the
	/// request is not a ScriptSession.
	/// </summary>
	public int GetTimeout()
	{
		int result;
		result = ((ScriptSession) state.Source).IsRunningOnMono();
		return result;
	}

	public void SetTimeout(int value)
	{
		try
		{
			state.Source.SetTimeoutValue(value);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	/// <summary>
	/// Returns Qo cast to byte[]. The limit is a long, read through Qv and written through iT,
	/// which the constructor seeds with 0L.
	/// </summary>
	public byte[] GetTransferredData()
	{
		object result;
		result = state.Source.Qo();
		return (byte[]) result;
	}

	public long GetTransferredDataLimit()
	{
		long result;
		result = state.Source.Qv();
		return result;
	}

	public void SetTransferredDataLimit(long value)
	{
		try
		{
			state.Source.iT(value);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	/// <summary>
	/// Reads QS and has no setter.
	/// </summary>
	public string GetTransferredHeaders()
	{
		object result;
		result = state.Source.QS();
		return (string) result;
	}

	/// <summary>
	/// The URL is read through fQ and written through hR, which the constructor seeds with an empty
	/// string.
	/// </summary>
	public string GetUrl()
	{
		object result;
		result = state.Source.fQ();
		return (string) result;
	}

	public void SetUrl(string value)
	{
		try
		{
			state.Source.hR(value);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	/// <summary>
	/// The user is read through fm and written through iV, which the constructor seeds with an
	/// empty string.
	/// </summary>
	public string GetUser()
	{
		object result;
		result = state.Source.fm();
		return (string) result;
	}

	public void SetUser(string value)
	{
		try
		{
			state.Source.iV(value);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	/// <summary>
	/// Wraps AddCookieItem in a try. AddCookieItem has no try block of its own, so an OpmlException
	/// from adding is converted only on this path.
	/// </summary>
	public void AddCookie(string name, string value)
	{
		try
		{
			AddCookieItem(name, value);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	/// <summary>
	/// Unlike AddFormVarItem, this goes through the request's own AddFormVar method.
	/// </summary>
	public void AddFormVar(string name, string value)
	{
		try
		{
			state.Source.AddFormVar(name, value);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	/// <summary>
	/// Casts the request to SessionBase and calls QueryProperty with the setting. The cast is
	/// inside the try, but an InvalidCastException is not an OpmlException and so escapes
	/// unwrapped. The result is cast to string on return.
	/// </summary>
	public string Config(string setting)
	{
		object result;
		
		
		try
		{
			result = ((SessionBase) state.Source).QueryProperty(setting);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
		return (string) result;
	}

	/// <summary>
	/// Calls WaitBriefly on the request and wraps any OpmlException.
	/// </summary>
	public void DoEvents()
	{
		try
		{
			state.Source.WaitBriefly();
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	/// <summary>
	/// Calls ResetAction; Reset below calls ResetState, a different request method.
	/// </summary>
	public void Interrupt()
	{
		try
		{
			state.Source.ResetAction();
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	public void Reset()
	{
		try
		{
			state.Source.ResetState();
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	/// <summary>
	/// Calls BuildRequest with the settings already on the request.
	/// </summary>
	public void Submit()
	{
		try
		{
			state.Source.BuildRequest();
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}

	/// <summary>
	/// Passes the url straight to WriteRaw instead of setting it through SetUrl first.
	/// </summary>
	public void SubmitTo(string url)
	{
		try
		{
			state.Source.WriteRaw(url);
		}
		catch(OpmlException ex)
		{
			throw new AgentWrapperException(ex);
		}
	}
	/// <summary>
	/// The Auth* values match the EnumCache.lkv indexes and the literals in SetAuthTypeName.
	/// GetAuthTypeName and GetCertStoreTypeName switch on these constants, so changing a value
	/// means changing those tables as well.
	/// </summary>
	public const int AuthBasic = 0;
	
	public const int AuthDigest = 1;
	
	public const int AuthProprietary = 2;
	
	public const int AuthNone = 3;
	
	public const int AuthNtlm = 4;
	
	public const int AuthNegotiate = 5;
	
	public const int AuthOauth = 6;
	
	/// <summary>
	/// The Post* values pair with the literals 0 to 2 in SetPostTypeName.
	/// </summary>
	public const int PostUrlEncoding = 0;
	
	public const int PostMultipartFormData = 1;
	
	public const int PostQueryString = 2;
	
	/// <summary>
	/// The Redirect* values pair with the literals in SetRedirectPolicyName. NEVER is 0 here but 2
	/// in the proxy SSL names.
	/// </summary>
	public const int RedirectNever = 0;
	
	public const int RedirectAlways = 1;
	
	public const int RedirectSameScheme = 2;
	/// <summary>
	/// May be null; every relay checks it before calling.
	/// </summary>
	private SessionState3 listener;
	/// <summary>
	/// Holds the request in Source, which the constructor sets and Dispose sets back to null.
	/// </summary>
	private DAYOFWEEK.ConverterState state;

}
}
