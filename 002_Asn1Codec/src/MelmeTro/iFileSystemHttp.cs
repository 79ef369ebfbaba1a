/*
 * Treats an http or https URL as a file for iFileSystem: reading issues a request and returns the
 * response body stream, and writing returns a stream over a pending request. Moving, deleting,
 * making directories and timestamps throw NotSupportedException.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Management;
using System.Security.Cryptography;
using System.IO;
using System.Security;
using System.Net;
using MelmeTro;

namespace MelmeTro {
  /// <summary>
  /// HTTP WebRequest access
  /// </summary>
  internal sealed partial class iFileSystemHttp : iFileSystem {

    public Stream FileOpen(string data, string access, bool create) {
      // Mode letters are checked by substring, so "rw" and "wr" are both rejected here before any
      // request is made.
      if (access.IndexOf('w') > -1 && access.IndexOf('r') > -1)
        throw new NotSupportedException("Can't read and write to HTTP files at the same time");
      
      if(access.IndexOf('+') > -1)
        throw new NotSupportedException("Appending to HTTP files not supported at this time");

      HttpWebRequest webReq = (HttpWebRequest)WebRequest.Create(data);
      // Sends the Windows credentials of the running process or thread to the server.
      webReq.UseDefaultCredentials = true;

      if (access.IndexOf('w') > -1) {
        return new WebRequestStream(webReq);
      }
      else {
        // Reading sends the request at once and blocks for the response; an error status surfaces
        // as an exception from GetResponse.
        HttpWebResponse webResp = (HttpWebResponse)webReq.GetResponse();
        return webResp.GetResponseStream();
      }
    }

    public void Move(string data, string data2) {
      throw new NotSupportedException("Move() not supported for HTTP access");
    }
    public void Delete(string data) {
      throw new NotSupportedException("Delete() not supported for HTTP access");
    }
    public void CreateDir(string data) {
      throw new NotSupportedException("CreateDir() not supported for HTTP access");
    }

    public string GetFileName(string data) {
       return Path.GetFileName(new Uri(data).AbsolutePath);
    }

    public long GetLastModified(string data) {
      throw new NotSupportedException("GetLastModified() not supported for HTTP access");
    }

    public  Stream OpenFile(string path, string access, bool bFileShareReadWrite) {

      // Always adds "w", so any access without 'r' opens for writing, while "r" becomes "rw" and
      // is rejected by FileOpen.
      return this.FileOpen(path, access + "w", bFileShareReadWrite);
    }
  }
}
