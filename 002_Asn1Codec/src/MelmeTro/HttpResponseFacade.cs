/*
 * Adapts an HttpResponse to IHttpResponseFacade, forwarding headers, cookies, status and body
 * writes to the wrapped response. Redirect flushes right away, so status and headers are sent at
 * that point.
 */
using System;
using System.Web;

namespace MelmeTro {
internal class HttpResponseFacade : IHttpResponseFacade
{
  private HttpResponse _instance;

  public HttpResponseFacade(HttpResponse res)
  {
    this._instance = res;
  }

  internal HttpResponse Unwrap()
  {
    return _instance;
  }

  public void SetHeader(String key, String value) {
    // AddHeader appends, so setting the same key twice sends two headers rather than replacing the
    // first.
    _instance.AddHeader(key, value);
 }

  public void SetCookie(String key, String value)
  {
    _instance.SetCookie(new HttpCookie(key, value));
  }

  public void End() {
      // End stops the request by raising ThreadAbortException, so code after this call in the same
      // request does not run.
      _instance.End();
  }

  /// <summary>
  /// Sets the code first, then the description.
  /// </summary>
  public void SetResponse(int statusCode, String statusDescription) {
      SetStatusCode(statusCode);
      SetStatusDescription(statusDescription);
  }

  public Boolean BufferOutput {
      get { return _instance.BufferOutput; }
      set { _instance.BufferOutput = value; }
  }            


  public int StatusCode {
      get { return _instance.StatusCode; }
  }

  public void  SetStatusCode(int sc) {
      _instance.StatusCode = sc;
  }

  public void SetStatusDescription(String sd) {
      _instance.StatusDescription = sd;
  }

  public void Redirect(String url) {
      // Passing false does not end the response; the following Flush sends the redirect status and
      // headers immediately.
      _instance.Redirect(url, false);
      _instance.Flush();
  }

  public void DoFlush(byte[] bytes, int offset, int count) {
      // Writes straight to the output stream; whether the bytes go out now depends on
      // BufferOutput.
      _instance.OutputStream.Write(bytes, offset, count);
  }

  public String ContentType
  {
      get
      {
          return _instance.ContentType;
      }
      set
      {
          _instance.ContentType = value;
      }
  }
  
}} // HttpResponseFacade
