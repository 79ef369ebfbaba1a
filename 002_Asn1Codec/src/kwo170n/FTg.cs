using System;

namespace kwo170n
{

internal class FTg : Ewj, IDisposable
{
    public FTg() : this(null)
    {
    }
    
    public FTg(FTR apiEvent)
    {
        this.ApiEvent = apiEvent;
        try
        {
            this.ApiProxy = new RCL(this, this);
            this.ApiProxy.K(TextByteUtil.HP("MY"));
            this.ApiProxy.C("");
            this.ApiProxy.O(0);
        }
        catch (CodedException)
        {
        }
    }
    
    public void Dispose()
    {
        if (this.ApiProxy != null)
        {
            this.ApiProxy.Dispose();
            this.ApiProxy = null;
        }
    }
    
    public void SetEvent(FTR apiEvent)
    {
        this.ApiEvent = apiEvent;
    }
    
    public void ResetConfig()
    {
        try
        {
            this.ApiProxy.E(null);
        }
        catch (CodedException ex)
        {
            throw new FpO(ex);
        }
    }
    
    public void Config()
    {
        try
        {
            this.ApiProxy.E(new RSS());
        }
        catch (CodedException ex)
        {
            throw new FpO(ex);
        }
    }
    
    public void Config(bool settingOption)
    {
        try
        {
            this.ApiProxy.E(new RSS(settingOption));
        }
        catch (CodedException ex)
        {
            throw new FpO(ex);
        }
    }
    
    public void Config(string configurationString)
    {
        try
        {
            this.ApiProxy.E(new RSS(configurationString));
        }
        catch (CodedException ex)
        {
            throw new FpO(ex);
        }
    }
    
    public void Config(string configurationString, bool settingOption)
    {
        try
        {
            this.ApiProxy.E(new RSS(configurationString, settingOption));
        }
        catch (CodedException ex)
        {
            throw new FpO(ex);
        }
    }
    
    public void Config(byte[] configurationBytes)
    {
        try
        {
            this.ApiProxy.E(new RSS((configurationBytes != null) ? (byte[])ndF.T<Array>(configurationBytes, '\u0129', '\u0113') : null));
        }
        catch (CodedException ex)
        {
            throw new FpO(ex);
        }
    }
    
    public void Config(byte[] configurationBytes, bool settingOption)
    {
        try
        {
            this.ApiProxy.E(new RSS(((configurationBytes != null) ? ((byte[])ndF.T<Array>(configurationBytes, '\u01DB', '\u01E1')) : null), settingOption));
        }
        catch (CodedException ex)
        {
            throw new FpO(ex);
        }
    }
    
    public void Config(int settingOptionInt, string configurationString, string settingName, string value)
    {
        try
        {
            this.ApiProxy.E(new RSS(settingOptionInt, configurationString, settingName, value));
        }
        catch (CodedException ex)
        {
            throw new FpO(ex);
        }
    }
    
    public void Config(int settingOptionInt, string configurationString, string settingName, string value, bool settingOption)
    {
        try
        {
            this.ApiProxy.E(new RSS(settingOptionInt, configurationString, settingName, value, settingOption));
        }
        catch (CodedException ex)
        {
            throw new FpO(ex);
        }
    }
    
    public void Config(int settingOptionInt, string configurationString, string settingName, byte[] value)
    {
        try
        {
            this.ApiProxy.E(new RSS(settingOptionInt, configurationString, settingName, ((value != null) ? ((byte[])ndF.T<Array>(value, '3', '\t')) : null)));
        }
        catch (CodedException ex)
        {
            throw new FpO(ex);
        }
    }
    
    public void Config(int settingOptionInt, string configurationString, string settingName, byte[] value, bool settingOption)
    {
        try
        {
            this.ApiProxy.E(new RSS(settingOptionInt, configurationString, settingName, ((value != null) ? ((byte[])ndF.T<Array>(value, '\u024E', '\u0274')) : null), settingOption));
        }
        catch (CodedException ex)
        {
            throw new FpO(ex);
        }
    }
    
    public void Config(int settingOptionInt, byte[] configurationBytes, string settingName, string value)
    {
        try
        {
            this.ApiProxy.E(new RSS(settingOptionInt, ((configurationBytes != null) ? ((byte[])ndF.T<Array>(configurationBytes, '\u02CF', '\u02F5')) : null), settingName, value));
        }
        catch (CodedException ex)
        {
            throw new FpO(ex);
        }
    }
    
    public void Config(int settingOptionInt, byte[] configurationBytes, string settingName, string value, bool settingOption)
    {
        try
        {
            this.ApiProxy.E(new RSS(settingOptionInt, ((configurationBytes != null) ? ((byte[])ndF.T<Array>(configurationBytes, '9', '\u0003')) : null), settingName, value, settingOption));
        }
        catch (CodedException ex)
        {
            throw new FpO(ex);
        }
    }
    
    public void Config(int settingOptionInt, byte[] configurationBytes, string settingName, byte[] value)
    {
        try
        {
            this.ApiProxy.E(new RSS(settingOptionInt, ((configurationBytes != null) ? ((byte[])ndF.T<Array>(configurationBytes, '\u0155', '\u016F')) : null), settingName, ((value != null) ? ((byte[])ndF.T<Array>(value, '\u02EA', '\u02D0')) : null)));
        }
        catch (CodedException ex)
        {
            throw new FpO(ex);
        }
    }
    
    public void Config(int settingOptionInt, byte[] configurationBytes, string settingName, byte[] value, bool settingOption)
    {
        try
        {
            this.ApiProxy.E(new RSS(settingOptionInt, ((configurationBytes != null) ? ((byte[])ndF.T<Array>(configurationBytes, '\u0297', '\u02AD')) : null), settingName, ((value != null) ? ((byte[])ndF.T<Array>(value, '\u00A1', '\u009B')) : null), settingOption));
        }
        catch (CodedException ex)
        {
            throw new FpO(ex);
        }
    }

    public string ConfigurationString()
    {
        return (string)this.ApiProxy.L().DH();
    }
    
    public byte[] ConfigurationBytes()
    {
        return (byte[])this.ApiProxy.L().S();
    }
    
    public void ConfigurationBytes(byte[] value)
    {
        try
        {
            this.ApiProxy.L().a((value != null) ? ((byte[])ndF.T<Array>(value, 'r', 'H')) : null);
        }
        catch (CodedException ex)
        {
            throw new FpO(ex);
        }
    }
    
    public void ConfigurationBytes(byte[] value, int off, int len)
    {
        try
        {
            this.ApiProxy.L().a(TextByteUtil.S(value, off, len));
        }
        catch (CodedException ex)
        {
            throw new FpO(ex);
        }
    }
    
    public void ConfigurationString(string value)
    {
        try
        {
            this.ApiProxy.L().a(TextByteUtil.HP(value));
        }
        catch (CodedException ex)
        {
            throw new FpO(ex);
        }
    }
    
    public string Integrity()
    {
        return (string)this.ApiProxy.L().DR();
    }
    
    public string IsLocked()
    {
        return this.ApiProxy.L().Dw() as string;
    }
    
    public void IsLocked(string value)
    {
        try
        {
            this.ApiProxy.L().r(value);
        }
        catch (CodedException ex)
        {
            throw new FpO(ex);
        }
    }
    
    public string Password()
    {
        return this.ApiProxy.L().Ac() as string;
    }
    
    public string UserName()
    {
        return (string)this.ApiProxy.L().DP();
    }
    
    public string HostName()
    {
        return (string)this.ApiProxy.L().DI();
    }
    
    public bool LoginSuccessful()
    {
        return this.ApiProxy.L().Do();
    }
    
    public string LastError()
    {
        return (string)this.ApiProxy.L().Dn();
    }
    
    public string LastErrorSource()
    {
        return this.ApiProxy.L().Dl() as string;
    }
    
    public string LastErrorText()
    {
        return (string)this.ApiProxy.L().Dz();
    }
    
    public void LastErrorText(string value)
    {
        try
        {
            this.ApiProxy.L().L(value);
        }
        catch (CodedException ex)
        {
            throw new FpO(ex);
        }
    }
    
    public int MaxPacketSize()
    {
        return this.ApiProxy.L().AF();
    }
    
    public string PacketInfo()
    {
        return this.ApiProxy.L().AD() as string;
    }
    
    public string PacketState()
    {
        return (string)this.ApiProxy.L().AA();
    }
    
    public byte[] OutgoingQueue()
    {
        return this.ApiProxy.L().J() as byte[];
    }
    
    public void OutgoingQueue(byte[] value)
    {
        try
        {
            this.ApiProxy.L().O((value != null) ? ((byte[])ndF.T<Array>(value, 'z', '@')) : null);
        }
        catch (CodedException ex)
        {
            throw new FpO(ex);
        }
    }
    
    public void OutgoingQueue(byte[] value, int off, int len)
    {
        try
        {
            this.ApiProxy.L().O(TextByteUtil.S(value, off, len));
        }
        catch (CodedException ex)
        {
            throw new FpO(ex);
        }
    }
    
    public void OutgoingQueue(string value)
    {
        try
        {
            this.ApiProxy.L().O(TextByteUtil.HP(value));
        }
        catch (CodedException ex)
        {
            throw new FpO(ex);
        }
    }
    
    public string Password2()
    {
        return this.ApiProxy.L().P() as string;
    }
    
    public void Password2(string value)
    {
        try
        {
            this.ApiProxy.L().g(value);
        }
        catch (CodedException ex)
        {
            throw new FpO(ex);
        }
    }
    
    public int StoreType()
    {
        return this.ApiProxy.L().Q();
    }
    
    public string StoreTypeStr()
    {
        int value = 0;
        try
        {
            value = this.StoreType();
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
                throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", value, "' is invalid.", '\u0131', 353));
            }
        }
        catch (CodedException ex)
        {
            throw new FpO(ex);
        }
    }
    
    public void StoreType(int value)
    {
        try
        {
            this.ApiProxy.L().H(value);
        }
        catch (CodedException ex)
        {
            throw new FpO(ex);
        }
    }
    
    public void StoreType(string value)
    {
        try
        {
            if (value == null)
            {
                throw new CodedException("The Enum string value can't be null.");
            }
            object obj = ResultColumn.F<string>(value, 659, '\u02AE');
            switch (obj as string)
            {
            case "USER":
                this.StoreType(0);
                break;
            case "MACHINE":
                this.StoreType(1);
                break;
            case "PFXFILE":
                this.StoreType(2);
                break;
            case "PFXBLOB":
                this.StoreType(3);
                break;
            case "JKSFILE":
                this.StoreType(4);
                break;
            case "JKSBLOB":
                this.StoreType(5);
                break;
            case "PEMKEY_FILE":
                this.StoreType(6);
                break;
            case "PEMKEY_BLOB":
                this.StoreType(7);
                break;
            case "PUBLIC_KEY_FILE":
                this.StoreType(8);
                break;
            case "PUBLIC_KEY_BLOB":
                this.StoreType(9);
                break;
            case "SSHPUBLIC_KEY_BLOB":
                this.StoreType(10);
                break;
            case "P7BFILE":
                this.StoreType(11);
                break;
            case "P7BBLOB":
                this.StoreType(12);
                break;
            case "SSHPUBLIC_KEY_FILE":
                this.StoreType(13);
                break;
            case "PPKFILE":
                this.StoreType(14);
                break;
            case "PPKBLOB":
                this.StoreType(15);
                break;
            case "XMLFILE":
                this.StoreType(16);
                break;
            case "XMLBLOB":
                this.StoreType(17);
                break;
            default:
                throw new CodedException(RvB.J<string, string, string>("The Enum string value '", value, "' is invalid.", '\u0250', 614));
            }
        }
        catch (CodedException ex)
        {
            throw new FpO(ex);
        }
    }
    
    public string ProxyUser()
    {
        return (string)this.ApiProxy.L().DG();
    }
    
    public void ProxyUser(string value)
    {
        try
        {
            this.ApiProxy.L().J(value);
        }
        catch (CodedException ex)
        {
            throw new FpO(ex);
        }
    }
    
    public string ReceivedStatusLine()
    {
        return (string)this.ApiProxy.L().Du();
    }
    
    public string ServerCert()
    {
        return this.ApiProxy.L().Au() as string;
    }
    
    public string TunnelRequest()
    {
        return (string)this.ApiProxy.L().AX();
    }
    
    public string TunnelStatus()
    {
        return this.ApiProxy.L().Ae() as string;
    }
    
    public void TunnelResponse(string value)
    {
        try
        {
            this.ApiProxy.L().Z(value);
        }
        catch (CodedException ex)
        {
            throw new FpO(ex);
        }
    }
    
    public string TunnelResponse()
    {
        return this.ApiProxy.L().AK() as string;
    }
    
    public int BytesReceived()
    {
        return this.ApiProxy.L().Aw();
    }
    
    public void BytesReceived(int value)
    {
        try
        {
            this.ApiProxy.L().HK(value);
        }
        catch (CodedException ex)
        {
            throw new FpO(ex);
        }
    }
    
    public string ReceivedHeaders()
    {
        return this.ApiProxy.L().Ay() as string;
    }
    
    public void ChannelEventCount(int value)
    {
        RHn.j<System.Collections.ArrayList>(this.ApiProxy.a(), value, 880, '\u0379');
    }
    
    public void ChannelClearEventQueue()
    {
        RXH.a<System.Collections.ArrayList>(this.ApiProxy.a(), 502, 394);
    }
    
    public void ChannelAddFilter(string filterName, byte[] value, bool enabled)
    {
        this.ApiProxy.a().Add(new RSg(filterName, ((value != null) ? ((byte[])ndF.T<Array>(value, '\u0132', '\u0108')) : null), enabled));
    }
    
    public int ChannelEventCount()
    {
        return aR.O<System.Collections.ArrayList>(this.ApiProxy.a(), '\u03AB', '\u03CE');
    }
    
    public bool ChannelEventEnabled(int eventIndex)
    {
        return ((RSg)MM.E<System.Collections.ArrayList>(this.ApiProxy.a(), eventIndex, 401, 415)).N();
    }
    
    public string ChannelEventFilterName(int eventIndex)
    {
        return ((RSg)MM.E<System.Collections.ArrayList>(this.ApiProxy.a(), eventIndex, 941, 931)).i() as string;
    }
    
    public byte[] ChannelEventFilterValue(int eventIndex)
    {
        return (byte[])((RSg)MM.E<System.Collections.ArrayList>(this.ApiProxy.a(), eventIndex, 228, 234)).C();
    }
    
    public string ChannelEventFilterValueStr(int eventIndex)
    {
        try
        {
            return Rij.B(((RSg)MM.E<System.Collections.ArrayList>(this.ApiProxy.a(), eventIndex, 523, 517)).C(), this.ApiProxy.bl()) as string;
        }
        catch (CodedException ex)
        {
            throw new FpO(ex);
        }
    }

    public byte[] ClientChannel()
    {
        return this.ApiProxy.m() as byte[];
    }
    
    public void ClientChannel(byte[] value)
    {
        try
        {
            this.ApiProxy.K(value);
        }
        catch (CodedException ex)
        {
            throw new FpO(ex);
        }
    }
    
    public void ClientChannel(byte[] value, int off, int len)
    {
        try
        {
            this.ApiProxy.K(TextByteUtil.S(value, off, len));
        }
        catch (CodedException ex)
        {
            throw new FpO(ex);
        }
    }
    
    public void ClientChannel(string value)
    {
        try
        {
            this.ApiProxy.K(Rij.T(value, this.ApiProxy.bl()));
        }
        catch (CodedException ex)
        {
            throw new FpO(ex);
        }
    }
    
    public string HostKeyAlg()
    {
        return (string)this.ApiProxy.B();
    }
    
    public void HostKeyAlg(string value)
    {
        try
        {
            this.ApiProxy.C(value);
        }
        catch (CodedException ex)
        {
            throw new FpO(ex);
        }
    }
    
    public int KeyOwner()
    {
        return this.ApiProxy.C();
    }
    
    public string KeyOwnerStr()
    {
        int value = 0;
        try
        {
            value = this.KeyOwner();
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
                throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", value, "' is invalid.", '\u024E', 542));
            }
        }
        catch (CodedException ex)
        {
            throw new FpO(ex);
        }
    }
    
    public void KeyOwner(int value)
    {
        try
        {
            this.ApiProxy.O(value);
        }
        catch (CodedException ex)
        {
            throw new FpO(ex);
        }
    }
    
    public void KeyOwner(string value)
    {
        try
        {
            if (value == null)
            {
                throw new CodedException("The Enum string value can't be null.");
            }
            object obj = ResultColumn.F<string>(value, 790, '\u032B');
            switch (obj as string)
            {
            case "USER":
                this.KeyOwner(0);
                break;
            case "MACHINE":
                this.KeyOwner(1);
                break;
            case "PFXFILE":
                this.KeyOwner(2);
                break;
            case "PFXBLOB":
                this.KeyOwner(3);
                break;
            case "JKSFILE":
                this.KeyOwner(4);
                break;
            case "JKSBLOB":
                this.KeyOwner(5);
                break;
            case "PEMKEY_FILE":
                this.KeyOwner(6);
                break;
            case "PEMKEY_BLOB":
                this.KeyOwner(7);
                break;
            case "PUBLIC_KEY_FILE":
                this.KeyOwner(8);
                break;
            case "PUBLIC_KEY_BLOB":
                this.KeyOwner(9);
                break;
            case "SSHPUBLIC_KEY_BLOB":
                this.KeyOwner(10);
                break;
            case "P7BFILE":
                this.KeyOwner(11);
                break;
            case "P7BBLOB":
                this.KeyOwner(12);
                break;
            case "SSHPUBLIC_KEY_FILE":
                this.KeyOwner(13);
                break;
            case "PPKFILE":
                this.KeyOwner(14);
                break;
            case "PPKBLOB":
                this.KeyOwner(15);
                break;
            case "XMLFILE":
                this.KeyOwner(16);
                break;
            case "XMLBLOB":
                this.KeyOwner(17);
                break;
            default:
                throw new CodedException(RvB.J<string, string, string>("The Enum string value '", value, "' is invalid.", '\u038F', 953));
            }
        }
        catch (CodedException ex)
        {
            throw new FpO(ex);
        }
    }
    
    public string Fingerprint(string hash)
    {
        try
        {
            return (string)this.ApiProxy.m(hash);
        }
        catch (CodedException ex)
        {
            throw new FpO(ex);
        }
    }
    
    public void CreateEntry(string subject, int number)
    {
        try
        {
            this.ApiProxy.a(subject, number);
        }
        catch (CodedException ex)
        {
            throw new FpO(ex);
        }
    }
    
    public void PKCS5Password(string value)
    {
        try
        {
            this.ApiProxy.gA(value);
        }
        catch (CodedException ex)
        {
            throw new FpO(ex);
        }
    }
    
    public void ResetState()
    {
        try
        {
            this.ApiProxy.yU();
        }
        catch (CodedException ex)
        {
            throw new FpO(ex);
        }
    }
    
    public void UseTunnel(string value)
    {
        try
        {
            this.ApiProxy.gp(value);
        }
        catch (CodedException ex)
        {
            throw new FpO(ex);
        }
    }
    
    public void FileCertEnumerate(string path, string password)
    {
        try
        {
            this.ApiProxy.B(path, password);
        }
        catch (CodedException ex)
        {
            throw new FpO(ex);
        }
    }
    
    public string JKSLoad(string path, string password)
    {
        try
        {
            return (string)this.ApiProxy.X(path, password);
        }
        catch (CodedException ex)
        {
            throw new FpO(ex);
        }
    }
    
    public void FileCertImport(string path, string password, string subject)
    {
        try
        {
            this.ApiProxy.P(path, password, subject);
        }
        catch (CodedException ex)
        {
            throw new FpO(ex);
        }
    }
    
    public void ImportSigned(byte[] data, string name)
    {
        try
        {
            this.ApiProxy.C(data, name);
        }
        catch (CodedException ex)
        {
            throw new FpO(ex);
        }
    }
    
    public void IssueEntry(string subject, int number)
    {
        try
        {
            this.ApiProxy.m(subject, number);
        }
        catch (CodedException ex)
        {
            throw new FpO(ex);
        }
    }
    
    public string NOMANSTopicString()
    {
        try
        {
            return (string)this.ApiProxy.ya();
        }
        catch (CodedException ex)
        {
            throw new FpO(ex);
        }
    }
    
    public string NOMANSValue()
    {
        try
        {
            return this.ApiProxy.yq() as string;
        }
        catch (CodedException ex)
        {
            throw new FpO(ex);
        }
    }
    
    public string NOMANSTopicStream()
    {
        try
        {
            return this.ApiProxy.yj() as string;
        }
        catch (CodedException ex)
        {
            throw new FpO(ex);
        }
    }
    
    public string ListEntries()
    {
        try
        {
            return (string)this.ApiProxy.yo();
        }
        catch (CodedException ex)
        {
            throw new FpO(ex);
        }
    }
    
    public void FileCertEnumerate(string path)
    {
        try
        {
            this.ApiProxy.gh(path);
        }
        catch (CodedException ex)
        {
            throw new FpO(ex);
        }
    }
    
    public string ReadRequest(string request)
    {
        try
        {
            return this.ApiProxy.gO(request) as string;
        }
        catch (CodedException ex)
        {
            throw new FpO(ex);
        }
    }
    
    public void Reset()
    {
        try
        {
            this.ApiProxy.yt();
        }
        catch (CodedException ex)
        {
            throw new FpO(ex);
        }
    }
    
    public void SaveFile(string path)
    {
        try
        {
            this.ApiProxy.gj(path);
        }
        catch (CodedException ex)
        {
            throw new FpO(ex);
        }
    }
    
    public string ShowChain()
    {
        try
        {
            return this.ApiProxy.yI() as string;
        }
        catch (CodedException ex)
        {
            throw new FpO(ex);
        }
    }
    
    public string SignRequest(byte[] request, int number)
    {
        try
        {
            return (string)this.ApiProxy.D(request, number);
        }
        catch (CodedException ex)
        {
            throw new FpO(ex);
        }
    }
    
    public virtual void OnCertAVInfo(byte[] avInfo, string pathOrStore, string certSubject, string issuer, int wprFlags, int storeFlags)
    {
        FTR apiEvent = this.ApiEvent;
        if (apiEvent != null)
        {
            apiEvent.z(avInfo, pathOrStore, certSubject, issuer, wprFlags, storeFlags);
        }
    }
    
    public virtual void OnCertChainInfo(byte[] chainInfo, string pathOrStore, string certSubject, string certFndrPrnt, bool hasPvtKey)
    {
        FTR apiEvent = this.ApiEvent;
        if (apiEvent != null)
        {
            apiEvent.lF(chainInfo, pathOrStore, certSubject, certFndrPrnt, hasPvtKey);
        }
    }
    
    public virtual void OnCertExpirationInfo(int expiredFlag, string certSubject)
    {
        FTR apiEvent = this.ApiEvent;
        if (apiEvent != null)
        {
            apiEvent.nM(expiredFlag, certSubject);
        }
    }
    
    public virtual void OnCertFailedLoad(string path, int errorCode, string errorText, int certStoreType)
    {
        FTR apiEvent = this.ApiEvent;
        if (apiEvent != null)
        {
            apiEvent.eA(path, errorCode, errorText, certStoreType);
        }
    }
    
    public virtual void OnCertStoreInfo(string pathOrStore)
    {
        FTR apiEvent = this.ApiEvent;
        if (apiEvent != null)
        {
            apiEvent.zM(pathOrStore);
        }
    }

    private RCL ApiProxy = null;
    
    private FTR ApiEvent = null;
}
}
