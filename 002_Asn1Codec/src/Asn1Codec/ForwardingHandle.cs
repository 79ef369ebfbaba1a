/*
 * Exposes the members inherited from ConnectionConfig through short public method names, and each
 * method hands its arguments to exactly one inherited call. Most methods pass values through or
 * return results unchanged. Only kM, Lp and ua add anything beyond a plain pass-through. Call
 * order and shared state come from the base class, because this class keeps no fields of its own.
 */
using System.Data.SqlTypes;
using MelmeTro;
using System.Security.Cryptography;
using System.Net.Security;

namespace Asn1Codec
{
public class ForwardingHandle: ConnectionConfig
{
	/// <summary>
	/// Chains to the one-argument constructor, so the base constructor receives a null callback.
	/// </summary>
	public ForwardingHandle() : this(null) {}
	public ForwardingHandle(CallbackBase e) : base(e) {}
	/// <summary>
	/// Returns the string that Config gives back for the setting.
	/// </summary>
	public string GG(string setting) { return Config(setting); }
	public void J(IFieldSink handler) { InitializeMessageHandler(handler); }
	public void Xz(string url) { SetUrl(url); }
	public string LI() { return GetUrl(); }
	public void JT(string method) { SetHttpMethod(method); }
	public void JC(byte[] data) { SetPostData(data); }
	public byte[] kz() { return GetPostData(); }
	public void a(string contentType) { SetContentType(contentType); }
	public string kO() { return GetContentType(); }
	public void Jy(string headers) { SetOtherHeaders(headers); }
	public void JR(string value) { SetIfModifiedSince(value); }
	public void GQ(string url) { Get(url); }
	public void Gb(string url) { Head(url); }
	public void Gh(string url) { Put(url); }
	public void GP(string url) { Post(url); }
	public byte[] LM() { return GetTransferredData(); }
	public string LD() { return GetTransferredHeaders(); }
	public string LG() { return GetStatusLine(); }
	public void w(int scheme) { SetAuthSchemeIndex(scheme); }
	public int M() { return GetAuthSchemeIndex(); }
	public void GX(string user) { SetUser(user); }
	public string Lu() { return GetUser(); }
	public void JS(string password) { SetPassword(password); }
	public string kb() { return GetPassword(); }
	public void r(string name, string value) { AddCookie(name, value); }
	public void kk() { ClearCookies(); }
	public int kA() { return GetCookieCount(); }
	/// <summary>
	/// Turns the boolean from IsConnected into an integer: true gives 1 and false gives 0.
	/// </summary>
	public int kM() { return IsConnected() ? 1 : 0; }
	/// <summary>
	/// Has the same effect as calling M(false).
	/// </summary>
	public void Lp() { SetConnected(false); }
	/// <summary>
	/// This overload of M sets the connected state and shares only its name with the parameterless
	/// M, which returns the auth scheme index.
	/// </summary>
	public void M(bool connected) { SetConnected(connected); }
	public void Lz() { Interrupt(); }
	public void GT(System.IO.Stream stream) { SetDownloadStream(stream); }
	/// <summary>
	/// Sends the agent through Config as a setting string and drops Config's return value; for
	/// example, "abc" becomes "UserAgent=abc".
	/// </summary>
	public void ua(string agent) { Config("UserAgent=" + agent); }
	public void Jo(string value) { SetAccept(value); }
	public void Q(string value) { SetUrlServer(value); }
	public void Xl(long limit) { SetTransferredDataLimit(limit); }
	public void Xi(int seconds) { SetTimeout(seconds); }
	public void P(bool value) { SetAllowCompression(value); }
	public void JP(int mode) { SetProxyAutoModeIndex(mode); }
	public void o(string server, int port) { SetProxy(server, port); }
	public void JE(int scheme) { SetProxyAuthSchemeIndex(scheme); }
	public void uo(string user) { SetProxyUser(user); }
	public void uQ(string password) { SetProxyPassword(password); }
	public void uT(int mode) { SetAutoLogonModeIndex(mode); }
	public void uJ(bool value) { SetProxyAutoDetect(value); }
	public void kH() { ResetFirewall(); }
	public void JG(string host) { SetFirewallHost(host); }
	public void JQ(int port) { SetFirewallPort(port); }
	public void Jb(string user) { SetFirewallUser(user); }
	public void JD(string password) { SetFirewallPassword(password); }
	public void Jk(int type) { SetProxyTypeIndex(type); }
	public void JM(string host) { SetLocalHost(host); }
	/// <summary>
	/// Passes all four arguments to SetCert unchanged and in the same order.
	/// </summary>
	public void B(int storeType, string store, string password, string subject) { SetCert(storeType, store, password, subject); }
	public void up(string name, string value) { WriteIndexedPair(name, value); }
}
}
