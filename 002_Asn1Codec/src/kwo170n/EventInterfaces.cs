/*
 * Declares event-sink interfaces whose members a handler implements; several reuse the same member
 * shapes (ConnectionStatus, Error, StartTransfer, EndTransfer), so one class implementing several
 * can satisfy identical signatures with a single public method, while differing overloads, such as
 * the three Log shapes and three Transfer shapes, each need their own. Parameters typed bool[] let
 * a handler hand a choice back, since the caller sees any element the handler sets.
 * IRequestSettings is a numbered accessor surface, and IContextTarget takes an operation context.
 */
using System.IO;

namespace kwo170n
{
  /// <summary>
  /// Besides connection and transfer callbacks it has Header, Redirect and SetCookie; its Log takes
  /// logType as a string and its Transfer carries a byte[] without the endOfLine flag found in
  /// IStreamEvents and IFtpEvents.
  /// </summary>
  internal interface IHttpEvents
  {
    void Connected(int statusCode, string description);
    void ConnectionStatus(string connectionEvent, int statusCode, string description);
    void Disconnected(int statusCode, string description);
    void EndTransfer(int direction);
    void Error(int errorCode, string description);
    void Header(string field, string value);
    void Log(int logLevel, string message, string logType);
    void Redirect(string location, bool[] accept);
    void SetCookie(string name, string value, string expires, string domain, string path, bool secure);
    /// <summary>
    /// Because accept is an array, an element set by the implementation stays visible to the caller
    /// after the call returns; the certificate arrives both encoded and as subject, issuer and
    /// status strings.
    /// </summary>
    void SslServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
    void SslStatus(string message);
    void StartTransfer(int direction);
    void Status(string httpVersion, int statusCode, string description);
    void Transfer(int direction, long bytesTransferred, int percentDone, byte[] text);
  }

  /// <summary>
  /// Same six connection callbacks as ISocketEvents plus SslServerAuthentication and SslStatus, and
  /// unlike ISocketEvents it does not extend Ewa.
  /// </summary>
  internal interface ITcpClientEvents
  {
    void Connected(int statusCode, string description);
    void ConnectionStatus(string connectionEvent, int statusCode, string description);
    void DataIn(byte[] text, bool endOfLine);
    void Disconnected(int statusCode, string description);
    void Error(int errorCode, string description);
    void ReadyToSend();
    void SslServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
    void SslStatus(string message);
  }

  /// <summary>
  /// StartElement and EndElement carry only the element name; Error keeps the (int, string) shape
  /// shared by most sinks here, whereas ITcpServerEvents prefixes it with a connection id.
  /// </summary>
  internal interface ITextEvents
  {
    void Error(int errorCode, string description);
    void Characters(string text);
    void Comment(string text);
    void EndElement(string element);
    void Instruction(string text);
    void StartElement(string element);
  }

  /// <summary>
  /// Extends Ewa, so implementers also supply whatever Ewa declares; its Transfer has three
  /// parameters and no payload, and it adds a free-text Message.
  /// </summary>
  internal interface ITransferEvents : Ewa
  {
    void ConnectionStatus(string connectionEvent, int statusCode, string description);
    void Message(string message);
    void Error(int errorCode, string description);
    void EndTransfer(int direction);
    void Transfer(int direction, long bytesTransferred, int percentDone);
    void StartTransfer(int direction);
    void Disconnected(int statusCode, string description);
  }

  /// <summary>
  /// Extends Ewa; Transfer delivers the bytes with an endOfLine flag, and Log's logType is an int,
  /// so a class that also implements IHttpEvents needs both Log overloads.
  /// </summary>
  internal interface IStreamEvents : Ewa
  {
    void ConnectionStatus(string connectionEvent, int statusCode, string description);
    void Header(string field, string value);
    void Log(int logLevel, string message, int logType);
    void Error(int errorCode, string description);
    void EndTransfer(int direction);
    void Transfer(int direction, long bytesTransferred, int percentDone, byte[] text, bool endOfLine);
    void StartTransfer(int direction);
    void Disconnected(int statusCode, string description);
  }

  /// <summary>
  /// Every member except ConnectionRequest takes connectionId first, so one handler can tell
  /// connections apart; ConnectionRequest instead receives an address and port together with an
  /// accept array.
  /// </summary>
  internal interface ITcpServerEvents
  {
    void Connected(string connectionId, int statusCode, string description);
    void ConnectionRequest(string address, int port, bool[] accept);
    void DataIn(string connectionId, byte[] text, bool endOfLine);
    void Disconnected(string connectionId, int statusCode, string description);
    void Error(string connectionId, int errorCode, string description);
    void ReadyToSend(string connectionId);
    void SslClientAuthentication(string connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
    void SslStatus(string connectionId, string message);
  }

  /// <summary>
  /// Eight members with the three-argument Transfer and a PiTrail carrying direction and message;
  /// IUploadEvents declares these same eight plus Message.
  /// </summary>
  internal interface IFileTransferEvents
  {
    void ConnectionStatus(string connectionEvent, int statusCode, string description);
    void EndTransfer(int direction);
    void Error(int errorCode, string description);
    void PiTrail(int direction, string message);
    void SslServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
    void SslStatus(string message);
    void StartTransfer(int direction);
    void Transfer(int direction, long bytesTransferred, int percentDone);
  }

  /// <summary>
  /// Extends Ewa and mixes lifecycle calls (Started, Finished) with record-level callbacks;
  /// IServiceEvents declares the same members plus SslServerAuthentication and SslStatus but
  /// without the Ewa base, so the two are not interchangeable by type.
  /// </summary>
  internal interface IDirectoryEvents : Ewa
  {
    void ConnectionStatus(string connectionEvent, int statusCode, string description);
    void Connected(int statusCode, string description);
    void Disconnected(int statusCode, string description);
    void Started();
    void Error(int errorCode, string description);
    void Log(int logLevel, string message);
    void Record(string field1, string field2, string field3, string field4, int number, string field5, string field6, string field7, string field8, string field9);
    void Entry(string field1, string field2, string field3, int number, string field4);
    void Redirect(string location, string target, bool[] accept);
    void Prompt(string field1, string field2, string field3, string field4, bool[] accept);
    void Finished();
    void StartTransfer(int direction);
    /// <summary>
    /// Two Item overloads, told apart by parameter list: this one carries a string array and a long
    /// size, the next an offset, a length and a byte payload; both end with an accept array.
    /// </summary>
    void Item(int index, string field1, string field2, string field3, string field4, string[] values, string field5, long size, bool[] accept);
    void Item(int index, string field1, string field2, long offset, int length, byte[] data, bool[] accept);
    void Notify(int index, string field1, string field2, bool flag);
  }

  /// <summary>
  /// Subset of ITcpClientEvents without the two Ssl callbacks, but extending Ewa.
  /// </summary>
  internal interface ISocketEvents : Ewa
  {
    void Connected(int statusCode, string description);
    void ConnectionStatus(string connectionEvent, int statusCode, string description);
    void DataIn(byte[] text, bool endOfLine);
    void Disconnected(int statusCode, string description);
    void Error(int errorCode, string description);
    void ReadyToSend();
  }

  /// <summary>
  /// Combines Header and an int-typed Log with PiTrail and the five-parameter Transfer that carries
  /// data; it has no Connected or Disconnected member.
  /// </summary>
  internal interface IFtpEvents
  {
    void ConnectionStatus(string connectionEvent, int statusCode, string description);
    void EndTransfer(int direction);
    void Error(int errorCode, string description);
    void Header(string field, string value);
    void Log(int logLevel, string message, int logType);
    void PiTrail(int direction, string message);
    void SslServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
    void SslStatus(string message);
    void StartTransfer(int direction);
    void Transfer(int direction, long bytesTransferred, int percentDone, byte[] text, bool endOfLine);
  }

  internal interface IServiceEvents
  {
    void StartTransfer(int direction);
    void Connected(int statusCode, string description);
    void ConnectionStatus(string connectionEvent, int statusCode, string description);
    void Disconnected(int statusCode, string description);
    void Notify(int index, string field1, string field2, bool flag);
    void Error(int errorCode, string description);
    void Prompt(string field1, string field2, string field3, string field4, bool[] accept);
    void Record(string field1, string field2, string field3, string field4, int number, string field5, string field6, string field7, string field8, string field9);
    void Log(int logLevel, string message);
    void Entry(string field1, string field2, string field3, int number, string field4);
    void Started();
    void SslServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
    void SslStatus(string message);
    void Item(int index, string field1, string field2, string field3, string field4, string[] values, string field5, long size, bool[] accept);
    void Redirect(string location, string target, bool[] accept);
    void Finished();
    void Item(int index, string field1, string field2, long offset, int length, byte[] data, bool[] accept);
  }

  /// <summary>
  /// Numbered GetText, SetText, FindText, GetNumber, SetNumber and AddEntry members whose counts
  /// differ, 31 GetText against 19 SetText, so which getter reads what a setter wrote is settled
  /// only by the implementing class.
  /// </summary>
  internal interface IRequestSettings
  {
    /// <summary>
    /// Takes an EYO; since IHeaderEvents extends EYO, an IHeaderEvents instance converts implicitly
    /// and can be passed here.
    /// </summary>
    void Subscribe(EYO listener);
    void AddEntry1(string name, string value);
    void AddEntry2(string name, string value);
    void AddEntry3(string name, string value);
    string GetText1();
    string FindText1(string key);
    string GetText2();
    string FindText2(string key);
    string GetText3();
    string FindText3(string key);
    string GetText4();
    string FindText4(string key);
    string GetText5();
    string FindText5(string key);
    string FindText6(string key);
    void Reset();
    string GetText6();
    int GetNumber1();
    string GetText7();
    string GetText8();
    string GetText9();
    byte[] GetBytes();
    Stream GetStream();
    nk GetList1();
    nk GetList2();
    string GetText10();
    string GetText11();
    string GetText12();
    void SetText1(string value);
    string GetText13();
    void SetText2(string value);
    nk GetList3();
    void SetList1(nk value);
    string GetText14();
    void SetText3(string value);
    string GetText15();
    void SetText4(string value);
    string GetText16();
    void SetText5(string value);
    string GetText17();
    void SetText6(string value);
    int GetNumber2();
    void SetNumber1(int value);
    string GetText18();
    void SetText7(string value);
    string GetText19();
    void SetText8(string value);
    string GetText20();
    void SetText9(string value);
    string GetText21();
    void SetText10(string value);
    void SetText11(string value);
    string GetText22();
    string GetText23();
    void SetText12(string value);
    int GetNumber3();
    void SetNumber2(int value);
    void SetText13(string value);
    string GetText24();
    void SetText14(string value);
    string GetText25();
    string GetText26();
    void SetText15(string value);
    nk GetList4();
    void SetList2(nk value);
    void AddEntry4(string name, string value);
    int GetNumber4();
    void SetNumber3(int value);
    string GetText27();
    void SetText16(string value);
    string GetText28();
    void SetText17(string value);
    string GetText29();
    void SetText18(string value);
    string GetText30();
    bool GetFlag();
    void SetFlag(bool value);
    string GetText31();
    void SetText19(string value);
  }

  internal interface IUploadEvents
  {
    void ConnectionStatus(string connectionEvent, int statusCode, string description);
    void EndTransfer(int direction);
    void Error(int errorCode, string description);
    void Message(string text);
    void PiTrail(int direction, string message);
    void SslServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
    void SslStatus(string message);
    void StartTransfer(int direction);
    void Transfer(int direction, long bytesTransferred, int percentDone);
  }

  /// <summary>
  /// Receives an IOperationContext, the same type ELd.LicenseCheck and ResolverCallback take first.
  /// </summary>
  internal interface IContextTarget
  {
    void Attach(IOperationContext context);
  }
}
