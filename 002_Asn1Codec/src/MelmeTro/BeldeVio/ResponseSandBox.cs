/*
 * Lets scripts read and act on the current HTTP response under "_response". The request context is
 * captured when the sandbox is built, and every operation does nothing, or reads null, when none
 * existed. Keys may carry a "prefix:" part. get ignores the prefix. set adds a response header
 * when the prefix is "header", then dispatches on the name part to status code, status text,
 * redirect, file or base64 output, or buffering. IO failures from redirects and writes are
 * rethrown as MirorelException.
 */
using System;
using System.IO;
namespace MelmeTro.BeldeVio
{
	internal sealed class ResponseSandBox : SandBox
	{
		public new const string propertyName = "_response";
		public string scope;
		private MirorelRefObj engine;
		/// <summary>
		/// The context is taken once here, so getNewInstance builds a new instance that captures
		/// the context again.
		/// </summary>
		public ResponseSandBox (MirorelRefObj aose) : base()
		{
			(this).scope = "*";
			(this).engine = null;
			(this).context = null;
			(this).engine = aose;
			(this).context = ContextProvider.GetCurrent();
			(this).zName = ResponseSandBox.propertyName;
		}
		public override Item getNewInstance(string tmpScope, bool js)
		{
			ResponseSandBox s = new ResponseSandBox((this).engine);
			s.scope = tmpScope;
			return s;
		}
		public override string get(string key, bool js)
		{
			string name = key;
			object idx = null;
			// Example: "response:redirect" gives the name "redirect".
			int index = key.IndexOf(':');
			if (index != -1)
			{
				name = key.Substring(index + 1);
			}
			if (string.Equals(name, "redirect"))
			{
				if ((this).context != null)
				{
					idx = (this).context.GetResponse().getRedirect();
				}
			}
			else if (string.Equals(name, "buffer"))
			{
				if ((this).context != null)
				{
					// Concatenating with "" turns the buffer setting into its string form.
					idx = "" + (this).context.GetResponse().getResponseBuffer();
				}
			}
			// Names other than "redirect" and "buffer" return null.
			string ret = (string) idx;
			return ret;
		}
		public override StringCollection getAttributes(string key, bool js)
		{
			if (key == null)
			{
				key = "*";
			}
			StringCollection attib = new StringCollection();
			// The key is ignored and this fixed list is always returned; "buffer" is readable but
			// not listed.
			string[] attribs = new string[]{
				"writefile", 
				"header", 
				"redirect", 
				"statuscode"};
			for (int i = 0; i < attribs.Length; i++)
			{
				attib.Add(attribs[i]);
			}
			return attib;
		}
		public override void set(string key, string value)
		{
			string prefix = "";
			string name = key;
			int index = key.IndexOf(':');
			if (index != -1)
			{
				prefix = key.Substring(0, index).ToLower();
				name = key.Substring(index + 1);
			}
			
			// This test is separate from the chain below, so a header whose name equals one of
			// those keys also triggers that action.
			if (string.Equals(prefix, "header"))
			{
				if ((this).context != null)
				{
					(this).context.GetResponse().addResponseHeader(name, value);
				}
			}
			if (string.Equals(name, "statuscode"))
			{
				if ((this).context != null)
				{
					(this).context.GetResponse().setResponseCode((int) ValueConverter.ToInteger(value));
				}
			}
			else if (string.Equals(name, "statusdescription"))
			{
				if ((this).context != null)
				{
					(this).context.GetResponse().setResponseStatus(value);
				}
			}
			else if (string.Equals(name, "redirect"))
			{
				if ((this).context != null)
				{
					try
					{
						(this).context.GetResponse().redirectUrl(value);
					}
					catch (IOException ex)
					{
						throw new MirorelException("_response.redirect", "Could not redirect." + Errors.GetMessage(ex));
					}
				}
			}
			else if (string.Equals(name, "writefile"))
			{
				if ((this).context != null)
				{
					// Relative paths are resolved against the engine before the file is written.
					string path = MirorelUtil.ResolvePath((this).engine, value);
					try
					{
						(this).context.GetResponse().writeFile(path);
					}
					catch (IOException ex)
					{
						throw new MirorelException("_response.writefile", "Could not write the file to response." + Errors.GetMessage(ex));
					}
				}
			}
			else if (string.Equals(name, "writebase64"))
			{
				if ((this).context != null)
				{
					// Decoding happens outside the try, so a decode failure is not wrapped in an
					// MirorelException.
					byte[] val = MirorelUtil.DecodeBase64(value);
					try
					{
						(this).context.GetResponse().write(val, 0, val.Length);
					}
					catch (IOException ex)
					{
						throw new MirorelException("_response.writefile", "Could not write the file to response." + Errors.GetMessage(ex));
					}
				}
			}
			else if (name.Equals("buffer"))
			{
				if ((this).context != null)
				{
					(this).context.GetResponse().writeToResponseBuffer(ValueConverter.ToBoolean(value));
				}
			}
		}
	}
}
