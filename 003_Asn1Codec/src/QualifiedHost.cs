/*
 * Holds a host name with an optional prefix and a suffix, a flag, and a list of name/value fields.
 * GetQualifiedName joins a non-empty prefix to the host with a colon, so Prefix "d" and Host "x"
 * give "d:x". AddField appends a new attribute to Fields, and FindField looks it up by tag.
 */
using System;
using System.Collections;
using System.IO;

namespace Asn1Codec {
	sealed class QualifiedHost {
		#region Variables

		public string Host;

		public string Prefix;

		public string Suffix;

		public bool IsFlagged;
		#endregion

		/// <summary>
		/// Chains with three empty strings, so Host, Prefix and Suffix start non-null.
		/// </summary>
		public QualifiedHost() : this("", "", "") {
		}

		public EntryList Fields = new EntryList();
		public QualifiedHost(string prefix, string host, string suffix) {
			Host = host;
			Suffix = suffix;
			Prefix = prefix;
		}

		public string GetQualifiedName() {
			Object name;
			if (StringLengthHelper.LengthOf<string>(Prefix, 871, 836) > 0) {
				name = ((Prefix + ":") + (object) Host as string);
			}
			else {
				name = Host;
			}

			return name as string;
		}

		/// <summary>
		/// Takes the value first and the name second, and passes them to NameValueAttribute in the
		/// reverse order.
		/// </summary>
		public NameValueAttribute AddField(string fieldValue, string fieldName) {
			ConnectionBase field = new NameValueAttribute(fieldName, fieldValue);

			DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>(Fields, (object) field as NameValueAttribute, '̲', 802);

			object result = (NameValueAttribute) field;
			return result as NameValueAttribute;
		}

		public NameValueAttribute FindField(string name) {
			// Scans from the last entry back to the first, so when tags repeat, the most recently
			// added field is the one returned; null means no match.
			int i = (Fields.GetCount() - 1);
			while (i >= 0) {
				ConnectionBase field = (NameValueAttribute) Fields.PeekItem(i);

				if (XmlName.AreEqual<string, string>(((object) field as NameValueAttribute).GetTag(), name, 995, 916)) {
					return (NameValueAttribute) field;
				}

				i--;
			}
			return null;
		}

		internal static void EnqueueItem<T0, T1>(T0 queue, T1 item, int key, int salt) 
		where T0 : System.Collections.Queue {
			queue.Enqueue((Object) item);
		}
		#region Nested Types

		internal sealed class StreamHolder {
			#region Variables
			internal System.IO.Stream Stream;

			#endregion
			internal StreamHolder() {
			}
		}
		#endregion
	}
}
