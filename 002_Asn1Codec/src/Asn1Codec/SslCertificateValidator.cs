/*
 * Checks a server's SSL certificate against the caller's "sslcert" input, logs the decision, and
 * reports certificate details, SSL status lines, errors and log lines as outputs on a
 * MIRORELContext. OnCertificateReceived runs the check through ValidateCertificate and
 * VerifyCertificate, keeps the verdict in errorsReported and keeps the certificate bytes;
 * WriteSslOutputs later parses those bytes once and writes the ssl:* outputs. Status and error
 * messages build up in two stacks and are written by Flush or PushOutput just before each item is
 * pushed. The context field must be set before any output method runs, since the constructor
 * leaves it null. ProcessLog wraps the overridable ExecuteRequest in an optional log channel.
 */
using System;
using System.Collections;
using System.Text;
using MelmeTro;

namespace Asn1Codec {
  public class SslCertificateValidator {
    /// <summary>
    /// errorsReported and sslEnabled start true, so errors stay unwritten until a certificate check
    /// fails and SSL outputs are on by default.
    /// </summary>
    public SslCertificateValidator()
    {
      this.certificateInfo = new EvdeFen.Functions.ASIN.TextParts();
      sslStatusMessages = new ObjectStack2();
      this.context = null;
      certificateBytes = null;
      errorMessages = new ObjectStack2();
      errorsReported = true;
      effectiveDate = null;
      this.certificateInfo.First = null;
      this.certificateInfo.Second = null;
      this.subject = null;
      this.certificateInfo.Label = null;
      sslEnabled = true;
    }
    /// <summary>
    /// These help strings name the inputs and outputs used below; the names must match the literals
    /// passed to GetInput and SetOutput.
    /// </summary>
    public const string LogInputHelp = "<input name=showlog             desc='Whether to return the list of log messages generated during the operation.' value='FALSE,TRUE' default='FALSE'/>";
    public const string SslInputHelp = "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thumbprint, or the SHA-1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>";
    public const string LogOutputHelp = "<output name=log#                desc='The log for all the communication between the client and the server. Only returned if &apos;showlog&apos; is TRUE.'/>";
    public const string ErrorOutputHelp = "<output name=error#              desc='List of any nonfatal errors encountered during the operation.'/>";
    public const string SslOutputHelp = "<output name=ssl:issuer          desc='The issuer of the SSL certificate.' /><output name=ssl:subject         desc='The subject of the SSL certificate.' /><output name=ssl:effectivedate    desc='A date before which the certificate is not valid.'/><output name=ssl:expirationdate   desc='A date after which the certificate is not valid.'/><output name=ssl:issuer           desc='The issuer of the SSL certificate.' /><output name=ssl:publickey        desc='The public key of the certificate.'/><output name=ssl:serialnum        desc='The serial number of the certificate encoded as a String.'/><output name=ssl:status#          desc='Shows the progress of the secure connection. Only returned if &apos;showsslstatus&apos; is TRUE.'/><output name=ssl:subject          desc='The subject of the SSL certificate.' />";
    protected internal ObjectStack2 sslStatusMessages;
    protected internal MIRORELContext context;
    protected internal byte[] certificateBytes;
    protected internal ObjectStack2 errorMessages;
    /// <summary>
    /// Holds the last certificate verdict; WriteErrors writes errors only while it is false.
    /// </summary>
    protected internal bool errorsReported;
    private string effectiveDate;
    private string subject;
    private bool sslEnabled;
    /// <summary>
    /// First holds the expiration date, Second the issuer and Label the serial number, all filled
    /// and read by WriteSslOutputs.
    /// </summary>
    private EvdeFen.Functions.ASIN.TextParts certificateInfo;

    public void SetSslEnabled(bool enabled) {
      this.sslEnabled = enabled;
    }
    public bool IsSslEnabled() {
      return this.sslEnabled;
    }

    /// <summary>
    /// SSL outputs and errors are set before PushItem, so they are in place ahead of the pushed
    /// item.
    /// </summary>
    public void Flush() {
      if (this.sslEnabled) this.WriteSslOutputs();
      this.WriteErrors();
      this.context.PushItem();
    }

    /// <summary>
    /// Same order as Flush, but the pushed item carries the given name and value.
    /// </summary>
    public void PushOutput(string name, string value) {
      if (this.sslEnabled) this.WriteSslOutputs();
      this.WriteErrors();
      this.context.PushItem(name, value);
    }
    public void WriteSslOutputs() {
      // Without received certificate bytes no certificate outputs are written, though status lines
      // still can be.
      if ((this.certificateBytes != null) && this.certificateBytes.Length > 0) {
        // subject doubles as the cache marker: the bytes are parsed through DefaultKeyStore only
        // on the first call, and later calls reuse the stored fields.
        if (this.subject == null) {
          var store = new DefaultKeyStore();
          store.ApplyBytes(this.certificateBytes);
          this.effectiveDate = store.GetStringValue();
          this.certificateInfo.Second = store.GetPathValue() as string;
          this.certificateInfo.Label = store.GetComparableString() as string;
          this.certificateInfo.First = store.GetDescription() as string;
          this.subject = store.GetEnumerableText();
        }
        this.context.SetOutput("ssl:effectivedate", this.effectiveDate);
        this.context.SetOutput("ssl:expirationdate", this.certificateInfo.First);
        this.context.SetOutput("ssl:issuer", this.certificateInfo.Second);
        this.context.SetOutput("ssl:subject", this.subject);
        this.context.SetOutput("ssl:serialnum", this.certificateInfo.Label);
      }
      // Status lines go out one per ssl:status# output, only when showsslstatus is non-empty and
      // parses as true.
      if ((!StringUtil.IsEmpty(this.context.GetInput("showsslstatus"))) && execmodel.SelectStatement.ParseBoolFlag<string>(this.context.GetInput("showsslstatus"), 'ǧ', 467) && this.sslStatusMessages != null) {
        for (var index = 0; index < this.sslStatusMessages.GetCount(); index++) {
          this.context.SetOutput("ssl:status#", (this.sslStatusMessages.ReadAt(index) as string));
        }
      }
    }

    public void WriteErrors() {
      // Errors are written only after a certificate has been rejected, because errorsReported
      // starts true and OnCertificateReceived sets it to the verdict.
      if (errorMessages != null && !errorsReported) {
        for (var index = 0; index < this.errorMessages.GetCount(); index++) {
          this.context.SetOutput("error#", (this.errorMessages.ReadAt(index) as string));
        }
      }
    }
    /// <summary>
    /// Reads the log file path from the "logfile" input; any exception is swallowed so logging
    /// cannot change the caller's outcome.
    /// </summary>
    public static void LogCertificate(MIRORELContext request, string certificate, byte[] serverCertificate, bool accepted) {
      try {
        var logFile = ((object)request.GetInput("logfile"));
        SslCertificateValidator.LogSslCertificate((logFile as string), certificate, serverCertificate, accepted);
      } catch (Exception) {
      }
    }
    public static void LogSslCertificate(string filePath, string secureServerName, byte[] serverSslCertificate, bool accepted) {
      try {
        // Logs at level 4 only when a path is given and LogChannel.Find returns a channel for it;
        // exceptions are discarded.
        if (!StringUtil.IsEmpty(filePath)) {
          var channel = LogChannel.Find(filePath);
          if (channel != null) {
            channel.LogFormat(4,
            "User Authorized SSL Cert: [{0}] Server Cert: [{1}] Accepted: {2}", new string[] { secureServerName,
            StringUtil.CertToString(serverSslCertificate),
            StringUtil.FormatBool(accepted) });
          }
        }
      } catch (Exception) {
      }
    }

    public static bool ValidateCertificate(MIRORELContext request, byte[] serverCertificate, bool accepted) {
      bool result;
      // With no request there is no sslcert input, so the incoming verdict is returned as is.
      if (request == null) {
        result = accepted;
      } else {
        var certificate = request.GetInput("sslcert");
        var logFile = request.GetInput("logfile");
        result = SslCertificateValidator.VerifyCertificate(certificate, logFile, serverCertificate, accepted);
      }
      return result;

    }

    public static bool VerifyCertificate(string strCert, string logFilePath, byte[] serverSslCertificate, bool responseSsl) {
      var result = responseSsl;
      object certText = "";
      try {
        certText = strCert;
        // useDefault is true when sslcert is null, empty, or its GetPathPart form equals
        // "trusted"; that case logs and returns the incoming verdict unchanged.
        bool useDefault = !((certText is string) && ValueHelper.MeasureStringLength<string>((certText as string), 847, 858) > 0 && !MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>((certText as string), 337, 358), "trusted", 572, 577));
        if (useDefault) {
          SslCertificateValidator.LogSslCertificate(logFilePath, certText as string, serverSslCertificate, result);
          return result;
        }
        // "*" accepts any server certificate.
        if (MelmeTro.unauth_rst.StringsEqual<string, string>((certText as string), "*", 890, 775)) {
          SslCertificateValidator.LogSslCertificate(logFilePath, (certText as string), serverSslCertificate, true);
          return true;
        }

        var store = new DefaultKeyStore();
        store.ApplyBytes(serverSslCertificate);
        // Thumbprints may carry spaces or colons: "AB:CD EF" becomes "ABCDEF" and is compared
        // case-insensitively with both names taken from the parsed server certificate.
        var thumbprint = ItemCollector2.ReplaceText<string, string, string>(ItemCollector2.ReplaceText<string, string, string>((certText as string), " ", "", 640, 712), ":", "", 763, 691);
        if (ByteConverter.EqualsOrdinalIgnoreCase(thumbprint, store.GetComparableName())) {
          result = true;
        } else if (ByteConverter.EqualsOrdinalIgnoreCase(thumbprint, store.GetObjectName())) {
          result = true;
        } else if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>((certText as string), "-----BEGIN RSA PUBLIC KEY-----", 178, 154)) {
          // Spaces become CRLF so a key pasted on one line gets line breaks; this splits the BEGIN
          // and END lines too, e.g. -----BEGIN, RSA, PUBLIC and KEY----- end up on separate lines,
          // and the next replace joins them back as "-----BEGIN RSA PUBLIC KEY-----".
          string publicKey = ItemCollector2.ReplaceText<string, string, string>((certText as string), " ", "\r\n", 223, 151);
          publicKey = ItemCollector2.ReplaceText<string, string, string>(publicKey, "\r\nRSA\r\nPUBLIC\r\n", " RSA PUBLIC ", 76, 4);
          // A leading CR and LF are dropped and a trailing CRLF is ensured before the exact
          // comparison with GetOptionalString.
          if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(publicKey, "\r", 478, 502)) {
            publicKey = ByteConverter.SubstringFrom(publicKey, 1);
          }

          if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(publicKey, "\n", 972, 996)) {
            publicKey = ByteConverter.SubstringFrom(publicKey, 1);
          }

          if (!AuthenticatedAesStream.CheckSuffix<string, string>(publicKey, "\r\n", 518, 569)) {
            publicKey = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(publicKey, "\r\n", 896, 'ι');
          }

          if (MelmeTro.unauth_rst.StringsEqual<string, string>(store.GetOptionalString(), publicKey, 219, 166)) {
            result = true;
          }

        } else if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>((certText as string), "-----BEGIN CERTIFICATE-----", 117, 93)) {
          // Both PEM texts lose spaces and CRLFs and are compared as ASCII bytes; a length
          // difference or any differing byte rejects the certificate.
          byte[] expected = MelmeTro.AppOps.GetAPIRequestLogs.EncodeBytes<string, Encoding>(new ASCIIEncoding(), ItemCollector2.ReplaceText<string, string, string>(ItemCollector2.ReplaceText<string, string, string>((certText as string), " ", "", 534, 606), "\r\n", "", 690, 762), 268, 260);
          byte[] actual = MelmeTro.AppOps.GetAPIRequestLogs.EncodeBytes<string, Encoding>(new ASCIIEncoding(), ItemCollector2.ReplaceText<string, string, string>(ItemCollector2.ReplaceText<string, string, string>(StringUtil.ToPem(serverSslCertificate), " ", "", 188, 244), "\r\n", "", 257, 329), 283, 275);
          result = true;
          if (expected.Length == actual.Length) {
            for (int index = 0; index < actual.Length; index++) {
              if (actual[index] != expected[index]) {
                result = false;
                break;
              }

            }

          } else {
            result = false;
          }

        } else {
          // Any other value is loaded through ApplyName, and its bytes must equal the server
          // certificate byte for byte.
          result = true;
          store = new DefaultKeyStore();
          store.ApplyName((certText as string));

          if (store.GetBytesValue().Length == serverSslCertificate.Length) {
            for (int index = 0; index < serverSslCertificate.Length; index++) {
              if (serverSslCertificate[index] != store.GetBytesValue()[index]) {
                result = false;
                break;
              }

            }

          } else {
            result = false;
          }

        }

      } catch (Exception) {
        // Any exception while parsing or comparing rejects the certificate; the decision is still
        // logged below.
        result = false;
      }
      SslCertificateValidator.LogSslCertificate(logFilePath, (certText as string), serverSslCertificate, result);
      return result;
    }

    public void OnTrace(string name, int level, string message) {
    }
    public void OnStatusMessage(string name, string message) {
    }
    public void LogMessage(int level, string message) {
      try {
        // Log lines go to log# only when showlog is non-empty and parses as true; failures, such
        // as a null context, are swallowed.
        if ((!(StringUtil.IsEmpty(this.context.GetInput("showlog"))) && execmodel.SelectStatement.ParseBoolFlag<string>(this.context.GetInput("showlog"), 'ǚ', 494))) {
          this.context.SetOutput("log#", message);
        }

      } catch (Exception) {
      }
    }
    public void OnProgress(int percent) {
    }
    public void OnCounter(int direction, long count, int percent) {
    }
    public void OnDataEvent(int direction, long count, int percent, string text) {
    }
    public void OnEnd(int code) {
    }
    /// <summary>
    /// The code argument is not stored; only the message text reaches the error# outputs.
    /// </summary>
    public void RecordError(int code, string message) {
      EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.errorMessages, message, 672, 'ʶ');
    }
    public void OnInfo(string message) {
    }
    public void OnCertificateReceived(byte[] certificate, string subjectText, string issuerText, string status, bool[] accept) {
      try {
        // accept is a one-element in/out array: accept[0] carries the incoming verdict in and the
        // final verdict out, and the same value becomes errorsReported. If validation throws,
        // accept[0] and the stored bytes keep their previous values.
        accept[0] = (this.errorsReported = SslCertificateValidator.ValidateCertificate(this.context, certificate, accept[0]));
        this.certificateBytes = certificate;
      } catch (Exception) {
      }
    }
    public void WriteConnectionStatus(string status) {
      // The status is stored for ssl:status# before logging, so it is kept even when logging
      // fails.
      EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(sslStatusMessages, status, 178, '¤');
      try {
        var logFile = this.context.GetInput("logfile");
        if (!(StringUtil.IsEmpty(logFile))) {
          var channel = LogChannel.Find(logFile);
          if (channel != null && !(StringUtil.IsEmpty(this.context.GetInput("connectionid")))) {
            channel.LogFormat(5, "[Connection {0}] [SSLStatus]: {1}",
            new string[] { this.context.GetInput("connectionid"), status });
          } else if (channel != null) {
            // Without a connection id the format uses only {1}, so just the status text is logged
            // at level 5.
            channel.LogFormat(5, "[SSLStatus]: {1}", new string[] {
            this.context.GetInput("connectionid"), status});
          }

        }

      } catch (MIRORELException) {
      }
    }
    public void ProcessLog(MIRORELContext request) {
      var logFile = request.GetInput("logfile");
      // verbosity defaults to 1; a channel is acquired only for a value above 1 together with a
      // logfile, e.g. "3" acquires one while "1" or an empty value does not.
      var verbosity = StringUtil.ToInt(request.GetInput("verbosity"), 1);
      object channel = null;
      if (verbosity > 1 && !StringUtil.IsEmpty(logFile)) {
        channel = LogChannel.Acquire(logFile, verbosity, null);
      }

      try {
        this.ExecuteRequest(request);
      } finally {
        // Released by key in finally, so the channel is freed even when ExecuteRequest throws.
        if ((channel as LogChannel) != null) {
          LogChannel.Release((channel as LogChannel).GetKey());
        }

      }

    }
    /// <summary>
    /// Empty hook; subclasses override it to run the request inside ProcessLog's log channel scope.
    /// </summary>
    protected virtual void ExecuteRequest(MIRORELContext request) {

    }
  }
}
