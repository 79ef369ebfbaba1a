using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Asn1Codec
{
	public class SessionSettings : SettingsBase, IBaseSink, IDisposable
	{
		public const int AuthBasic = 0;
		public const int AuthDigest = 1;
		public const int AuthProprietary = 2;
		public const int AuthNone = 3;
		public const int AuthNtlm = 4;
		public const int AuthNegotiate = 5;
		public const int AuthOAuth = 6;
		public const int DepthUnspecified = 0;
		public const int DepthResourceOnly = 1;
		public const int DepthImmediateChildren = 2;
		public const int DepthInfinity = 3;
		public const int RedirectNever = 0;
		public const int RedirectAlways = 1;
		public const int RedirectSameScheme = 2;

		internal sealed class CallState {
			internal WebDavResource Client;
			internal RecordListener Listener;

			internal CallState() {
			}
		}

		private CallState state;

		public SessionSettings() : this(null)
		{
		}

		public SessionSettings(RecordListener listener)
		{
			state = new CallState();
			state.Client = null;
			state.Listener = listener;
			try
			{
				state.Client = new WebDavResource(this, this);
				state.Client.iJ("");
				state.Client.SetPassword("");
				state.Client.@if(0);
				state.Client.SetDepth(0);
				state.Client.ic(0);
				state.Client.SetLockScope("");
				state.Client.SetAttendees("");
				state.Client.SetScope("");
				state.Client.SetTimeout(0);
				state.Client.SetLockId("");
				state.Client.SetLockType("write");
				state.Client.SetPassword("");
				state.Client.SetTimeoutValue(60);
				state.Client.iT(0L);
				state.Client.SetLockToken("");
			}
			catch (OpmlException)
			{
			}
		}

		public void Dispose()
		{
			if (state.Client != null)
			{
				state.Client.Dispose();
				state.Client = null;
			}
		}

		public void SetListener(RecordListener listener)
		{
			state.Listener = listener;
		}

		public string GetUserName()
		{
			return state.Client.fr();
		}

		public void SetUserName(string value)
		{
			try
			{
				state.Client.iJ(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string GetPassword()
		{
			return state.Client.GetPassword();
		}

		public void SetPassword(string value)
		{
			try
			{
				state.Client.SetPassword(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public int GetAuthScheme()
		{
			return state.Client.fh();
		}

		public string GetAuthSchemeName()
		{
			try
			{
				int scheme = GetAuthScheme();
				switch (scheme)
				{
					case 0:
						return "BASIC";
					case 1:
						return "DIGEST";
					case 2:
						return "PROPRIETARY";
					case 3:
						return "NONE";
					case 4:
						return "NTLM";
					case 5:
						return "NEGOTIATE";
					case 6:
						return "OAUTH";
					default:
						throw new OpmlException(MessageFormatter2.Concat<object, object, object>("The Enum value '", scheme, "' is invalid.", 'ͩ', '͠'));
				}
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void SetAuthScheme(int value)
		{
			try
			{
				state.Client.@if(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void SetAuthSchemeByName(string value)
		{
			try
			{
				if (value == null)
				{
					throw new OpmlException("The Enum string value can't be null.");
				}
				string name = MelmeTro.unauth_rst.NormalizeName<string>(value, 860, 778);
				if (name != null)
				{
					if (EnumCache.AuthSchemeMap == null)
					{
						Dictionary<string, int> map = new Dictionary<string, int>(7);
						map.Add("BASIC", 0);
						map.Add("DIGEST", 1);
						map.Add("PROPRIETARY", 2);
						map.Add("NONE", 3);
						map.Add("NTLM", 4);
						map.Add("NEGOTIATE", 5);
						map.Add("OAUTH", 6);
						EnumCache.AuthSchemeMap = map;
					}
					int scheme;
					if (EnumCache.AuthSchemeMap.TryGetValue(name, out scheme))
					{
						SetAuthScheme(scheme);
						return;
					}
				}
				throw new OpmlException(MessageFormatter.FormatMessage<string, string, string>("The Enum string value '", value, "' is invalid.", 'ϴ', 984));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public bool IsSecure()
		{
			return state.Client.IsConnected();
		}

		public void SetSecure(bool value)
		{
			try
			{
				state.Client.StartConnection(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void RemoveListItem(int index)
		{
			MelmeTro.includes.signup_rst.RemoveEntryAt<ArrayList>(state.Client.QU(), index, 'Ͷ', 857);
		}

		public void ClearList()
		{
			TableInfoCollection.ClearList<ArrayList>(state.Client.QU(), 54, 17);
		}

		public void AddEmptyListItem()
		{
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(state.Client.QU(), new Cookie(), 979, 'υ');
		}

		public void AddListItem(string name, string value)
		{
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(state.Client.QU(), new Cookie(name, value), 119, 'a');
		}

		public int GetListCount()
		{
			return ColumnVisitor.CountItems<ArrayList>(state.Client.QU(), 'Ž', 'Ē');
		}

		public string GetListItemName(int index)
		{
			return ((Cookie)FileAttachment.GetListItem<ArrayList>(state.Client.QU(), index, 'ϰ', 917)).GetDomain();
		}

		public string GetListItemValue(int index)
		{
			return ((Cookie)FileAttachment.GetListItem<ArrayList>(state.Client.QU(), index, 'ǣ', 390)).GetExpires();
		}

		public string GetListItemTag(int index)
		{
			return ((Cookie)FileAttachment.GetListItem<ArrayList>(state.Client.QU(), index, '\u0080', 229)).GetDivFlag();
		}

		public void SetListItemValue(int index, string value)
		{
			try
			{
				((Cookie)FileAttachment.GetListItem<ArrayList>(state.Client.QU(), index, 'τ', 929)).SetName(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string GetListItemText(int index)
		{
			return ((Cookie)FileAttachment.GetListItem<ArrayList>(state.Client.QU(), index, '·', 210)).GetPath();
		}

		public bool IsListItemEnabled(int index)
		{
			return ((Cookie)FileAttachment.GetListItem<ArrayList>(state.Client.QU(), index, 'Ů', 267)).IsSecure();
		}

		public string GetListItemKey(int index)
		{
			return ((Cookie)FileAttachment.GetListItem<ArrayList>(state.Client.QU(), index, 'Ψ', 973)).GetValue();
		}

		public void SetListItemKey(int index, string value)
		{
			try
			{
				((Cookie)FileAttachment.GetListItem<ArrayList>(state.Client.QU(), index, 'ϲ', 919)).SetValue(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public int GetDepth()
		{
			return state.Client.GetDepth();
		}

		public string GetDepthName()
		{
			try
			{
				int depth = GetDepth();
				switch (depth)
				{
					case 0:
						return "UNSPECIFIED";
					case 1:
						return "RESOURCE_ONLY";
					case 2:
						return "IMMEDIATE_CHILDREN";
					case 3:
						return "INFINITY";
					default:
						throw new OpmlException(MessageFormatter2.Concat<object, object, object>("The Enum value '", depth, "' is invalid.", 't', '}'));
				}
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void SetDepth(int value)
		{
			try
			{
				state.Client.SetDepth(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void SetDepthByName(string value)
		{
			try
			{
				if (value == null)
				{
					throw new OpmlException("The Enum string value can't be null.");
				}
				string name = MelmeTro.unauth_rst.NormalizeName<string>(value, 324, 274);
				if (name != null)
				{
					if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "UNSPECIFIED", 969, 951))
					{
						SetDepth(0);
						return;
					}
					if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "RESOURCE_ONLY", 127, 1))
					{
						SetDepth(1);
						return;
					}
					if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "IMMEDIATE_CHILDREN", 756, 650))
					{
						SetDepth(2);
						return;
					}
					if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "INFINITY", 642, 764))
					{
						SetDepth(3);
						return;
					}
				}
				throw new OpmlException("The Enum string value '" + value + "' is invalid.");
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void ClearProxyOptions()
		{
			try
			{
				state.Client.SetFirewallSettings(null);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void SetDefaultProxyOptions()
		{
			try
			{
				state.Client.SetFirewallSettings(new FirewallSettings());
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public bool IsProxyEnabled()
		{
			return state.Client.GetFirewallSettings().GetAutoDetect();
		}

		public void SetProxyEnabled(bool value)
		{
			try
			{
				state.Client.GetFirewallSettings().SetAutoDetect(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public int GetProxyType()
		{
			return state.Client.GetFirewallSettings().GetFirewallType();
		}

		public string GetProxyTypeName()
		{
			try
			{
				int type = GetProxyType();
				switch (type)
				{
					case 0:
						return "NONE";
					case 1:
						return "TUNNEL";
					case 2:
						return "SOCKS4";
					case 3:
						return "SOCKS5";
					default:
						throw new OpmlException(MessageFormatter2.Concat<object, object, object>("The Enum value '", type, "' is invalid.", 'Ϳ', 'Ͷ'));
				}
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void SetProxyType(int value)
		{
			try
			{
				state.Client.GetFirewallSettings().SetFirewallType(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void SetProxyTypeByName(string value)
		{
			try
			{
				if (value == null)
				{
					throw new OpmlException("The Enum string value can't be null.");
				}
				string name = MelmeTro.unauth_rst.NormalizeName<string>(value, 399, 473);
				if (name != null)
				{
					if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "NONE", 887, 777))
					{
						SetProxyType(0);
						return;
					}
					if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "TUNNEL", 657, 751))
					{
						SetProxyType(1);
						return;
					}
					if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "SOCKS4", 303, 337))
					{
						SetProxyType(2);
						return;
					}
					if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "SOCKS5", 384, 510))
					{
						SetProxyType(3);
						return;
					}
				}
				throw new OpmlException("The Enum string value '" + value + "' is invalid.");
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string GetProxyHost()
		{
			return state.Client.GetFirewallSettings().GetHost();
		}

		public void SetProxyHost(string value)
		{
			try
			{
				state.Client.GetFirewallSettings().SetHost(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string GetProxyUser()
		{
			return state.Client.GetFirewallSettings().GetPassword2();
		}

		public void SetProxyUser(string value)
		{
			try
			{
				state.Client.GetFirewallSettings().SetPassword(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public int GetProxyPort()
		{
			return state.Client.GetFirewallSettings().GetRoot();
		}

		public void SetProxyPort(int value)
		{
			try
			{
				state.Client.GetFirewallSettings().SetPort(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string GetProxyPassword()
		{
			return state.Client.GetFirewallSettings().GetUser();
		}

		public void SetProxyPassword(string value)
		{
			try
			{
				state.Client.GetFirewallSettings().SetUser(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public int GetRedirectPolicy()
		{
			return state.Client.QJ();
		}

		public string GetRedirectPolicyName()
		{
			try
			{
				int policy = GetRedirectPolicy();
				switch (policy)
				{
					case 0:
						return "NEVER";
					case 1:
						return "ALWAYS";
					case 2:
						return "SAME_SCHEME";
					default:
						throw new OpmlException(MessageFormatter2.Concat<object, object, object>("The Enum value '", policy, "' is invalid.", 'Đ', 'ę'));
				}
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void SetRedirectPolicy(int value)
		{
			try
			{
				state.Client.ic(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void SetRedirectPolicyByName(string value)
		{
			try
			{
				if (value == null)
				{
					throw new OpmlException("The Enum string value can't be null.");
				}
				string name = MelmeTro.unauth_rst.NormalizeName<string>(value, 467, 389);
				if (name != null)
				{
					if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "NEVER", 36, 90))
					{
						SetRedirectPolicy(0);
						return;
					}
					if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "ALWAYS", 367, 273))
					{
						SetRedirectPolicy(1);
						return;
					}
					if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "SAME_SCHEME", 177, 207))
					{
						SetRedirectPolicy(2);
						return;
					}
				}
				throw new OpmlException("The Enum string value '" + value + "' is invalid.");
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public bool IsFollowing()
		{
			return state.Client.ff();
		}

		public string GetRedirectTarget()
		{
			return state.Client.GetLockScope();
		}

		public void SetRedirectTarget(string value)
		{
			try
			{
				state.Client.SetLockScope(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string GetRedirectHeader()
		{
			return state.Client.GetLocalHost();
		}

		public void SetRedirectHeader(string value)
		{
			try
			{
				state.Client.SetLocalHost(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string GetRedirectValue()
		{
			return state.Client.GetRecurrenceRules();
		}

		public void SetRedirectValue(string value)
		{
			try
			{
				state.Client.SetAttendees(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string GetRedirectText()
		{
			return state.Client.GetScope();
		}

		public void SetRedirectText(string value)
		{
			try
			{
				state.Client.SetScope(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public int GetRedirectCount()
		{
			return state.Client.GetTimeout();
		}

		public void SetRedirectCount(int value)
		{
			try
			{
				state.Client.SetTimeout(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string GetRedirectMode()
		{
			return state.Client.GetLockId();
		}

		public void SetRedirectMode(string value)
		{
			try
			{
				state.Client.SetLockId(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string GetRedirectLabel()
		{
			return state.Client.GetLockType();
		}

		public void SetRedirectLabel(string value)
		{
			try
			{
				state.Client.SetLockType(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void RemoveHeaderItem(int index)
		{
			MelmeTro.includes.signup_rst.RemoveEntryAt<ArrayList>(state.Client.GetPropertyList(), index, '\\', 115);
		}

		public void ClearHeaders()
		{
			TableInfoCollection.ClearList<ArrayList>(state.Client.GetPropertyList(), 32, 7);
		}

		public void AddEmptyHeader()
		{
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(state.Client.GetPropertyList(), new NamespaceDeclaration(), 867, '͵');
		}

		public void AddHeader(string name, string value)
		{
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(state.Client.GetPropertyList(), new NamespaceDeclaration(name, value), 352, 'Ŷ');
		}

		public int GetHeaderCount()
		{
			return ColumnVisitor.CountItems<ArrayList>(state.Client.GetPropertyList(), 'Ï', '\u00A0');
		}

		public string GetHeaderName(int index)
		{
			return ((NamespaceDeclaration)FileAttachment.GetListItem<ArrayList>(state.Client.GetPropertyList(), index, 'Ϋ', 974)).GetPrefixName();
		}

		public void SetHeaderName(int index, string value)
		{
			try
			{
				((NamespaceDeclaration)FileAttachment.GetListItem<ArrayList>(state.Client.GetPropertyList(), index, 'Ĝ', 377)).SetPrefixName(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string GetHeaderValue(int index)
		{
			return ((NamespaceDeclaration)FileAttachment.GetListItem<ArrayList>(state.Client.GetPropertyList(), index, '\u0344', 801)).GetNamespaceUri();
		}

		public void SetHeaderValue(int index, string value)
		{
			try
			{
				((NamespaceDeclaration)FileAttachment.GetListItem<ArrayList>(state.Client.GetPropertyList(), index, 'ʳ', 726)).SetNamespaceUri(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string GetHeaderText()
		{
			return state.Client.GetBody();
		}

		public void SetHeaderText(string value)
		{
			try
			{
				state.Client.SetBody(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public int GetParameterCount()
		{
			return ColumnVisitor.CountItems<ArrayList>(state.Client.Qi(), '\u0017', 'x');
		}

		public string GetParameterName(int index)
		{
			return ((TextAccumulator)FileAttachment.GetListItem<ArrayList>(state.Client.Qi(), index, '˰', 661)).GetName();
		}

		public void SetParameterName(int index, string value)
		{
			try
			{
				((TextAccumulator)FileAttachment.GetListItem<ArrayList>(state.Client.Qi(), index, 'F', 35)).SetName(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string GetParameterValue(int index)
		{
			return ((TextAccumulator)FileAttachment.GetListItem<ArrayList>(state.Client.Qi(), index, '\u009B', 254)).GetValue();
		}

		public void SetParameterValue(int index, string value)
		{
			try
			{
				((TextAccumulator)FileAttachment.GetListItem<ArrayList>(state.Client.Qi(), index, '\u0383', 998)).SetValue(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string GetParameterText()
		{
			return state.Client.GetPassword();
		}

		public void SetParameterText(string value)
		{
			try
			{
				state.Client.SetPassword(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void RemoveCookie(int index)
		{
			MelmeTro.includes.signup_rst.RemoveEntryAt<ArrayList>(state.Client.GetFreeBusyList(), index, '͛', 884);
		}

		public void ClearCookies()
		{
			TableInfoCollection.ClearList<ArrayList>(state.Client.GetFreeBusyList(), 312, 287);
		}

		public void AddEmptyCookie()
		{
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(state.Client.GetFreeBusyList(), new DavProperty(), 39, '1');
		}

		public void AddCookie(string name)
		{
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(state.Client.GetFreeBusyList(), new DavProperty(name), 11, '\u001D');
		}

		public int GetCookieCount()
		{
			return ColumnVisitor.CountItems<ArrayList>(state.Client.GetFreeBusyList(), 'ʼ', '˓');
		}

		public string GetCookieName(int index)
		{
			return ((DavProperty)FileAttachment.GetListItem<ArrayList>(state.Client.GetFreeBusyList(), index, '\u001A', 127)).GetSourceText();
		}

		public void SetCookieName(int index, string value)
		{
			try
			{
				((DavProperty)FileAttachment.GetListItem<ArrayList>(state.Client.GetFreeBusyList(), index, 'V', 51)).SetSourceText(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string GetCookieValue(int index)
		{
			return ((DavProperty)FileAttachment.GetListItem<ArrayList>(state.Client.GetFreeBusyList(), index, 'Μ', 1017)).GetHref();
		}

		public void SetCookieValue(int index, string value)
		{
			try
			{
				((DavProperty)FileAttachment.GetListItem<ArrayList>(state.Client.GetFreeBusyList(), index, '»', 222)).SetHref(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string GetCookieDomain(int index)
		{
			return ((DavProperty)FileAttachment.GetListItem<ArrayList>(state.Client.GetFreeBusyList(), index, '\u0383', 998)).GetName();
		}

		public void SetCookieDomain(int index, string value)
		{
			try
			{
				((DavProperty)FileAttachment.GetListItem<ArrayList>(state.Client.GetFreeBusyList(), index, 'ȁ', 612)).SetNameValue(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public int GetCookieExpiry(int index)
		{
			return ((DavProperty)FileAttachment.GetListItem<ArrayList>(state.Client.GetFreeBusyList(), index, '·', 994)).GetDepth();
		}

		public void SetCookieExpiry(int index, int value)
		{
			try
			{
				((DavProperty)FileAttachment.GetListItem<ArrayList>(state.Client.GetFreeBusyList(), index, 'ǥ', 384)).SetDepth(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string GetCookiePath(int index)
		{
			return ((DavProperty)FileAttachment.GetListItem<ArrayList>(state.Client.GetFreeBusyList(), index, 'ˆ', 675)).GetLanguage();
		}

		public string GetCookieSecure(int index)
		{
			return ((DavProperty)FileAttachment.GetListItem<ArrayList>(state.Client.GetFreeBusyList(), index, 'ʓ', 758)).GetOwner();
		}

		public void SetCookiePath(int index, string value)
		{
			try
			{
				((DavProperty)FileAttachment.GetListItem<ArrayList>(state.Client.GetFreeBusyList(), index, 'Ν', 1016)).SetOwner(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void ClearFormFields()
		{
			try
			{
				state.Client.hp(null);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void AddEmptyFormField()
		{
			try
			{
				state.Client.hp(new AuthSettings());
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void AddFormField(string name, int value)
		{
			try
			{
				state.Client.hp(new AuthSettings(name, value));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void AddFormFieldFull(string name, int value, string user, string password)
		{
			try
			{
				state.Client.hp(new AuthSettings(name, value, user, password));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public int GetFormEncoding()
		{
			return state.Client.fW().GetScheme();
		}

		public string GetFormEncodingName()
		{
			try
			{
				int encoding = GetFormEncoding();
				switch (encoding)
				{
					case 0:
						return "BASIC";
					case 1:
						return "DIGEST";
					case 2:
						return "PROPRIETARY";
					case 3:
						return "NONE";
					case 4:
						return "NTLM";
					case 5:
						return "NEGOTIATE";
					default:
						throw new OpmlException(MessageFormatter2.Concat<object, object, object>("The Enum value '", encoding, "' is invalid.", 'ǈ', 'ǁ'));
				}
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void SetFormEncoding(int value)
		{
			try
			{
				state.Client.fW().SetScheme(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void SetFormEncodingByName(string value)
		{
			try
			{
				if (value == null)
				{
					throw new OpmlException("The Enum string value can't be null.");
				}
				string name = MelmeTro.unauth_rst.NormalizeName<string>(value, 353, 311);
				if (name != null)
				{
					if (EnumCache.FormEncodingMap == null)
					{
						Dictionary<string, int> map = new Dictionary<string, int>(6);
						map.Add("BASIC", 0);
						map.Add("DIGEST", 1);
						map.Add("PROPRIETARY", 2);
						map.Add("NONE", 3);
						map.Add("NTLM", 4);
						map.Add("NEGOTIATE", 5);
						EnumCache.FormEncodingMap = map;
					}
					int encoding;
					if (EnumCache.FormEncodingMap.TryGetValue(name, out encoding))
					{
						SetFormEncoding(encoding);
						return;
					}
				}
				throw new OpmlException(MessageFormatter.FormatMessage<string, string, string>("The Enum string value '", value, "' is invalid.", 'Ͷ', 858));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public bool IsFormMultipart()
		{
			return state.Client.fW().IsOptionsFlagSet();
		}

		public void SetFormMultipart(bool value)
		{
			try
			{
				state.Client.fW().SetOptionsFlag(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string GetFormBoundary()
		{
			return state.Client.fW().GetPassword3();
		}

		public void SetFormBoundary(string value)
		{
			try
			{
				state.Client.fW().SetPassword(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public int GetFormCharset()
		{
			return state.Client.fW().GetPassword();
		}

		public void SetFormCharset(int value)
		{
			try
			{
				state.Client.fW().SetPort(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string GetFormContentType()
		{
			return state.Client.fW().GetHostName();
		}

		public void SetFormContentType(string value)
		{
			try
			{
				state.Client.fW().SetHostName(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public int GetFormMethod()
		{
			return state.Client.fW().GetOptionsMode();
		}

		public string GetFormMethodName()
		{
			try
			{
				int method = GetFormMethod();
				switch (method)
				{
					case 0:
						return "AUTOMATIC";
					case 1:
						return "ALWAYS";
					case 2:
						return "NEVER";
					case 3:
						return "TUNNEL";
					default:
						throw new OpmlException(MessageFormatter2.Concat<object, object, object>("The Enum value '", method, "' is invalid.", '˹', '˰'));
				}
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void SetFormMethod(int value)
		{
			try
			{
				state.Client.fW().SetOptionsMode(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void SetFormMethodByName(string value)
		{
			try
			{
				if (value == null)
				{
					throw new OpmlException("The Enum string value can't be null.");
				}
				string name = MelmeTro.unauth_rst.NormalizeName<string>(value, 95, 9);
				if (name != null)
				{
					if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "AUTOMATIC", 260, 378))
					{
						SetFormMethod(0);
						return;
					}
					if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "ALWAYS", 106, 20))
					{
						SetFormMethod(1);
						return;
					}
					if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "NEVER", 566, 584))
					{
						SetFormMethod(2);
						return;
					}
					if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "TUNNEL", 988, 930))
					{
						SetFormMethod(3);
						return;
					}
				}
				throw new OpmlException("The Enum string value '" + value + "' is invalid.");
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string GetFormAction()
		{
			return state.Client.fW().GetUserName();
		}

		public void SetFormAction(string value)
		{
			try
			{
				state.Client.fW().SetUserName(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string GetFormTarget()
		{
			return state.Client.GetReferer();
		}

		public void SetFormTarget(string value)
		{
			try
			{
				state.Client.i(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public int GetFileCount()
		{
			return ColumnVisitor.CountItems<ArrayList>(state.Client.GetResources(), 'ę', 'Ŷ');
		}

		public string GetFileName(int index)
		{
			return ((ResourceLocator)FileAttachment.GetListItem<ArrayList>(state.Client.GetResources(), index, 'Ȫ', 591)).GetHost();
		}

		public string GetFileType(int index)
		{
			return ((ResourceLocator)FileAttachment.GetListItem<ArrayList>(state.Client.GetResources(), index, 'ĸ', 349)).GetPath();
		}

		public string GetFileSize(int index)
		{
			return ((ResourceLocator)FileAttachment.GetListItem<ArrayList>(state.Client.GetResources(), index, '{', 30)).GetQuery();
		}

		public string GetFileHash(int index)
		{
			return ((ResourceLocator)FileAttachment.GetListItem<ArrayList>(state.Client.GetResources(), index, 'ɬ', 521)).GetFragment();
		}

		public string GetFileLabel(int index)
		{
			return ((ResourceLocator)FileAttachment.GetListItem<ArrayList>(state.Client.GetResources(), index, '\u0084', 225)).GetPassword();
		}

		public string GetFileTag(int index)
		{
			return ((ResourceLocator)FileAttachment.GetListItem<ArrayList>(state.Client.GetResources(), index, 'ĉ', 364)).GetScheme();
		}

		public void ClearFiles()
		{
			try
			{
				state.Client.SetClientCertificate(null);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void AddEmptyFile()
		{
			try
			{
				state.Client.SetClientCertificate(new CertificateHolder());
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void AddFile(bool flag)
		{
			try
			{
				state.Client.SetClientCertificate(new CertificateHolder(flag));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void AddFileByPath(string path)
		{
			try
			{
				state.Client.SetClientCertificate(new CertificateHolder(path));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void AddFileWithFlag(string path, bool flag)
		{
			try
			{
				state.Client.SetClientCertificate(new CertificateHolder(path, flag));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void AddFileBytes(byte[] data)
		{
			try
			{
				state.Client.SetClientCertificate(new CertificateHolder(data != null ? (byte[])EncryptingStream.CloneValue<Array>(data, 632, 575) : null));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void AddFileBytesWithFlag(byte[] data, bool flag)
		{
			try
			{
				state.Client.SetClientCertificate(new CertificateHolder(data != null ? (byte[])EncryptingStream.CloneValue<Array>(data, 683, 748) : null, flag));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void AddFileWithMeta(int type, string store, string password, string subject)
		{
			try
			{
				state.Client.SetClientCertificate(new CertificateHolder(type, store, password, subject));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void AddFileWithMetaFlag(int type, string store, string password, string subject, bool flag)
		{
			try
			{
				state.Client.SetClientCertificate(new CertificateHolder(type, store, password, subject, flag));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void AddFileBytesWithMeta(int type, string store, string password, byte[] data)
		{
			try
			{
				state.Client.SetClientCertificate(new CertificateHolder(type, store, password, data != null ? (byte[])EncryptingStream.CloneValue<Array>(data, 443, 508) : null));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void AddFileBytesWithMetaFlag(int type, string store, string password, byte[] data, bool flag)
		{
			try
			{
				state.Client.SetClientCertificate(new CertificateHolder(type, store, password, data != null ? (byte[])EncryptingStream.CloneValue<Array>(data, 97, 38) : null, flag));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void AddFileBytesNamed(int type, byte[] store, string password, string subject)
		{
			try
			{
				state.Client.SetClientCertificate(new CertificateHolder(type, store != null ? (byte[])EncryptingStream.CloneValue<Array>(store, 241, 182) : null, password, subject));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void AddFileBytesNamedFlag(int type, byte[] store, string password, string subject, bool flag)
		{
			try
			{
				state.Client.SetClientCertificate(new CertificateHolder(type, store != null ? (byte[])EncryptingStream.CloneValue<Array>(store, 456, 399) : null, password, subject, flag));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void AddFileBytePair(int type, byte[] store, string password, byte[] data)
		{
			try
			{
				state.Client.SetClientCertificate(new CertificateHolder(type, store != null ? (byte[])EncryptingStream.CloneValue<Array>(store, 337, 278) : null, password, data != null ? (byte[])EncryptingStream.CloneValue<Array>(data, 239, 168) : null));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void AddFileBytePairFlag(int type, byte[] store, string password, byte[] data, bool flag)
		{
			try
			{
				state.Client.SetClientCertificate(new CertificateHolder(type, store != null ? (byte[])EncryptingStream.CloneValue<Array>(store, 126, 57) : null, password, data != null ? (byte[])EncryptingStream.CloneValue<Array>(data, 121, 62) : null, flag));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string GetBodyText()
		{
			return state.Client.GetClientCertificate().Wc();
		}

		public byte[] GetBodyBytes()
		{
			return state.Client.GetClientCertificate().P();
		}

		public void SetBodyBytes(byte[] value)
		{
			try
			{
				state.Client.GetClientCertificate().K(value != null ? (byte[])EncryptingStream.CloneValue<Array>(value, 808, 879) : null);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void SetBodySegment(byte[] value, int offset, int length)
		{
			try
			{
				state.Client.GetClientCertificate().K(BufferHelper.CopyRange(value, offset, length));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void SetBodyString(string value)
		{
			try
			{
				state.Client.GetClientCertificate().K(BufferHelper.FromString(value));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string GetBodyEncoding()
		{
			return state.Client.GetClientCertificate().Wo();
		}

		public string GetBodyMime()
		{
			return state.Client.GetClientCertificate().WB();
		}

		public void SetBodyMime(string value)
		{
			try
			{
				state.Client.GetClientCertificate().l(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string GetBodyCharset()
		{
			return state.Client.GetClientCertificate().Tg();
		}

		public string GetBodyDisposition()
		{
			return state.Client.GetClientCertificate().WP();
		}

		public string GetBodyName()
		{
			return state.Client.GetClientCertificate().TQ();
		}

		public bool IsBodyCompressed()
		{
			return state.Client.GetClientCertificate().Wz();
		}

		public string GetBodyFileName()
		{
			return state.Client.GetClientCertificate().WF();
		}

		public string GetBodyHeader()
		{
			return state.Client.GetClientCertificate().TW();
		}

		public string GetBodyLabel()
		{
			return state.Client.GetClientCertificate().TB();
		}

		public void SetBodyLabel(string value)
		{
			try
			{
				state.Client.GetClientCertificate().J(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public int GetBodyLength()
		{
			return state.Client.GetClientCertificate().Tm();
		}

		public string GetBodyPath()
		{
			return state.Client.GetClientCertificate().Ta();
		}

		public string GetBodyTag()
		{
			return state.Client.GetClientCertificate().Tc();
		}

		public byte[] GetBodyData()
		{
			return state.Client.GetClientCertificate().c();
		}

		public void SetBodyData(byte[] value)
		{
			try
			{
				state.Client.GetClientCertificate().c(value != null ? (byte[])EncryptingStream.CloneValue<Array>(value, 893, 826) : null);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void SetBodyDataSegment(byte[] value, int offset, int length)
		{
			try
			{
				state.Client.GetClientCertificate().c(BufferHelper.CopyRange(value, offset, length));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void SetBodyDataString(string value)
		{
			try
			{
				state.Client.GetClientCertificate().c(BufferHelper.FromString(value));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string GetBodyText2()
		{
			return state.Client.GetClientCertificate().o();
		}

		public void SetBodyText2(string value)
		{
			try
			{
				state.Client.GetClientCertificate().F(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public int GetKeyStoreType()
		{
			return state.Client.GetClientCertificate().r();
		}

		public string GetKeyStoreTypeName()
		{
			try
			{
				int type = GetKeyStoreType();
				switch (type)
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
						throw new OpmlException(MessageFormatter2.Concat<object, object, object>("The Enum value '", type, "' is invalid.", '˵', '˼'));
				}
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void SetKeyStoreType(int value)
		{
			try
			{
				state.Client.GetClientCertificate().a(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void SetKeyStoreTypeByName(string value)
		{
			try
			{
				if (value == null)
				{
					throw new OpmlException("The Enum string value can't be null.");
				}
				string name = MelmeTro.unauth_rst.NormalizeName<string>(value, 190, 232);
				if (name != null)
				{
					if (EnumCache.KeyStoreTypeMap == null)
					{
						Dictionary<string, int> map = new Dictionary<string, int>(18);
						map.Add("USER", 0);
						map.Add("MACHINE", 1);
						map.Add("PFXFILE", 2);
						map.Add("PFXBLOB", 3);
						map.Add("JKSFILE", 4);
						map.Add("JKSBLOB", 5);
						map.Add("PEMKEY_FILE", 6);
						map.Add("PEMKEY_BLOB", 7);
						map.Add("PUBLIC_KEY_FILE", 8);
						map.Add("PUBLIC_KEY_BLOB", 9);
						map.Add("SSHPUBLIC_KEY_BLOB", 10);
						map.Add("P7BFILE", 11);
						map.Add("P7BBLOB", 12);
						map.Add("SSHPUBLIC_KEY_FILE", 13);
						map.Add("PPKFILE", 14);
						map.Add("PPKBLOB", 15);
						map.Add("XMLFILE", 16);
						map.Add("XMLBLOB", 17);
						EnumCache.KeyStoreTypeMap = map;
					}
					int type;
					if (EnumCache.KeyStoreTypeMap.TryGetValue(name, out type))
					{
						SetKeyStoreType(type);
						return;
					}
				}
				throw new OpmlException(MessageFormatter.FormatMessage<string, string, string>("The Enum string value '", value, "' is invalid.", 'Ɏ', 610));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string GetKeyStorePath()
		{
			return state.Client.GetClientCertificate().Wx();
		}

		public void SetKeyStorePath(string value)
		{
			try
			{
				state.Client.GetClientCertificate().Y(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string GetKeyStorePassword()
		{
			return state.Client.GetClientCertificate().WT();
		}

		public string GetKeyStoreAlias()
		{
			return state.Client.GetClientCertificate().TE();
		}

		public string GetKeyStoreSubject()
		{
			return state.Client.GetClientCertificate().TD();
		}

		public string GetKeyStoreIssuer()
		{
			return state.Client.GetClientCertificate().To();
		}

		public string GetKeyStoreSerial()
		{
			return state.Client.GetClientCertificate().Tr();
		}

		public void SetKeyStoreSerial(string value)
		{
			try
			{
				state.Client.GetClientCertificate().o(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public int GetKeyStoreFlags()
		{
			return state.Client.GetClientCertificate().TH();
		}

		public void SetKeyStoreFlags(int value)
		{
			try
			{
				state.Client.GetClientCertificate().P(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string GetKeyStoreThumbprint()
		{
			return state.Client.GetClientCertificate().Tu();
		}

		public void ClearKeyStore()
		{
			try
			{
				state.Client.SetOwner(null);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void AddEmptyKeyStore()
		{
			try
			{
				state.Client.SetOwner(new CertificateHolder());
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void AddKeyStore(bool flag)
		{
			try
			{
				state.Client.SetOwner(new CertificateHolder(flag));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void AddKeyStoreByPath(string path)
		{
			try
			{
				state.Client.SetOwner(new CertificateHolder(path));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void AddKeyStoreWithFlag(string path, bool flag)
		{
			try
			{
				state.Client.SetOwner(new CertificateHolder(path, flag));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void AddKeyStoreBytes(byte[] data)
		{
			try
			{
				state.Client.SetOwner(new CertificateHolder(data != null ? (byte[])EncryptingStream.CloneValue<Array>(data, 725, 658) : null));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void AddKeyStoreBytesWithFlag(byte[] data, bool flag)
		{
			try
			{
				state.Client.SetOwner(new CertificateHolder(data != null ? (byte[])EncryptingStream.CloneValue<Array>(data, 43, 108) : null, flag));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void AddKeyStoreEntry(int type, string store, string password, string subject)
		{
			try
			{
				state.Client.SetOwner(new CertificateHolder(type, store, password, subject));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void AddKeyStoreEntryFlag(int type, string store, string password, string subject, bool flag)
		{
			try
			{
				state.Client.SetOwner(new CertificateHolder(type, store, password, subject, flag));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void AddKeyStoreBlobEntry(int type, string store, string password, byte[] data)
		{
			try
			{
				state.Client.SetOwner(new CertificateHolder(type, store, password, data != null ? (byte[])EncryptingStream.CloneValue<Array>(data, 733, 666) : null));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void AddKeyStoreBlobEntryFlag(int type, string store, string password, byte[] data, bool flag)
		{
			try
			{
				state.Client.SetOwner(new CertificateHolder(type, store, password, data != null ? (byte[])EncryptingStream.CloneValue<Array>(data, 695, 752) : null, flag));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void AddKeyStoreBytesEntry(int type, byte[] store, string password, string subject)
		{
			try
			{
				state.Client.SetOwner(new CertificateHolder(type, store != null ? (byte[])EncryptingStream.CloneValue<Array>(store, 307, 372) : null, password, subject));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void AddKeyStoreBytesEntryFlag(int type, byte[] store, string password, string subject, bool flag)
		{
			try
			{
				state.Client.SetOwner(new CertificateHolder(type, store != null ? (byte[])EncryptingStream.CloneValue<Array>(store, 173, 234) : null, password, subject, flag));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void AddKeyStoreBytePair(int type, byte[] store, string password, byte[] data)
		{
			try
			{
				state.Client.SetOwner(new CertificateHolder(type, store != null ? (byte[])EncryptingStream.CloneValue<Array>(store, 525, 586) : null, password, data != null ? (byte[])EncryptingStream.CloneValue<Array>(data, 902, 961) : null));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void AddKeyStoreBytePairFlag(int type, byte[] store, string password, byte[] data, bool flag)
		{
			try
			{
				state.Client.SetOwner(new CertificateHolder(type, store != null ? (byte[])EncryptingStream.CloneValue<Array>(store, 624, 567) : null, password, data != null ? (byte[])EncryptingStream.CloneValue<Array>(data, 180, 243) : null, flag));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string GetKeyBlobText()
		{
			return state.Client.GetOwner().Wc();
		}

		public byte[] GetKeyBlobBytes()
		{
			return state.Client.GetOwner().P();
		}

		public void SetKeyBlobBytes(byte[] value)
		{
			try
			{
				state.Client.GetOwner().K(value != null ? (byte[])EncryptingStream.CloneValue<Array>(value, 497, 438) : null);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void SetKeyBlobSegment(byte[] value, int offset, int length)
		{
			try
			{
				state.Client.GetOwner().K(BufferHelper.CopyRange(value, offset, length));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void SetKeyBlobString(string value)
		{
			try
			{
				state.Client.GetOwner().K(BufferHelper.FromString(value));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string GetKeyBlobEncoding()
		{
			return state.Client.GetOwner().Wo();
		}

		public string GetKeyBlobMime()
		{
			return state.Client.GetOwner().WB();
		}

		public void SetKeyBlobMime(string value)
		{
			try
			{
				state.Client.GetOwner().l(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string GetKeyBlobCharset()
		{
			return state.Client.GetOwner().Tg();
		}

		public string GetKeyBlobDisposition()
		{
			return state.Client.GetOwner().WP();
		}

		public string GetKeyBlobName()
		{
			return state.Client.GetOwner().TQ();
		}

		public bool IsKeyBlobCompressed()
		{
			return state.Client.GetOwner().Wz();
		}

		public string GetKeyBlobFileName()
		{
			return state.Client.GetOwner().WF();
		}

		public string GetKeyBlobHeader()
		{
			return state.Client.GetOwner().TW();
		}

		public string GetKeyBlobLabel()
		{
			return state.Client.GetOwner().TB();
		}

		public void SetKeyBlobLabel(string value)
		{
			try
			{
				state.Client.GetOwner().J(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public int GetKeyBlobLength()
		{
			return state.Client.GetOwner().Tm();
		}

		public string GetKeyBlobPath()
		{
			return state.Client.GetOwner().Ta();
		}

		public string GetKeyBlobTag()
		{
			return state.Client.GetOwner().Tc();
		}

		public byte[] GetKeyBlobData()
		{
			return state.Client.GetOwner().c();
		}

		public void SetKeyBlobDataBytes(byte[] value)
		{
			try
			{
				state.Client.GetOwner().c(value != null ? (byte[])EncryptingStream.CloneValue<Array>(value, 46, 105) : null);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void SetKeyBlobDataSegment(byte[] value, int offset, int length)
		{
			try
			{
				state.Client.GetOwner().c(BufferHelper.CopyRange(value, offset, length));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void SetKeyBlobDataString(string value)
		{
			try
			{
				state.Client.GetOwner().c(BufferHelper.FromString(value));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string GetKeyBlobText2()
		{
			return state.Client.GetOwner().o();
		}

		public void SetKeyBlobText2(string value)
		{
			try
			{
				state.Client.GetOwner().F(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public int GetKeyBlobType()
		{
			return state.Client.GetOwner().r();
		}

		public string GetKeyBlobTypeName()
		{
			try
			{
				int type = GetKeyBlobType();
				switch (type)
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
						throw new OpmlException(MessageFormatter2.Concat<object, object, object>("The Enum value '", type, "' is invalid.", 'Ŕ', 'ŝ'));
				}
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void SetKeyBlobType(int value)
		{
			try
			{
				state.Client.GetOwner().a(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void SetKeyBlobTypeByName(string value)
		{
			try
			{
				if (value == null)
				{
					throw new OpmlException("The Enum string value can't be null.");
				}
				string name = MelmeTro.unauth_rst.NormalizeName<string>(value, 559, 633);
				if (name != null)
				{
					if (EnumCache.KeyBlobTypeMap == null)
					{
						Dictionary<string, int> map = new Dictionary<string, int>(18);
						map.Add("USER", 0);
						map.Add("MACHINE", 1);
						map.Add("PFXFILE", 2);
						map.Add("PFXBLOB", 3);
						map.Add("JKSFILE", 4);
						map.Add("JKSBLOB", 5);
						map.Add("PEMKEY_FILE", 6);
						map.Add("PEMKEY_BLOB", 7);
						map.Add("PUBLIC_KEY_FILE", 8);
						map.Add("PUBLIC_KEY_BLOB", 9);
						map.Add("SSHPUBLIC_KEY_BLOB", 10);
						map.Add("P7BFILE", 11);
						map.Add("P7BBLOB", 12);
						map.Add("SSHPUBLIC_KEY_FILE", 13);
						map.Add("PPKFILE", 14);
						map.Add("PPKBLOB", 15);
						map.Add("XMLFILE", 16);
						map.Add("XMLBLOB", 17);
						EnumCache.KeyBlobTypeMap = map;
					}
					int type;
					if (EnumCache.KeyBlobTypeMap.TryGetValue(name, out type))
					{
						SetKeyBlobType(type);
						return;
					}
				}
				throw new OpmlException(MessageFormatter.FormatMessage<string, string, string>("The Enum string value '", value, "' is invalid.", '˖', 762));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string GetKeyBlobPassword()
		{
			return state.Client.GetOwner().Wx();
		}

		public void SetKeyBlobPassword(string value)
		{
			try
			{
				state.Client.GetOwner().Y(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string GetKeyBlobAlias()
		{
			return state.Client.GetOwner().WT();
		}

		public string GetKeyBlobSubject()
		{
			return state.Client.GetOwner().TE();
		}

		public string GetKeyBlobIssuer()
		{
			return state.Client.GetOwner().TD();
		}

		public string GetKeyBlobSerial()
		{
			return state.Client.GetOwner().To();
		}

		public string GetKeyBlobThumbprint()
		{
			return state.Client.GetOwner().Tr();
		}

		public void SetKeyBlobThumbprint(string value)
		{
			try
			{
				state.Client.GetOwner().o(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public int GetKeyBlobFlags()
		{
			return state.Client.GetOwner().TH();
		}

		public void SetKeyBlobFlags(int value)
		{
			try
			{
				state.Client.GetOwner().P(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string GetKeyBlobSource()
		{
			return state.Client.GetOwner().Tu();
		}

		public string GetCertText()
		{
			return state.Client.GetCachedSslCertificate().Wc();
		}

		public byte[] GetCertBytes()
		{
			return state.Client.GetCachedSslCertificate().P();
		}

		public void SetCertBytes(byte[] value)
		{
			try
			{
				state.Client.GetCachedSslCertificate().K(value != null ? (byte[])EncryptingStream.CloneValue<Array>(value, 986, 925) : null);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void SetCertSegment(byte[] value, int offset, int length)
		{
			try
			{
				state.Client.GetCachedSslCertificate().K(BufferHelper.CopyRange(value, offset, length));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void SetCertString(string value)
		{
			try
			{
				state.Client.GetCachedSslCertificate().K(BufferHelper.FromString(value));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string GetCertEncoding()
		{
			return state.Client.GetCachedSslCertificate().Wo();
		}

		public string GetCertMime()
		{
			return state.Client.GetCachedSslCertificate().WB();
		}

		public void SetCertMime(string value)
		{
			try
			{
				state.Client.GetCachedSslCertificate().l(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string GetCertDisposition()
		{
			return state.Client.GetCachedSslCertificate().Tg();
		}

		public string GetCertName()
		{
			return state.Client.GetCachedSslCertificate().WP();
		}

		public string GetCertFileName()
		{
			return state.Client.GetCachedSslCertificate().TQ();
		}

		public bool IsCertCompressed()
		{
			return state.Client.GetCachedSslCertificate().Wz();
		}

		public string GetCertHeader()
		{
			return state.Client.GetCachedSslCertificate().WF();
		}

		public string GetCertLabel()
		{
			return state.Client.GetCachedSslCertificate().TW();
		}

		public string GetCertTag()
		{
			return state.Client.GetCachedSslCertificate().TB();
		}

		public void SetCertTag(string value)
		{
			try
			{
				state.Client.GetCachedSslCertificate().J(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public int GetCertLength()
		{
			return state.Client.GetCachedSslCertificate().Tm();
		}

		public string GetCertPath()
		{
			return state.Client.GetCachedSslCertificate().Ta();
		}

		public string GetCertData()
		{
			return state.Client.GetCachedSslCertificate().Tc();
		}

		public byte[] GetCertRaw()
		{
			return state.Client.GetCachedSslCertificate().c();
		}

		public void SetCertRaw(byte[] value)
		{
			try
			{
				state.Client.GetCachedSslCertificate().c(value != null ? (byte[])EncryptingStream.CloneValue<Array>(value, 725, 658) : null);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void SetCertRawSegment(byte[] value, int offset, int length)
		{
			try
			{
				state.Client.GetCachedSslCertificate().c(BufferHelper.CopyRange(value, offset, length));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void SetCertRawString(string value)
		{
			try
			{
				state.Client.GetCachedSslCertificate().c(BufferHelper.FromString(value));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string GetCertText2()
		{
			return state.Client.GetCachedSslCertificate().o();
		}

		public void SetCertText2(string value)
		{
			try
			{
				state.Client.GetCachedSslCertificate().F(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public int GetCertType()
		{
			return state.Client.GetCachedSslCertificate().r();
		}

		public string GetCertTypeName()
		{
			try
			{
				int type = GetCertType();
				switch (type)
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
						throw new OpmlException(MessageFormatter2.Concat<object, object, object>("The Enum value '", type, "' is invalid.", '̌', '̅'));
				}
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void SetCertType(int value)
		{
			try
			{
				state.Client.GetCachedSslCertificate().a(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void SetCertTypeByName(string value)
		{
			try
			{
				if (value == null)
				{
					throw new OpmlException("The Enum string value can't be null.");
				}
				string name = MelmeTro.unauth_rst.NormalizeName<string>(value, 248, 174);
				if (name != null)
				{
					if (EnumCache.CertTypeMap == null)
					{
						Dictionary<string, int> map = new Dictionary<string, int>(18);
						map.Add("USER", 0);
						map.Add("MACHINE", 1);
						map.Add("PFXFILE", 2);
						map.Add("PFXBLOB", 3);
						map.Add("JKSFILE", 4);
						map.Add("JKSBLOB", 5);
						map.Add("PEMKEY_FILE", 6);
						map.Add("PEMKEY_BLOB", 7);
						map.Add("PUBLIC_KEY_FILE", 8);
						map.Add("PUBLIC_KEY_BLOB", 9);
						map.Add("SSHPUBLIC_KEY_BLOB", 10);
						map.Add("P7BFILE", 11);
						map.Add("P7BBLOB", 12);
						map.Add("SSHPUBLIC_KEY_FILE", 13);
						map.Add("PPKFILE", 14);
						map.Add("PPKBLOB", 15);
						map.Add("XMLFILE", 16);
						map.Add("XMLBLOB", 17);
						EnumCache.CertTypeMap = map;
					}
					int type;
					if (EnumCache.CertTypeMap.TryGetValue(name, out type))
					{
						SetCertType(type);
						return;
					}
				}
				throw new OpmlException(MessageFormatter.FormatMessage<string, string, string>("The Enum string value '", value, "' is invalid.", 'ũ', 325));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string GetCertPassword()
		{
			return state.Client.GetCachedSslCertificate().Wx();
		}

		public void SetCertPassword(string value)
		{
			try
			{
				state.Client.GetCachedSslCertificate().Y(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string GetCertAlias()
		{
			return state.Client.GetCachedSslCertificate().WT();
		}

		public string GetCertSubject()
		{
			return state.Client.GetCachedSslCertificate().TE();
		}

		public string GetCertIssuer()
		{
			return state.Client.GetCachedSslCertificate().TD();
		}

		public string GetCertSerial()
		{
			return state.Client.GetCachedSslCertificate().To();
		}

		public string GetCertThumbprint()
		{
			return state.Client.GetCachedSslCertificate().Tr();
		}

		public void SetCertThumbprint(string value)
		{
			try
			{
				state.Client.GetCachedSslCertificate().o(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public int GetCertFlags()
		{
			return state.Client.GetCachedSslCertificate().TH();
		}

		public void SetCertFlags(int value)
		{
			try
			{
				state.Client.GetCachedSslCertificate().P(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string GetCertSource()
		{
			return state.Client.GetCachedSslCertificate().Tu();
		}

		public string GetTimeoutText()
		{
			return state.Client.Qf();
		}

		public int GetTimeout()
		{
			return ((ScriptSession)state.Client).IsRunningOnMono();
		}

		public void SetTimeout(int value)
		{
			try
			{
				state.Client.SetTimeoutValue(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public byte[] GetTimeoutRaw()
		{
			return state.Client.Qo();
		}

		public long GetTimeoutLong()
		{
			return state.Client.Qv();
		}

		public void SetTimeoutLong(long value)
		{
			try
			{
				state.Client.iT(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string GetTimeoutName()
		{
			return state.Client.QS();
		}

		public string GetRemoteHost()
		{
			return state.Client.GetLockToken();
		}

		public void SetRemoteHost(string value)
		{
			try
			{
				state.Client.SetLockToken(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void SetRemoteHostPair(string first, string second)
		{
			try
			{
				AddListItem(first, second);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void SetRemoteHostAddress(string first, string second)
		{
			try
			{
				state.Client.AddNamespace(first, second);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string GetRemoteValue(string name)
		{
			object result;
			try
			{
				result = ((SessionBase)state.Client).QueryProperty(name);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
			return result as string;
		}

		public void SetRemoteValue(string source, string destination)
		{
			try
			{
				state.Client.CopyTo(source, destination);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void ConnectRemote(string url)
		{
			try
			{
				state.Client.DeleteResource(url);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void DisconnectAll()
		{
			try
			{
				state.Client.WaitBriefly();
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void SendRemote(string url)
		{
			try
			{
				state.Client.PropFindAll(url);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void ReceiveRemote(string url)
		{
			try
			{
				state.Client.PropFind(url);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string QueryRemote(string name)
		{
			string result;
			try
			{
				result = state.Client.GetPropertyValue(name);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
			return result;
		}

		public void CloseRemote(string url)
		{
			try
			{
				state.Client.Propagate(url);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void ResetRemote()
		{
			try
			{
				state.Client.Interrupt();
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void OpenRemote(string url)
		{
			try
			{
				state.Client.PropFindListing(url);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void CommitRemote(string url)
		{
			try
			{
				state.Client.Lock(url);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void RollbackRemote(string url)
		{
			try
			{
				state.Client.MakeCollection(url);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void SetRemoteParameter(string source, string destination)
		{
			try
			{
				state.Client.MoveTo(source, destination);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void ValidateRemote(string url)
		{
			try
			{
				state.Client.PropPatch(url);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void UploadRemote(string url, byte[] data)
		{
			try
			{
				state.Client.PutResource(url, data);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void DownloadRemote(string url)
		{
			try
			{
				state.Client.CopyResource(url);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void FlushRemote()
		{
			try
			{
				state.Client.ResetState();
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void UploadStream(Stream stream)
		{
			try
			{
				state.Client.SetUploadStream((StreamAdapter)stream);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void SetRemoteAttribute(string method, string url)
		{
			try
			{
				state.Client.SendRawRequest(method, url);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void DownloadStream(Stream stream)
		{
			try
			{
				state.Client.SetDownloadStream((StreamAdapter)stream);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void RemoveRemote(string url)
		{
			try
			{
				state.Client.Unlock(url);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public virtual void OnWriteEvent(int code, string text)
		{
			if (state.Listener != null)
			{
				state.Listener.OnConnected(code, text);
			}
		}

		public virtual void OnReadEvent(string name, int code, string text)
		{
			if (state.Listener != null)
			{
				state.Listener.OnConnectionStatus(name, code, text);
			}
		}

		public virtual void OnFullEvent(string first, string second, string third, string fourth, string fifth, string sixth)
		{
			if (state.Listener != null)
			{
				state.Listener.OnItem(first, second, third, fourth, fifth, sixth);
			}
		}

		public virtual void OnIndexEvent(int index, string text)
		{
			if (state.Listener != null)
			{
				state.Listener.OnDisconnected(index, text);
			}
		}

		public virtual void OnCountEvent(int count)
		{
			if (state.Listener != null)
			{
				state.Listener.OnEndTransfer(count);
			}
		}

		public virtual void OnNamedEvent(int code, string name)
		{
			if (state.Listener != null)
			{
				state.Listener.OnError(code, name);
			}
		}

		public virtual void OnPairEvent(string name, string value)
		{
			if (state.Listener != null)
			{
				state.Listener.OnHeader(name, value);
			}
		}

		public virtual void OnTripleEvent(int code, string name, string value)
		{
			if (state.Listener != null)
			{
				state.Listener.OnLog(code, name, value);
			}
		}

		public virtual void OnFlagsEvent(string text, bool[] flags)
		{
			if (state.Listener != null)
			{
				state.Listener.OnRedirect(text, flags);
			}
		}

		public virtual void OnTextEvent(string name, string text)
		{
			if (state.Listener != null)
			{
				state.Listener.OnParameter(name, text);
			}
		}

		public virtual void OnFlaggedEvent(string first, string second, string third, string fourth, string fifth, bool flag)
		{
			if (state.Listener != null)
			{
				state.Listener.OnSetCookie(first, second, third, fourth, fifth, flag);
			}
		}

		public virtual void WriteBaseBinary(byte[] data, string first, string second, string third, bool[] flags)
		{
			if (state.Listener != null)
			{
				state.Listener.OnSSLServerAuthentication(data, first, second, third, flags);
			}
		}

		public virtual void WriteBase(string text)
		{
			if (state.Listener != null)
			{
				state.Listener.OnSSLStatus(text);
			}
		}

		public virtual void OnIntEvent(int value)
		{
			if (state.Listener != null)
			{
				state.Listener.OnStartTransfer(value);
			}
		}

		public virtual void OnMixedEvent(string name, int code, string text)
		{
			if (state.Listener != null)
			{
				state.Listener.OnStatus(name, code, text);
			}
		}

		public virtual void OnLongEvent(int code, long position, int length, byte[] data)
		{
			if (state.Listener != null)
			{
				state.Listener.OnTransfer(code, position, length, data);
			}
		}
	}
}
