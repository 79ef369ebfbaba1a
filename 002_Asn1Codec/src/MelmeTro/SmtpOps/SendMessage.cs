using System;
using System.IO;
using Asn1Codec;

namespace MelmeTro.SmtpOps
{
  /// <summary>
  /// smtpSendMessage, the operation appSendEmail (MelmeTro.AppOps.SendEmail) calls with the
  /// application's mail settings: one message, HTML (with the plain-text alternative made from
  /// it) or plain text, with file or Base64 attachments, sent through the HTML mail component
  /// Col.
  /// </summary>
  public class SendMessage : MIRORELOperation
  {
    public string Info()
    {
      return "<mirorel:info desc='Sends an email message through an SMTP server.'>"
        + "<input name='smtpserver' desc='The SMTP server.' required='true'/>"
        + "<input name='smtpport' desc='The SMTP port.' default='25'/>"
        + "<input name='from' desc='The sender address.' required='true'/>"
        + "<input name='to' desc='A comma separated list of recipient addresses.' required='true'/>"
        + "<input name='subject' desc='The subject.' default=''/>"
        + "<input name='text' desc='The plain text of the message.' default=''/>"
        + "<input name='html' desc='The HTML body of the message.' default=''/>"
        + "<input name='attachment#' desc='Files to attach (with attachmentdata#, the attachment names).'/>"
        + "<input name='attachmentdata#' desc='Base64 encoded data of the attachment of the same index.'/>"
        + "<input name='user' desc='The user name to log in with.' default=''/>"
        + "<input name='password' desc='The password to log in with.' default=''/>"
        + "<input name='authmechanism' desc='The authentication mechanism.' values='USER_PASSWORD,CRAMMD5,NTLM,SASLPLAIN,KERBEROS,XOAUTH2'/>"
        + "<input name='authorizationidentity' desc='The authorization identity (SASL).'/>"
        + "<input name='sslmode' desc='When TLS is used.' values='AUTOMATIC,IMPLICIT,EXPLICIT,NONE'/>"
        + "<input name='sslcert' desc='The client certificate, encoded.'/>"
        + "</mirorel:info>";
    }

    public void Exec(MIRORELContext context)
    {
      using (Col mail = new Col())
      {
        try
        {
          mail.SetMailServer(context.GetInput("smtpserver"));
          string port = context.GetInput("smtpport");
          if (!StringUtil.IsNullOrWhiteSpace(port))
          {
            mail.SetMailPort(int.Parse(port));
          }
          mail.SetFrom(context.GetInput("from"));
          mail.SetSendTo(context.GetInput("to"));
          mail.SetSubject(context.GetInput("subject") ?? "");
          string html = context.GetInput("html");
          if (!StringUtil.IsNullOrWhiteSpace(html))
          {
            mail.SetMessageHtml(html);
          }
          else
          {
            mail.SetMessageText(context.GetInput("text") ?? "");
          }
          for (int i = 0; i < context.GetInputCount("attachment"); i++)
          {
            string name = context.GetInput("attachment", i);
            string data = context.GetInput("attachmentdata", i);
            if (StringUtil.IsNullOrWhiteSpace(data))
            {
              mail.AddAttachment(context.MapPath(name));
            }
            else
            {
              mail.AddAttachment(name, new MemoryStream(Convert.FromBase64String(data)));
            }
          }
          mail.SetUser(context.GetInput("user") ?? "");
          mail.SetPassword(context.GetInput("password") ?? "");
          string mechanism = context.GetInput("authmechanism");
          if (!StringUtil.IsNullOrWhiteSpace(mechanism))
          {
            mail.SetAuthType(mechanism);
          }
          string identity = context.GetInput("authorizationidentity");
          if (!StringUtil.IsNullOrWhiteSpace(identity))
          {
            mail.Config("AuthorizationIdentity=" + identity);
          }
          string sslMode = context.GetInput("sslmode");
          if (!StringUtil.IsNullOrWhiteSpace(sslMode))
          {
            mail.SetEncryption(sslMode);
          }
          string sslCert = context.GetInput("sslcert");
          if (!StringUtil.IsNullOrWhiteSpace(sslCert))
          {
            mail.SetSslCert(sslCert);
          }
          mail.Send();
          mail.Disconnect();
        }
        catch (MIRORELException)
        {
          throw;
        }
        catch (Exception e)
        {
          throw new MIRORELException("smtp:send", e.Message);
        }
      }
    }
  }
}
