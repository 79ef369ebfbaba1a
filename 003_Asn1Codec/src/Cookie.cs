using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using nsoftware.Sys.Internal.Public;
namespace Asn1Codec
{
    /// <summary>
    /// Holds a single cookie. The name sits in Origin, the secure flag in IsCompressed and the
    /// valid flag in IsEncrypted. The value and domain share one valueAndDomain field.
    /// </summary>
    internal sealed class Cookie : ConnectionBase
    {
		private string expires;
		private string path;
		private AdapterConfig.RequestKey valueAndDomain;

		public static Cookie Parse(string header)
		{
			// Only the first parsed pair gives the cookie its name and value. The other pairs are
			// searched by attribute name for expires, domain, path and secure.
			ArrayList cookies = Cookie2.ParseCookieHeader(header);
			bool found = ((object) cookies as NamespaceList).ItemCount() > 0;
			Cookie cookie;
			// A header that parses to no items makes Parse return null rather than an empty
			// cookie.
			if (found)
			{
				Cookie2 first = (Cookie2) ((NamespaceList) (object) cookies).GetItem(0);
				string name = first.GetName();
				string value = first.GetValue();
				IEquatable<string> expiresText = Cookie2.FindValue((object) cookies as NamespaceList, "expires");
				IComparable domainText = Cookie2.FindValue((object) cookies as NamespaceList, "domain");
				ICloneable pathText = Cookie2.FindValue((NamespaceList) (object) cookies, "path");
				bool secure = Cookie2.ContainsName((NamespaceList) (object) cookies, "secure");
				// A parsed cookie is built with valid set to false. The public constructors pass
				// true.
				cookie = new Cookie(name, value, (string) (object) expiresText, (string) (object) domainText, (string) (object) pathText, secure, false);
			}
			else
			{
				cookie = null;
			}
			return (Cookie) cookie;
		}

		public Cookie() : this("", "", "", "", "", false, true)
		{
		}

		public Cookie(string name, string value) : this(name, value, "", "", "", false, true)
		{
		}

		public Cookie(string name, string value, string expires, string domain, string path, bool secure, bool valid)
		{
			Origin = name;
            var self = this;
			IConvertible valueText = value;
			// The cookie value goes in the Value slot of valueAndDomain and the domain goes in its
			// Name slot. GetValue and GetDomain read these same slots back.
			self.valueAndDomain.Value = (object) valueText as string;
			this.expires = expires;
            var self1 = this;
			IComparable<string> domainText = domain;
			self1.valueAndDomain.Name = (string) (object) domainText;
			this.path = path;
			IsCompressed = secure;
			IsEncrypted = valid;
		}

		public string GetName()
		{
			IComparable name = Origin;
			return (object) name as string;
		}

		public string GetValue()
		{
			object value = valueAndDomain.Value;
			return (string) (value as string);
		}

		public string GetExpires()
		{
			IConvertible expiresText = expires;
			return (object) expiresText as string;
		}

		public string GetDomain()
		{
			object domain = valueAndDomain.Name;
			return (string) (domain as string);
		}

		public string GetPath()
		{
			IComparable<string> pathText = path;
			return (string) (object) pathText;
		}

		public bool IsSecure2()
		{
			bool result = IsCompressed;
			return result;
		}

		public void SetName(string name)
		{
			Origin = name;
		}

		public void SetValue(string value)
		{
            var self = this;
			object valueObject = value;
			self.valueAndDomain.Value = (string) (valueObject as string);
		}

		public bool IsValid2()
		{
			bool result = IsEncrypted;
			return result;
		}

		/// <summary>
		/// Comparing against a string matches on the cookie name only. Comparing against another
		/// Cookie matches on name, domain and path, so value, expiry and the flags play no part.
		/// </summary>
		public override bool Equals(object other)
		{
            ConnectionBase otherCookie;
            bool result;
            bool flag = other is string;
            if (flag)
            {
                result = HeaderField.AreObjectsEqual<object, object>(Origin, other, 148, 223);
            }
            else
            {
                flag = other is Cookie;
                if (flag)
                {
                    otherCookie = (Cookie) other;
                    result = XmlName.AreEqual<string, string>(Origin, ((object) otherCookie as Cookie).Origin, 820, 835) && XmlName.AreEqual<string, string>(valueAndDomain.Name, ((Cookie) (object) otherCookie).valueAndDomain.Name, 1008, 903) && XmlName.AreEqual<string, string>(path, ((object) otherCookie as Cookie).path, 441, 462);
                }
                else
                {
                    result = base.Equals(other);
                }
            }
            return result;
        }
        
        /// <summary>
        /// The hash follows the name, which Equals compares.
        /// </summary>
        public override int GetHashCode()
		{
			int num = Origin == null ? 0 : Origin.GetHashCode();
			return num;
		}
		public override string ToString()
        {
            // The result has the form name=value, for example "sid=abc" for name "sid" and value
            // "abc".
            IComparable<string> text = MessageBuilder.Format<string, string, string>(Origin, "=", valueAndDomain.Value, 1014, 'Η');
			return (object) text as string;
		}

		/// <summary>
		/// MemberwiseClone copies valueAndDomain field by field, so the clone gets its own name and
		/// value slots but refers to the same strings.
		/// </summary>
		public override object Clone()
        {
            object result = MemberwiseClone();
            return result;
        }
        
		internal static bool IsModified<T>(T textBox, int key1, short key2) where T : TextBoxBase
		{
            bool result = textBox.Modified;
            return result;
		}

        internal static Delegate RemoveDelegate<TValue, TSource>(TSource source, TValue value, char key1, char key2) where TValue : Delegate where TSource : Delegate
        {
            Delegate result = Delegate.Remove(source, value);
            return result;
        }

		internal sealed class StateHolder
		{
			internal ByteBuffer2 Context;
			internal TransportBase Handler;

			internal StateHolder()
			{
			}
		}
    }
}
