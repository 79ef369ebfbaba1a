/*
 * Decides whether a request is authenticated, either from a user name and password or from an auth
 * token, and writes the resulting user and allow flag as one output item. The token path is gated
 * by the Application setting allowauthtokeninurl when the caller marks the token as coming from
 * the URL.
 */
using System;
using Asn1Codec;
using MelmeTro;

namespace MelmeTro.AppOps
{
  /// <summary>
  /// Application operation for Authentication.
  /// </summary>
  public partial class Authenticate : MIRORELOperation
  {
    /// <summary>
    /// Execute authentication.
    /// </summary>
    /// <param name="context">Request context.</param>
    public void Exec(MIRORELContext context)
    {
      // These inputs are cast to string below; the user and password pair takes precedence, and
      // the token is consulted only when either of them is empty.
      object user = context.GetInput("user");
      object password = context.GetInput("password");
      object authToken = context.GetInput("authtoken");
      bool allow = false;

      try
      {
        if (!StringUtil.IsNullOrEmpty((string)user) && !StringUtil.IsNullOrEmpty((string)password))
        {
          UserAccount account = UserAccount.FindUserByName(context, (string)user);
          if (account != null && account.IsActive())
          {
            // The password must equal, case-sensitively, the value GetAuthToken returns; an
            // unknown or inactive account leaves allow false.
            allow = ((string)password).Equals(account.GetAuthToken());
          }
        }
        else if (!StringUtil.IsNullOrEmpty((string)authToken))
        {
          // The application setting is checked only when authtokenfromurl parses true; a missing
          // or unparseable value counts as false, so the token is then looked up without that
          // check.
          bool allowAuthTokenInURL = StringUtil.ParseBool(context.GetInput("authtokenfromurl"), false);
          if (!allowAuthTokenInURL || IsAuthTokenInUrlAllowed(context))
          {
            UserAccount accountByAuthToken = UserAccount.FindUserByAuthToken(context, (string)authToken);
            if (accountByAuthToken != null && accountByAuthToken.IsActive())
            {
              allow = true;
              // The output user becomes the account's own name, because a token request carries no
              // user name.
              user = accountByAuthToken.GetUserName();
            }
          }
        }
      }
      catch (Exception e)
      {
        // The finally block still runs before this exception propagates, so the item is written
        // with allow=false on failure too.
        allow = false;
        throw new MIRORELException("Authenticate", StringUtil.GetErrorMessage(e), e);
      }
      finally
      {
        // Output is written and pushed on every path, whether the request is granted, denied or
        // fails.
        context.SetOutput("user", (string)user);
        context.SetOutput("allow", allow ? "true" : "false");
        context.PushItem();
      }
    }

    /// <summary>
    /// Check whether the application settings allow the AuthToken in the URL.
    /// </summary>
    /// <param name="context">Request context.</param>
    /// <returns>True if the AuthToken is allowed in the URL. Otherwise, false.</returns>
    private bool IsAuthTokenInUrlAllowed(MIRORELContext context)
    {
      // Storage is opened for each call and closed in finally, whether the lookup returns, finds
      // nothing or throws.
      ApiSession storage = DatabaseConnector.CreateStorage(context);
      try
      {
        storage.Open();
        TypedHashtable<string, string> settings = storage.Load("Application");
        if (settings.ContainsKey("allowauthtokeninurl"))
        {
          // A missing key or an unparseable value yields false.
          return StringUtil.ParseBool(settings.Get2("allowauthtokeninurl"), false);
        }
      }
      catch (Exception e)
      {
        throw new MIRORELException("Authenticate", MimeCodecException.GetExceptionText(e));
      }
      finally
      {
        storage.Close();
      }

      return false;
    }

    /// <summary>
    /// Information about the service.
    /// </summary>
    /// <returns>Information about the service.</returns>
    public string Info()
    {
      return "<mirorel:info desc='Authenticate the AuthToken.'>" +
            "<input name='user' description='The script that is being accessed.' />" +
            "<input name='password' description='The script that is being accessed.' />" +
            "<input name='authtoken' description='The script that is being accessed.' />" +
            "<input name='authmethod' description='The script that is being accessed.' />" +
            "<output name='user' description='The user that was authenticated.'/>" +
            "<output name='allow' description='Whether or not the request should be allowed.'/>" +
            "<output name='errorcode' description='Error code.'/>" +
            "<output name='errormessage' description='Error message.'/>" +
            "</mirorel:info>";
    }
  }
}
