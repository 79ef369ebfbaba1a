/*
 * Describes one node for path matching: its name text, an ignore-case flag kept in isEncrypted, an
 * index kept in bagCount, and two parallel key/value string lists, called primary and secondary
 * here. Lookups scan a key list for the first entry the buffer's c() accepts and return the value
 * at the same position, so each pair of lists must stay in step; the Add methods append to both
 * lists of a pair together. PathSegment2 reaches the secondary pairs through TryMatchPrefixed, and
 * NamespaceUsage copies the primary lists.
 */
using System;
using System.Reflection.Emit;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.Windows.Forms;
using MelmeTro;

namespace Asn1Codec
{
	internal sealed class NameMatchSet
	{
		private ByteBuffer3 text;

		/// <summary>
		/// firstField and secondField are the primary keys and values, thirdField and fourthField
		/// the secondary ones; Reset sets bagCount to -1 and the flag to false.
		/// </summary>
		private SafeContentsSequence.SafeBagFields fields;

		public NameMatchSet()
		{
			this.fields = new SafeContentsSequence.SafeBagFields();
			object primaryKeys = new StringList();
			this.fields.firstField = primaryKeys as StringList;
			object primaryValues = new StringList();
			this.fields.secondField = primaryValues as StringList;
			object secondaryKeys = new StringList();
			this.fields.thirdField = secondaryKeys as StringList;
			object secondaryValues = new StringList();
			this.fields.fourthField = (StringList)secondaryValues;
			this.text = new ByteBuffer3();
			this.Reset();
		}

		public void Reset()
		{
			this.fields.firstField.B();
			this.fields.secondField.B();
			this.fields.thirdField.B();
			this.fields.fourthField.B();
			this.text.l();
			this.fields.isEncrypted = false;
			this.fields.bagCount = -1;
		}

		public string GetText()
		{
			return this.text.o();
		}

		public void SetText(string value)
		{
			this.text.x(value);
		}

		public bool GetIgnoreCase()
		{
			return this.fields.isEncrypted;
		}

		public void SetIgnoreCase(bool value)
		{
			this.fields.isEncrypted = value;
		}

		public void AddPrimary(string key, string value)
		{
			this.fields.firstField.P(key);
			this.fields.secondField.P(value);
		}

		public void AddSecondary(string key, string value)
		{
			this.fields.thirdField.P(key);
			this.fields.fourthField.P(value);
		}

		public bool TryMatchPrimary(string key, ByteBuffer3 result)
		{
			return NameMatchSet.TryMatchPair(this.fields.firstField, this.fields.secondField, key, result);
		}

		/// <summary>
		/// Linear scan that stops at the first hit and writes only that position's value into
		/// result, so with duplicate keys the earliest wins. On a miss, result is not written and
		/// false is returned. NamespaceUsage reuses this for its own pair of lists.
		/// </summary>
		public static bool TryMatchPair(StringList keys, StringList values, string key, ByteBuffer3 result)
		{
			object buffer = new ByteBuffer3();
			((ByteBuffer3)buffer).x(key);
			int num = 0;
			while (num < keys.v())
			{
				if ((buffer as ByteBuffer3).c(keys.J(num)))
				{
					result.x(values.J(num));
					return true;
				}
				num++;
			}
			return false;
		}

		/// <summary>
		/// Same scan as TryMatchPair, run over the secondary lists.
		/// </summary>
		public bool TryMatchSecondary(string key, ByteBuffer3 result)
		{
			object buffer = new ByteBuffer3();
			(buffer as ByteBuffer3).x(key);
			int num = 0;
			while (num < this.fields.thirdField.v())
			{
				if (((ByteBuffer3)buffer).c(this.fields.thirdField.J(num)))
				{
					result.x(this.fields.fourthField.J(num));
					return true;
				}
				num++;
			}
			return false;
		}

		/// <summary>
		/// The requested key and every secondary key go through the same ':' step, hi(":") and then
		/// Q(num + 1) when that is non-negative, so both sides are reduced alike before comparison.
		/// The result is the secondary value paired with the first hit.
		/// </summary>
		public bool TryMatchPrefixed(string key, ByteBuffer3 result)
		{
			object buffer = new ByteBuffer3();
			object candidate = new ByteBuffer3();
			(buffer as ByteBuffer3).x(key);
			int num = (buffer as ByteBuffer3).hi(":");
			if (num >= 0)
			{
				((ByteBuffer3)buffer).Q(num + 1);
			}
			int num2 = 0;
			while (num2 < this.fields.thirdField.v())
			{
				((ByteBuffer3)candidate).x(this.fields.thirdField.J(num2));
				num = (candidate as ByteBuffer3).hi(":");
				if (num >= 0)
				{
					(candidate as ByteBuffer3).Q(num + 1);
				}
				if (((ByteBuffer3)buffer).c(((ByteBuffer3)candidate).o()))
				{
					result.x(this.fields.fourthField.J(num2));
					return true;
				}
				num2++;
			}
			return false;
		}

		public int GetIndex()
		{
			return this.fields.bagCount;
		}

		public void SetIndex(int value)
		{
			this.fields.bagCount = value;
		}

		/// <summary>
		/// Appends every primary key to target with no duplicate check, because it passes false.
		/// </summary>
		public void CopyPrimaryTo(StringList target)
		{
			this.CopyValuesTo(target, false);
		}

		/// <summary>
		/// Walks the primary values (secondField) and skips any for which target.M returns
		/// something other than -1.
		/// </summary>
		public void CopyValuesTo(StringList target)
		{
			for (int i = 0; i < this.fields.secondField.v(); i++)
			{
				if (target.M(this.fields.secondField.J(i)) != -1)
				{
					continue;
				}
				target.P(this.fields.secondField.J(i));
			}
		}

		/// <summary>
		/// Walks the primary keys (firstField); with skipExisting, keys for which target.M is not
		/// -1 are skipped.
		/// </summary>
		public void CopyValuesTo(StringList target, bool skipExisting)
		{
			for (int i = 0; i < this.fields.firstField.v(); i++)
			{
				if (skipExisting && target.M(this.fields.firstField.J(i)) != -1)
				{
					continue;
				}
				target.P(this.fields.firstField.J(i));
			}
		}

		/// <summary>
		/// Appends every secondary key in order, with no duplicate check.
		/// </summary>
		public void CopySecondaryTo(StringList target)
		{
			int num = 0;
			while (num < this.fields.thirdField.v())
			{
				target.P(this.fields.thirdField.J(num));
				num++;
			}
		}

		/// <summary>
		/// Joins the node text and the primary key list with ': ' between them.
		/// </summary>
		public override string ToString()
		{
			object builder = new ByteBuffer3();
			(builder as ByteBuffer3).x(ValueHelper2.ConvertToString<object>(this.text, 'ϻ', 984));
			(builder as ByteBuffer3).l(": ");
			(builder as ByteBuffer3).l(ValueHelper2.ConvertToString<object>(this.fields.firstField, 'Χ', 900));
			return ((ByteBuffer3)builder).ToString();
		}
	}
}
