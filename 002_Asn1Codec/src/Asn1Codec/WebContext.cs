/*
 * Declares an internal web context contract that hands out the request, response and session views
 * and adds user, role, security and path-mapping members.
 */
namespace Asn1Codec
{
  internal interface WebContext
  {
    string GetAuthenticationType ();

    HttpRequestWrapper GetRequest ();

    ResponseWriter GetResponse ();

    ISessionAdapter GetSession ();

    string GetUserName ();

    bool IsSecureRequest ();

    bool IsUserInRole (string role);

    string MapPath (string path);
  }
}
