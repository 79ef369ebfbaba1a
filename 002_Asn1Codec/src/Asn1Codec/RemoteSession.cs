using System;
using System.Data;
using System.Data.Common;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Data.SqlTypes;
using Asn1Codec;
using EvdeFen.Functions;
using MelmeTro.AppOps;

namespace Asn1Codec{
    public class RemoteSession: IBatchSink, IBaseSink, IDisposable {
        public const int AuthBasic = 0;

        public const int AuthDigest = 1;

        public const int AuthProprietary = 2;

        public const int AuthNone = 3;

        public const int AuthNtlm = 4;

        public const int AuthNegotiate = 5;

        public const int AuthOAuth = 6;

        public const int ProxyNone = 0;

        public const int ProxyTunnel = 1;

        public const int ProxySocks4 = 2;

        public const int ProxySocks5 = 3;

        private execmodel.SelectStatement.SourceMap.SourceNode.PathState state;

        /// <summary>Creates an instance of RemoteSession.</summary>
        public RemoteSession()
            : this((ISessionListener)null) {
        }

        /// <summary>Creates an instance of RemoteSession.</summary>
        public RemoteSession(ISessionListener listener) {
            state = new execmodel.SelectStatement.SourceMap.SourceNode.PathState();
            state.Handle = null;
            state.Tag = listener;
            try {
                state.Handle = new ODataRequestClient(this, this);
                state.Handle.iJ("");
                state.Handle.@if(0);
                state.Handle.iL("");
                state.Handle.SetTimeoutValue(60);
                state.Handle.iV("");
            } catch (OpmlException) {
            }
        }

        public void Dispose() {
            if (state.Handle != null) {
                state.Handle.Dispose();
                state.Handle = null;
            }
        }

        public void SetListener(ISessionListener listener)
        {
            state.Tag = listener;
        }

        public string GetName()
        {
            return state.Handle.fr();
        }

        public void SetName(string value)
        {
            try {
                state.Handle.iJ(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public int GetAuthSchemeValue()
        {
            return state.Handle.fh();
        }

        public string GetAuthScheme()
        {
            Object value;
            try {
                int intValue = this.GetAuthSchemeValue();
                switch (intValue) {
                    case RemoteSession.AuthBasic:
                        value = "BASIC";
                        break;
                    case RemoteSession.AuthDigest:
                        value = "DIGEST";
                        break;
                    case RemoteSession.AuthProprietary:
                        value = "PROPRIETARY";
                        break;
                    case RemoteSession.AuthNone:
                        value = "NONE";
                        break;
                    case RemoteSession.AuthNtlm:
                        value = "NTLM";
                        break;
                    case RemoteSession.AuthNegotiate:
                        value = "NEGOTIATE";
                        break;
                    case RemoteSession.AuthOAuth:
                        value = "OAUTH";
                        break;
                    default:
                        throw new OpmlException("The Enum value '" + intValue + "' is invalid.");
                }
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
            return value as string;
        }

        public void SetAuthScheme(int value)
        {
            try {
                state.Handle.@if(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void SetAuthSchemeByName(string value)
        {
            Object value0;
            try {
                if (value == null) {
                    throw new OpmlException("The Enum string value can't be null.");
                }
                value0 = MelmeTro.unauth_rst.NormalizeName<string>(value, 851, 773);
                if ((string) value0 != null) {
                    if (EnumCache.Xu == null) {
                        Dictionary<string, int> map = new Dictionary<string, int>(7);
                        map.Add("BASIC",0);map.Add("DIGEST",1);map.Add("PROPRIETARY",2);map.Add("NONE",3);map.Add("NTLM",4);map.Add("NEGOTIATE",5);map.Add("OAUTH",6);
                        EnumCache.Xu = map;
                    }

                    int enumResult;
                    if (EnumCache.Xu.TryGetValue((string) value0, out enumResult)) {
                        switch (enumResult) {
                            case 0:
                                this.SetAuthScheme(0);
                                return;
                            case 1:
                                this.SetAuthScheme(1);
                                return;
                            case 2:
                                this.SetAuthScheme(2);
                                return;
                            case 3:
                                this.SetAuthScheme(3);
                                return;
                            case 4:
                                this.SetAuthScheme(4);
                                return;
                            case 5:
                                this.SetAuthScheme(5);
                                return;
                            case 6:
                                this.SetAuthScheme(6);
                                return;
                        }
                    }
                }
                throw new OpmlException("The Enum string value '" + value + "' is invalid.");
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void ClearOptions()
        {
            try {
                state.Handle.SetDataCache((AtomFeed)null);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void SetDefaultOptions()
        {
            try {
                state.Handle.SetDataCache(new AtomFeed());
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetPassword()
        {
            return state.Handle.GetDataCache().AuthorEmail();
        }

        public void SetPassword(string value)
        {
            try {
                state.Handle.GetDataCache().SetAuthorEmail(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetDomain()
        {
            return state.Handle.GetDataCache().AuthorName();
        }

        public void SetDomain(string value)
        {
            try {
                state.Handle.GetDataCache().SetAuthorName(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetUser()
        {
            return state.Handle.GetDataCache().AuthorUri();
        }

        public void SetUser(string value)
        {
            try {
                state.Handle.GetDataCache().SetAuthorUri(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetRealm()
        {
            return state.Handle.GetDataCache().CategoryLabel();
        }

        public void SetRealm(string value)
        {
            try {
                state.Handle.GetDataCache().SetCategoryLabel(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetWorkstation()
        {
            return state.Handle.GetDataCache().CategoryScheme();
        }

        public void SetWorkstation(string value)
        {
            try {
                state.Handle.GetDataCache().SetCategoryScheme(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetHostName()
        {
            return state.Handle.GetDataCache().CategoryTerm();
        }

        public void SetHostName(string value)
        {
            try {
                state.Handle.GetDataCache().SetCategoryTerm(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetServiceName()
        {
            return state.Handle.GetDataCache().ContributorEmail();
        }

        public void SetServiceName(string value)
        {
            try {
                state.Handle.GetDataCache().SetContributorEmail(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetClientId()
        {
            return state.Handle.GetDataCache().GetDivFlag();
        }

        public void SetClientId(string value)
        {
            try {
                state.Handle.GetDataCache().SetContributorName(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetClientSecret()
        {
            return state.Handle.GetDataCache().ContributorUri();
        }

        public void SetClientSecret(string value)
        {
            try {
                state.Handle.GetDataCache().SetContributorUri(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetTokenUrl()
        {
            return state.Handle.GetDataCache().Generator();
        }

        public void SetTokenUrl(string value)
        {
            try {
                state.Handle.GetDataCache().SetGenerator(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetAuthorizationUrl()
        {
            return state.Handle.GetDataCache().Icon();
        }

        public void SetAuthorizationUrl(string value)
        {
            try {
                state.Handle.GetDataCache().SetIcon(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetRedirectUrl()
        {
            return state.Handle.GetDataCache().Id();
        }

        public void SetRedirectUrl(string value)
        {
            try {
                state.Handle.GetDataCache().SetId(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetScope()
        {
            return state.Handle.GetDataCache().LinkHref();
        }

        public void SetScope(string value)
        {
            try {
                state.Handle.GetDataCache().SetLinkHref(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetAccessToken()
        {
            return state.Handle.GetDataCache().LinkHreflang();
        }

        public void SetAccessToken(string value)
        {
            try {
                state.Handle.GetDataCache().SetLinkHreflang(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetRefreshToken()
        {
            return state.Handle.GetDataCache().LinkLength();
        }

        public void SetRefreshToken(string value)
        {
            try {
                state.Handle.GetDataCache().SetLinkLength(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetVerifier()
        {
            return state.Handle.GetDataCache().LinkRel();
        }

        public void SetVerifier(string value)
        {
            try {
                state.Handle.GetDataCache().SetLinkRel(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetState()
        {
            return state.Handle.GetDataCache().LinkTitle();
        }

        public void SetState(string value)
        {
            try {
                state.Handle.GetDataCache().SetLinkTitle(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetCallbackUrl()
        {
            return state.Handle.GetDataCache().LinkType();
        }

        public void SetCallbackUrl(string value)
        {
            try {
                state.Handle.GetDataCache().SetLinkType(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetProviderName()
        {
            return state.Handle.GetDataCache().Logo();
        }

        public void SetProviderName(string value)
        {
            try {
                state.Handle.GetDataCache().SetLogo(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetIdentity()
        {
            return state.Handle.GetDataCache().Rights();
        }

        public void SetIdentity(string value)
        {
            try {
                state.Handle.GetDataCache().SetRights(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public int GetFormatValue()
        {
            return state.Handle.GetDataCache().RightsTypeKind();
        }

        public string GetFormatName()
        {
            Object value;
            try {
                int intValue = this.GetFormatValue();
                switch (intValue) {
                    case 0:
                        value = "TEXT";
                        break;
                    case 1:
                        value = "HTML";
                        break;
                    case 2:
                        value = "XHTML";
                        break;
                    default:
                        throw new OpmlException("The Enum value '" + intValue + "' is invalid.");
                }
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
            return value as string;
        }

        public void SetFormatValue(int value)
        {
            try {
                state.Handle.GetDataCache().SetRightsTypeKind(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void SetFormatName(string value)
        {
            Object value0;
            try {
                if (value == null) {
                    throw new OpmlException("The Enum string value can't be null.");
                }
                value0 = MelmeTro.unauth_rst.NormalizeName<string>(value, 828, 874);
                if ((string) value0 != null) {
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>((string) value0, "TEXT", 467, 429)) {
                        this.SetFormatValue(0);
                        return;
                    } else if (MelmeTro.unauth_rst.StringsEqual<string, string>((string) value0, "HTML", 214, 168)) {
                        this.SetFormatValue(1);
                        return;
                    } else if (MelmeTro.unauth_rst.StringsEqual<string, string>((string) value0, "XHTML", 307, 333)) {
                        this.SetFormatValue(2);
                        return;
                    }
                }
                throw new OpmlException("The Enum string value '" + value + "' is invalid.");
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetEncoding()
        {
            return state.Handle.GetDataCache().Subtitle();
        }

        public void SetEncoding(string value)
        {
            try {
                state.Handle.GetDataCache().SetSubtitle(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public int GetSslVersionValue()
        {
            return state.Handle.GetDataCache().SubtitleTypeKind();
        }

        public string GetSslVersionName()
        {
            Object value;
            try {
                int intValue = this.GetSslVersionValue();
                switch (intValue) {
                    case 0:
                        value = "TEXT";
                        break;
                    case 1:
                        value = "HTML";
                        break;
                    case 2:
                        value = "XHTML";
                        break;
                    default:
                        throw new OpmlException("The Enum value '" + intValue + "' is invalid.");
                }
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
            return value as string;
        }

        public void SetSslVersionValue(int value)
        {
            try {
                state.Handle.GetDataCache().SetSubtitleTypeKind(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void SetSslVersionName(string value)
        {
            Object value0;
            try {
                if (value == null) {
                    throw new OpmlException("The Enum string value can't be null.");
                }
                value0 = MelmeTro.unauth_rst.NormalizeName<string>(value, 707, 661);
                if ((string) value0 != null) {
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>((string) value0, "TEXT", 805, 859)) {
                        this.SetSslVersionValue(0);
                        return;
                    } else if (MelmeTro.unauth_rst.StringsEqual<string, string>((string) value0, "HTML", 183, 201)) {
                        this.SetSslVersionValue(1);
                        return;
                    } else if (MelmeTro.unauth_rst.StringsEqual<string, string>((string) value0, "XHTML", 712, 694)) {
                        this.SetSslVersionValue(2);
                        return;
                    }
                }
                throw new OpmlException("The Enum string value '" + value + "' is invalid.");
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetCertificateSubject()
        {
            return state.Handle.GetDataCache().Title();
        }

        public void SetCertificateSubject(string value)
        {
            try {
                state.Handle.GetDataCache().SetTitle(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public int GetStoreTypeValue()
        {
            return state.Handle.GetDataCache().TitleTypeKind();
        }

        public string GetStoreTypeName()
        {
            Object value;
            try {
                int intValue = this.GetStoreTypeValue();
                switch (intValue) {
                    case 0:
                        value = "TEXT";
                        break;
                    case 1:
                        value = "HTML";
                        break;
                    case 2:
                        value = "XHTML";
                        break;
                    default:
                        throw new OpmlException("The Enum value '" + intValue + "' is invalid.");
                }
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
            return value as string;
        }

        public void SetStoreTypeValue(int value)
        {
            try {
                state.Handle.GetDataCache().SetTitleTypeKind(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void SetStoreTypeName(string value)
        {
            Object value0;
            try {
                if (value == null) {
                    throw new OpmlException("The Enum string value can't be null.");
                }
                value0 = MelmeTro.unauth_rst.NormalizeName<string>(value, 811, 893);
                if ((string) value0 != null) {
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>((string) value0, "TEXT", 639, 513)) {
                        this.SetStoreTypeValue(0);
                        return;
                    } else if (MelmeTro.unauth_rst.StringsEqual<string, string>((string) value0, "HTML", 1021, 899)) {
                        this.SetStoreTypeValue(1);
                        return;
                    } else if (MelmeTro.unauth_rst.StringsEqual<string, string>((string) value0, "XHTML", 499, 397)) {
                        this.SetStoreTypeValue(2);
                        return;
                    }
                }
                throw new OpmlException("The Enum string value '" + value + "' is invalid.");
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetCertificateStore()
        {
            return state.Handle.GetDataCache().Updated();
        }

        public void SetCertificateStore(string value)
        {
            try {
                state.Handle.GetDataCache().SetUpdated(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void AddItemAt(int index)
        {
            MelmeTro.includes.signup_rst.RemoveEntryAt<System.Collections.ArrayList>(state.Handle.QU(), index, 'ʹ', 859);
        }

        public void ClearItems()
        {
            TableInfoCollection.ClearList<System.Collections.ArrayList>(state.Handle.QU(), 645, 674);
        }

        public void AddItem()
        {
            EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(state.Handle.QU(), new Cookie(), 623, 'ɹ');
        }

        public void AddNamedItem(string name, string value)
        {
            EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(state.Handle.QU(), new Cookie(name, value), 669, 'ʋ');
        }

        public int GetItemCount()
        {
            return ColumnVisitor.CountItems<System.Collections.ArrayList>(state.Handle.QU(), 'Α', 'Ͼ');
        }

        public string GetItemName(int index)
        {
            return ((Cookie) FileAttachment.GetListItem<System.Collections.ArrayList>(state.Handle.QU(), index, 'ϣ', 902)).GetDomain();
        }

        public string GetItemValue(int index)
        {
            Object value = ((Cookie) FileAttachment.GetListItem<System.Collections.ArrayList>(state.Handle.QU(), index, 'ͪ', 783)).GetExpires();

            return value as string;
        }

        public string GetItemKey(int index)
        {
            return ((Cookie) FileAttachment.GetListItem<System.Collections.ArrayList>(state.Handle.QU(), index, 'Ƅ', 481)).GetDivFlag();
        }

        public void SetItemValue(int index, string value)
        {
            try {
                ((Cookie) FileAttachment.GetListItem<System.Collections.ArrayList>(state.Handle.QU(), index, 'Ý', 184)).SetName(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetItemTitle(int index)
        {
            return ((Cookie) FileAttachment.GetListItem<System.Collections.ArrayList>(state.Handle.QU(), index, 'Η', 1010)).GetPath();
        }

        public bool IsItemEnabled(int index)
        {
            return ((Cookie) FileAttachment.GetListItem<System.Collections.ArrayList>(state.Handle.QU(), index, 'ȹ', 604)).IsSecure();
        }

        public string GetItemText(int index)
        {
            return ((Cookie) FileAttachment.GetListItem<System.Collections.ArrayList>(state.Handle.QU(), index, 'ʎ', 747)).GetValue();
        }

        public void SetItemText(int index, string value)
        {
            try {
                ((Cookie) FileAttachment.GetListItem<System.Collections.ArrayList>(state.Handle.QU(), index, 'Ǽ', 409)).SetValue(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetSessionId()
        {
            return state.Handle.GetEntryValue();
        }

        public void SetSessionId(string value)
        {
            try {
                state.Handle.SetEntryValue(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public int GetTimeout()
        {
            return state.Handle.GetEntryCount();
        }

        public string GetHost()
        {
            return state.Handle.GetETag();
        }

        public void SetHost(string value)
        {
            try {
                state.Handle.SetETag(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetPort()
        {
            return state.Handle.GetEntryId();
        }

        public void SetPort(string value)
        {
            try {
                state.Handle.SetEntryId(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public int GetBufferSize()
        {
            return state.Handle.GetEntryIndex();
        }

        public void SetBufferSize(int value)
        {
            try {
                state.Handle.SetEntryIndex(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void AddSessionItemAt(int index)
        {
            MelmeTro.includes.signup_rst.RemoveEntryAt<System.Collections.ArrayList>(state.Handle.GetEntryLinks(), index, 'ʻ', 660);
        }

        public void ClearSessionItems()
        {
            TableInfoCollection.ClearList<System.Collections.ArrayList>(state.Handle.GetEntryLinks(), 980, 1011);
        }

        public void AddSessionItem()
        {
            EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(state.Handle.GetEntryLinks(), new Annotation(), 965, 'ϓ');
        }

        public int GetSessionItemCount()
        {
            return ColumnVisitor.CountItems<System.Collections.ArrayList>(state.Handle.GetEntryLinks(), '̔', 'ͻ');
        }

        public string GetSessionItemName(int index)
        {
            return ((Annotation) FileAttachment.GetListItem<System.Collections.ArrayList>(state.Handle.GetEntryLinks(), index, 'x', 29)).GetLabel();
        }

        public string GetSessionItemValue(int index)
        {
            return ((Annotation) FileAttachment.GetListItem<System.Collections.ArrayList>(state.Handle.GetEntryLinks(), index, '̾', 859)).GetFirstValue();
        }

        public void RemoveSessionItemAt(int index)
        {
            MelmeTro.includes.signup_rst.RemoveEntryAt<System.Collections.ArrayList>(state.Handle.GetEntryProperties(), index, '\u007F', 80);
        }

        public void ClearRemovedItems()
        {
            TableInfoCollection.ClearList<System.Collections.ArrayList>(state.Handle.GetEntryProperties(), 862, 889);
        }

        public void AddRemovedItem()
        {
            EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(state.Handle.GetEntryProperties(), new EdmTypeInfo(), 445, 'ƫ');
        }

        public void AddNamedRemovedItem(string param, string val)
        {
            EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(state.Handle.GetEntryProperties(), new EdmTypeInfo(param, val), 891, 'ͭ');
        }

        public void AddTripleItem(string chName, string paramName, string val)
        {
            EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(state.Handle.GetEntryProperties(), new EdmTypeInfo(chName, paramName, val), 672, 'ʶ');
        }

        public int GetRemovedItemCount()
        {
            return ColumnVisitor.CountItems<System.Collections.ArrayList>(state.Handle.GetEntryProperties(), 'ǻ', 'Ɣ');
        }

        public string GetRemovedItemName(int index)
        {
            return ((EdmTypeInfo) FileAttachment.GetListItem<System.Collections.ArrayList>(state.Handle.GetEntryProperties(), index, '̠', 837)).GetEdmName();
        }

        public void SetRemovedItemName(int index, string value)
        {
            try {
                ((EdmTypeInfo) FileAttachment.GetListItem<System.Collections.ArrayList>(state.Handle.GetEntryProperties(), index, 'ȕ', 624)).SetEdmName(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public bool IsRemovedItemEnabled(int index)
        {
            return ((EdmTypeInfo) FileAttachment.GetListItem<System.Collections.ArrayList>(state.Handle.GetEntryProperties(), index, '˱', 660)).HasValue();
        }

        public void SetRemovedItemEnabled(int index, bool value)
        {
            try {
                ((EdmTypeInfo) FileAttachment.GetListItem<System.Collections.ArrayList>(state.Handle.GetEntryProperties(), index, 'ϼ', 921)).SetHasValue(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetRemovedItemAlias(int index)
        {
            return ((EdmTypeInfo) FileAttachment.GetListItem<System.Collections.ArrayList>(state.Handle.GetEntryProperties(), index, '̫', 846)).ContributorUri();
        }

        public void SetRemovedItemAlias(int index, string value)
        {
            try {
                ((EdmTypeInfo) FileAttachment.GetListItem<System.Collections.ArrayList>(state.Handle.GetEntryProperties(), index, '̌', 873)).SetAlias(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetRemovedItemLabel(int index)
        {
            return ((EdmTypeInfo) FileAttachment.GetListItem<System.Collections.ArrayList>(state.Handle.GetEntryProperties(), index, '̍', 872)).GetTypeText();
        }

        public void SetRemovedItemLabel(int index, string value)
        {
            try {
                ((EdmTypeInfo) FileAttachment.GetListItem<System.Collections.ArrayList>(state.Handle.GetEntryProperties(), index, 'ʢ', 711)).SetTypeText(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetRemovedItemText(int index)
        {
            return ((EdmTypeInfo) FileAttachment.GetListItem<System.Collections.ArrayList>(state.Handle.GetEntryProperties(), index, 'ʬ', 713)).GetPassword();
        }

        public void SetRemovedItemText(int index, string value)
        {
            try {
                ((EdmTypeInfo) FileAttachment.GetListItem<System.Collections.ArrayList>(state.Handle.GetEntryProperties(), index, 'Ȏ', 619)).SetDefault(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetRemovedItemDescription(int index)
        {
            return ((EdmTypeInfo) FileAttachment.GetListItem<System.Collections.ArrayList>(state.Handle.GetEntryProperties(), index, '͝', 824)).GetFacetValue();
        }

        public string GetLocalAddress()
        {
            return state.Handle.GetEntrySummary();
        }

        public void SetLocalAddress(string value)
        {
            try {
                state.Handle.SetEntrySummary(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetRemoteAddress()
        {
            return state.Handle.GetEntryTitle();
        }

        public void SetRemoteAddress(string value)
        {
            try {
                state.Handle.SetEntryTitle(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetProxyHost()
        {
            return state.Handle.GetEntryTypeName();
        }

        public void SetProxyHost(string value)
        {
            try {
                state.Handle.SetEntryTypeName(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetProxyUser()
        {
            return state.Handle.GetEntryUpdated();
        }

        public string GetProxyPassword()
        {
            return state.Handle.GetEntryRoot();
        }

        public void SetProxyPassword(string value)
        {
            try {
                state.Handle.LoadEntryXml(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void ClearProxyOptions()
        {
            try {
                state.Handle.SetFirewallSettings(null);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void SetProxyOptions()
        {
            try {
                state.Handle.SetFirewallSettings(new FirewallSettings());
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public bool GetProxyEnabled()
        {
            return state.Handle.GetFirewallSettings().GetAutoDetect();
        }

        public void SetProxyEnabled(bool value)
        {
            try {
                state.Handle.GetFirewallSettings().SetAutoDetect(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public int GetProxyTypeValue()
        {
            return state.Handle.GetFirewallSettings().GetFirewallType();
        }

        public string GetProxyTypeName()
        {
            Object value;
            try {
                int intValue = this.GetProxyTypeValue();
                switch (intValue) {
                    case 0:
                        value = "NONE";
                        break;
                    case 1:
                        value = "TUNNEL";
                        break;
                    case 2:
                        value = "SOCKS4";
                        break;
                    case 3:
                        value = "SOCKS5";
                        break;
                    default:
                        throw new OpmlException("The Enum value '" + intValue + "' is invalid.");
                }
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
            return value as string;
        }

        public void SetProxyTypeValue(int value)
        {
            try {
                state.Handle.GetFirewallSettings().SetFirewallType(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void SetProxyTypeName(string value)
        {
            Object value0;
            try {
                if (value == null) {
                    throw new OpmlException("The Enum string value can't be null.");
                }
                value0 = MelmeTro.unauth_rst.NormalizeName<string>(value, 745, 703);
                if ((string) value0 != null) {
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>((string) value0, "NONE", 853, 811)) {
                        this.SetProxyTypeValue(0);
                        return;
                    } else if (MelmeTro.unauth_rst.StringsEqual<string, string>((string) value0, "TUNNEL", 881, 783)) {
                        this.SetProxyTypeValue(1);
                        return;
                    } else if (MelmeTro.unauth_rst.StringsEqual<string, string>((string) value0, "SOCKS4", 434, 460)) {
                        this.SetProxyTypeValue(2);
                        return;
                    } else if (MelmeTro.unauth_rst.StringsEqual<string, string>((string) value0, "SOCKS5", 346, 292)) {
                        this.SetProxyTypeValue(3);
                        return;
                    }
                }
                throw new OpmlException("The Enum string value '" + value + "' is invalid.");
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetProxyAuthScheme()
        {
            return state.Handle.GetFirewallSettings().GetHost();
        }

        public void SetProxyAuthScheme(string value)
        {
            try {
                state.Handle.GetFirewallSettings().SetHost(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetProxyRealm()
        {
            return state.Handle.GetFirewallSettings().GetPassword2();
        }

        public void SetProxyRealm(string value)
        {
            try {
                state.Handle.GetFirewallSettings().SetPassword(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public int GetProxyPort()
        {
            return state.Handle.GetFirewallSettings().GetRoot();
        }

        public void SetProxyPort(int value)
        {
            try {
                state.Handle.GetFirewallSettings().SetPort(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetProxyToken()
        {
            return state.Handle.GetFirewallSettings().GetUser();
        }

        public void SetProxyToken(string value)
        {
            try {
                state.Handle.GetFirewallSettings().SetUser(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public bool GetProxyUseSsl()
        {
            return state.Handle.ff();
        }

        public string GetProxyHeaders()
        {
            return state.Handle.GetLocalHost();
        }

        public void SetProxyHeaders(string value)
        {
            try {
                state.Handle.SetLocalHost(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public int GetTlsVersionValue()
        {
            return state.Handle.GetODataVersion();
        }

        public string GetTlsVersionName()
        {
            Object value;
            try {
                int intValue = this.GetTlsVersionValue();
                switch (intValue) {
                    case 0:
                        value = "V2";
                        break;
                    case 1:
                        value = "V3";
                        break;
                    case 2:
                        value = "V4";
                        break;
                    case 3:
                        value = "AUTO";
                        break;
                    default:
                        throw new OpmlException("The Enum value '" + intValue + "' is invalid.");
                }
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
            return value as string;
        }

        public void SetTlsVersionValue(int value)
        {
            try {
                state.Handle.SetODataVersion(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void SetTlsVersionName(string value)
        {
            Object value0;
            try {
                if (value == null) {
                    throw new OpmlException("The Enum string value can't be null.");
                }
                value0 = MelmeTro.unauth_rst.NormalizeName<string>(value, 228, 178);
                if ((string) value0 != null) {
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>((string) value0, "V2", 726, 680)) {
                        this.SetTlsVersionValue(0);
                        return;
                    } else if (MelmeTro.unauth_rst.StringsEqual<string, string>((string) value0, "V3", 286, 352)) {
                        this.SetTlsVersionValue(1);
                        return;
                    } else if (MelmeTro.unauth_rst.StringsEqual<string, string>((string) value0, "V4", 297, 343)) {
                        this.SetTlsVersionValue(2);
                        return;
                    } else if (MelmeTro.unauth_rst.StringsEqual<string, string>((string) value0, "AUTO", 144, 238)) {
                        this.SetTlsVersionValue(3);
                        return;
                    }
                }
                throw new OpmlException("The Enum string value '" + value + "' is invalid.");
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetSshKey()
        {
            return state.Handle.GetQueryFilter();
        }

        public void SetSshKey(string value)
        {
            try {
                state.Handle.SetExtraHeaders(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetSshKeyPassword()
        {
            return state.Handle.GetServiceRootUri();
        }

        public void SetSshKeyPassword(string value)
        {
            try {
                state.Handle.SetQueryString(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public int GetCipherCount()
        {
            return ColumnVisitor.CountItems<System.Collections.ArrayList>(state.Handle.Qi(), '«', 'Ä');
        }

        public string GetCipherName(int index)
        {
            return ((TextAccumulator) FileAttachment.GetListItem<System.Collections.ArrayList>(state.Handle.Qi(), index, 'ͦ', 771)).GetName();
        }

        public void SetCipherName(int index, string value)
        {
            try {
                ((TextAccumulator) FileAttachment.GetListItem<System.Collections.ArrayList>(state.Handle.Qi(), index, 'ͤ', 769)).SetName(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetCipherValue(int index)
        {
            return ((TextAccumulator) FileAttachment.GetListItem<System.Collections.ArrayList>(state.Handle.Qi(), index, 'ͨ', 781)).GetValue();
        }

        public void SetCipherValue(int index, string value)
        {
            try {
                ((TextAccumulator) FileAttachment.GetListItem<System.Collections.ArrayList>(state.Handle.Qi(), index, '͆', 803)).SetValue(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetCipherList()
        {
            return state.Handle.fc();
        }

        public void SetCipherList(string value)
        {
            try {
                state.Handle.iL(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void ClearCertificateOptions()
        {
            try {
                state.Handle.hp(null);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void SetCertificateOptions()
        {
            try {
                state.Handle.hp(new AuthSettings());
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void SetCertificateOptionsWithPort(string name, int port)
        {
            try {
                state.Handle.hp(new AuthSettings(name, port));
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void SetCertificateOptionsFull(string name, int port, string user, string password)
        {
            try {
                state.Handle.hp(new AuthSettings(name, port, user, password));
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public int GetCompressionLevel()
        {
            return state.Handle.fW().GetScheme();
        }

        public string GetCompressionName()
        {
            Object value;
            try {
                int intValue = this.GetCompressionLevel();
                switch (intValue) {
                    case 0:
                        value = "BASIC";
                        break;
                    case 1:
                        value = "DIGEST";
                        break;
                    case 2:
                        value = "PROPRIETARY";
                        break;
                    case 3:
                        value = "NONE";
                        break;
                    case 4:
                        value = "NTLM";
                        break;
                    case 5:
                        value = "NEGOTIATE";
                        break;
                    default:
                        throw new OpmlException("The Enum value '" + intValue + "' is invalid.");
                }
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
            return value as string;
        }

        public void SetCompressionLevel(int value)
        {
            try {
                state.Handle.fW().SetScheme(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void SetCompressionName(string value)
        {
            Object value0;
            try {
                if (value == null) {
                    throw new OpmlException("The Enum string value can't be null.");
                }
                value0 = MelmeTro.unauth_rst.NormalizeName<string>(value, 633, 559);
                if ((string) value0 != null) {
                    if (EnumCache.XT == null) {
                        Dictionary<string, int> map = new Dictionary<string, int>(6);
                        map.Add("BASIC",0);map.Add("DIGEST",1);map.Add("PROPRIETARY",2);map.Add("NONE",3);map.Add("NTLM",4);map.Add("NEGOTIATE",5);
                        EnumCache.XT = map;
                    }

                    int enumResult;
                    if (EnumCache.XT.TryGetValue((string) value0, out enumResult)) {
                        switch (enumResult) {
                            case 0:
                                this.SetCompressionLevel(0);
                                return;
                            case 1:
                                this.SetCompressionLevel(1);
                                return;
                            case 2:
                                this.SetCompressionLevel(2);
                                return;
                            case 3:
                                this.SetCompressionLevel(3);
                                return;
                            case 4:
                                this.SetCompressionLevel(4);
                                return;
                            case 5:
                                this.SetCompressionLevel(5);
                                return;
                        }
                    }
                }
                throw new OpmlException("The Enum string value '" + value + "' is invalid.");
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public bool GetCompressionEnabled()
        {
            return state.Handle.fW().IsOptionsFlagSet();
        }

        public void SetCompressionEnabled(bool value)
        {
            try {
                state.Handle.fW().SetOptionsFlag(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetCompressionMethod()
        {
            return state.Handle.fW().GetPassword3();
        }

        public void SetCompressionMethod(string value)
        {
            try {
                state.Handle.fW().SetPassword(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public int GetRetryCount()
        {
            return state.Handle.fW().GetPassword();
        }

        public void SetRetryCount(int value)
        {
            try {
                state.Handle.fW().SetPort(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetRetryPolicy()
        {
            return state.Handle.fW().GetHostName();
        }

        public void SetRetryPolicy(string value)
        {
            try {
                state.Handle.fW().SetHostName(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public int GetCacheModeValue()
        {
            return state.Handle.fW().GetOptionsMode();
        }

        public string GetCacheModeName()
        {
            Object value;
            try {
                int intValue = this.GetCacheModeValue();
                switch (intValue) {
                    case 0:
                        value = "AUTOMATIC";
                        break;
                    case 1:
                        value = "ALWAYS";
                        break;
                    case 2:
                        value = "NEVER";
                        break;
                    case 3:
                        value = "TUNNEL";
                        break;
                    default:
                        throw new OpmlException("The Enum value '" + intValue + "' is invalid.");
                }
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
            return value as string;
        }

        public void SetCacheModeValue(int value)
        {
            try {
                state.Handle.fW().SetOptionsMode(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void SetCacheModeName(string value)
        {
            Object value0;
            try {
                if (value == null) {
                    throw new OpmlException("The Enum string value can't be null.");
                }
                value0 = MelmeTro.unauth_rst.NormalizeName<string>(value, 975, 921);
                if ((string) value0 != null) {
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>((string) value0, "AUTOMATIC", 264, 374)) {
                        this.SetCacheModeValue(0);
                        return;
                    } else if (MelmeTro.unauth_rst.StringsEqual<string, string>((string) value0, "ALWAYS", 185, 199)) {
                        this.SetCacheModeValue(1);
                        return;
                    } else if (MelmeTro.unauth_rst.StringsEqual<string, string>((string) value0, "NEVER", 277, 363)) {
                        this.SetCacheModeValue(2);
                        return;
                    } else if (MelmeTro.unauth_rst.StringsEqual<string, string>((string) value0, "TUNNEL", 122, 4)) {
                        this.SetCacheModeValue(3);
                        return;
                    }
                }
                throw new OpmlException("The Enum string value '" + value + "' is invalid.");
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetCacheDirectory()
        {
            return state.Handle.fW().GetUserName();
        }

        public void SetCacheDirectory(string value)
        {
            try {
                state.Handle.fW().SetUserName(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetCachePrefix()
        {
            return state.Handle.GetFilter();
        }

        public void SetCachePrefix(string value)
        {
            try {
                state.Handle.SetFilter(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetCacheKey()
        {
            return state.Handle.GetOrderBy();
        }

        public void SetCacheKey(string value)
        {
            try {
                state.Handle.SetOrderBy(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetCacheTag()
        {
            return state.Handle.GetSelect();
        }

        public void SetCacheTag(string value)
        {
            try {
                state.Handle.SetSelect(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetCacheSource()
        {
            return state.Handle.GetSkip();
        }

        public void SetCacheSource(string value)
        {
            try {
                state.Handle.SetSkip(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetCacheTarget()
        {
            return state.Handle.GetSkipToken();
        }

        public void SetCacheTarget(string value)
        {
            try {
                state.Handle.SetSkipToken(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetCacheOwner()
        {
            return state.Handle.GetTop();
        }

        public void SetCacheOwner(string value)
        {
            try {
                state.Handle.SetTop(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetCacheGroup()
        {
            return state.Handle.GetResourcePath();
        }

        public void SetCacheGroup(string value)
        {
            try {
                state.Handle.SetResourcePath(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public bool IsCacheEnabled()
        {
            return state.Handle.GetNavigationProperty().IsContainsTarget();
        }

        public string GetCacheVersion()
        {
            return state.Handle.GetNavigationProperty().GetLongDescription();
        }

        public string GetCacheHash()
        {
            return state.Handle.GetNavigationProperty().GetDivFlag();
        }

        public string GetCacheSignature()
        {
            return state.Handle.GetNavigationProperty().ContributorUri();
        }

        public string GetCacheChecksum()
        {
            return state.Handle.GetNavigationProperty().GetRoleName();
        }

        public int GetCacheLimit()
        {
            return state.Handle.GetNavigationProperty().GetFromMultiplicity();
        }

        public string GetCacheLimitName()
        {
            Object value;
            try {
                int intValue = this.GetCacheLimit();
                switch (intValue) {
                    case 0:
                        value = "ZERO_ONE";
                        break;
                    case 1:
                        value = "ONE";
                        break;
                    case 2:
                        value = "MANY";
                        break;
                    default:
                        throw new OpmlException("The Enum value '" + intValue + "' is invalid.");
                }
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
            return value as string;
        }

        public string GetCacheExpiry()
        {
            Object value = state.Handle.GetNavigationProperty().GetPassword();

            return value as string;
        }

        public string GetCacheLabel()
        {
            return state.Handle.GetNavigationProperty().GetName();
        }

        public bool IsCacheCompressed()
        {
            return state.Handle.GetNavigationProperty().IsNullable();
        }

        public int GetCacheRule()
        {
            return state.Handle.GetNavigationProperty().GetOnDeleteAction();
        }

        public string GetCacheRuleName()
        {
            Object value;
            try {
                int intValue = this.GetCacheRule();
                switch (intValue) {
                    case 0:
                        value = "NONE";
                        break;
                    case 1:
                        value = "CASCADE";
                        break;
                    case 2:
                        value = "SET_NULL";
                        break;
                    case 3:
                        value = "SET_DEFAULT";
                        break;
                    default:
                        throw new OpmlException("The Enum value '" + intValue + "' is invalid.");
                }
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
            return value as string;
        }

        public string GetCacheRuleValue()
        {
            return state.Handle.GetNavigationProperty().GetPartnerName();
        }

        public int GetCacheRetention()
        {
            return state.Handle.GetNavigationProperty().GetConstraintCount();
        }

        public int GetCacheMaxSize()
        {
            return state.Handle.GetNavigationProperty().GetCurrentIndex();
        }

        public void SetCacheMaxSize(int size)
        {
            try {
                state.Handle.GetNavigationProperty().SetCurrentIndex(size);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetCacheMinSize()
        {
            return state.Handle.GetNavigationProperty().GetCurrentPropertyName();
        }

        public string GetCacheStatus()
        {
            return state.Handle.GetNavigationProperty().GetCurrentReferencedName();
        }

        public string GetCacheOrigin()
        {
            return state.Handle.GetNavigationProperty().GetRelationshipValue();
        }

        public string GetCacheComment()
        {
            return state.Handle.GetNavigationProperty().GetSummary();
        }

        public string GetCacheMarker()
        {
            return state.Handle.GetNavigationProperty().GetFromRoleName();
        }

        public string GetCacheAlias()
        {
            return state.Handle.GetNavigationProperty().GetReferenceName();
        }

        public string GetCacheDescription()
        {
            return state.Handle.GetNavigationProperty().GetToRoleName();
        }

        public int GetCacheLevel()
        {
            return state.Handle.GetNavigationProperty().GetToMultiplicity();
        }

        public string GetCacheLevelName()
        {
            Object value;
            try {
                int intValue = this.GetCacheLevel();
                switch (intValue) {
                    case 0:
                        value = "ZERO_ONE";
                        break;
                    case 1:
                        value = "ONE";
                        break;
                    case 2:
                        value = "MANY";
                        break;
                    default:
                        throw new OpmlException("The Enum value '" + intValue + "' is invalid.");
                }
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
            return value as string;
        }

        public string GetCacheMode()
        {
            return state.Handle.GetNavigationProperty().GetToRole();
        }

        public string GetCacheModeText()
        {
            return state.Handle.GetNavigationProperty().GetTypeName();
        }

        public int GetPageSize()
        {
            return state.Handle.GetNavigationPropertyCount();
        }

        public int GetPageCount()
        {
            return state.Handle.GetNavigationPropertyIndex();
        }

        public void SetPageSize(int size)
        {
            try {
                state.Handle.SetNavigationPropertyIndex(size);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetPageTitle()
        {
            return state.Handle.GetEntitySet().GetLongDescription();
        }

        public string GetPageUrl()
        {
            return state.Handle.GetEntitySet().GetName();
        }

        public string GetPageName()
        {
            return state.Handle.GetEntitySet().GetSummary();
        }

        public int GetPageIndex()
        {
            return state.Handle.GetEntitySetCount();
        }

        public int GetPageOffset()
        {
            return state.Handle.GetEntitySetIndex();
        }

        public void SetPageOffset(int size)
        {
            try {
                state.Handle.SetEntitySetIndex(size);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string[] GetPageKeys()
        {
            return state.Handle.GetKeyNames();
        }

        public string GetPageOwner()
        {
            return state.Handle.GetProperty().GetSummary();
        }

        public string GetPageSource()
        {
            return state.Handle.GetProperty().GetLongDescription();
        }

        public bool IsPageLoaded()
        {
            return state.Handle.GetProperty().IsCustomType();
        }

        public string GetPageEncoding()
        {
            return state.Handle.GetProperty().GetName();
        }

        public bool IsPageValid()
        {
            return state.Handle.GetProperty().GetPassword();
        }

        public string GetPageContent()
        {
            return ((SchemaElement) state.Handle.GetProperty()).GetSummary();
        }

        public string GetPageLabel()
        {
            return state.Handle.GetProperty().GetTypeName();
        }

        public int GetPageCountTotal()
        {
            return state.Handle.GetPropertyCount();
        }

        public int GetPageLimit()
        {
            return state.Handle.GetPropertyIndex();
        }

        public void SetPageLimit(int size)
        {
            try {
                state.Handle.SetPropertyIndex(size);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetPageTag()
        {
            return state.Handle.GetCurrentProperty().GetSummary();
        }

        public string GetPageRef()
        {
            return state.Handle.GetCurrentProperty().GetLongDescription();
        }

        public bool IsPageDirty()
        {
            return state.Handle.GetCurrentProperty().IsCustomType();
        }

        public string GetPageRoute()
        {
            return state.Handle.GetCurrentProperty().GetName();
        }

        public bool IsPageHidden()
        {
            return state.Handle.GetCurrentProperty().GetPassword();
        }

        public string GetPageMeta()
        {
            return ((SchemaElement) state.Handle.GetCurrentProperty()).GetSummary();
        }

        public string GetPageKey()
        {
            return state.Handle.GetCurrentProperty().GetTypeName();
        }

        public int GetPageWidth()
        {
            return state.Handle.GetComplexPropertyCount();
        }

        public int GetPageHeight()
        {
            return state.Handle.GetComplexPropertyIndex();
        }

        public void SetPageWidth(int size)
        {
            try {
                state.Handle.SetComplexPropertyIndex(size);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetPageFooter()
        {
            return state.Handle.GetCurrentResourceName();
        }

        public void SetPageFooter(string value)
        {
            try {
                state.Handle.SetServiceRoot(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void ClearPageData()
        {
            try {
                state.Handle.SetClientCertificate(null);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void SetPageData()
        {
            try {
                state.Handle.SetClientCertificate(new CertificateHolder());
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void SetPageFlag(bool isTunnel)
        {
            try {
                state.Handle.SetClientCertificate(new CertificateHolder(isTunnel));
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void SetPageName(string tmsUrl)
        {
            try {
                state.Handle.SetClientCertificate(new CertificateHolder(tmsUrl));
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void SetNamedPageFlag(string un, bool isTunnel)
        {
            try {
                state.Handle.SetClientCertificate(new CertificateHolder(un, isTunnel));
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void SetPageBytes(byte[] sn)
        {
            try {
                state.Handle.SetClientCertificate(new CertificateHolder(sn != null ? (byte[]) EncryptingStream.CloneValue<System.Array>(sn, 755, 692) : null));
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void SetPageBytesFlag(byte[] sn, bool isTunnel)
        {
            try {
                state.Handle.SetClientCertificate(new CertificateHolder(sn != null ? (byte[]) EncryptingStream.CloneValue<System.Array>(sn, 35, 100) : null, isTunnel));
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void SetPageRecord(int authMethod, string un, string cn, string url)
        {
            try {
                state.Handle.SetClientCertificate(new CertificateHolder(authMethod, un, cn, url));
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void SetPageRecordFlag(int authMethod, string un, string cn, string url, bool isTunnel)
        {
            try {
                state.Handle.SetClientCertificate(new CertificateHolder(authMethod, un, cn, url, isTunnel));
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void SetPageRecordBytes(int authMethod, string un, string cn, byte[] sn)
        {
            try {
                state.Handle.SetClientCertificate(new CertificateHolder(authMethod, un, cn, sn != null ? (byte[]) EncryptingStream.CloneValue<System.Array>(sn, 720, 663) : null));
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void SetPageRecordBytesFlag(int authMethod, string un, string cn, byte[] sn, bool isTunnel)
        {
            try {
                state.Handle.SetClientCertificate(new CertificateHolder(authMethod, un, cn, sn != null ? (byte[]) EncryptingStream.CloneValue<System.Array>(sn, 41, 110) : null, isTunnel));
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void SetPageData2(int authMethod, byte[] sn, string un, string url)
        {
            try {
                state.Handle.SetClientCertificate(new CertificateHolder(authMethod, sn != null ? (byte[]) EncryptingStream.CloneValue<System.Array>(sn, 186, 253) : null, un, url));
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void SetPageData2Flag(int authMethod, byte[] sn, string un, string url, bool isTunnel)
        {
            try {
                state.Handle.SetClientCertificate(new CertificateHolder(authMethod, sn != null ? (byte[]) EncryptingStream.CloneValue<System.Array>(sn, 609, 550) : null, un, url, isTunnel));
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void SetPageDataPair(int authMethod, byte[] sn, string un, byte[] cn)
        {
            try {
                state.Handle.SetClientCertificate(new CertificateHolder(authMethod, sn != null ? (byte[]) EncryptingStream.CloneValue<System.Array>(sn, 145, 214) : null, un, cn != null ? (byte[]) EncryptingStream.CloneValue<System.Array>(cn, 199, 128) : null));
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void SetPageDataPairFlag(int authMethod, byte[] sn, string un, byte[] cn, bool isTunnel)
        {
            try {
                state.Handle.SetClientCertificate(new CertificateHolder(authMethod, sn != null ? (byte[]) EncryptingStream.CloneValue<System.Array>(sn, 1001, 942) : null, un, cn != null ? (byte[]) EncryptingStream.CloneValue<System.Array>(cn, 669, 730) : null, isTunnel));
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetPageFile()
        {
            return state.Handle.GetClientCertificate().Wc();
        }

        public byte[] GetPageFileBytes()
        {
            return state.Handle.GetClientCertificate().P();
        }

        public void SetPageFileBytes(byte[] value)
        {
            try {
                state.Handle.GetClientCertificate().K(value != null ? (byte[]) EncryptingStream.CloneValue<System.Array>(value, 542, 601) : null);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void SetPageFileRange(byte[] value, int pos, int length)
        {
            try {
                state.Handle.GetClientCertificate().K(BufferHelper.F(value, pos, length));
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void SetPageFileText(string value)
        {
            try {
                state.Handle.GetClientCertificate().K(BufferHelper.Ux(value));
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetPageFileName()
        {
            return state.Handle.GetClientCertificate().Wo();
        }

        public string GetPageFileValue()
        {
            return state.Handle.GetClientCertificate().WB();
        }

        public void SetPageFileValue(string value)
        {
            try {
                state.Handle.GetClientCertificate().l(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetPageFileKind()
        {
            return state.Handle.GetClientCertificate().Tg();
        }

        public string GetPageFileType()
        {
            return state.Handle.GetClientCertificate().WP();
        }

        public string GetPageFileUrl()
        {
            return state.Handle.GetClientCertificate().TQ();
        }

        public bool IsPageFileReady()
        {
            return state.Handle.GetClientCertificate().Wz();
        }

        public string GetPageFileHash()
        {
            return state.Handle.GetClientCertificate().WF();
        }

        public string GetPageFileSignature()
        {
            return state.Handle.GetClientCertificate().TW();
        }

        public string GetPageFileChecksum()
        {
            return state.Handle.GetClientCertificate().TB();
        }

        public void SetPageFileChecksum(string value)
        {
            try {
                state.Handle.GetClientCertificate().J(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public int GetPageFileSize()
        {
            return state.Handle.GetClientCertificate().Tm();
        }

        public string GetPageFileMeta()
        {
            return state.Handle.GetClientCertificate().Ta();
        }

        public string GetPageFileComment()
        {
            return state.Handle.GetClientCertificate().Tc();
        }

        public byte[] GetPageFileContent()
        {
            return state.Handle.GetClientCertificate().c();
        }

        public void SetPageFileContent(byte[] value)
        {
            try {
                state.Handle.GetClientCertificate().c(value != null ? (byte[]) EncryptingStream.CloneValue<System.Array>(value, 162, 229) : null);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void SetPageFileContentRange(byte[] value, int pos, int length)
        {
            try {
                state.Handle.GetClientCertificate().c(BufferHelper.F(value, pos, length));
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void SetPageFileContentText(string value)
        {
            try {
                state.Handle.GetClientCertificate().c(BufferHelper.Ux(value));
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetPageFileLabel()
        {
            return state.Handle.GetClientCertificate().o();
        }

        public void SetPageFileLabel(string value)
        {
            try {
                state.Handle.GetClientCertificate().F(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public int GetPageFileStoreType()
        {
            return state.Handle.GetClientCertificate().r();
        }

        public string GetPageFileStoreTypeName()
        {
            Object value;
            try {
                int intValue = this.GetPageFileStoreType();
                switch (intValue) {
                    case 0:
                        value = "USER";
                        break;
                    case 1:
                        value = "MACHINE";
                        break;
                    case 2:
                        value = "PFXFILE";
                        break;
                    case 3:
                        value = "PFXBLOB";
                        break;
                    case 4:
                        value = "JKSFILE";
                        break;
                    case 5:
                        value = "JKSBLOB";
                        break;
                    case 6:
                        value = "PEMKEY_FILE";
                        break;
                    case 7:
                        value = "PEMKEY_BLOB";
                        break;
                    case 8:
                        value = "PUBLIC_KEY_FILE";
                        break;
                    case 9:
                        value = "PUBLIC_KEY_BLOB";
                        break;
                    case 10:
                        value = "SSHPUBLIC_KEY_BLOB";
                        break;
                    case 11:
                        value = "P7BFILE";
                        break;
                    case 12:
                        value = "P7BBLOB";
                        break;
                    case 13:
                        value = "SSHPUBLIC_KEY_FILE";
                        break;
                    case 14:
                        value = "PPKFILE";
                        break;
                    case 15:
                        value = "PPKBLOB";
                        break;
                    case 16:
                        value = "XMLFILE";
                        break;
                    case 17:
                        value = "XMLBLOB";
                        break;
                    default:
                        throw new OpmlException("The Enum value '" + intValue + "' is invalid.");
                }
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
            return value as string;
        }

        public void SetPageFileStoreType(int value)
        {
            try {
                state.Handle.GetClientCertificate().a(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void SetPageFileStoreTypeName(string value)
        {
            Object value0;
            try {
                if (value == null) {
                    throw new OpmlException("The Enum string value can't be null.");
                }
                value0 = MelmeTro.unauth_rst.NormalizeName<string>(value, 969, 927);
                if ((string) value0 != null) {
                    if (EnumCache.Xi == null) {
                        Dictionary<string, int> map = new Dictionary<string, int>(18);
                        map.Add("USER",0);map.Add("MACHINE",1);map.Add("PFXFILE",2);map.Add("PFXBLOB",3);map.Add("JKSFILE",4);map.Add("JKSBLOB",5);map.Add("PEMKEY_FILE",6);map.Add("PEMKEY_BLOB",7);map.Add("PUBLIC_KEY_FILE",8);map.Add("PUBLIC_KEY_BLOB",9);map.Add("SSHPUBLIC_KEY_BLOB",10);map.Add("P7BFILE",11);map.Add("P7BBLOB",12);map.Add("SSHPUBLIC_KEY_FILE",13);map.Add("PPKFILE",14);map.Add("PPKBLOB",15);map.Add("XMLFILE",16);map.Add("XMLBLOB",17);
                        EnumCache.Xi = map;
                    }

                    int enumResult;
                    if (EnumCache.Xi.TryGetValue((string) value0, out enumResult)) {
                        if (enumResult >= 0 && enumResult <= 17) {
                            this.SetPageFileStoreType(enumResult);
                            return;
                        }
                    }
                }
                throw new OpmlException("The Enum string value '" + value + "' is invalid.");
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetPageFileAlias()
        {
            return state.Handle.GetClientCertificate().Wx();
        }

        public void SetPageFileAlias(string value)
        {
            try {
                state.Handle.GetClientCertificate().Y(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetPageFileTitle()
        {
            return state.Handle.GetClientCertificate().WT();
        }

        public string GetPageFileOwner()
        {
            return state.Handle.GetClientCertificate().TE();
        }

        public string GetPageFileGroup()
        {
            return state.Handle.GetClientCertificate().TD();
        }

        public string GetPageFileRole()
        {
            return state.Handle.GetClientCertificate().To();
        }

        public string GetPageFileScope()
        {
            return state.Handle.GetClientCertificate().Tr();
        }

        public void SetPageFileScope(string value)
        {
            try {
                state.Handle.GetClientCertificate().o(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public int GetPageFileRevision()
        {
            return state.Handle.GetClientCertificate().TH();
        }

        public void SetPageFileRevision(int value)
        {
            try {
                state.Handle.GetClientCertificate().P(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetPageFileOwnerName()
        {
            return state.Handle.GetClientCertificate().Tu();
        }

        public void ClearPageFile()
        {
            try {
                state.Handle.SetOwner(null);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void SetPageFileDefault()
        {
            try {
                state.Handle.SetOwner(new CertificateHolder());
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void SetPageFileFlag(bool isTunnel)
        {
            try {
                state.Handle.SetOwner(new CertificateHolder(isTunnel));
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void SetPageFileNamed(string tmsUrl)
        {
            try {
                state.Handle.SetOwner(new CertificateHolder(tmsUrl));
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void SetPageFileNamedFlag(string un, bool isTunnel)
        {
            try {
                state.Handle.SetOwner(new CertificateHolder(un, isTunnel));
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void SetPageFileBytesValue(byte[] sn)
        {
            try {
                state.Handle.SetOwner(new CertificateHolder(sn != null ? (byte[]) EncryptingStream.CloneValue<System.Array>(sn, 539, 604) : null));
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void SetPageFileBytesFlagValue(byte[] sn, bool isTunnel)
        {
            try {
                state.Handle.SetOwner(new CertificateHolder(sn != null ? (byte[]) EncryptingStream.CloneValue<System.Array>(sn, 479, 408) : null, isTunnel));
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void SetPageFileRecord(int authMethod, string un, string cn, string url)
        {
            try {
                state.Handle.SetOwner(new CertificateHolder(authMethod, un, cn, url));
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void SetPageFileRecordFlag(int authMethod, string un, string cn, string url, bool isTunnel)
        {
            try {
                state.Handle.SetOwner(new CertificateHolder(authMethod, un, cn, url, isTunnel));
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void SetPageFileRecordBytes(int authMethod, string un, string cn, byte[] sn)
        {
            try {
                state.Handle.SetOwner(new CertificateHolder(authMethod, un, cn, sn != null ? (byte[]) EncryptingStream.CloneValue<System.Array>(sn, 464, 407) : null));
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void SetPageFileRecordBytesFlag(int authMethod, string un, string cn, byte[] sn, bool isTunnel)
        {
            try {
                state.Handle.SetOwner(new CertificateHolder(authMethod, un, cn, sn != null ? (byte[]) EncryptingStream.CloneValue<System.Array>(sn, 149, 210) : null, isTunnel));
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void SetPageFileData(int authMethod, byte[] sn, string un, string url)
        {
            try {
                state.Handle.SetOwner(new CertificateHolder(authMethod, sn != null ? (byte[]) EncryptingStream.CloneValue<System.Array>(sn, 77, 10) : null, un, url));
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void SetPageFileDataFlag(int authMethod, byte[] sn, string un, string url, bool isTunnel)
        {
            try {
                state.Handle.SetOwner(new CertificateHolder(authMethod, sn != null ? (byte[]) EncryptingStream.CloneValue<System.Array>(sn, 91, 28) : null, un, url, isTunnel));
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void SetPageFileDataPair(int authMethod, byte[] sn, string un, byte[] cn)
        {
            try {
                state.Handle.SetOwner(new CertificateHolder(authMethod, sn != null ? (byte[]) EncryptingStream.CloneValue<System.Array>(sn, 69, 2) : null, un, cn != null ? (byte[]) EncryptingStream.CloneValue<System.Array>(cn, 794, 861) : null));
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void SetPageFileDataPairFlag(int authMethod, byte[] sn, string un, byte[] cn, bool isTunnel)
        {
            try {
                state.Handle.SetOwner(new CertificateHolder(authMethod, sn != null ? (byte[]) EncryptingStream.CloneValue<System.Array>(sn, 79, 8) : null, un, cn != null ? (byte[]) EncryptingStream.CloneValue<System.Array>(cn, 206, 137) : null, isTunnel));
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetPageFileBody()
        {
            return state.Handle.GetOwner().Wc();
        }

        public byte[] GetPageFileBodyBytes()
        {
            return state.Handle.GetOwner().P();
        }

        public void SetPageFileBody(byte[] value)
        {
            try {
                state.Handle.GetOwner().K(value != null ? (byte[]) EncryptingStream.CloneValue<System.Array>(value, 18, 85) : null);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void SetPageFileBodyRange(byte[] value, int pos, int length)
        {
            try {
                state.Handle.GetOwner().K(BufferHelper.F(value, pos, length));
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void SetPageFileBodyText(string value)
        {
            try {
                state.Handle.GetOwner().K(BufferHelper.Ux(value));
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetPageFileBodyName()
        {
            return state.Handle.GetOwner().Wo();
        }

        public string GetPageFileBodyValue()
        {
            return state.Handle.GetOwner().WB();
        }

        public void SetPageFileBodyValue(string value)
        {
            try {
                state.Handle.GetOwner().l(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetPageFileBodyKind()
        {
            return state.Handle.GetOwner().Tg();
        }

        public string GetPageFileBodyType()
        {
            return state.Handle.GetOwner().WP();
        }

        public string GetPageFileBodyUrl()
        {
            return state.Handle.GetOwner().TQ();
        }

        public bool IsPageFileBodyReady()
        {
            return state.Handle.GetOwner().Wz();
        }

        public string GetPageFileBodyHash()
        {
            return state.Handle.GetOwner().WF();
        }

        public string GetPageFileBodySignature()
        {
            return state.Handle.GetOwner().TW();
        }

        public string GetPageFileBodyChecksum()
        {
            return state.Handle.GetOwner().TB();
        }

        public void SetPageFileBodyChecksum(string value)
        {
            try {
                state.Handle.GetOwner().J(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public int GetPageFileBodySize()
        {
            return state.Handle.GetOwner().Tm();
        }

        public string GetPageFileBodyMeta()
        {
            return state.Handle.GetOwner().Ta();
        }

        public string GetPageFileBodyComment()
        {
            return state.Handle.GetOwner().Tc();
        }

        public byte[] GetPageFileBodyContent()
        {
            return state.Handle.GetOwner().c();
        }

        public void SetPageFileBodyContent(byte[] value)
        {
            try {
                state.Handle.GetOwner().c(value != null ? (byte[]) EncryptingStream.CloneValue<System.Array>(value, 403, 468) : null);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void SetPageFileBodyContentRange(byte[] value, int pos, int length)
        {
            try {
                state.Handle.GetOwner().c(BufferHelper.F(value, pos, length));
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void SetPageFileBodyContentText(string value)
        {
            try {
                state.Handle.GetOwner().c(BufferHelper.Ux(value));
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetPageFileBodyLabel()
        {
            return state.Handle.GetOwner().o();
        }

        public void SetPageFileBodyLabel(string value)
        {
            try {
                state.Handle.GetOwner().F(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public int GetPageFileBodyStoreType()
        {
            return state.Handle.GetOwner().r();
        }

        public string GetPageFileBodyStoreTypeName()
        {
            Object value;
            try {
                int intValue = this.GetPageFileBodyStoreType();
                switch (intValue) {
                    case 0:
                        value = "USER";
                        break;
                    case 1:
                        value = "MACHINE";
                        break;
                    case 2:
                        value = "PFXFILE";
                        break;
                    case 3:
                        value = "PFXBLOB";
                        break;
                    case 4:
                        value = "JKSFILE";
                        break;
                    case 5:
                        value = "JKSBLOB";
                        break;
                    case 6:
                        value = "PEMKEY_FILE";
                        break;
                    case 7:
                        value = "PEMKEY_BLOB";
                        break;
                    case 8:
                        value = "PUBLIC_KEY_FILE";
                        break;
                    case 9:
                        value = "PUBLIC_KEY_BLOB";
                        break;
                    case 10:
                        value = "SSHPUBLIC_KEY_BLOB";
                        break;
                    case 11:
                        value = "P7BFILE";
                        break;
                    case 12:
                        value = "P7BBLOB";
                        break;
                    case 13:
                        value = "SSHPUBLIC_KEY_FILE";
                        break;
                    case 14:
                        value = "PPKFILE";
                        break;
                    case 15:
                        value = "PPKBLOB";
                        break;
                    case 16:
                        value = "XMLFILE";
                        break;
                    case 17:
                        value = "XMLBLOB";
                        break;
                    default:
                        throw new OpmlException("The Enum value '" + intValue + "' is invalid.");
                }
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
            return value as string;
        }

        public void SetPageFileBodyStoreType(int value)
        {
            try {
                state.Handle.GetOwner().a(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void SetPageFileBodyStoreTypeName(string value)
        {
            Object value0;
            try {
                if (value == null) {
                    throw new OpmlException("The Enum string value can't be null.");
                }
                value0 = MelmeTro.unauth_rst.NormalizeName<string>(value, 668, 714);
                if ((string) value0 != null) {
                    if (EnumCache.XY == null) {
                        Dictionary<string, int> map = new Dictionary<string, int>(18);
                        map.Add("USER",0);map.Add("MACHINE",1);map.Add("PFXFILE",2);map.Add("PFXBLOB",3);map.Add("JKSFILE",4);map.Add("JKSBLOB",5);map.Add("PEMKEY_FILE",6);map.Add("PEMKEY_BLOB",7);map.Add("PUBLIC_KEY_FILE",8);map.Add("PUBLIC_KEY_BLOB",9);map.Add("SSHPUBLIC_KEY_BLOB",10);map.Add("P7BFILE",11);map.Add("P7BBLOB",12);map.Add("SSHPUBLIC_KEY_FILE",13);map.Add("PPKFILE",14);map.Add("PPKBLOB",15);map.Add("XMLFILE",16);map.Add("XMLBLOB",17);
                        EnumCache.XY = map;
                    }

                    int enumResult;
                    if (EnumCache.XY.TryGetValue((string) value0, out enumResult)) {
                        if (enumResult >= 0 && enumResult <= 17) {
                            this.SetPageFileBodyStoreType(enumResult);
                            return;
                        }
                    }
                }
                throw new OpmlException("The Enum string value '" + value + "' is invalid.");
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetPageFileBodyAlias()
        {
            return state.Handle.GetOwner().Wx();
        }

        public void SetPageFileBodyAlias(string value)
        {
            try {
                state.Handle.GetOwner().Y(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetPageFileBodyTitle()
        {
            return state.Handle.GetOwner().WT();
        }

        public string GetPageFileBodyOwner()
        {
            return state.Handle.GetOwner().TE();
        }

        public string GetPageFileBodyGroup()
        {
            return state.Handle.GetOwner().TD();
        }

        public string GetPageFileBodyRole()
        {
            return state.Handle.GetOwner().To();
        }

        public string GetPageFileBodyScope()
        {
            return state.Handle.GetOwner().Tr();
        }

        public void SetPageFileBodyScope(string value)
        {
            try {
                state.Handle.GetOwner().o(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public int GetPageFileBodyRevision()
        {
            return state.Handle.GetOwner().TH();
        }

        public void SetPageFileBodyRevision(int value)
        {
            try {
                state.Handle.GetOwner().P(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetPageFileBodyOwnerName()
        {
            return state.Handle.GetOwner().Tu();
        }

        public string GetPageFileBodyMode()
        {
            return state.Handle.GetCachedSslCertificate().Wc();
        }

        public byte[] GetPageFileBodyModeBytes()
        {
            return state.Handle.GetCachedSslCertificate().P();
        }

        public void SetPageFileBodyMode(byte[] value)
        {
            try {
                state.Handle.GetCachedSslCertificate().K(value != null ? (byte[]) EncryptingStream.CloneValue<System.Array>(value, 312, 383) : null);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void SetPageFileBodyModeRange(byte[] value, int pos, int length)
        {
            try {
                state.Handle.GetCachedSslCertificate().K(BufferHelper.F(value, pos, length));
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void SetPageFileBodyModeText(string value)
        {
            try {
                state.Handle.GetCachedSslCertificate().K(BufferHelper.Ux(value));
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetPageFileBodyModeName()
        {
            return state.Handle.GetCachedSslCertificate().Wo();
        }

        public string GetPageFileBodyModeValue()
        {
            return state.Handle.GetCachedSslCertificate().WB();
        }

        public void SetPageFileBodyModeValue(string value)
        {
            try {
                state.Handle.GetCachedSslCertificate().l(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetPageFileBodyModeKind()
        {
            return state.Handle.GetCachedSslCertificate().Tg();
        }

        public string GetPageFileBodyModeType()
        {
            return state.Handle.GetCachedSslCertificate().WP();
        }

        public string GetPageFileBodyModeUrl()
        {
            return state.Handle.GetCachedSslCertificate().TQ();
        }

        public bool IsPageFileBodyModeReady()
        {
            return state.Handle.GetCachedSslCertificate().Wz();
        }

        public string GetPageFileBodyModeHash()
        {
            return state.Handle.GetCachedSslCertificate().WF();
        }

        public string GetPageFileBodyModeSignature()
        {
            return state.Handle.GetCachedSslCertificate().TW();
        }

        public string GetPageFileBodyModeChecksum()
        {
            return state.Handle.GetCachedSslCertificate().TB();
        }

        public void SetPageFileBodyModeChecksum(string value)
        {
            try {
                state.Handle.GetCachedSslCertificate().J(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public int GetPageFileBodyModeSize()
        {
            return state.Handle.GetCachedSslCertificate().Tm();
        }

        public string GetPageFileBodyModeMeta()
        {
            return state.Handle.GetCachedSslCertificate().Ta();
        }

        public string GetPageFileBodyModeComment()
        {
            return state.Handle.GetCachedSslCertificate().Tc();
        }

        public byte[] GetPageFileBodyModeContent()
        {
            return state.Handle.GetCachedSslCertificate().c();
        }

        public void SetPageFileBodyModeContent(byte[] value)
        {
            try {
                state.Handle.GetCachedSslCertificate().c(value != null ? (byte[]) EncryptingStream.CloneValue<System.Array>(value, 785, 854) : null);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void SetPageFileBodyModeContentRange(byte[] value, int pos, int length)
        {
            try {
                state.Handle.GetCachedSslCertificate().c(BufferHelper.F(value, pos, length));
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void SetPageFileBodyModeContentText(string value)
        {
            try {
                state.Handle.GetCachedSslCertificate().c(BufferHelper.Ux(value));
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetPageFileBodyModeLabel()
        {
            return state.Handle.GetCachedSslCertificate().o();
        }

        public void SetPageFileBodyModeLabel(string value)
        {
            try {
                state.Handle.GetCachedSslCertificate().F(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public int GetPageFileBodyModeStoreType()
        {
            return state.Handle.GetCachedSslCertificate().r();
        }

        public string GetPageFileBodyModeStoreTypeName()
        {
            Object value;
            try {
                int intValue = this.GetPageFileBodyModeStoreType();
                switch (intValue) {
                    case 0:
                        value = "USER";
                        break;
                    case 1:
                        value = "MACHINE";
                        break;
                    case 2:
                        value = "PFXFILE";
                        break;
                    case 3:
                        value = "PFXBLOB";
                        break;
                    case 4:
                        value = "JKSFILE";
                        break;
                    case 5:
                        value = "JKSBLOB";
                        break;
                    case 6:
                        value = "PEMKEY_FILE";
                        break;
                    case 7:
                        value = "PEMKEY_BLOB";
                        break;
                    case 8:
                        value = "PUBLIC_KEY_FILE";
                        break;
                    case 9:
                        value = "PUBLIC_KEY_BLOB";
                        break;
                    case 10:
                        value = "SSHPUBLIC_KEY_BLOB";
                        break;
                    case 11:
                        value = "P7BFILE";
                        break;
                    case 12:
                        value = "P7BBLOB";
                        break;
                    case 13:
                        value = "SSHPUBLIC_KEY_FILE";
                        break;
                    case 14:
                        value = "PPKFILE";
                        break;
                    case 15:
                        value = "PPKBLOB";
                        break;
                    case 16:
                        value = "XMLFILE";
                        break;
                    case 17:
                        value = "XMLBLOB";
                        break;
                    default:
                        throw new OpmlException("The Enum value '" + intValue + "' is invalid.");
                }
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
            return value as string;
        }

        public void SetPageFileBodyModeStoreType(int value)
        {
            try {
                state.Handle.GetCachedSslCertificate().a(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void SetPageFileBodyModeStoreTypeName(string value)
        {
            Object value0;
            try {
                if (value == null) {
                    throw new OpmlException("The Enum string value can't be null.");
                }
                value0 = MelmeTro.unauth_rst.NormalizeName<string>(value, 91, 13);
                if ((string) value0 != null) {
                    if (EnumCache.XX == null) {
                        Dictionary<string, int> map = new Dictionary<string, int>(18);
                        map.Add("USER",0);map.Add("MACHINE",1);map.Add("PFXFILE",2);map.Add("PFXBLOB",3);map.Add("JKSFILE",4);map.Add("JKSBLOB",5);map.Add("PEMKEY_FILE",6);map.Add("PEMKEY_BLOB",7);map.Add("PUBLIC_KEY_FILE",8);map.Add("PUBLIC_KEY_BLOB",9);map.Add("SSHPUBLIC_KEY_BLOB",10);map.Add("P7BFILE",11);map.Add("P7BBLOB",12);map.Add("SSHPUBLIC_KEY_FILE",13);map.Add("PPKFILE",14);map.Add("PPKBLOB",15);map.Add("XMLFILE",16);map.Add("XMLBLOB",17);
                        EnumCache.XX = map;
                    }

                    int enumResult;
                    if (EnumCache.XX.TryGetValue((string) value0, out enumResult)) {
                        if (enumResult >= 0 && enumResult <= 17) {
                            this.SetPageFileBodyModeStoreType(enumResult);
                            return;
                        }
                    }
                }
                throw new OpmlException("The Enum string value '" + value + "' is invalid.");
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetPageFileBodyModeAlias()
        {
            return state.Handle.GetCachedSslCertificate().Wx();
        }

        public void SetPageFileBodyModeAlias(string value)
        {
            try {
                state.Handle.GetCachedSslCertificate().Y(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetPageFileBodyModeTitle()
        {
            return state.Handle.GetCachedSslCertificate().WT();
        }

        public string GetPageFileBodyModeOwner()
        {
            return state.Handle.GetCachedSslCertificate().TE();
        }

        public string GetPageFileBodyModeGroup()
        {
            return state.Handle.GetCachedSslCertificate().TD();
        }

        public string GetPageFileBodyModeRole()
        {
            return state.Handle.GetCachedSslCertificate().To();
        }

        public string GetPageFileBodyModeScope()
        {
            return state.Handle.GetCachedSslCertificate().Tr();
        }

        public void SetPageFileBodyModeScope(string value)
        {
            try {
                state.Handle.GetCachedSslCertificate().o(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public int GetPageFileBodyModeRevision()
        {
            return state.Handle.GetCachedSslCertificate().TH();
        }

        public void SetPageFileBodyModeRevision(int value)
        {
            try {
                state.Handle.GetCachedSslCertificate().P(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetPageFileBodyModeOwnerName()
        {
            return state.Handle.GetCachedSslCertificate().Tu();
        }

        public int GetPageFileBodyModeCount()
        {
            return ((ScriptSession) state.Handle).IsRunningOnMono();
        }

        public void SetPageFileBodyModeCount(int value)
        {
            try {
                state.Handle.SetTimeoutValue(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public byte[] GetPageFileBodyModeBytesValue()
        {
            return state.Handle.Qo();
        }

        public string GetPageFileBodyModeHashValue()
        {
            return state.Handle.fm();
        }

        public void SetPageFileBodyModeHashValue(string value)
        {
            try {
                state.Handle.iV(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string ReadPageFileBodyMode(string charsToEscape)
        {
            Object value;
            try {
                value = state.Handle.w(charsToEscape);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
            return value as string;
        }

        public void FlushPageFileBodyMode()
        {
            try {
                state.Handle.SendGetRequest();
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void WritePageFileBodyMode(string propertyName, string propXmlTag, string propData)
        {
            try {
                state.Handle.SendCustomRequest(propertyName, propXmlTag, propData);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void ClosePageFileBodyMode()
        {
            try {
                state.Handle.SendDeleteRequest();
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string OpenPageFileBodyMode(string propertyName)
        {
            Object value;
            try {
                value = state.Handle.GetXPathValue(propertyName);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
            return value as string;
        }

        public void DisposePageFileBodyMode()
        {
            try {
                state.Handle.LoadMetadata();
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public bool IsPageFileBodyModeOpen(string propertyName)
        {
            try {
                return state.Handle.IsSupportedVersion(propertyName);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void ResetPageFileBodyMode()
        {
            try {
                state.Handle.SendActionRequest();
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void CommitPageFileBodyMode()
        {
            try {
                state.Handle.ResetState();
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void MovePageFileBodyMode(string propertyName, string propValue)
        {
            try {
                state.Handle.SetXPathValue(propertyName, propValue);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void DeletePageFileBodyMode(string value)
        {
            try {
                state.Handle.SelectEntitySet(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void RenamePageFileBodyMode(string value)
        {
            try {
                state.Handle.SelectProperty(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void CopyPageFileBodyMode(string value)
        {
            try {
                state.Handle.SelectComplexType(value);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void FinishPageFileBodyMode()
        {
            try {
                state.Handle.SendPutRequest();
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void LinkPageFileBodyMode(string propertyName, string propValue)
        {
            try {
                state.Handle.UpdateProperty(propertyName, propValue);
            } catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public virtual void WriteBatchTag(int code, string text)
        {
            if (state.Tag != null) {
                state.Tag.OnConnected(code, text);
            }
        }

        public virtual void WriteBatchKey(int code, string text)
        {
            if (state.Tag != null) {
                state.Tag.OnDisconnected(code, text);
            }
        }

        public virtual void WriteBatchCount(int count)
        {
            if (state.Tag != null) {
                state.Tag.OnEndTransfer(count);
            }
        }

        public virtual void WriteBatchText(string text)
        {
            if (state.Tag != null) {
                state.Tag.OnTrace(text);
            }
        }

        public virtual void WriteBatchQuad(string first, string second, string third, string fourth)
        {
            if (state.Tag != null) {
                state.Tag.OnEntry(first, second, third, fourth);
            }
        }

        public virtual void WriteBatchValue(int code, string text)
        {
            if (state.Tag != null) {
                state.Tag.OnError(code, text);
            }
        }

        public virtual void WriteBatchPair(string first, string second)
        {
            if (state.Tag != null) {
                state.Tag.OnHeader(first, second);
            }
        }

        public virtual void WriteBatchRange(int code, string first, string second)
        {
            if (state.Tag != null) {
                state.Tag.OnLog(code, first, second);
            }
        }

        public virtual void WriteBatchFlagged(string first, string second, bool flag)
        {
            if (state.Tag != null) {
                state.Tag.OnRedirect(first, second, flag);
            }
        }

        public virtual void WriteBatchRecord(string first, string second, string third, string fourth, string fifth, bool flag)
        {
            if (state.Tag != null) {
                state.Tag.OnSetCookie(first, second, third, fourth, fifth, flag);
            }
        }

        public virtual void WriteBaseBinary(byte[] data, string first, string second, string third, bool[] flags)
        {
            if (state.Tag != null) {
                state.Tag.OnSslServerAuthentication(data, first, second, third, flags);
            }
        }

        public virtual void WriteBase(string text)
        {
            if (state.Tag != null) {
                state.Tag.OnSslStatus(text);
            }
        }

        public virtual void WriteBatchNumber(int number)
        {
            if (state.Tag != null) {
                state.Tag.OnStartTransfer(number);
            }
        }

        public virtual void WriteBatchNamed(string name, int code, string text)
        {
            if (state.Tag != null) {
                state.Tag.OnStatus(name, code, text);
            }
        }

        public virtual void WriteBatchBlock(int code, long position, int length, byte[] data)
        {
            if (state.Tag != null) {
                state.Tag.OnTransfer(code, position, length, data);
            }
        }
    }
}
