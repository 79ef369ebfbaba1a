/*
 * Puts one LdapConnection client behind integer and string properties, enum-name conversions,
 * certificate slots and LDAP operations, and passes the client's callbacks on to an optional
 * LdapListener. Each instance keeps both objects in one ConnectionOptions holder. Settings holds
 * the client, which the constructor builds once and passes this object as both of its arguments.
 * Options holds the listener, which SetEventSink can swap at any time. Setters and operations
 * catch OpmlException and rethrow it as AgentWrapperException, while most plain getters let it
 * through unwrapped. Dispose releases the client and nulls the reference, after which any member
 * that reaches the client throws NullReferenceException.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Asn1Codec
{
    /// <summary>
    /// Implements IIndexSink and IBaseSink through the Write* methods at the end and IDisposable
    /// through Dispose. The public integer constants name the codes that the *Name methods turn
    /// into text and that the string setters turn back into numbers.
    /// </summary>
    public class LdapConnection2 : IIndexSink, IBaseSink, IDisposable
    {
        /// <summary>
        /// Settings is the client and Options is the listener. The field is readonly, but both
        /// slots inside it are reassigned by the constructor, Dispose and SetEventSink. Every
        /// accessor reaches the client as dataSource.Settings with no null check of its own.
        /// </summary>
        private readonly SyncStatusTable.SyncEntry.ConnectionOptions dataSource = new SyncStatusTable.SyncEntry.ConnectionOptions();

        /// <summary>
        /// Authentication scheme codes. These are the same integers AuthSchemeName turns into
        /// SIMPLE, DIGEST_MD5, NEGOTIATE and KERBEROS, and that SetAuthScheme(string) passes on.
        /// The set is not contiguous: 3, 4 and 5 have no name, so AuthSchemeName rejects them as
        /// invalid.
        /// </summary>
        public const int AuthSimple = 0;
        public const int AuthDigestMd5 = 1;
        public const int AuthNegotiate = 2;
        public const int AuthKerberos = 6;

        /// <summary>
        /// Firewall type codes 0 to 3, in the same order as the NONE, TUNNEL, SOCKS4 and SOCKS5
        /// branches of FirewallTypeName and SetFirewallType(string).
        /// </summary>
        public const int FirewallNone = 0;
        public const int FirewallTunnel = 1;
        public const int FirewallSocks4 = 2;
        public const int FirewallSocks5 = 3;

        /// <summary>
        /// Search scope codes. The constructor's SetSearchScope(2) makes WHOLE_SUBTREE the starting
        /// scope, and ScopeName names only these three values.
        /// </summary>
        public const int ScopeBaseObject = 0;
        public const int ScopeSingleLevel = 1;
        public const int ScopeWholeSubtree = 2;

        /// <summary>
        /// Alias dereferencing codes, numbered as in AliasDerefName. The constructor starts the
        /// client at 0, NEVER.
        /// </summary>
        public const int AliasNever = 0;
        public const int AliasInSearching = 1;
        public const int AliasFindingBaseObject = 2;
        public const int AliasAlways = 3;

        /// <summary>
        /// Builds a connection with no listener, so each Write* method drops its event until
        /// SetEventSink supplies one.
        /// </summary>
        public LdapConnection2() : this(null)
        { }

        /// <summary>
        /// Creates the client and then gives it a fixed set of starting values, each in the same
        /// form the public setters below use. An OpmlException from any step is rethrown as
        /// AgentWrapperException, so a failing constructor leaves the caller with no instance.
        /// </summary>
        public LdapConnection2(LdapListener o)
        {
            // Both slots are cleared first, then Options takes the argument as given, which may be
            // null. The client is only created afterwards.
            dataSource.Settings = null;
            dataSource.Options = null;
            dataSource.Options = o;

            // An OpmlException during setup is passed on as AgentWrapperException, as the other
            // members do, so no instance is left without its client.
            try
            {
                // Passing this object for both arguments gives the client this instance as its
                // IIndexSink and IBaseSink, so the client's callbacks can arrive at the Write*
                // methods and go on to the listener.
                dataSource.Settings = new LdapConnection(this, this);

                // SetAuthScheme(int) writes through this same call, so the scheme starts at 0,
                // which AuthSchemeName reports as SIMPLE.
                dataSource.Settings.SetStage(0);
                // The distinguished name read by GetDn starts as the empty string.
                dataSource.Settings.SetUserDn("");
                // Page size, and below it the size and time limits, all start at 0.
                dataSource.Settings.SetPageSize(0);
                // 0 is NEVER in AliasDerefName.
                dataSource.Settings.SetDerefAliases(0);
                // Search results start with values returned, as GetSearchReturnValues then reports
                // true.
                dataSource.Settings.SetReturnValues(true);
                // 2 is WHOLE_SUBTREE in ScopeName.
                dataSource.Settings.SetSearchScope(2);
                dataSource.Settings.SetSizeLimit(0);
                dataSource.Settings.SetTimeLimit(0);
                // SetServerName writes through this same Connect call, so the server name is first
                // set here with an empty string.
                dataSource.Settings.Connect("");
                // SetSortAttributes writes the control spec, so the sort specification starts
                // empty.
                dataSource.Settings.SetControlSpec("");
                // 3 is the connection mode SslStartModeName reports as NONE, so SSL starts
                // disabled as a start mode.
                dataSource.Settings.SetConnectionMode(3);
                // SetTimeout writes through this call, and the starting value is 60.
                dataSource.Settings.SetTimeoutValue(60);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// The null-conditional call makes a second Dispose a no-op. After the first call Settings
        /// is null, so every member that dereferences it throws NullReferenceException.
        /// SetEventSink and the Write* methods still run because they touch only Options.
        /// </summary>
        public void Dispose()
        {
            dataSource.Settings?.Dispose();
            dataSource.Settings = null;
        }

        /// <summary>
        /// Replaces the listener at any point in the object's life. Null is allowed and makes each
        /// Write* method drop its event. The client still holds this object as its sink, so nothing
        /// has to be registered again.
        /// </summary>
        public void SetEventSink(LdapListener o)
        {
            dataSource.Options = o;
        }

        /// <summary>
        /// Reports the client's IsReadEnabled flag. SetAcceptData writes through
        /// SetSynchronizeEvents, a different member of the client.
        /// </summary>
        public bool IsAcceptingData()
        {
            return dataSource.Settings.IsReadEnabled();
        }

        /// <summary>
        /// The flag goes to SetSynchronizeEvents as given. A refusal by the client arrives here as
        /// OpmlException and leaves as AgentWrapperException.
        /// </summary>
        public void SetAcceptData(bool value)
        {
            try
            {
                dataSource.Settings.SetSynchronizeEvents(value);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Works on whatever list GetAttributeList returns at the time of the call. The index is
        /// not checked here, so range handling is left to RemoveEntryAt. Unlike the attribute
        /// setters below, there is no try block, so an OpmlException passes through unwrapped.
        /// </summary>
        public void RemoveAttributeAt(int index)
        {
            MelmeTro.includes.signup_rst.RemoveEntryAt<ArrayList>(dataSource.Settings.GetAttributeList(), index, 'ɳ', 604);
        }

        /// <summary>
        /// Empties the client's attribute list through TableInfoCollection.ClearList. Like the
        /// other list helpers here, it has no try block.
        /// </summary>
        public void ClearAttributes()
        {
            TableInfoCollection.ClearList<ArrayList>(dataSource.Settings.GetAttributeList(), 91, 124);
        }

        /// <summary>
        /// The four AddAttribute overloads differ only in which SecurityIdentity constructor they
        /// call: no arguments, a type, a type and value, or a type, value and modification
        /// operation. Each hands the new object to AddToList on the client's attribute list, and
        /// the index-based getters and setters below then find entries by position.
        /// </summary>
        public void AddAttribute()
        {
            EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(dataSource.Settings.GetAttributeList(), new SecurityIdentity(), 189, '«');
        }

        public void AddAttribute(string type)
        {
            EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(dataSource.Settings.GetAttributeList(), new SecurityIdentity(type), 801, '̷');
        }

        public void AddAttribute(string type, string value)
        {
            EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(dataSource.Settings.GetAttributeList(), new SecurityIdentity(type, value), 339, 'Ņ');
        }

        public void AddAttribute(string type, string value, int modOp)
        {
            EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(dataSource.Settings.GetAttributeList(), new SecurityIdentity(type, value, modOp), 114, 'd');
        }

        /// <summary>
        /// Counts the list GetAttributeList returns now, so a count read before an Add or Remove
        /// call no longer matches the list afterwards.
        /// </summary>
        public int GetAttributeCount()
        {
            return ColumnVisitor.CountItems<ArrayList>(dataSource.Settings.GetAttributeList(), 'Ĩ', 'Ň');
        }

        /// <summary>
        /// Fetches the element at the index and casts it to SecurityIdentity, so an element of any
        /// other type throws InvalidCastException. The type text comes from GetSid.
        /// </summary>
        public string GetAttributeType(int index)
        {
            return ((SecurityIdentity)FileAttachment.GetListItem<ArrayList>(dataSource.Settings.GetAttributeList(), index, 'ʪ', 719)).GetSid();
        }

        /// <summary>
        /// Looks the entry up the same way GetAttributeType does and calls SetSid on it. An
        /// OpmlException from the lookup or from SetSid leaves as AgentWrapperException.
        /// </summary>
        public void SetAttributeType(int index, string value)
        {
            try
            {
                ((SecurityIdentity)FileAttachment.GetListItem<ArrayList>(dataSource.Settings.GetAttributeList(), index, '\u0088', 237)).SetSid(value);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// The modification operation is read through GetModOp. The index is not checked here, and
        /// an OpmlException passes through unwrapped.
        /// </summary>
        public int GetAttributeModOp(int index)
        {
            return ((SecurityIdentity)FileAttachment.GetListItem<ArrayList>(dataSource.Settings.GetAttributeList(), index, '4', 81)).GetModOp();
        }

        /// <summary>
        /// The operation code goes to SetModOp unchanged, with no range check in this method.
        /// </summary>
        public void SetAttributeModOp(int index, int modOp)
        {
            try
            {
                ((SecurityIdentity)FileAttachment.GetListItem<ArrayList>(dataSource.Settings.GetAttributeList(), index, 'ń', 289)).SetModOp(modOp);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Returns the raw value from ContributorUri. The (byte[])(object) cast throws
        /// InvalidCastException if the array is not a byte[], and a null array comes back as null.
        /// No charset decoding happens here, unlike GetAttributeValue.
        /// </summary>
        public byte[] GetAttributeValueBytes(int index)
        {
            System.Array retValue = ((SecurityIdentity)FileAttachment.GetListItem<ArrayList>(dataSource.Settings.GetAttributeList(), index, '̏', 874)).ContributorUri();

            return (byte[])(object)retValue;
        }

        /// <summary>
        /// Decodes the same ContributorUri bytes with the charset the client reports from
        /// GetCharset. The result leaves through 'as string', so a null or non-string result from
        /// Decode becomes null rather than an exception.
        /// </summary>
        public string GetAttributeValue(int index)
        {
            object retValue = null;

            try
            {
                retValue = TextBytes.Decode(((SecurityIdentity)FileAttachment.GetListItem<ArrayList>(dataSource.Settings.GetAttributeList(), index, 'Ɋ', 559)).ContributorUri(), dataSource.Settings.GetCharset());
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }

            return retValue as string;
        }

        /// <summary>
        /// A null array is stored as null. Any other array goes through EncryptingStream.CloneValue
        /// and is cast back to byte[], so SetBytes receives the result of CloneValue, not the
        /// caller's argument.
        /// </summary>
        public void SetAttributeValue(int index, byte[] value)
        {
            try
            {
                ((SecurityIdentity)FileAttachment.GetListItem<ArrayList>(dataSource.Settings.GetAttributeList(), index, '˥', 640)).SetBytes((value != null) ? (byte[])EncryptingStream.CloneValue<System.Array>(value, 38, 97) : null);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Hands the caller's array, offset and length to BufferHelper.Slice and stores what it
        /// returns. Bounds and null handling are left to Slice.
        /// </summary>
        public void SetAttributeValue(int index, byte[] value, int offset, int length)
        {
            try
            {
                ((SecurityIdentity)FileAttachment.GetListItem<ArrayList>(dataSource.Settings.GetAttributeList(), index, 'ʽ', 728)).SetBytes(BufferHelper.Slice(value, offset, length));
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Turns the string into bytes with BufferHelper.FromString. That call takes no charset
        /// argument, while GetAttributeValue decodes with the client's GetCharset.
        /// </summary>
        public void SetAttributeValue(int index, string value)
        {
            try
            {
                ((SecurityIdentity)FileAttachment.GetListItem<ArrayList>(dataSource.Settings.GetAttributeList(), index, '\u009B', 254)).SetBytes(BufferHelper.FromString(value));
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Reads the scheme by casting the client to FileTransferClient and calling
        /// GetTls13KeyShareGroups. If the client is not a FileTransferClient, the cast throws
        /// InvalidCastException. SetAuthScheme(int) writes through SetStage.
        /// </summary>
        public int GetAuthScheme()
        {
            return ((FileTransferClient)dataSource.Settings).GetTls13KeyShareGroups();
        }

        /// <summary>
        /// Turns the current code into its name; for example, 6 gives KERBEROS. Any other value,
        /// such as 3, reaches the default branch, and the OpmlException thrown there is caught
        /// below, so an unknown code comes out as AgentWrapperException.
        /// </summary>
        public string AuthSchemeName()
        {
            object retValue = null;

            try
            {
                int scheme = GetAuthScheme();
                switch (scheme)
                {
                    case 0:
                        retValue = "SIMPLE";
                        break;
                    case 1:
                        retValue = "DIGEST_MD5";
                        break;
                    case 2:
                        retValue = "NEGOTIATE";
                        break;
                    case 6:
                        retValue = "KERBEROS";
                        break;
                    default:
                        // The message is joined by MessageFormatter2.Concat from two text pieces
                        // and the boxed code. For code 3 the middle piece is that number.
                        throw new OpmlException(MessageFormatter2.Concat<object, object, object>("The Enum value '", (object)scheme, "' is invalid.", '͂', '͋'));
                }
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }

            // Every branch that reaches this return has assigned a string literal, so the cast
            // cannot fail.
            return (string)retValue;
        }

        /// <summary>
        /// No range check here: any integer reaches SetStage, and whether it is rejected is up to
        /// the client.
        /// </summary>
        public void SetAuthScheme(int value)
        {
            try
            {
                dataSource.Settings.SetStage(value);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Parses a scheme name. Null is rejected first. The name is then normalized with
        /// NormalizeName and compared in turn with SIMPLE, DIGEST_MD5, NEGOTIATE and KERBEROS. The
        /// first match calls SetAuthScheme(int) with 0, 1, 2 or 6 and returns at once.
        /// </summary>
        public void SetAuthScheme(string value)
        {
            try
            {
                if (value == null)
                {
                    throw new OpmlException("The Enum string value can't be null.");
                }

                string normalized = MelmeTro.unauth_rst.NormalizeName<string>(value, 299, 381);
                // A null result from NormalizeName skips every comparison and goes straight to the
                // invalid-value throw.
                if (normalized != null)
                {
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(normalized, "SIMPLE", 26, 100))
                    {
                        SetAuthScheme(0);
                        return;
                    }
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(normalized, "DIGEST_MD5", 1018, 900))
                    {
                        SetAuthScheme(1);
                        return;
                    }
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(normalized, "NEGOTIATE", 14, 112))
                    {
                        SetAuthScheme(2);
                        return;
                    }
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(normalized, "KERBEROS", 685, 723))
                    {
                        SetAuthScheme(6);
                        return;
                    }
                }

                // The message quotes the caller's original string, not the normalized one. For
                // input foo it reads: The Enum string value 'foo' is invalid.
                throw new OpmlException("The Enum string value '" + value + "' is invalid.");
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Reports the client's own connection state. It is read directly, not derived from the
        /// last SetConnected call.
        /// </summary>
        public bool IsConnected()
        {
            return dataSource.Settings.IsConnected();
        }

        /// <summary>
        /// Both true and false go to StartConnection. What a false value does is decided by the
        /// client, and any OpmlException it raises is rethrown as AgentWrapperException.
        /// </summary>
        public void SetConnected(bool value)
        {
            try
            {
                dataSource.Settings.StartConnection(value);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Read directly from the client. SetDeleteOldRdn writes the same flag through the client's
        /// matching setter.
        /// </summary>
        public bool GetDeleteOldRdn()
        {
            return dataSource.Settings.GetDeleteOldRdn();
        }

        public void SetDeleteOldRdn(bool value)
        {
            try
            {
                dataSource.Settings.SetDeleteOldRdn(value);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// The client keeps this value as its user DN. The constructor sets it to the empty string.
        /// </summary>
        public string GetDn()
        {
            return dataSource.Settings.GetUserDn();
        }

        /// <summary>
        /// Any string, including null, goes to SetUserDn unchanged. Validation is left to the
        /// client.
        /// </summary>
        public void SetDn(string value)
        {
            try
            {
                dataSource.Settings.SetUserDn(value);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Sets the client's firewall settings to null. Every Firewall* accessor below calls
        /// GetFirewallSettings() and uses its result without a null check. ResetFirewall is the
        /// only member here that installs a FirewallSettings object.
        /// </summary>
        public void ClearFirewall()
        {
            try
            {
                dataSource.Settings.SetFirewallSettings(null);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Gives the client a newly constructed FirewallSettings in place of the earlier object.
        /// Values set earlier through the accessors were applied to that earlier object.
        /// </summary>
        public void ResetFirewall()
        {
            try
            {
                dataSource.Settings.SetFirewallSettings(new FirewallSettings());
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Reads the auto-detect flag from the object GetFirewallSettings returns now.
        /// </summary>
        public bool GetFirewallAutoDetect()
        {
            return dataSource.Settings.GetFirewallSettings().GetAutoDetect();
        }

        /// <summary>
        /// The flag is set on the current settings object, not on a new one, so it is part of
        /// whatever ResetFirewall or the client installed.
        /// </summary>
        public void SetFirewallAutoDetect(bool value)
        {
            try
            {
                dataSource.Settings.GetFirewallSettings().SetAutoDetect(value);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// FirewallTypeName turns this code into text.
        /// </summary>
        public int GetFirewallType()
        {
            return dataSource.Settings.GetFirewallSettings().GetFirewallType();
        }

        /// <summary>
        /// Turns 0 to 3 into NONE, TUNNEL, SOCKS4 and SOCKS5, matching the Firewall constants. Any
        /// other code, such as 4, throws an OpmlException that the catch rewraps as
        /// AgentWrapperException.
        /// </summary>
        public string FirewallTypeName()
        {
            object retValue = null;

            try
            {
                int firewallType = GetFirewallType();
                switch (firewallType)
                {
                    case 0:
                        retValue = "NONE";
                        break;
                    case 1:
                        retValue = "TUNNEL";
                        break;
                    case 2:
                        retValue = "SOCKS4";
                        break;
                    case 3:
                        retValue = "SOCKS5";
                        break;
                    default:
                        throw new OpmlException(MessageFormatter2.Concat<object, object, object>("The Enum value '", (object)firewallType, "' is invalid.", 'æ', 'ï'));
                }
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }

            // 'as string' gives the same result as a cast here, because every path that reaches
            // this return has assigned a string literal.
            return retValue as string;
        }

        /// <summary>
        /// The code is stored on the current firewall settings with no range check here, so values
        /// outside 0 to 3 are left to the client to reject.
        /// </summary>
        public void SetFirewallType(int value)
        {
            try
            {
                dataSource.Settings.GetFirewallSettings().SetFirewallType(value);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Follows the same parse steps as SetAuthScheme(string). Null is rejected, the name is
        /// normalized, and it is then checked against NONE, TUNNEL, SOCKS4 and SOCKS5 in that
        /// order. A match sets 0 to 3; anything else throws with the original text.
        /// </summary>
        public void SetFirewallType(string value)
        {
            try
            {
                if (value == null)
                {
                    throw new OpmlException("The Enum string value can't be null.");
                }

                string normalized = MelmeTro.unauth_rst.NormalizeName<string>(value, 170, 252);
                if (normalized != null)
                {
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(normalized, "NONE", 245, 139))
                    {
                        SetFirewallType(0);
                        return;
                    }
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(normalized, "TUNNEL", 688, 718))
                    {
                        SetFirewallType(1);
                        return;
                    }
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(normalized, "SOCKS4", 992, 926))
                    {
                        SetFirewallType(2);
                        return;
                    }
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(normalized, "SOCKS5", 998, 920))
                    {
                        SetFirewallType(3);
                        return;
                    }
                }

                throw new OpmlException("The Enum string value '" + value + "' is invalid.");
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Host, password, port and user below all read and write fields of the object
        /// GetFirewallSettings returns at the time of each call.
        /// </summary>
        public string GetFirewallHost()
        {
            return dataSource.Settings.GetFirewallSettings().GetHost();
        }

        public void SetFirewallHost(string value)
        {
            try
            {
                dataSource.Settings.GetFirewallSettings().SetHost(value);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Read through GetPassword2, while SetFirewallPassword writes through SetPassword.
        /// </summary>
        public string GetFirewallPassword()
        {
            return dataSource.Settings.GetFirewallSettings().GetPassword2();
        }

        public void SetFirewallPassword(string value)
        {
            try
            {
                dataSource.Settings.GetFirewallSettings().SetPassword(value);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Read through GetRoot, while SetFirewallPort writes through SetPort. Both act on the
        /// current firewall settings object.
        /// </summary>
        public int GetFirewallPort()
        {
            return dataSource.Settings.GetFirewallSettings().GetRoot();
        }

        /// <summary>
        /// The port is passed on without a range check here.
        /// </summary>
        public void SetFirewallPort(int value)
        {
            try
            {
                dataSource.Settings.GetFirewallSettings().SetPort(value);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        public string GetFirewallUser()
        {
            return dataSource.Settings.GetFirewallSettings().GetUser();
        }

        public void SetFirewallUser(string value)
        {
            try
            {
                dataSource.Settings.GetFirewallSettings().SetUser(value);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Answers with the client's IsAbsoluteTimeout result.
        /// </summary>
        public bool IsIdle()
        {
            return dataSource.Settings.IsAbsoluteTimeout();
        }

        /// <summary>
        /// Read through the client's UpdateDeadline and written through SetProtocolVersion. Neither
        /// direction checks the number here.
        /// </summary>
        public int GetLdapVersion()
        {
            return dataSource.Settings.UpdateDeadline();
        }

        public void SetLdapVersion(int value)
        {
            try
            {
                dataSource.Settings.SetProtocolVersion(value);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Returned straight from the client. SetLocalHost passes any string, null included, to the
        /// client unchanged.
        /// </summary>
        public string GetLocalHost()
        {
            return dataSource.Settings.GetLocalHost();
        }

        public void SetLocalHost(string value)
        {
            try
            {
                dataSource.Settings.SetLocalHost(value);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Read straight from the client. SetMessageId writes any integer without a range check
        /// here.
        /// </summary>
        public int GetMessageId()
        {
            return dataSource.Settings.GetMessageId();
        }

        public void SetMessageId(int value)
        {
            try
            {
                dataSource.Settings.SetMessageId(value);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// The constructor starts the page size at 0. Later values pass through unchecked.
        /// </summary>
        public int GetPageSize()
        {
            return dataSource.Settings.GetPageSize();
        }

        public void SetPageSize(int value)
        {
            try
            {
                dataSource.Settings.SetPageSize(value);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// The simple-bind password is returned from GetSimplePassword. SetPassword passes its
        /// argument to SetSimplePassword unchanged.
        /// </summary>
        public string GetPassword()
        {
            return dataSource.Settings.GetSimplePassword();
        }

        public void SetPassword(string value)
        {
            try
            {
                dataSource.Settings.SetSimplePassword(value);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Counts the list the client returns from GetReferrals at the time of the call.
        /// </summary>
        public int GetReferralCount()
        {
            return ColumnVisitor.CountItems<ArrayList>(dataSource.Settings.GetReferrals(), 'Ÿ', 'ė');
        }

        /// <summary>
        /// Indexes the same referral list and casts the element to TextValue2, so an element of
        /// another type throws InvalidCastException. The text comes from GetText5, and the index is
        /// not checked here.
        /// </summary>
        public string GetReferral(int index)
        {
            return ((TextValue2)FileAttachment.GetListItem<ArrayList>(dataSource.Settings.GetReferrals(), index, 'ç', 130)).GetText5();
        }

        /// <summary>
        /// The result code, diagnostic message and matched DN are each read straight from the
        /// client with no try block, so an OpmlException from any of them passes through unwrapped.
        /// </summary>
        public int GetResultCode()
        {
            return dataSource.Settings.GetResultCode();
        }

        public string GetResultDescription()
        {
            return dataSource.Settings.GetDiagnosticMessage();
        }

        public string GetResultDn()
        {
            return dataSource.Settings.GetMatchedDn();
        }

        /// <summary>
        /// Read from the client's dereferencing setting, which starts at 0 from the constructor.
        /// </summary>
        public int GetAliasDeref()
        {
            return dataSource.Settings.GetDerefAliases();
        }

        /// <summary>
        /// Uses the same switch-and-rewrap steps as FirewallTypeName over the Alias constants. For
        /// example, 2 gives FINDING_BASE_OBJECT, while -1 is rejected as invalid and leaves as
        /// AgentWrapperException.
        /// </summary>
        public string AliasDerefName()
        {
            object retValue = null;

            try
            {
                int deref = GetAliasDeref();
                switch (deref)
                {
                    case 0:
                        retValue = "NEVER";
                        break;
                    case 1:
                        retValue = "IN_SEARCHING";
                        break;
                    case 2:
                        retValue = "FINDING_BASE_OBJECT";
                        break;
                    case 3:
                        retValue = "ALWAYS";
                        break;
                    default:
                        throw new OpmlException(MessageFormatter2.Concat<object, object, object>("The Enum value '", (object)deref, "' is invalid.", 'O', 'F'));
                }
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }

            return (string)retValue;
        }

        /// <summary>
        /// Any integer goes to SetDerefAliases. Values outside 0 to 3 are left to the client to
        /// reject, though AliasDerefName would later refuse to name them.
        /// </summary>
        public void SetAliasDeref(int value)
        {
            try
            {
                dataSource.Settings.SetDerefAliases(value);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Checks NEVER, IN_SEARCHING, FINDING_BASE_OBJECT and ALWAYS in that order and stops at
        /// the first match. How case or spacing in the input is handled depends on NormalizeName
        /// and StringsEqual, not on this method.
        /// </summary>
        public void SetAliasDeref(string value)
        {
            try
            {
                if (value == null)
                {
                    throw new OpmlException("The Enum string value can't be null.");
                }

                string normalized = MelmeTro.unauth_rst.NormalizeName<string>(value, 1001, 959);
                if (normalized != null)
                {
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(normalized, "NEVER", 408, 486))
                    {
                        SetAliasDeref(0);
                        return;
                    }
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(normalized, "IN_SEARCHING", 564, 586))
                    {
                        SetAliasDeref(1);
                        return;
                    }
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(normalized, "FINDING_BASE_OBJECT", 307, 333))
                    {
                        SetAliasDeref(2);
                        return;
                    }
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(normalized, "ALWAYS", 751, 657))
                    {
                        SetAliasDeref(3);
                        return;
                    }
                }

                // Reached on a null normalized name or when none of the four names matched. The
                // message quotes the text the caller passed.
                throw new OpmlException("The Enum string value '" + value + "' is invalid.");
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// The constructor turns this on, so search results include values until
        /// SetSearchReturnValues(false) is called.
        /// </summary>
        public bool GetSearchReturnValues()
        {
            return dataSource.Settings.GetReturnValues();
        }

        public void SetSearchReturnValues(bool value)
        {
            try
            {
                dataSource.Settings.SetReturnValues(value);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Read from the client's search scope, which the constructor sets to 2.
        /// </summary>
        public int GetScope()
        {
            return dataSource.Settings.GetSearchScope();
        }

        /// <summary>
        /// Only 0 to 2 have names; 3 or higher is rejected as invalid and rewrapped. With the
        /// constructor's starting value, the name is WHOLE_SUBTREE.
        /// </summary>
        public string ScopeName()
        {
            object retValue = null;

            try
            {
                int scope = GetScope();
                switch (scope)
                {
                    case 0:
                        retValue = "BASE_OBJECT";
                        break;
                    case 1:
                        retValue = "SINGLE_LEVEL";
                        break;
                    case 2:
                        retValue = "WHOLE_SUBTREE";
                        break;
                    default:
                        throw new OpmlException(MessageFormatter2.Concat<object, object, object>("The Enum value '", (object)scope, "' is invalid.", 'ʱ', 'ʸ'));
                }
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }

            return (string)retValue;
        }

        /// <summary>
        /// No range check here: for example, a 3 reaches the client, and a later ScopeName call
        /// would reject it.
        /// </summary>
        public void SetScope(int value)
        {
            try
            {
                dataSource.Settings.SetSearchScope(value);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Knows three names only, BASE_OBJECT, SINGLE_LEVEL and WHOLE_SUBTREE, which give 0, 1 and
        /// 2. Any other text, including an alias or firewall name, is rejected with the caller's
        /// original string.
        /// </summary>
        public void SetScope(string value)
        {
            try
            {
                if (value == null)
                {
                    throw new OpmlException("The Enum string value can't be null.");
                }

                string normalized = MelmeTro.unauth_rst.NormalizeName<string>(value, 79, 25);
                if (normalized != null)
                {
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(normalized, "BASE_OBJECT", 99, 29))
                    {
                        SetScope(0);
                        return;
                    }
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(normalized, "SINGLE_LEVEL", 679, 729))
                    {
                        SetScope(1);
                        return;
                    }
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(normalized, "WHOLE_SUBTREE", 517, 635))
                    {
                        SetScope(2);
                        return;
                    }
                }

                throw new OpmlException("The Enum string value '" + value + "' is invalid.");
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Starts at 0 from the constructor. SetSizeLimit passes any integer on unchecked.
        /// </summary>
        public int GetSizeLimit()
        {
            return dataSource.Settings.GetSizeLimit();
        }

        public void SetSizeLimit(int value)
        {
            try
            {
                dataSource.Settings.SetSizeLimit(value);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Starts at 0 from the constructor. SetTimeLimit passes any integer on unchecked.
        /// </summary>
        public int GetTimeLimit()
        {
            return dataSource.Settings.GetTimeLimit();
        }

        public void SetTimeLimit(int value)
        {
            try
            {
                dataSource.Settings.SetTimeLimit(value);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Read through GetLdapHost, while SetServerName and the constructor write through Connect.
        /// </summary>
        public string GetServerName()
        {
            return dataSource.Settings.GetLdapHost();
        }

        /// <summary>
        /// What Connect does besides taking the name is decided by the client. Any OpmlException it
        /// raises is rethrown as AgentWrapperException.
        /// </summary>
        public void SetServerName(string value)
        {
            try
            {
                dataSource.Settings.Connect(value);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Port number read and written directly on the client, with no range check in either
        /// direction.
        /// </summary>
        public int GetServerPort()
        {
            return dataSource.Settings.GetPort();
        }

        public void SetServerPort(int value)
        {
            try
            {
                dataSource.Settings.SetPort(value);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// The sort specification is kept by the client as its control spec, which the constructor
        /// sets to the empty string.
        /// </summary>
        public string GetSortAttributes()
        {
            return dataSource.Settings.GetControlSpec();
        }

        public void SetSortAttributes(string value)
        {
            try
            {
                dataSource.Settings.SetControlSpec(value);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Sets the client certificate to null. Every ClientCert* accessor below calls
        /// GetClientCertificate() and uses its result without a null check. ResetClientCert and the
        /// SetClientCert overloads each install a new CertificateHolder.
        /// </summary>
        public void ClearClientCert()
        {
            try
            {
                dataSource.Settings.SetClientCertificate(null);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Installs a CertificateHolder built with its parameterless constructor.
        /// </summary>
        public void ResetClientCert()
        {
            try
            {
                dataSource.Settings.SetClientCertificate(new CertificateHolder());
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Each SetClientCert overload builds a new CertificateHolder from its own arguments and
        /// replaces the client's certificate with it. Any OpmlException from the holder's
        /// constructor or from SetClientCertificate is rewrapped.
        /// </summary>
        public void SetClientCert(bool value)
        {
            try
            {
                dataSource.Settings.SetClientCertificate(new CertificateHolder(value));
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// The encoded text goes to the holder unchanged. Parsing it is left to CertificateHolder.
        /// </summary>
        public void SetClientCert(string encoded)
        {
            try
            {
                dataSource.Settings.SetClientCertificate(new CertificateHolder(encoded));
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Same as the previous overload, with the extra flag passed through as given.
        /// </summary>
        public void SetClientCert(string encoded, bool flag)
        {
            try
            {
                dataSource.Settings.SetClientCertificate(new CertificateHolder(encoded, flag));
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// A null array reaches CertificateHolder as null. Any other array goes through
        /// EncryptingStream.CloneValue first, so the holder gets CloneValue's result, not the
        /// caller's array.
        /// </summary>
        public void SetClientCert(byte[] encoded)
        {
            try
            {
                dataSource.Settings.SetClientCertificate(new CertificateHolder((encoded != null) ? (byte[])EncryptingStream.CloneValue<System.Array>(encoded, 252, 187) : null));
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Handles the array as the previous overload does and adds the flag.
        /// </summary>
        public void SetClientCert(byte[] encoded, bool flag)
        {
            try
            {
                dataSource.Settings.SetClientCertificate(new CertificateHolder((encoded != null) ? (byte[])EncryptingStream.CloneValue<System.Array>(encoded, 723, 660) : null, flag));
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Store type, store, store password and subject go to the matching CertificateHolder
        /// constructor unchanged. The store-type codes are named in ClientCertStoreTypeName.
        /// </summary>
        public void SetClientCert(int storeType, string store, string storePassword, string subject)
        {
            try
            {
                dataSource.Settings.SetClientCertificate(new CertificateHolder(storeType, store, storePassword, subject));
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Adds the trailing flag to the four-argument store form.
        /// </summary>
        public void SetClientCert(int storeType, string store, string storePassword, string subject, bool flag)
        {
            try
            {
                dataSource.Settings.SetClientCertificate(new CertificateHolder(storeType, store, storePassword, subject, flag));
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Like the store-and-subject form, but with an encoded certificate array in place of the
        /// subject. Only that array goes through CloneValue.
        /// </summary>
        public void SetClientCert(int storeType, string store, string storePassword, byte[] encoded)
        {
            try
            {
                dataSource.Settings.SetClientCertificate(new CertificateHolder(storeType, store, storePassword, (encoded != null) ? (byte[])EncryptingStream.CloneValue<System.Array>(encoded, 43, 108) : null));
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Same as the previous overload, plus the flag.
        /// </summary>
        public void SetClientCert(int storeType, string store, string storePassword, byte[] encoded, bool flag)
        {
            try
            {
                dataSource.Settings.SetClientCertificate(new CertificateHolder(storeType, store, storePassword, (encoded != null) ? (byte[])EncryptingStream.CloneValue<System.Array>(encoded, 287, 344) : null, flag));
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Here the store itself is an array, so the store is what goes through CloneValue when it
        /// is not null.
        /// </summary>
        public void SetClientCert(int storeType, byte[] store, string storePassword, string subject)
        {
            try
            {
                dataSource.Settings.SetClientCertificate(new CertificateHolder(storeType, (store != null) ? (byte[])EncryptingStream.CloneValue<System.Array>(store, 503, 432) : null, storePassword, subject));
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// The store array is handled as in the previous overload, and the flag is passed through.
        /// </summary>
        public void SetClientCert(int storeType, byte[] store, string storePassword, string subject, bool flag)
        {
            try
            {
                dataSource.Settings.SetClientCertificate(new CertificateHolder(storeType, (store != null) ? (byte[])EncryptingStream.CloneValue<System.Array>(store, 178, 245) : null, storePassword, subject, flag));
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// The two arrays are handled separately: each goes through CloneValue when not null and
        /// reaches the holder as null otherwise. For example, a store array with a null encoded
        /// array clones only the store.
        /// </summary>
        public void SetClientCert(int storeType, byte[] store, string storePassword, byte[] encoded)
        {
            try
            {
                dataSource.Settings.SetClientCertificate(new CertificateHolder(storeType, (store != null) ? (byte[])EncryptingStream.CloneValue<System.Array>(store, 196, 131) : null, storePassword, (encoded != null) ? (byte[])EncryptingStream.CloneValue<System.Array>(encoded, 978, 917) : null));
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Same handling of both arrays as the previous overload, plus the trailing flag.
        /// </summary>
        public void SetClientCert(int storeType, byte[] store, string storePassword, byte[] encoded, bool flag)
        {
            try
            {
                dataSource.Settings.SetClientCertificate(new CertificateHolder(storeType, (store != null) ? (byte[])EncryptingStream.CloneValue<System.Array>(store, 271, 328) : null, storePassword, (encoded != null) ? (byte[])EncryptingStream.CloneValue<System.Array>(encoded, 521, 590) : null, flag));
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Read from the current client certificate, so this throws NullReferenceException if
        /// GetClientCertificate returns null, for example after ClearClientCert.
        /// </summary>
        public string GetClientCertEffectiveDate()
        {
            return dataSource.Settings.GetClientCertificate().GetEffectiveDate();
        }

        /// <summary>
        /// 'as byte[]' turns an array that is not a byte[] into null instead of throwing, unlike
        /// the cast in GetAttributeValueBytes.
        /// </summary>
        public byte[] GetClientCertEncoded()
        {
            System.Array retValue = dataSource.Settings.GetClientCertificate().GetEncoded();

            return (object)retValue as byte[];
        }

        /// <summary>
        /// Sets the encoded form on the current holder rather than installing a new one, so a
        /// holder has to be present. The array is treated as in SetClientCert(byte[]).
        /// </summary>
        public void SetClientCertEncoded(byte[] value)
        {
            try
            {
                dataSource.Settings.GetClientCertificate().SetEncoded((value != null) ? (byte[])EncryptingStream.CloneValue<System.Array>(value, 120, 63) : null);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// The slice is taken by BufferHelper.Slice, which also decides how a null array or
        /// out-of-range offset and length are treated.
        /// </summary>
        public void SetClientCertEncoded(byte[] value, int offset, int length)
        {
            try
            {
                dataSource.Settings.GetClientCertificate().SetEncoded(BufferHelper.Slice(value, offset, length));
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// The text is turned into bytes by BufferHelper.FromString before it is stored as the
        /// encoded form.
        /// </summary>
        public void SetClientCertEncoded(string value)
        {
            try
            {
                dataSource.Settings.GetClientCertificate().SetEncoded(BufferHelper.FromString(value));
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// The date comes back as an object and leaves through 'as string', so a non-string value
        /// gives null.
        /// </summary>
        public string GetClientCertExpirationDate()
        {
            object retValue = dataSource.Settings.GetClientCertificate().GetExpirationDate();

            return retValue as string;
        }

        /// <summary>
        /// Extended key usage, fingerprints, key details, serial number and signature algorithm are
        /// each a single call on the current holder with no try block.
        /// </summary>
        public string GetClientCertExtendedKeyUsage()
        {
            return dataSource.Settings.GetClientCertificate().GetExtendedKeyUsage();
        }

        /// <summary>
        /// Written on the current holder. A holder that rejects the value raises OpmlException,
        /// which is rewrapped.
        /// </summary>
        public void SetClientCertExtendedKeyUsage(string value)
        {
            try
            {
                dataSource.Settings.GetClientCertificate().SetExtendedKeyUsage(value);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Three fingerprint readers follow: the plain one, then SHA-1 and SHA-256. Each is a
        /// direct call on the holder.
        /// </summary>
        public string GetClientCertFingerprint()
        {
            return dataSource.Settings.GetClientCertificate().GetFingerprint();
        }

        public string GetClientCertFingerprintSha1()
        {
            return dataSource.Settings.GetClientCertificate().GetFingerprintSha1();
        }

        public string GetClientCertFingerprintSha256()
        {
            return dataSource.Settings.GetClientCertificate().GetFingerprintSha256();
        }

        /// <summary>
        /// True or false as the holder reports it. A null holder throws before any answer.
        /// </summary>
        public bool ClientCertHasPrivateKey()
        {
            return dataSource.Settings.GetClientCertificate().HasPrivateKey();
        }

        public string GetClientCertPrivateKeyContainer()
        {
            return dataSource.Settings.GetClientCertificate().GetPrivateKeyContainer();
        }

        public string GetClientCertPublicKey()
        {
            return dataSource.Settings.GetClientCertificate().GetPublicKey();
        }

        public string GetClientCertPublicKeyAlgorithm()
        {
            return dataSource.Settings.GetClientCertificate().GetPublicKeyAlgorithm();
        }

        /// <summary>
        /// Sets the algorithm text on the current holder. It does not replace the holder.
        /// </summary>
        public void SetClientCertPublicKeyAlgorithm(string value)
        {
            try
            {
                dataSource.Settings.GetClientCertificate().SetPublicKeyAlgorithm(value);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Returned as the holder reports it, with no conversion here.
        /// </summary>
        public int GetClientCertPublicKeyLength()
        {
            return dataSource.Settings.GetClientCertificate().GetPublicKeyLength();
        }

        public string GetClientCertSerialNumber()
        {
            return dataSource.Settings.GetClientCertificate().GetSerialNumber();
        }

        public string GetClientCertSignatureAlgorithm()
        {
            return dataSource.Settings.GetClientCertificate().GetSignatureAlgorithm();
        }

        /// <summary>
        /// Returns GetStore's array as is. The setters below pass incoming arrays through
        /// CloneValue, but this getter has no such step.
        /// </summary>
        public byte[] GetClientCertStore()
        {
            return dataSource.Settings.GetClientCertificate().GetStore();
        }

        /// <summary>
        /// A null array clears the store as null. Any other array goes through CloneValue, as in
        /// the certificate overloads.
        /// </summary>
        public void SetClientCertStore(byte[] value)
        {
            try
            {
                dataSource.Settings.GetClientCertificate().SetStore((value != null) ? (byte[])EncryptingStream.CloneValue<System.Array>(value, 366, 297) : null);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// BufferHelper.Slice decides the bounds and null handling for the part that is stored.
        /// </summary>
        public void SetClientCertStore(byte[] value, int offset, int length)
        {
            try
            {
                dataSource.Settings.GetClientCertificate().SetStore(BufferHelper.Slice(value, offset, length));
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// The string form is turned into bytes with BufferHelper.FromString before SetStore.
        /// </summary>
        public void SetClientCertStore(string value)
        {
            try
            {
                dataSource.Settings.GetClientCertificate().SetStore(BufferHelper.FromString(value));
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Read and written on the current holder. A null password goes to SetStorePassword
        /// unchanged.
        /// </summary>
        public string GetClientCertStorePassword()
        {
            return dataSource.Settings.GetClientCertificate().GetStorePassword();
        }

        public void SetClientCertStorePassword(string value)
        {
            try
            {
                dataSource.Settings.GetClientCertificate().SetStorePassword(value);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// The integer ClientCertStoreTypeName turns into a name.
        /// </summary>
        public int GetClientCertStoreType()
        {
            return dataSource.Settings.GetClientCertificate().GetStoreType();
        }

        /// <summary>
        /// Names the 18 store-type codes 0 to 17; for example, 2 gives PFXFILE and 13 gives
        /// SSHPUBLIC_KEY_FILE. Any other code, such as 18, throws an OpmlException that the catch
        /// rewraps. The same table appears in OwnerCertStoreTypeName, ServerCertStoreTypeName and
        /// the three name-to-code maps, so a change to one has to be made in all six.
        /// </summary>
        public string ClientCertStoreTypeName()
        {
            object retValue = null;

            try
            {
                int storeType = GetClientCertStoreType();
                switch (storeType)
                {
                    case 0:
                        retValue = "USER";
                        break;
                    case 1:
                        retValue = "MACHINE";
                        break;
                    case 2:
                        retValue = "PFXFILE";
                        break;
                    case 3:
                        retValue = "PFXBLOB";
                        break;
                    case 4:
                        retValue = "JKSFILE";
                        break;
                    case 5:
                        retValue = "JKSBLOB";
                        break;
                    case 6:
                        retValue = "PEMKEY_FILE";
                        break;
                    case 7:
                        retValue = "PEMKEY_BLOB";
                        break;
                    case 8:
                        retValue = "PUBLIC_KEY_FILE";
                        break;
                    case 9:
                        retValue = "PUBLIC_KEY_BLOB";
                        break;
                    case 10:
                        retValue = "SSHPUBLIC_KEY_BLOB";
                        break;
                    case 11:
                        retValue = "P7BFILE";
                        break;
                    case 12:
                        retValue = "P7BBLOB";
                        break;
                    case 13:
                        retValue = "SSHPUBLIC_KEY_FILE";
                        break;
                    case 14:
                        retValue = "PPKFILE";
                        break;
                    case 15:
                        retValue = "PPKBLOB";
                        break;
                    case 16:
                        retValue = "XMLFILE";
                        break;
                    case 17:
                        retValue = "XMLBLOB";
                        break;
                    default:
                        throw new OpmlException(MessageFormatter2.Concat<object, object, object>("The Enum value '", (object)storeType, "' is invalid.", 'Ǘ', 'Ǟ'));
                }
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }

            return (string)retValue;
        }

        /// <summary>
        /// Writes the code on the current holder with no range check here. SetCertStore ends up
        /// calling this with a code from 0 to 17.
        /// </summary>
        public void SetClientCertStoreType(int value)
        {
            try
            {
                dataSource.Settings.GetClientCertificate().SetStoreType(value);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Parses a store-type name for the client certificate. After the null check and
        /// NormalizeName, the name is looked up in a shared map, and the code found is passed to
        /// SetClientCertStoreType(int).
        /// </summary>
        public void SetCertStore(string value)
        {
            try
            {
                if (value == null)
                {
                    throw new OpmlException("The Enum string value can't be null.");
                }

                string normalized = MelmeTro.unauth_rst.NormalizeName<string>(value, 590, 536);
                if (normalized != null)
                {
                    // The map is built on first use and kept in EnumCache.ClientCertStoreTypes for
                    // later calls. If two threads find it null at the same moment, each builds an
                    // identical map and the later assignment wins, so lookups give the same result
                    // either way.
                    if (EnumCache.ClientCertStoreTypes == null)
                    {
                        // Capacity 18 matches the number of entries added below.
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
                        EnumCache.ClientCertStoreTypes = map;
                    }
                    int storeType;
                    // A Dictionary<string,int> built without a comparer compares keys ordinally
                    // and case-sensitively, so the normalized name must equal a key exactly. For
                    // example, PFXFILE gives 2.
                    if (EnumCache.ClientCertStoreTypes.TryGetValue(normalized, out storeType))
                    {
                        // Each code in the map has its own case, and each case forwards the same
                        // code it matched. A successful lookup therefore returns before the throw
                        // below.
                        switch (storeType)
                        {
                            case 0:
                                SetClientCertStoreType(0);
                                return;
                            case 1:
                                SetClientCertStoreType(1);
                                return;
                            case 2:
                                SetClientCertStoreType(2);
                                return;
                            case 3:
                                SetClientCertStoreType(3);
                                return;
                            case 4:
                                SetClientCertStoreType(4);
                                return;
                            case 5:
                                SetClientCertStoreType(5);
                                return;
                            case 6:
                                SetClientCertStoreType(6);
                                return;
                            case 7:
                                SetClientCertStoreType(7);
                                return;
                            case 8:
                                SetClientCertStoreType(8);
                                return;
                            case 9:
                                SetClientCertStoreType(9);
                                return;
                            case 10:
                                SetClientCertStoreType(10);
                                return;
                            case 11:
                                SetClientCertStoreType(11);
                                return;
                            case 12:
                                SetClientCertStoreType(12);
                                return;
                            case 13:
                                SetClientCertStoreType(13);
                                return;
                            case 14:
                                SetClientCertStoreType(14);
                                return;
                            case 15:
                                SetClientCertStoreType(15);
                                return;
                            case 16:
                                SetClientCertStoreType(16);
                                return;
                            case 17:
                                SetClientCertStoreType(17);
                                return;
                        }
                    }
                }

                // Reached when the value normalizes to null or is not a key.
                // MessageFormatter.FormatMessage builds the message around the caller's original
                // string.
                throw new OpmlException(MessageFormatter.FormatMessage<string, string, string>("The Enum string value '", value, "' is invalid.", 'ǎ', 482));
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Subject alt names, thumbprints, usage text and subject all come straight from the
        /// current client holder.
        /// </summary>
        public string GetClientCertSubjectAltNames()
        {
            return dataSource.Settings.GetClientCertificate().GetSubjectAltNames();
        }

        /// <summary>
        /// Set on the current holder, with any OpmlException rewrapped.
        /// </summary>
        public void SetClientCertSubjectAltNames(string value)
        {
            try
            {
                dataSource.Settings.GetClientCertificate().SetSubjectAltNames(value);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Three thumbprint readers follow: MD5, SHA-1 and SHA-256. Each is a single call on the
        /// holder.
        /// </summary>
        public string GetClientCertThumbprintMd5()
        {
            return dataSource.Settings.GetClientCertificate().GetThumbprintMd5();
        }

        public string GetClientCertThumbprintSha1()
        {
            return dataSource.Settings.GetClientCertificate().GetThumbprintSha1();
        }

        public string GetClientCertThumbprintSha256()
        {
            return dataSource.Settings.GetClientCertificate().GetThumbprintSha256();
        }

        public string GetClientCertUsage()
        {
            return dataSource.Settings.GetClientCertificate().GetUsage();
        }

        public string GetClientCertSubject()
        {
            return dataSource.Settings.GetClientCertificate().GetSubject();
        }

        /// <summary>
        /// The subject text is written on the current holder. It does not replace the holder.
        /// </summary>
        public void SetClientCertSubject(string value)
        {
            try
            {
                dataSource.Settings.GetClientCertificate().SetSubject(value);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Usage flags are read and written as one integer, with no bit checks in this class.
        /// </summary>
        public int GetClientCertUsageFlags()
        {
            return dataSource.Settings.GetClientCertificate().GetUsageFlags();
        }

        public void SetClientCertUsageFlags(int value)
        {
            try
            {
                dataSource.Settings.GetClientCertificate().SetUsageFlags(value);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Version text as the holder reports it.
        /// </summary>
        public string GetClientCertVersion()
        {
            return dataSource.Settings.GetClientCertificate().GetVersion();
        }

        /// <summary>
        /// The owner certificate slot works like the client certificate slot. This call sets it to
        /// null, ResetOwnerCert and the SetOwnerCert overloads install a new CertificateHolder, and
        /// every OwnerCert* accessor calls GetOwner() without a null check. The cast gives the null
        /// literal the type CertificateHolder for overload resolution.
        /// </summary>
        public void ClearOwnerCert()
        {
            try
            {
                dataSource.Settings.SetOwner((CertificateHolder)null);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Installs a CertificateHolder built with its parameterless constructor as the owner
        /// certificate.
        /// </summary>
        public void ResetOwnerCert()
        {
            try
            {
                dataSource.Settings.SetOwner(new CertificateHolder());
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// The SetOwnerCert overloads take the same argument shapes as SetClientCert and build the
        /// holder the same way, then hand it to SetOwner.
        /// </summary>
        public void SetOwnerCert(bool value)
        {
            try
            {
                dataSource.Settings.SetOwner(new CertificateHolder(value));
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// The encoded text reaches the holder unchanged.
        /// </summary>
        public void SetOwnerCert(string encoded)
        {
            try
            {
                dataSource.Settings.SetOwner(new CertificateHolder(encoded));
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        public void SetOwnerCert(string encoded, bool flag)
        {
            try
            {
                dataSource.Settings.SetOwner(new CertificateHolder(encoded, flag));
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Any non-null array goes through CloneValue before the holder is built; null stays null.
        /// </summary>
        public void SetOwnerCert(byte[] encoded)
        {
            try
            {
                dataSource.Settings.SetOwner(new CertificateHolder((encoded != null) ? (byte[])EncryptingStream.CloneValue<System.Array>(encoded, 974, 905) : null));
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Same array handling as the previous overload, plus the flag.
        /// </summary>
        public void SetOwnerCert(byte[] encoded, bool flag)
        {
            try
            {
                dataSource.Settings.SetOwner(new CertificateHolder((encoded != null) ? (byte[])EncryptingStream.CloneValue<System.Array>(encoded, 631, 560) : null, flag));
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Store type, store path text, password and subject are passed through unchanged.
        /// </summary>
        public void SetOwnerCert(int storeType, string store, string storePassword, string subject)
        {
            try
            {
                dataSource.Settings.SetOwner(new CertificateHolder(storeType, store, storePassword, subject));
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        public void SetOwnerCert(int storeType, string store, string storePassword, string subject, bool flag)
        {
            try
            {
                dataSource.Settings.SetOwner(new CertificateHolder(storeType, store, storePassword, subject, flag));
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Only the encoded array goes through CloneValue; the store stays a string.
        /// </summary>
        public void SetOwnerCert(int storeType, string store, string storePassword, byte[] encoded)
        {
            try
            {
                dataSource.Settings.SetOwner(new CertificateHolder(storeType, store, storePassword, (encoded != null) ? (byte[])EncryptingStream.CloneValue<System.Array>(encoded, 93, 26) : null));
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        public void SetOwnerCert(int storeType, string store, string storePassword, byte[] encoded, bool flag)
        {
            try
            {
                dataSource.Settings.SetOwner(new CertificateHolder(storeType, store, storePassword, (encoded != null) ? (byte[])EncryptingStream.CloneValue<System.Array>(encoded, 449, 390) : null, flag));
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Here the store is the array, and it is what goes through CloneValue when not null.
        /// </summary>
        public void SetOwnerCert(int storeType, byte[] store, string storePassword, string subject)
        {
            try
            {
                dataSource.Settings.SetOwner(new CertificateHolder(storeType, (store != null) ? (byte[])EncryptingStream.CloneValue<System.Array>(store, 359, 288) : null, storePassword, subject));
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        public void SetOwnerCert(int storeType, byte[] store, string storePassword, string subject, bool flag)
        {
            try
            {
                dataSource.Settings.SetOwner(new CertificateHolder(storeType, (store != null) ? (byte[])EncryptingStream.CloneValue<System.Array>(store, 745, 686) : null, storePassword, subject, flag));
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Both arrays go through CloneValue independently, and each stays null if passed as null.
        /// </summary>
        public void SetOwnerCert(int storeType, byte[] store, string storePassword, byte[] encoded)
        {
            try
            {
                dataSource.Settings.SetOwner(new CertificateHolder(storeType, (store != null) ? (byte[])EncryptingStream.CloneValue<System.Array>(store, 982, 913) : null, storePassword, (encoded != null) ? (byte[])EncryptingStream.CloneValue<System.Array>(encoded, 974, 905) : null));
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Same as the previous overload, plus the trailing flag.
        /// </summary>
        public void SetOwnerCert(int storeType, byte[] store, string storePassword, byte[] encoded, bool flag)
        {
            try
            {
                dataSource.Settings.SetOwner(new CertificateHolder(storeType, (store != null) ? (byte[])EncryptingStream.CloneValue<System.Array>(store, 218, 157) : null, storePassword, (encoded != null) ? (byte[])EncryptingStream.CloneValue<System.Array>(encoded, 896, 967) : null, flag));
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Read from the current owner holder, so this throws NullReferenceException when GetOwner
        /// returns null, for example after ClearOwnerCert.
        /// </summary>
        public string GetOwnerCertEffectiveDate()
        {
            return dataSource.Settings.GetOwner().GetEffectiveDate();
        }

        /// <summary>
        /// An array that is not a byte[] gives null through 'as', not an exception.
        /// </summary>
        public byte[] GetOwnerCertEncoded()
        {
            System.Array retValue = dataSource.Settings.GetOwner().GetEncoded();

            return (object)retValue as byte[];
        }

        /// <summary>
        /// Sets the encoded form on the existing owner holder. A null array stays null; any other
        /// goes through CloneValue.
        /// </summary>
        public void SetOwnerCertEncoded(byte[] value)
        {
            try
            {
                dataSource.Settings.GetOwner().SetEncoded((value != null) ? (byte[])EncryptingStream.CloneValue<System.Array>(value, 150, 209) : null);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// BufferHelper.Slice decides the bounds of the part that is stored.
        /// </summary>
        public void SetOwnerCertEncoded(byte[] value, int offset, int length)
        {
            try
            {
                dataSource.Settings.GetOwner().SetEncoded(BufferHelper.Slice(value, offset, length));
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// The string goes through BufferHelper.FromString before it is stored.
        /// </summary>
        public void SetOwnerCertEncoded(string value)
        {
            try
            {
                dataSource.Settings.GetOwner().SetEncoded(BufferHelper.FromString(value));
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Uses a direct (string) cast, so a value that is not a string throws
        /// InvalidCastException. The client and server versions return null through 'as string'
        /// instead.
        /// </summary>
        public string GetOwnerCertExpirationDate()
        {
            object retValue = dataSource.Settings.GetOwner().GetExpirationDate();

            return (string)retValue;
        }

        /// <summary>
        /// Key usage, fingerprints, key details, serial number and signature algorithm below are
        /// direct calls on the current owner holder.
        /// </summary>
        public string GetOwnerCertExtendedKeyUsage()
        {
            return dataSource.Settings.GetOwner().GetExtendedKeyUsage();
        }

        public void SetOwnerCertExtendedKeyUsage(string value)
        {
            try
            {
                dataSource.Settings.GetOwner().SetExtendedKeyUsage(value);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        public string GetOwnerCertFingerprint()
        {
            return dataSource.Settings.GetOwner().GetFingerprint();
        }

        public string GetOwnerCertFingerprintSha1()
        {
            return dataSource.Settings.GetOwner().GetFingerprintSha1();
        }

        public string GetOwnerCertFingerprintSha256()
        {
            return dataSource.Settings.GetOwner().GetFingerprintSha256();
        }

        public bool OwnerCertHasPrivateKey()
        {
            return dataSource.Settings.GetOwner().HasPrivateKey();
        }

        public string GetOwnerCertPrivateKeyContainer()
        {
            return dataSource.Settings.GetOwner().GetPrivateKeyContainer();
        }

        public string GetOwnerCertPublicKey()
        {
            return dataSource.Settings.GetOwner().GetPublicKey();
        }

        public string GetOwnerCertPublicKeyAlgorithm()
        {
            return dataSource.Settings.GetOwner().GetPublicKeyAlgorithm();
        }

        /// <summary>
        /// The algorithm text is set on the existing owner holder, with OpmlException rewrapped.
        /// </summary>
        public void SetOwnerCertPublicKeyAlgorithm(string value)
        {
            try
            {
                dataSource.Settings.GetOwner().SetPublicKeyAlgorithm(value);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        public int GetOwnerCertPublicKeyLength()
        {
            return dataSource.Settings.GetOwner().GetPublicKeyLength();
        }

        public string GetOwnerCertSerialNumber()
        {
            return dataSource.Settings.GetOwner().GetSerialNumber();
        }

        public string GetOwnerCertSignatureAlgorithm()
        {
            return dataSource.Settings.GetOwner().GetSignatureAlgorithm();
        }

        /// <summary>
        /// The array comes back from GetStore with no conversion or CloneValue step.
        /// </summary>
        public byte[] GetOwnerCertStore()
        {
            return dataSource.Settings.GetOwner().GetStore();
        }

        /// <summary>
        /// Stored after CloneValue, or as null when the argument is null.
        /// </summary>
        public void SetOwnerCertStore(byte[] value)
        {
            try
            {
                dataSource.Settings.GetOwner().SetStore((value != null) ? (byte[])EncryptingStream.CloneValue<System.Array>(value, 75, 12) : null);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// The slice is produced by BufferHelper.Slice.
        /// </summary>
        public void SetOwnerCertStore(byte[] value, int offset, int length)
        {
            try
            {
                dataSource.Settings.GetOwner().SetStore(BufferHelper.Slice(value, offset, length));
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// The string is turned into bytes by BufferHelper.FromString.
        /// </summary>
        public void SetOwnerCertStore(string value)
        {
            try
            {
                dataSource.Settings.GetOwner().SetStore(BufferHelper.FromString(value));
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Read and written on the current owner holder as given.
        /// </summary>
        public string GetOwnerCertStorePassword()
        {
            return dataSource.Settings.GetOwner().GetStorePassword();
        }

        public void SetOwnerCertStorePassword(string value)
        {
            try
            {
                dataSource.Settings.GetOwner().SetStorePassword(value);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// The integer OwnerCertStoreTypeName names.
        /// </summary>
        public int GetOwnerCertStoreType()
        {
            return dataSource.Settings.GetOwner().GetStoreType();
        }

        /// <summary>
        /// Uses the same 18-entry table as ClientCertStoreTypeName, applied to the owner holder;
        /// for example, 6 gives PEMKEY_FILE. Codes outside 0 to 17 are rejected and rewrapped.
        /// </summary>
        public string OwnerCertStoreTypeName()
        {
            object retValue = null;

            try
            {
                int storeType = GetOwnerCertStoreType();
                switch (storeType)
                {
                    case 0:
                        retValue = "USER";
                        break;
                    case 1:
                        retValue = "MACHINE";
                        break;
                    case 2:
                        retValue = "PFXFILE";
                        break;
                    case 3:
                        retValue = "PFXBLOB";
                        break;
                    case 4:
                        retValue = "JKSFILE";
                        break;
                    case 5:
                        retValue = "JKSBLOB";
                        break;
                    case 6:
                        retValue = "PEMKEY_FILE";
                        break;
                    case 7:
                        retValue = "PEMKEY_BLOB";
                        break;
                    case 8:
                        retValue = "PUBLIC_KEY_FILE";
                        break;
                    case 9:
                        retValue = "PUBLIC_KEY_BLOB";
                        break;
                    case 10:
                        retValue = "SSHPUBLIC_KEY_BLOB";
                        break;
                    case 11:
                        retValue = "P7BFILE";
                        break;
                    case 12:
                        retValue = "P7BBLOB";
                        break;
                    case 13:
                        retValue = "SSHPUBLIC_KEY_FILE";
                        break;
                    case 14:
                        retValue = "PPKFILE";
                        break;
                    case 15:
                        retValue = "PPKBLOB";
                        break;
                    case 16:
                        retValue = "XMLFILE";
                        break;
                    case 17:
                        retValue = "XMLBLOB";
                        break;
                    default:
                        throw new OpmlException(MessageFormatter2.Concat<object, object, object>("The Enum value '", (object)storeType, "' is invalid.", '˺', '˳'));
                }
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }

            return retValue as string;
        }

        /// <summary>
        /// Writes the code on the owner holder with no range check in this method.
        /// </summary>
        public void SetOwnerCertStoreType(int value)
        {
            try
            {
                dataSource.Settings.GetOwner().SetStoreType(value);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Does the same lookup as SetCertStore but keeps its own cached map in
        /// EnumCache.OwnerCertStoreTypes and applies the code to the owner holder.
        /// </summary>
        public void SetOwnerCertStoreType(string value)
        {
            try
            {
                if (value == null)
                {
                    throw new OpmlException("The Enum string value can't be null.");
                }

                // NormalizeName is called with type argument string, so 'as string' passes its
                // result through unchanged, null included.
                string normalized = MelmeTro.unauth_rst.NormalizeName<string>(value, 1001, 959) as string;
                if (normalized != null)
                {
                    // Built on first use with the same 18 names and codes as the client map and
                    // kept for later calls.
                    if (EnumCache.OwnerCertStoreTypes == null)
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
                        EnumCache.OwnerCertStoreTypes = map;
                    }
                    int storeType;
                    // The same exact, case-sensitive key match as the client lookup.
                    if (EnumCache.OwnerCertStoreTypes.TryGetValue(normalized, out storeType))
                    {
                        // Each case forwards the code it matched, so any key found in the map sets
                        // a store type and returns.
                        switch (storeType)
                        {
                            case 0:
                                SetOwnerCertStoreType(0);
                                return;
                            case 1:
                                SetOwnerCertStoreType(1);
                                return;
                            case 2:
                                SetOwnerCertStoreType(2);
                                return;
                            case 3:
                                SetOwnerCertStoreType(3);
                                return;
                            case 4:
                                SetOwnerCertStoreType(4);
                                return;
                            case 5:
                                SetOwnerCertStoreType(5);
                                return;
                            case 6:
                                SetOwnerCertStoreType(6);
                                return;
                            case 7:
                                SetOwnerCertStoreType(7);
                                return;
                            case 8:
                                SetOwnerCertStoreType(8);
                                return;
                            case 9:
                                SetOwnerCertStoreType(9);
                                return;
                            case 10:
                                SetOwnerCertStoreType(10);
                                return;
                            case 11:
                                SetOwnerCertStoreType(11);
                                return;
                            case 12:
                                SetOwnerCertStoreType(12);
                                return;
                            case 13:
                                SetOwnerCertStoreType(13);
                                return;
                            case 14:
                                SetOwnerCertStoreType(14);
                                return;
                            case 15:
                                SetOwnerCertStoreType(15);
                                return;
                            case 16:
                                SetOwnerCertStoreType(16);
                                return;
                            case 17:
                                SetOwnerCertStoreType(17);
                                return;
                        }
                    }
                }

                // Reached for a null normalized name or an unknown name. The message quotes the
                // caller's text.
                throw new OpmlException(MessageFormatter.FormatMessage<string, string, string>("The Enum string value '", value, "' is invalid.", 'Ɇ', 618));
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Subject alt names, thumbprints, usage, subject, usage flags and version below are single
        /// calls on the current owner holder.
        /// </summary>
        public string GetOwnerCertSubjectAltNames()
        {
            return dataSource.Settings.GetOwner().GetSubjectAltNames();
        }

        /// <summary>
        /// Set on the existing owner holder, with OpmlException rewrapped.
        /// </summary>
        public void SetOwnerCertSubjectAltNames(string value)
        {
            try
            {
                dataSource.Settings.GetOwner().SetSubjectAltNames(value);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        public string GetOwnerCertThumbprintMd5()
        {
            return dataSource.Settings.GetOwner().GetThumbprintMd5();
        }

        public string GetOwnerCertThumbprintSha1()
        {
            return dataSource.Settings.GetOwner().GetThumbprintSha1();
        }

        public string GetOwnerCertThumbprintSha256()
        {
            return dataSource.Settings.GetOwner().GetThumbprintSha256();
        }

        public string GetOwnerCertUsage()
        {
            return dataSource.Settings.GetOwner().GetUsage();
        }

        public string GetOwnerCertSubject()
        {
            return dataSource.Settings.GetOwner().GetSubject();
        }

        /// <summary>
        /// The subject text is written on the existing owner holder.
        /// </summary>
        public void SetOwnerCertSubject(string value)
        {
            try
            {
                dataSource.Settings.GetOwner().SetSubject(value);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        public int GetOwnerCertUsageFlags()
        {
            return dataSource.Settings.GetOwner().GetUsageFlags();
        }

        /// <summary>
        /// Flags are passed as one integer with no checks here.
        /// </summary>
        public void SetOwnerCertUsageFlags(int value)
        {
            try
            {
                dataSource.Settings.GetOwner().SetUsageFlags(value);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        public string GetOwnerCertVersion()
        {
            return dataSource.Settings.GetOwner().GetVersion();
        }

        /// <summary>
        /// SSL enablement is read through IsModeActive and written through SetModeActive. It is a
        /// separate setting from the SSL start mode below.
        /// </summary>
        public bool IsSslEnabled()
        {
            return dataSource.Settings.IsModeActive();
        }

        /// <summary>
        /// Any OpmlException from SetModeActive is rewrapped.
        /// </summary>
        public void SetSslEnabled(bool value)
        {
            try
            {
                dataSource.Settings.SetModeActive(value);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Every ServerCert* accessor goes through GetCachedSslCertificate() with no null check. No
        /// member here replaces that holder, but the setters below change fields on it.
        /// </summary>
        public string GetServerCertEffectiveDate()
        {
            return dataSource.Settings.GetCachedSslCertificate().GetEffectiveDate();
        }

        /// <summary>
        /// 'as byte[]' gives null for an array that is not a byte[].
        /// </summary>
        public byte[] GetServerCertEncoded()
        {
            System.Array retValue = dataSource.Settings.GetCachedSslCertificate().GetEncoded();

            return (object)retValue as byte[];
        }

        /// <summary>
        /// Sets the encoded form on the cached server holder. A null array stays null; any other
        /// goes through CloneValue.
        /// </summary>
        public void SetServerCertEncoded(byte[] value)
        {
            try
            {
                dataSource.Settings.GetCachedSslCertificate().SetEncoded((value != null) ? (byte[])EncryptingStream.CloneValue<System.Array>(value, 763, 700) : null);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// BufferHelper.Slice decides how much of the array is stored.
        /// </summary>
        public void SetServerCertEncoded(byte[] value, int offset, int length)
        {
            try
            {
                dataSource.Settings.GetCachedSslCertificate().SetEncoded(BufferHelper.Slice(value, offset, length));
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// The text goes through BufferHelper.FromString first.
        /// </summary>
        public void SetServerCertEncoded(string value)
        {
            try
            {
                dataSource.Settings.GetCachedSslCertificate().SetEncoded(BufferHelper.FromString(value));
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// The date leaves through 'as string', so a non-string value gives null.
        /// </summary>
        public string GetServerCertExpirationDate()
        {
            object retValue = dataSource.Settings.GetCachedSslCertificate().GetExpirationDate();

            return retValue as string;
        }

        /// <summary>
        /// Extended key usage, fingerprints and key details below are each one call on the cached
        /// server holder.
        /// </summary>
        public string GetServerCertExtendedKeyUsage()
        {
            return dataSource.Settings.GetCachedSslCertificate().GetExtendedKeyUsage();
        }

        /// <summary>
        /// Written on the cached holder, with OpmlException rewrapped.
        /// </summary>
        public void SetServerCertExtendedKeyUsage(string value)
        {
            try
            {
                dataSource.Settings.GetCachedSslCertificate().SetExtendedKeyUsage(value);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        public string GetServerCertFingerprint()
        {
            return dataSource.Settings.GetCachedSslCertificate().GetFingerprint();
        }

        public string GetServerCertFingerprintSha1()
        {
            return dataSource.Settings.GetCachedSslCertificate().GetFingerprintSha1();
        }

        public string GetServerCertFingerprintSha256()
        {
            return dataSource.Settings.GetCachedSslCertificate().GetFingerprintSha256();
        }

        public bool ServerCertHasPrivateKey()
        {
            return dataSource.Settings.GetCachedSslCertificate().HasPrivateKey();
        }

        public string GetServerCertPrivateKeyContainer()
        {
            return dataSource.Settings.GetCachedSslCertificate().GetPrivateKeyContainer();
        }

        public string GetServerCertPublicKey()
        {
            return dataSource.Settings.GetCachedSslCertificate().GetPublicKey();
        }

        public string GetServerCertPublicKeyAlgorithm()
        {
            return dataSource.Settings.GetCachedSslCertificate().GetPublicKeyAlgorithm();
        }

        /// <summary>
        /// Sets the algorithm text on the cached server holder.
        /// </summary>
        public void SetServerCertPublicKeyAlgorithm(string value)
        {
            try
            {
                dataSource.Settings.GetCachedSslCertificate().SetPublicKeyAlgorithm(value);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        public int GetServerCertPublicKeyLength()
        {
            return dataSource.Settings.GetCachedSslCertificate().GetPublicKeyLength();
        }

        public string GetServerCertSerialNumber()
        {
            return dataSource.Settings.GetCachedSslCertificate().GetSerialNumber();
        }

        public string GetServerCertSignatureAlgorithm()
        {
            return dataSource.Settings.GetCachedSslCertificate().GetSignatureAlgorithm();
        }

        /// <summary>
        /// The array is typed System.Array here and returned through 'as byte[]', so a non-byte[]
        /// array gives null. The client and owner store getters return GetStore's result directly.
        /// </summary>
        public byte[] GetServerCertStore()
        {
            System.Array retValue = dataSource.Settings.GetCachedSslCertificate().GetStore();

            return (object)retValue as byte[];
        }

        /// <summary>
        /// A null array stays null; any other goes through CloneValue before SetStore.
        /// </summary>
        public void SetServerCertStore(byte[] value)
        {
            try
            {
                dataSource.Settings.GetCachedSslCertificate().SetStore((value != null) ? (byte[])EncryptingStream.CloneValue<System.Array>(value, 199, 128) : null);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// The stored part is whatever BufferHelper.Slice returns.
        /// </summary>
        public void SetServerCertStore(byte[] value, int offset, int length)
        {
            try
            {
                dataSource.Settings.GetCachedSslCertificate().SetStore(BufferHelper.Slice(value, offset, length));
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// The string is turned into bytes by BufferHelper.FromString.
        /// </summary>
        public void SetServerCertStore(string value)
        {
            try
            {
                dataSource.Settings.GetCachedSslCertificate().SetStore(BufferHelper.FromString(value));
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Read and written on the cached server holder as given.
        /// </summary>
        public string GetServerCertStorePassword()
        {
            return dataSource.Settings.GetCachedSslCertificate().GetStorePassword();
        }

        public void SetServerCertStorePassword(string value)
        {
            try
            {
                dataSource.Settings.GetCachedSslCertificate().SetStorePassword(value);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// The integer ServerCertStoreTypeName names.
        /// </summary>
        public int GetServerCertStoreType()
        {
            return dataSource.Settings.GetCachedSslCertificate().GetStoreType();
        }

        /// <summary>
        /// Same 18-entry table as the client and owner versions; for example, 17 gives XMLBLOB.
        /// Other codes are rejected and rewrapped.
        /// </summary>
        public string ServerCertStoreTypeName()
        {
            object retValue = null;

            try
            {
                int storeType = GetServerCertStoreType();
                switch (storeType)
                {
                    case 0:
                        retValue = "USER";
                        break;
                    case 1:
                        retValue = "MACHINE";
                        break;
                    case 2:
                        retValue = "PFXFILE";
                        break;
                    case 3:
                        retValue = "PFXBLOB";
                        break;
                    case 4:
                        retValue = "JKSFILE";
                        break;
                    case 5:
                        retValue = "JKSBLOB";
                        break;
                    case 6:
                        retValue = "PEMKEY_FILE";
                        break;
                    case 7:
                        retValue = "PEMKEY_BLOB";
                        break;
                    case 8:
                        retValue = "PUBLIC_KEY_FILE";
                        break;
                    case 9:
                        retValue = "PUBLIC_KEY_BLOB";
                        break;
                    case 10:
                        retValue = "SSHPUBLIC_KEY_BLOB";
                        break;
                    case 11:
                        retValue = "P7BFILE";
                        break;
                    case 12:
                        retValue = "P7BBLOB";
                        break;
                    case 13:
                        retValue = "SSHPUBLIC_KEY_FILE";
                        break;
                    case 14:
                        retValue = "PPKFILE";
                        break;
                    case 15:
                        retValue = "PPKBLOB";
                        break;
                    case 16:
                        retValue = "XMLFILE";
                        break;
                    case 17:
                        retValue = "XMLBLOB";
                        break;
                    default:
                        throw new OpmlException(MessageFormatter2.Concat<object, object, object>("The Enum value '", (object)storeType, "' is invalid.", 'ź', 'ų'));
                }
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }

            return retValue as string;
        }

        /// <summary>
        /// Writes the code on the cached server holder without a range check here.
        /// </summary>
        public void SetServerCertStoreType(int value)
        {
            try
            {
                dataSource.Settings.GetCachedSslCertificate().SetStoreType(value);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// A third copy of the store-type lookup, cached in EnumCache.ServerCertStoreTypes and
        /// applied to the cached server certificate.
        /// </summary>
        public void SetServerCertStoreType(string value)
        {
            try
            {
                if (value == null)
                {
                    throw new OpmlException("The Enum string value can't be null.");
                }

                string normalized = MelmeTro.unauth_rst.NormalizeName<string>(value, 500, 418);
                if (normalized != null)
                {
                    // Built once, with the same names and codes as the other two maps.
                    if (EnumCache.ServerCertStoreTypes == null)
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
                        EnumCache.ServerCertStoreTypes = map;
                    }
                    int storeType;
                    // The normalized name must match a key exactly, since the map uses the default
                    // ordinal comparer.
                    if (EnumCache.ServerCertStoreTypes.TryGetValue(normalized, out storeType))
                    {
                        switch (storeType)
                        {
                            case 0:
                                SetServerCertStoreType(0);
                                return;
                            case 1:
                                SetServerCertStoreType(1);
                                return;
                            case 2:
                                SetServerCertStoreType(2);
                                return;
                            case 3:
                                SetServerCertStoreType(3);
                                return;
                            case 4:
                                SetServerCertStoreType(4);
                                return;
                            case 5:
                                SetServerCertStoreType(5);
                                return;
                            case 6:
                                SetServerCertStoreType(6);
                                return;
                            case 7:
                                SetServerCertStoreType(7);
                                return;
                            case 8:
                                SetServerCertStoreType(8);
                                return;
                            case 9:
                                SetServerCertStoreType(9);
                                return;
                            case 10:
                                SetServerCertStoreType(10);
                                return;
                            case 11:
                                SetServerCertStoreType(11);
                                return;
                            case 12:
                                SetServerCertStoreType(12);
                                return;
                            case 13:
                                SetServerCertStoreType(13);
                                return;
                            case 14:
                                SetServerCertStoreType(14);
                                return;
                            case 15:
                                SetServerCertStoreType(15);
                                return;
                            case 16:
                                SetServerCertStoreType(16);
                                return;
                            case 17:
                                SetServerCertStoreType(17);
                                return;
                        }
                    }
                }

                // Reached for a null normalized name or a name missing from the map.
                throw new OpmlException(MessageFormatter.FormatMessage<string, string, string>("The Enum string value '", value, "' is invalid.", '̒', 830));
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Subject alt names, thumbprints, usage, subject, usage flags and version below come from
        /// the cached server holder.
        /// </summary>
        public string GetServerCertSubjectAltNames()
        {
            return dataSource.Settings.GetCachedSslCertificate().GetSubjectAltNames();
        }

        public void SetServerCertSubjectAltNames(string value)
        {
            try
            {
                dataSource.Settings.GetCachedSslCertificate().SetSubjectAltNames(value);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        public string GetServerCertThumbprintMd5()
        {
            return dataSource.Settings.GetCachedSslCertificate().GetThumbprintMd5();
        }

        public string GetServerCertThumbprintSha1()
        {
            return dataSource.Settings.GetCachedSslCertificate().GetThumbprintSha1();
        }

        public string GetServerCertThumbprintSha256()
        {
            return dataSource.Settings.GetCachedSslCertificate().GetThumbprintSha256();
        }

        public string GetServerCertUsage()
        {
            return dataSource.Settings.GetCachedSslCertificate().GetUsage();
        }

        public string GetServerCertSubject()
        {
            return dataSource.Settings.GetCachedSslCertificate().GetSubject();
        }

        /// <summary>
        /// The subject is written on the cached holder. It does not replace the holder.
        /// </summary>
        public void SetServerCertSubject(string value)
        {
            try
            {
                dataSource.Settings.GetCachedSslCertificate().SetSubject(value);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        public int GetServerCertUsageFlags()
        {
            return dataSource.Settings.GetCachedSslCertificate().GetUsageFlags();
        }

        public void SetServerCertUsageFlags(int value)
        {
            try
            {
                dataSource.Settings.GetCachedSslCertificate().SetUsageFlags(value);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        public string GetServerCertVersion()
        {
            return dataSource.Settings.GetCachedSslCertificate().GetVersion();
        }

        /// <summary>
        /// Kept by the client as its connection mode. The constructor sets 3.
        /// </summary>
        public int GetSslStartMode()
        {
            return dataSource.Settings.GetConnectionMode();
        }

        /// <summary>
        /// Four modes have names. The constructor's value 3 comes out as NONE, while 4 or -1 is
        /// rejected and rewrapped.
        /// </summary>
        public string SslStartModeName()
        {
            object retValue = null;

            try
            {
                int mode = GetSslStartMode();
                switch (mode)
                {
                    case 0:
                        retValue = "AUTOMATIC";
                        break;
                    case 1:
                        retValue = "IMPLICIT";
                        break;
                    case 2:
                        retValue = "EXPLICIT";
                        break;
                    case 3:
                        retValue = "NONE";
                        break;
                    default:
                        throw new OpmlException(MessageFormatter2.Concat<object, object, object>("The Enum value '", (object)mode, "' is invalid.", 'ϐ', 'ϙ'));
                }
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }

            return retValue as string;
        }

        /// <summary>
        /// Any integer goes to SetConnectionMode; there is no range check here.
        /// </summary>
        public void SetSslStartMode(int value)
        {
            try
            {
                dataSource.Settings.SetConnectionMode(value);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Here NONE means mode 3, while in SetFirewallType(string) the same word means firewall
        /// type 0, so the number a name gives depends on which setter parses it.
        /// </summary>
        public void SetSslStartMode(string value)
        {
            try
            {
                if (value == null)
                {
                    throw new OpmlException("The Enum string value can't be null.");
                }

                string normalized = MelmeTro.unauth_rst.NormalizeName<string>(value, 195, 149);
                if (normalized != null)
                {
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(normalized, "AUTOMATIC", 906, 1012))
                    {
                        SetSslStartMode(0);
                        return;
                    }
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(normalized, "IMPLICIT", 766, 640))
                    {
                        SetSslStartMode(1);
                        return;
                    }
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(normalized, "EXPLICIT", 509, 387))
                    {
                        SetSslStartMode(2);
                        return;
                    }
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(normalized, "NONE", 796, 866))
                    {
                        SetSslStartMode(3);
                        return;
                    }
                }

                // The caller's original text appears in the message.
                throw new OpmlException("The Enum string value '" + value + "' is invalid.");
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Read by casting the client to ScriptSession and calling IsRunningOnMono. If the client
        /// is not a ScriptSession, the cast throws InvalidCastException. SetTimeout writes through
        /// SetTimeoutValue, which the constructor calls with 60.
        /// </summary>
        public int GetTimeout()
        {
            return ((ScriptSession)dataSource.Settings).IsRunningOnMono();
        }

        /// <summary>
        /// The value goes to SetTimeoutValue with no range check here.
        /// </summary>
        public void SetTimeout(int value)
        {
            try
            {
                dataSource.Settings.SetTimeoutValue(value);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// The message id goes straight to the client's Abandon, and an OpmlException is rewrapped.
        /// </summary>
        public void Abandon(int messageId)
        {
            try
            {
                dataSource.Settings.Abandon(messageId);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// The operations from here to Unbind all follow the same pattern: a single client call
        /// inside a try that rethrows OpmlException as AgentWrapperException. This one calls the
        /// client's Add with no arguments.
        /// </summary>
        public void Add()
        {
            try
            {
                dataSource.Settings.Add();
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Looks the name up with FindAttributeValue. The result leaves through 'as string', so a
        /// null or non-string result gives null.
        /// </summary>
        public string Attr(string name)
        {
            object retValue = null;

            try
            {
                retValue = dataSource.Settings.FindAttributeValue(name);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }

            return retValue as string;
        }

        /// <summary>
        /// Calls IsSecurityBypassed on the client and discards its return value.
        /// </summary>
        public void Bind()
        {
            try
            {
                dataSource.Settings.IsSecurityBypassed();
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Calls GetTls13KeyShareGroups on the client and discards the result.
        /// </summary>
        public void Compare()
        {
            try
            {
                dataSource.Settings.GetTls13KeyShareGroups();
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Passes the setting text to QueryProperty. The (string) cast runs after the try, so a
        /// non-string result throws InvalidCastException unwrapped, while a null result is returned
        /// as null.
        /// </summary>
        public string Config(string setting)
        {
            object retValue = null;

            try
            {
                retValue = dataSource.Settings.QueryProperty(setting);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }

            return (string)retValue;
        }

        /// <summary>
        /// Calls the client's DeleteEntry with no arguments.
        /// </summary>
        public void Delete()
        {
            try
            {
                dataSource.Settings.DeleteEntry();
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Calls the client's WaitBriefly. An OpmlException raised there is rewrapped like the
        /// other operations.
        /// </summary>
        public void DoEvents()
        {
            try
            {
                dataSource.Settings.WaitBriefly();
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Name and value go to StartExtendedRequest unchanged. The array does not pass through
        /// CloneValue, unlike the attribute and certificate setters.
        /// </summary>
        public void ExtendedRequest(string requestName, byte[] requestValue)
        {
            try
            {
                dataSource.Settings.StartExtendedRequest(requestName, requestValue);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Calls the client's Interrupt, with OpmlException rewrapped.
        /// </summary>
        public void Interrupt()
        {
            try
            {
                dataSource.Settings.Interrupt();
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Calls GetError on the client and discards the result.
        /// </summary>
        public void Modify()
        {
            try
            {
                dataSource.Settings.GetError();
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Passes the new RDN text to ParseInteger on the client and discards the result.
        /// </summary>
        public void ModifyRdn(string newRdn)
        {
            try
            {
                dataSource.Settings.ParseInteger(newRdn);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Passes the new superior DN to RenameEntryWithParent.
        /// </summary>
        public void MoveToDn(string newSuperior)
        {
            try
            {
                dataSource.Settings.RenameEntryWithParent(newSuperior);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Calls the client's ResetState. The listener in Options is not touched.
        /// </summary>
        public void Reset()
        {
            try
            {
                dataSource.Settings.ResetState();
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Passes the filter text to GetLength on the client and discards the result.
        /// </summary>
        public void Search(string filter)
        {
            try
            {
                dataSource.Settings.GetLength(filter);
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Calls IsRunningOnMono on the client and discards the result.
        /// </summary>
        public void Unbind()
        {
            try
            {
                dataSource.Settings.IsRunningOnMono();
            }
            catch (OpmlException exception)
            {
                throw new AgentWrapperException(exception);
            }
        }

        /// <summary>
        /// Each Write* method below serves the sink interfaces. It checks for a listener and passes
        /// its arguments unchanged to one listener method, and with no listener the event is
        /// dropped. They are virtual, so an override that does not call the base method keeps that
        /// event from the listener. This one forwards a code and description to OnConnected.
        /// </summary>
        public virtual void WriteIndexTag(int code, string description)
        {
            if (dataSource.Options != null)
            {
                dataSource.Options.OnConnected(code, description);
            }
        }

        /// <summary>
        /// The event text, code and description go to OnConnectionStatus in the same order.
        /// </summary>
        public virtual void WriteIndexNamed(string connectionEvent, int code, string description)
        {
            if (dataSource.Options != null)
            {
                dataSource.Options.OnConnectionStatus(connectionEvent, code, description);
            }
        }

        /// <summary>
        /// Code and description go to OnDisconnected.
        /// </summary>
        public virtual void WriteIndexKey(int code, string description)
        {
            if (dataSource.Options != null)
            {
                dataSource.Options.OnDisconnected(code, description);
            }
        }

        /// <summary>
        /// Code and description go to OnError. No exception is raised here on the listener's
        /// behalf.
        /// </summary>
        public virtual void WriteIndexValue(int code, string description)
        {
            if (dataSource.Options != null)
            {
                dataSource.Options.OnError(code, description);
            }
        }

        /// <summary>
        /// All six values go to OnExtendedResponse. The response array is passed as the same
        /// reference, with no CloneValue step.
        /// </summary>
        public virtual void WriteIndexRecord(int messageId, string dn, int resultCode, string description, string responseName, byte[] responseValue)
        {
            if (dataSource.Options != null)
            {
                dataSource.Options.OnExtendedResponse(messageId, dn, resultCode, description, responseName, responseValue);
            }
        }

        /// <summary>
        /// Level, message and log type go to OnLog unchanged.
        /// </summary>
        public virtual void WriteIndexPair(int level, string message, string logType)
        {
            if (dataSource.Options != null)
            {
                dataSource.Options.OnLog(level, message, logType);
            }
        }

        /// <summary>
        /// Message id, DN, result code and description go to OnResult.
        /// </summary>
        public virtual void WriteIndexEntry(int messageId, string dn, int resultCode, string description)
        {
            if (dataSource.Options != null)
            {
                dataSource.Options.OnResult(messageId, dn, resultCode, description);
            }
        }

        /// <summary>
        /// The same four values go to OnSearchComplete.
        /// </summary>
        public virtual void WriteIndexSpan(int messageId, string dn, int resultCode, string description)
        {
            if (dataSource.Options != null)
            {
                dataSource.Options.OnSearchComplete(messageId, dn, resultCode, description);
            }
        }

        /// <summary>
        /// cancel is an array, so whatever OnSearchPage writes into its elements is visible to the
        /// caller after this returns. With no listener, the array is left as the caller passed it.
        /// </summary>
        public virtual void WriteIndexFlags(int messageId, string dn, int resultCode, string description, bool[] cancel)
        {
            if (dataSource.Options != null)
            {
                dataSource.Options.OnSearchPage(messageId, dn, resultCode, description, cancel);
            }
        }

        /// <summary>
        /// Message id and DN go to OnSearchResult.
        /// </summary>
        public virtual void WriteIndexMark(int messageId, string dn)
        {
            if (dataSource.Options != null)
            {
                dataSource.Options.OnSearchResult(messageId, dn);
            }
        }

        /// <summary>
        /// Message id and URL go to OnSearchResultReference.
        /// </summary>
        public virtual void WriteIndexLabel(int messageId, string url)
        {
            if (dataSource.Options != null)
            {
                dataSource.Options.OnSearchResultReference(messageId, url);
            }
        }

        /// <summary>
        /// accept is an array, so a value that OnSslServerAuthentication writes into it reaches the
        /// caller. With no listener, the array keeps whatever the caller put in it.
        /// </summary>
        public virtual void WriteBaseBinary(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
        {
            if (dataSource.Options != null)
            {
                dataSource.Options.OnSslServerAuthentication(certEncoded, certSubject, certIssuer, status, accept);
            }
        }

        /// <summary>
        /// The status text goes to OnSslStatus unchanged.
        /// </summary>
        public virtual void WriteBase(string message)
        {
            if (dataSource.Options != null)
            {
                dataSource.Options.OnSslStatus(message);
            }
        }
    }
}
