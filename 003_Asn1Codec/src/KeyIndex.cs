using System;

namespace Asn1Codec
{
	/// <summary>
	/// Name/value lookup with alternate names and a payload.
	/// </summary>
	internal sealed class KeyIndex
	{
		private StringList entryValues;

		private StringList alternateValues;

		private bool isActive;

		private int selectedIndex;

		private AesKeyStrength.KeyMaterial lists;

		/// <summary>
		/// Create or initialize a new instance of <see cref="T:Asn1Codec.KeyIndex" />.
		/// </summary>
		public KeyIndex()
		{
			lists = new AesKeyStrength.KeyMaterial();
			lists.Encryptor = new StringList();
			entryValues = new StringList();
			lists.Decryptor = new StringList();
			alternateValues = new StringList();
			lists.Authenticator = new ByteBuffer();
			Reset();
		}

		/// <summary>
		/// Clear the instance.
		/// </summary>
		public void Reset()
		{
			lists.Encryptor.K();
			entryValues.K();
			lists.Decryptor.K();
			alternateValues.K();
			lists.Authenticator.K();
			isActive = false;
			// -1 stands for no selected entry.
			selectedIndex = -1;
		}

		/// <summary>
		/// Get the payload.
		/// </summary>
		public string GetPayload()
		{
			string result = lists.Authenticator.Q();
			return result as string;
		}

		/// <summary>
		/// Set the payload.
		/// </summary>
		/// <param name="value">Payload.</param>
		public void SetPayload(string value)
		{
			lists.Authenticator.i(value);
		}

		/// <summary>
		/// Gets the active flag.
		/// </summary>
		public bool GetIsActive()
		{
			bool result = isActive;
			return result;
		}

		/// <summary>
		/// Sets the active flag.
		/// </summary>
		public void SetIsActive(bool value)
		{
			isActive = value;
		}

		/// <summary>
		/// Add a name and its value.
		/// </summary>
		/// <param name="name">Name.</param>
		/// <param name="value">Value.</param>
		public void AddEntry(string name, string value)
		{
			// Names and values go into two lists side by side, so position i in one always belongs
			// with position i in the other; duplicate names are allowed.
			lists.Encryptor.j(name);
			entryValues.j(value);
		}

		/// <summary>
		/// Add an alternate name and its value.
		/// </summary>
		/// <param name="name">Alternate name.</param>
		/// <param name="value">Value.</param>
		public void AddAlternate(string name, string value)
		{
			lists.Decryptor.j(name);
			alternateValues.j(value);
		}

		/// <summary>
		/// Get the value of a name.
		/// </summary>
		/// <param name="name">Name.</param>
		/// <param name="value">Receives the value.</param>
		/// <returns>If true, it was successful.</returns>
		public bool TryFindValue(string name, ByteBuffer value)
		{
			bool result = TryLookup(lists.Encryptor, entryValues, name, value);
			return result;
		}

		/// <summary>
		/// Gets the value of the first name that matches the specified name.
		/// </summary>
		/// <param name="names">Names.</param>
		/// <param name="values">Values in the same order as the names.</param>
		/// <param name="name">Name to find.</param>
		/// <param name="value">Receives the value.</param>
		/// <returns>If true, it was successful.</returns>
		public static bool TryLookup(StringList names, StringList values, string name, ByteBuffer value)
		{
			object obj = new ByteBuffer();
			(obj as ByteBuffer).i(name);
			// Returns at the first match, so when a name was added twice the later value is never
			// reached. An empty list gives false and leaves value unchanged.
			for (int i = 0; i < names.r(); i++)
			{
				if (((ByteBuffer)obj).jj(names.a(i)))
				{
					value.i(values.a(i));
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Get the value of an alternate name.
		/// </summary>
		/// <param name="name">Name.</param>
		/// <param name="value">Receives the value.</param>
		/// <returns>If true, it was successful.</returns>
		public bool TryLookupAlt(string name, ByteBuffer value)
		{
			object obj = new ByteBuffer();
			(obj as ByteBuffer).i(name);
			for (int i = 0; i < lists.Decryptor.r(); i++)
			{
				if ((obj as ByteBuffer).jj(lists.Decryptor.a(i)))
				{
					value.i(alternateValues.a(i));
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Like <see cref="M:Asn1Codec.KeyIndex.TryLookupAlt(System.String,ByteBuffer)" />, but compares only the part after the first colon.
		/// </summary>
		/// <param name="elementName">Name.</param>
		/// <param name="value">Receives the value.</param>
		/// <returns>If true, it was successful.</returns>
		public bool TryMatchPrefix(string elementName, ByteBuffer value)
		{
			object obj = new ByteBuffer();
			object obj2 = new ByteBuffer();
			(obj as ByteBuffer).i(elementName);
			// Only the text after the first colon is compared, e.g. "a:b" and "x:b" both compare
			// as "b"; a name with no colon is compared whole.
			int num = (obj as ByteBuffer).jS(":");
			if (num >= 0)
			{
				((ByteBuffer)obj).jO(num + 1);
			}
			for (int i = 0; i < lists.Decryptor.r(); i++)
			{
				((ByteBuffer)obj2).i(lists.Decryptor.a(i));
				num = ((ByteBuffer)obj2).jS(":");
				if (num >= 0)
				{
					((ByteBuffer)obj2).jO(num + 1);
				}
				if (((ByteBuffer)obj).jj((obj2 as ByteBuffer).Q()))
				{
					value.i(alternateValues.a(i));
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Gets the selected index; -1 when none is set.
		/// </summary>
		public int GetSelectedIndex()
		{
			int result = selectedIndex;
			return result;
		}

		/// <summary>
		/// Sets the selected index.
		/// </summary>
		public void SetSelectedIndex(int value)
		{
			selectedIndex = value;
		}

		/// <summary>
		/// Append the names.
		/// </summary>
		/// <param name="names">Target collection.</param>
		public void CopyValuesTo(StringList names)
		{
			CopyKeys(names, false);
		}

		/// <summary>
		/// Append the values that the target does not hold yet.
		/// </summary>
		/// <param name="values">Target collection.</param>
		public void AddMissingValues(StringList values)
		{
			for (int i = 0; i < entryValues.r(); i++)
			{
				// Skips values the target already holds, so the target has no duplicates added
				// from here, though it may already hold some.
				if (values.V(entryValues.a(i)) == -1)
				{
					values.j(entryValues.a(i));
				}
			}
		}

		/// <summary>
		/// Append the names.
		/// </summary>
		/// <param name="names">Target collection.</param>
		/// <param name="skipExisting">If true, names already in the target are skipped.</param>
		public void CopyKeys(StringList names, bool skipExisting)
		{
			for (int i = 0; i < lists.Encryptor.r(); i++)
			{
				// When skipExisting is false every name is appended, including ones already
				// present.
				if (!skipExisting || names.V(lists.Encryptor.a(i)) == -1)
				{
					names.j(lists.Encryptor.a(i));
				}
			}
		}

		/// <summary>
		/// Append the alternate names.
		/// </summary>
		/// <param name="names">Target collection.</param>
		public void CopyAlternates(StringList names)
		{
			for (int i = 0; i < lists.Decryptor.r(); i++)
			{
				names.j(lists.Decryptor.a(i));
			}
		}

		/// <summary>
		/// Return the content string.
		/// </summary>
		/// <returns>Content string.</returns>
		public override string ToString()
		{
			object obj = new ByteBuffer();
			(obj as ByteBuffer).i(PrimaryChannel.ConvertToString<object>(lists.Authenticator, 998, 'έ'));
			((ByteBuffer)obj).O(": ");
			(obj as ByteBuffer).O(PrimaryChannel.ConvertToString<object>(lists.Encryptor, 6, 'M'));
			string result = (obj as ByteBuffer).ToString();
			return result as string;
		}
	}
}
