/*
 * Holds one cookie's name, value, expiry, domain, path and secure flag, read from a header string
 * by Parse or given straight to a constructor. Name, expiry and the local-creation flag sit in
 * fields inherited from RdE, value and domain in the TextPair, and path and secure flag in this
 * class. Equality and hashing use only identifying fields, never value or expiry.
 */
using System;
using System.Collections;
namespace kwo170n
{
	internal sealed class Cookie : RdE
	{
		private string cookiePath;

		private bool secureFlag;

		public static Cookie Parse(string header)
		{
			ArrayList arrayList = RLw.E(header);
			object result;
			// An empty result from RLw.E makes Parse return null instead of a cookie.
			if (((ObjectVector)arrayList).v() <= 0)
			{
				result = null;
			}
			else
			{
				RLw rLw = (RLw)((ObjectVector)arrayList).i(0);
				IComparable comparable = rLw.m();
				IComparable comparable2 = rLw.N();
				IEquatable<string> expires = RLw.C((ObjectVector)arrayList, "expires");
				IComparable domain = RLw.C((ObjectVector)arrayList, "domain");
				IComparable<string> path = RLw.C((ObjectVector)arrayList, "path");
				bool secure = RLw.w((ObjectVector)arrayList, "secure");
				// Name and domain use hard casts, so a non-string there throws
				// InvalidCastException, while value, expires and path fall back to null. Parsed
				// cookies always get createdLocally false.
				result = new Cookie((string)comparable, comparable2 as string, expires as string, (string)domain, path as string, secure, false);
			}
			return (Cookie)result;
		}

		private TextPair attributes = new TextPair();

		/// <summary>
		/// Both short constructors mark the cookie as created locally and set every unset text
		/// field to an empty string.
		/// </summary>
		public Cookie()
			: this("", "", "", "", "", false, true)
		{
		}

		public Cookie(string name, string value)
			: this(name, value, "", "", "", false, true)
		{
		}

		public Cookie(string name, string value, string expires, string domain, string path, bool secure, bool createdLocally)
		{
			l = name;
			this.attributes.t = value;
			B = expires;
			this.attributes.j = domain;
			this.cookiePath = path;
			secureFlag = secure;
			e = createdLocally;
		}

		public string GetName()
		{
			return (string)l;
		}

		public string GetValue()
		{
			return (string)this.attributes.t;
		}

		public string GetExpires()
		{
			return (string)B;
		}

		public string GetDomain()
		{
			return (string)this.attributes.j;
		}

		public string GetPath()
		{
			return (string)this.cookiePath;
		}

		public bool IsSecure()
		{
			return secureFlag;
		}

		public void SetName(string name)
		{
			l = name;
		}

		public void SetValue(string value)
		{
			this.attributes.t = value;
		}

		public bool IsCreatedLocally()
		{
			return e;
		}

		public override bool Equals(object obj)
		{
			bool result;
			if (obj is string)
			{
				result = EwT.t<object, object>(l, obj, 637, 576);
			}
			else if (obj is Cookie)
			{
				Cookie other = (Cookie)obj;
				// Two cookies are equal on name, domain and path only; value, expiry and the
				// secure flag are ignored.
				result = (StringEqualsProxy.Q<string, string>(l, other.l, 394, 432) && StringEqualsProxy.Q<string, string>(this.attributes.j, other.attributes.j, 694, 652) && StringEqualsProxy.Q<string, string>(this.cookiePath, other.cookiePath, 413, 423));
			}
			else
			{
				result = base.Equals(obj);
			}
			return result;
		}

		public override int GetHashCode()
		{
			// Hashes the name alone, which every Cookie comparison in Equals checks; a null name
			// gives 0.
			return l == null ? 0 : l.GetHashCode();
		}

		public override string ToString()
		{
			return (string)RvB.J<string, string, string>(l, "=", this.attributes.t, 'ñ', 199);
		}

		public override object Clone()
		{
			return MemberwiseClone();
		}
	}
}
