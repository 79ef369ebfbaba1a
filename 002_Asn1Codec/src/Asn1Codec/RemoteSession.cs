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
            int value = state.Handle.fh();

            return value;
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
            Object value = state.Handle.GetDataCache().AuthorEmail();

            return value as string;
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
            Object value = state.Handle.GetDataCache().AuthorName();

            return value as string;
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
            Object value = state.Handle.GetDataCache().AuthorUri();

            return value as string;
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
            Object value = state.Handle.GetDataCache().CategoryLabel();

            return value as string;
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
            Object value = state.Handle.GetDataCache().CategoryScheme();

            return value as string;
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
            Object value = state.Handle.GetDataCache().CategoryTerm();

            return value as string;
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
            Object value = state.Handle.GetDataCache().ContributorEmail();

            return value as string;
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
            Object value = state.Handle.GetDataCache().GetDivFlag();

            return value as string;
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
            Object value = state.Handle.GetDataCache().ContributorUri();

            return value as string;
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
            Object value = state.Handle.GetDataCache().Generator();

            return value as string;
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
            Object value = state.Handle.GetDataCache().Icon();

            return value as string;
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
            Object value = state.Handle.GetDataCache().Id();

            return value as string;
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
            Object value = state.Handle.GetDataCache().LinkHref();

            return value as string;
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
            Object value = state.Handle.GetDataCache().LinkHreflang();

            return value as string;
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
            Object value = state.Handle.GetDataCache().LinkLength();

            return value as string;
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
            Object value = state.Handle.GetDataCache().LinkRel();

            return value as string;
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
            Object value = state.Handle.GetDataCache().LinkTitle();

            return value as string;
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
            Object value = state.Handle.GetDataCache().LinkType();

            return value as string;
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
            Object value = state.Handle.GetDataCache().Logo();

            return value as string;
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
            Object value = state.Handle.GetDataCache().Rights();

            return value as string;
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
            int value = state.Handle.GetDataCache().RightsTypeKind();

            return value;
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
            Object value = state.Handle.GetDataCache().Subtitle();

            return value as string;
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
            int value = state.Handle.GetDataCache().SubtitleTypeKind();

            return value;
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
            Object value = state.Handle.GetDataCache().Title();
            return value as string;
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
            int value = state.Handle.GetDataCache().TitleTypeKind();

            return value;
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
            Object value = state.Handle.GetDataCache().Updated();

            return value as string;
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
            int returnSize = ColumnVisitor.CountItems<System.Collections.ArrayList>(state.Handle.QU(), 'Α', 'Ͼ');
            return returnSize;
        }

        public string GetItemName(int index)
        {
            Object value = ((Cookie) FileAttachment.GetListItem<System.Collections.ArrayList>(state.Handle.QU(), index, 'ϣ', 902)).GetDomain();

            return value as string;
        }

        public string GetItemValue(int index)
        {
            Object value = ((Cookie) FileAttachment.GetListItem<System.Collections.ArrayList>(state.Handle.QU(), index, 'ͪ', 783)).GetExpires();

            return value as string;
        }

        public string GetItemKey(int index)
        {
            Object value = ((Cookie) FileAttachment.GetListItem<System.Collections.ArrayList>(state.Handle.QU(), index, 'Ƅ', 481)).GetDivFlag();

            return value as string;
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
            Object value = ((Cookie) FileAttachment.GetListItem<System.Collections.ArrayList>(state.Handle.QU(), index, 'Η', 1010)).GetPath();

            return value as string;
        }

        public bool IsItemEnabled(int index)
        {
            bool value = ((Cookie) FileAttachment.GetListItem<System.Collections.ArrayList>(state.Handle.QU(), index, 'ȹ', 604)).IsSecure();

            return value;
        }

        public string GetItemText(int index)
        {
            Object value = ((Cookie) FileAttachment.GetListItem<System.Collections.ArrayList>(state.Handle.QU(), index, 'ʎ', 747)).GetValue();

            return value as string;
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
            Object value = state.Handle.GetEntryValue();

            return value as string;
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
            int value = state.Handle.GetEntryCount();

            return value;
        }

        public string GetHost()
        {
            Object value = state.Handle.GetETag();

            return value as string;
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
            Object value = state.Handle.GetEntryId();

            return value as string;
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
            int value = state.Handle.GetEntryIndex();

            return value;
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
            int returnSize = ColumnVisitor.CountItems<System.Collections.ArrayList>(state.Handle.GetEntryLinks(), '̔', 'ͻ');
            return returnSize;
        }

        public string GetSessionItemName(int index)
        {
            Object value = ((Annotation) FileAttachment.GetListItem<System.Collections.ArrayList>(state.Handle.GetEntryLinks(), index, 'x', 29)).GetLabel();

            return value as string;
        }

        public string GetSessionItemValue(int index)
        {
            Object value = ((Annotation) FileAttachment.GetListItem<System.Collections.ArrayList>(state.Handle.GetEntryLinks(), index, '̾', 859)).GetFirstValue();

            return value as string;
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
            int returnSize = ColumnVisitor.CountItems<System.Collections.ArrayList>(state.Handle.GetEntryProperties(), 'ǻ', 'Ɣ');
            return returnSize;
        }

        public string GetRemovedItemName(int index)
        {
            Object value = ((EdmTypeInfo) FileAttachment.GetListItem<System.Collections.ArrayList>(state.Handle.GetEntryProperties(), index, '̠', 837)).GetEdmName();

            return value as string;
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
            bool value = ((EdmTypeInfo) FileAttachment.GetListItem<System.Collections.ArrayList>(state.Handle.GetEntryProperties(), index, '˱', 660)).HasValue();

            return value;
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
            Object value = ((EdmTypeInfo) FileAttachment.GetListItem<System.Collections.ArrayList>(state.Handle.GetEntryProperties(), index, '̫', 846)).ContributorUri();

            return value as string;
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
            Object value = ((EdmTypeInfo) FileAttachment.GetListItem<System.Collections.ArrayList>(state.Handle.GetEntryProperties(), index, '̍', 872)).GetTypeText();

            return value as string;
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
            Object value = ((EdmTypeInfo) FileAttachment.GetListItem<System.Collections.ArrayList>(state.Handle.GetEntryProperties(), index, 'ʬ', 713)).GetPassword();

            return value as string;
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
            Object value = ((EdmTypeInfo) FileAttachment.GetListItem<System.Collections.ArrayList>(state.Handle.GetEntryProperties(), index, '͝', 824)).GetFacetValue();

            return value as string;
        }

        public string GetLocalAddress()
        {
            Object value = state.Handle.GetEntrySummary();

            return value as string;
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
            Object value = state.Handle.GetEntryTitle();

            return value as string;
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
            Object value = state.Handle.GetEntryTypeName();

            return value as string;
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
            Object value = state.Handle.GetEntryUpdated();

            return value as string;
        }

        public string GetProxyPassword()
        {
            Object value = state.Handle.GetEntryRoot();

            return value as string;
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
            bool value = state.Handle.GetFirewallSettings().GetAutoDetect();

            return value;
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
            int value = state.Handle.GetFirewallSettings().GetFirewallType();

            return value;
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
            Object value = state.Handle.GetFirewallSettings().GetHost();

            return value as string;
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
            Object value = state.Handle.GetFirewallSettings().GetPassword2();

            return value as string;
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
            int value = state.Handle.GetFirewallSettings().GetRoot();

            return value;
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
            Object value = state.Handle.GetFirewallSettings().GetUser();

            return value as string;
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
            bool value = state.Handle.ff();

            return value;
        }

        public string GetProxyHeaders()
        {
            Object value = state.Handle.GetLocalHost();

            return value as string;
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
            int value = state.Handle.GetODataVersion();

            return value;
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
            Object value = state.Handle.GetQueryFilter();

            return value as string;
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
            Object value = state.Handle.GetServiceRootUri();

            return value as string;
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
            int returnSize = ColumnVisitor.CountItems<System.Collections.ArrayList>(state.Handle.Qi(), '«', 'Ä');
            return returnSize;
        }

        public string GetCipherName(int index)
        {
            Object value = ((TextAccumulator) FileAttachment.GetListItem<System.Collections.ArrayList>(state.Handle.Qi(), index, 'ͦ', 771)).GetName();

            return value as string;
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
            Object value = ((TextAccumulator) FileAttachment.GetListItem<System.Collections.ArrayList>(state.Handle.Qi(), index, 'ͨ', 781)).GetValue();

            return value as string;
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
            Object value = state.Handle.fc();

            return value as string;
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
            int value = state.Handle.fW().GetScheme();

            return value;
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
            bool value = state.Handle.fW().IsOptionsFlagSet();

            return value;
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
            Object value = state.Handle.fW().GetPassword3();

            return value as string;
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
            int value = state.Handle.fW().GetPassword();

            return value;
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
            Object value = state.Handle.fW().GetHostName();

            return value as string;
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
            int value = state.Handle.fW().GetOptionsMode();

            return value;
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
            Object value = state.Handle.fW().GetUserName();

            return value as string;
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
            Object value = state.Handle.GetFilter();
            return value as string;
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
            Object value = state.Handle.GetOrderBy();

            return value as string;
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
            Object value = state.Handle.GetSelect();

            return value as string;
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
            Object value = state.Handle.GetSkip();

            return value as string;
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
            Object value = state.Handle.GetSkipToken();

            return value as string;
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
            Object value = state.Handle.GetTop();

            return value as string;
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
            Object value = state.Handle.GetResourcePath();

            return value as string;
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
            bool value = state.Handle.GetNavigationProperty().IsContainsTarget();

            return value;
        }

        public string GetCacheVersion()
        {
            Object value = state.Handle.GetNavigationProperty().GetLongDescription();

            return value as string;
        }

        public string GetCacheHash()
        {
            Object value = state.Handle.GetNavigationProperty().GetDivFlag();

            return value as string;
        }

        public string GetCacheSignature()
        {
            Object value = state.Handle.GetNavigationProperty().ContributorUri();

            return value as string;
        }

        public string GetCacheChecksum()
        {
            Object value = state.Handle.GetNavigationProperty().GetRoleName();

            return value as string;
        }

        public int GetCacheLimit()
        {
            int value = state.Handle.GetNavigationProperty().GetFromMultiplicity();

            return value;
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
            Object value = state.Handle.GetNavigationProperty().GetName();

            return value as string;
        }

        public bool IsCacheCompressed()
        {
            bool value = state.Handle.GetNavigationProperty().IsNullable();

            return value;
        }

        public int GetCacheRule()
        {
            int value = state.Handle.GetNavigationProperty().GetOnDeleteAction();

            return value;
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
            Object value = state.Handle.GetNavigationProperty().GetPartnerName();

            return value as string;
        }

        public int GetCacheRetention()
        {
            int value = state.Handle.GetNavigationProperty().GetConstraintCount();

            return value;
        }

        public int GetCacheMaxSize()
        {
            int value = state.Handle.GetNavigationProperty().GetCurrentIndex();

            return value;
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
            Object value = state.Handle.GetNavigationProperty().GetCurrentPropertyName();

            return value as string;
        }

        public string GetCacheStatus()
        {
            Object value = state.Handle.GetNavigationProperty().GetCurrentReferencedName();

            return value as string;
        }

        public string GetCacheOrigin()
        {
            Object value = state.Handle.GetNavigationProperty().GetRelationshipValue();

            return value as string;
        }

        public string GetCacheComment()
        {
            Object value = state.Handle.GetNavigationProperty().GetSummary();

            return value as string;
        }

        public string GetCacheMarker()
        {
            Object value = state.Handle.GetNavigationProperty().GetFromRoleName();

            return value as string;
        }

        public string GetCacheAlias()
        {
            Object value = state.Handle.GetNavigationProperty().GetReferenceName();

            return value as string;
        }

        public string GetCacheDescription()
        {
            Object value = state.Handle.GetNavigationProperty().GetToRoleName();

            return value as string;
        }

        public int GetCacheLevel()
        {
            int value = state.Handle.GetNavigationProperty().GetToMultiplicity();

            return value;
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
            Object value = state.Handle.GetNavigationProperty().GetToRole();

            return value as string;
        }

        public string GetCacheModeText()
        {
            Object value = state.Handle.GetNavigationProperty().GetTypeName();

            return value as string;
        }

        public int GetPageSize()
        {
            int value = state.Handle.GetNavigationPropertyCount();

            return value;
        }

        public int GetPageCount()
        {
            int value = state.Handle.GetNavigationPropertyIndex();

            return value;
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
            Object value = state.Handle.GetEntitySet().GetLongDescription();

            return value as string;
        }

        public string GetPageUrl()
        {
            Object value = state.Handle.GetEntitySet().GetName();

            return value as string;
        }

        public string GetPageName()
        {
            Object value = state.Handle.GetEntitySet().GetSummary();

            return value as string;
        }

        public int GetPageIndex()
        {
            int value = state.Handle.GetEntitySetCount();

            return value;
        }

        public int GetPageOffset()
        {
            int value = state.Handle.GetEntitySetIndex();

            return value;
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
            Object value = state.Handle.GetKeyNames();

            return (string[]) value;
        }

        public string GetPageOwner()
        {
            Object value = state.Handle.GetProperty().GetSummary();

            return value as string;
        }

        public string GetPageSource()
        {
            Object value = state.Handle.GetProperty().GetLongDescription();

            return value as string;
        }

        public bool IsPageLoaded()
        {
            bool value = state.Handle.GetProperty().IsCustomType();

            return value;
        }

        public string GetPageEncoding()
        {
            Object value = state.Handle.GetProperty().GetName();

            return value as string;
        }

        public bool IsPageValid()
        {
            bool value = state.Handle.GetProperty().GetPassword();

            return value;
        }

        public string GetPageContent()
        {
            Object value = ((SchemaElement) state.Handle.GetProperty()).GetSummary();

            return value as string;
        }

        public string GetPageLabel()
        {
            Object value = state.Handle.GetProperty().GetTypeName();

            return value as string;
        }

        public int GetPageCountTotal()
        {
            int value = state.Handle.GetPropertyCount();

            return value;
        }

        public int GetPageLimit()
        {
            int value = state.Handle.GetPropertyIndex();

            return value;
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
            Object value = state.Handle.GetCurrentProperty().GetSummary();

            return value as string;
        }

        public string GetPageRef()
        {
            Object value = state.Handle.GetCurrentProperty().GetLongDescription();

            return value as string;
        }

        public bool IsPageDirty()
        {
            bool value = state.Handle.GetCurrentProperty().IsCustomType();

            return value;
        }

        public string GetPageRoute()
        {
            Object value = state.Handle.GetCurrentProperty().GetName();

            return value as string;
        }

        public bool IsPageHidden()
        {
            bool value = state.Handle.GetCurrentProperty().GetPassword();

            return value;
        }

        public string GetPageMeta()
        {
            Object value = ((SchemaElement) state.Handle.GetCurrentProperty()).GetSummary();

            return value as string;
        }

        public string GetPageKey()
        {
            Object value = state.Handle.GetCurrentProperty().GetTypeName();

            return value as string;
        }

        public int GetPageWidth()
        {
            int value = state.Handle.GetComplexPropertyCount();

            return value;
        }

        public int GetPageHeight()
        {
            int value = state.Handle.GetComplexPropertyIndex();

            return value;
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
            Object value = state.Handle.GetCurrentResourceName();

            return value as string;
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
            Object value = state.Handle.GetClientCertificate().Wc();

            return value as string;
        }

        public byte[] GetPageFileBytes()
        {
            Object value = state.Handle.GetClientCertificate().P();

            return value as byte[];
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
            Object value = state.Handle.GetClientCertificate().Wo();

            return value as string;
        }

        public string GetPageFileValue()
        {
            Object value = state.Handle.GetClientCertificate().WB();

            return value as string;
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
            Object value = state.Handle.GetClientCertificate().Tg();

            return value as string;
        }

        public string GetPageFileType()
        {
            Object value = state.Handle.GetClientCertificate().WP();

            return value as string;
        }

        public string GetPageFileUrl()
        {
            Object value = state.Handle.GetClientCertificate().TQ();

            return value as string;
        }

        public bool IsPageFileReady()
        {
            bool value = state.Handle.GetClientCertificate().Wz();

            return value;
        }

        public string GetPageFileHash()
        {
            Object value = state.Handle.GetClientCertificate().WF();

            return value as string;
        }

        public string GetPageFileSignature()
        {
            Object value = state.Handle.GetClientCertificate().TW();

            return value as string;
        }

        public string GetPageFileChecksum()
        {
            Object value = state.Handle.GetClientCertificate().TB();

            return value as string;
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
            int value = state.Handle.GetClientCertificate().Tm();

            return value;
        }

        public string GetPageFileMeta()
        {
            Object value = state.Handle.GetClientCertificate().Ta();

            return value as string;
        }

        public string GetPageFileComment()
        {
            Object value = state.Handle.GetClientCertificate().Tc();

            return value as string;
        }

        public byte[] GetPageFileContent()
        {
            Object value = state.Handle.GetClientCertificate().c();

            return value as byte[];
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
            Object value = state.Handle.GetClientCertificate().o();

            return value as string;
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
            int value = state.Handle.GetClientCertificate().r();

            return value;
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
            Object value = state.Handle.GetClientCertificate().Wx();

            return value as string;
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
            Object value = state.Handle.GetClientCertificate().WT();

            return value as string;
        }

        public string GetPageFileOwner()
        {
            Object value = state.Handle.GetClientCertificate().TE();

            return value as string;
        }

        public string GetPageFileGroup()
        {
            Object value = state.Handle.GetClientCertificate().TD();

            return value as string;
        }

        public string GetPageFileRole()
        {
            Object value = state.Handle.GetClientCertificate().To();

            return value as string;
        }

        public string GetPageFileScope()
        {
            Object value = state.Handle.GetClientCertificate().Tr();

            return value as string;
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
            int value = state.Handle.GetClientCertificate().TH();

            return value;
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
            Object value = state.Handle.GetClientCertificate().Tu();

            return value as string;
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
            Object value = state.Handle.GetOwner().Wc();

            return value as string;
        }

        public byte[] GetPageFileBodyBytes()
        {
            Object value = state.Handle.GetOwner().P();

            return value as byte[];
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
            Object value = state.Handle.GetOwner().Wo();

            return value as string;
        }

        public string GetPageFileBodyValue()
        {
            Object value = state.Handle.GetOwner().WB();

            return value as string;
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
            Object value = state.Handle.GetOwner().Tg();

            return value as string;
        }

        public string GetPageFileBodyType()
        {
            Object value = state.Handle.GetOwner().WP();

            return value as string;
        }

        public string GetPageFileBodyUrl()
        {
            Object value = state.Handle.GetOwner().TQ();

            return value as string;
        }

        public bool IsPageFileBodyReady()
        {
            bool value = state.Handle.GetOwner().Wz();

            return value;
        }

        public string GetPageFileBodyHash()
        {
            Object value = state.Handle.GetOwner().WF();

            return value as string;
        }

        public string GetPageFileBodySignature()
        {
            Object value = state.Handle.GetOwner().TW();

            return value as string;
        }

        public string GetPageFileBodyChecksum()
        {
            Object value = state.Handle.GetOwner().TB();

            return value as string;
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
            int value = state.Handle.GetOwner().Tm();

            return value;
        }

        public string GetPageFileBodyMeta()
        {
            Object value = state.Handle.GetOwner().Ta();

            return value as string;
        }

        public string GetPageFileBodyComment()
        {
            Object value = state.Handle.GetOwner().Tc();

            return value as string;
        }

        public byte[] GetPageFileBodyContent()
        {
            Object value = state.Handle.GetOwner().c();

            return value as byte[];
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
            Object value = state.Handle.GetOwner().o();

            return value as string;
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
            int value = state.Handle.GetOwner().r();

            return value;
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
            Object value = state.Handle.GetOwner().Wx();

            return value as string;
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
            Object value = state.Handle.GetOwner().WT();

            return value as string;
        }

        public string GetPageFileBodyOwner()
        {
            Object value = state.Handle.GetOwner().TE();

            return value as string;
        }

        public string GetPageFileBodyGroup()
        {
            Object value = state.Handle.GetOwner().TD();

            return value as string;
        }

        public string GetPageFileBodyRole()
        {
            Object value = state.Handle.GetOwner().To();

            return value as string;
        }

        public string GetPageFileBodyScope()
        {
            Object value = state.Handle.GetOwner().Tr();

            return value as string;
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
            int value = state.Handle.GetOwner().TH();

            return value;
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
            Object value = state.Handle.GetOwner().Tu();

            return value as string;
        }

        public string GetPageFileBodyMode()
        {
            Object value = state.Handle.GetCachedSslCertificate().Wc();

            return value as string;
        }

        public byte[] GetPageFileBodyModeBytes()
        {
            Object value = state.Handle.GetCachedSslCertificate().P();

            return value as byte[];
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
            Object value = state.Handle.GetCachedSslCertificate().Wo();

            return value as string;
        }

        public string GetPageFileBodyModeValue()
        {
            Object value = state.Handle.GetCachedSslCertificate().WB();

            return value as string;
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
            Object value = state.Handle.GetCachedSslCertificate().Tg();

            return value as string;
        }

        public string GetPageFileBodyModeType()
        {
            Object value = state.Handle.GetCachedSslCertificate().WP();

            return value as string;
        }

        public string GetPageFileBodyModeUrl()
        {
            Object value = state.Handle.GetCachedSslCertificate().TQ();

            return value as string;
        }

        public bool IsPageFileBodyModeReady()
        {
            bool value = state.Handle.GetCachedSslCertificate().Wz();

            return value;
        }

        public string GetPageFileBodyModeHash()
        {
            Object value = state.Handle.GetCachedSslCertificate().WF();

            return value as string;
        }

        public string GetPageFileBodyModeSignature()
        {
            Object value = state.Handle.GetCachedSslCertificate().TW();

            return value as string;
        }

        public string GetPageFileBodyModeChecksum()
        {
            Object value = state.Handle.GetCachedSslCertificate().TB();

            return value as string;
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
            int value = state.Handle.GetCachedSslCertificate().Tm();

            return value;
        }

        public string GetPageFileBodyModeMeta()
        {
            Object value = state.Handle.GetCachedSslCertificate().Ta();

            return value as string;
        }

        public string GetPageFileBodyModeComment()
        {
            Object value = state.Handle.GetCachedSslCertificate().Tc();

            return value as string;
        }

        public byte[] GetPageFileBodyModeContent()
        {
            Object value = state.Handle.GetCachedSslCertificate().c();

            return value as byte[];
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
            Object value = state.Handle.GetCachedSslCertificate().o();

            return value as string;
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
            int value = state.Handle.GetCachedSslCertificate().r();

            return value;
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
            Object value = state.Handle.GetCachedSslCertificate().Wx();

            return value as string;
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
            Object value = state.Handle.GetCachedSslCertificate().WT();

            return value as string;
        }

        public string GetPageFileBodyModeOwner()
        {
            Object value = state.Handle.GetCachedSslCertificate().TE();

            return value as string;
        }

        public string GetPageFileBodyModeGroup()
        {
            Object value = state.Handle.GetCachedSslCertificate().TD();

            return value as string;
        }

        public string GetPageFileBodyModeRole()
        {
            Object value = state.Handle.GetCachedSslCertificate().To();

            return value as string;
        }

        public string GetPageFileBodyModeScope()
        {
            Object value = state.Handle.GetCachedSslCertificate().Tr();

            return value as string;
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
            int value = state.Handle.GetCachedSslCertificate().TH();

            return value;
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
            Object value = state.Handle.GetCachedSslCertificate().Tu();

            return value as string;
        }

        public int GetPageFileBodyModeCount()
        {
            int value = ((ScriptSession) state.Handle).IsRunningOnMono();

            return value;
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
            Object value = state.Handle.Qo();
            return value as byte[];
        }

        public string GetPageFileBodyModeHashValue()
        {
            Object value = state.Handle.fm();

            return value as string;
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
