/*
 * Represents one comparison between an attribute of a master item and an attribute of a detail
 * item, used as a join predicate. The constructor checks both attribute names and the operator
 * once. Matches then compares the two items' attribute values through FeedHelpers.CompareValues
 * and maps the sign of that result onto the stored operator.
 */
using System;
using System.IO;
using System.Security.Principal;
using System.Xml.XPath;
using System.Security.Authentication;
using System.Security.Permissions;
using System.Security.Cryptography;

namespace Ciphers
{
	internal sealed class JoinCondition
	{
		public const string OpEqual = "=";
		public const string OpNotEqual = "<>";
		public const string OpGreater = ">";
		public const string OpLess = "<";
		public const string OpGreaterOrEqual = ">=";
		public const string OpLessOrEqual = "<=";

		private string masterAttr;
		private string detailAttr;
		private string op;

		/// <summary>
		/// Bad input is rejected here, so a condition that gets built always holds one of the six
		/// symbol constants. A null op equals none of the constants, so it also throws "Invalid
		/// operator.".
		/// </summary>
		internal JoinCondition(string masterAttr, string detailAttr, string op)
		{
			if (FeedHelpers.IsNullOrEmptyNumber(masterAttr))
			{
				throw FeedHelpers.CreateException("The master attribute name should not be empty.");
			}

			if (FeedHelpers.IsNullOrEmptyNumber(detailAttr))
			{
				throw FeedHelpers.CreateException("The detail attribute name should not be empty.");
			}

			if (! (String.Equals(OpEqual, op, StringComparison.OrdinalIgnoreCase) ||
				   String.Equals(OpNotEqual, op, StringComparison.OrdinalIgnoreCase) ||
				   String.Equals(OpGreater, op, StringComparison.OrdinalIgnoreCase) ||
				   String.Equals(OpLess, op, StringComparison.OrdinalIgnoreCase) ||
				   String.Equals(OpGreaterOrEqual, op, StringComparison.OrdinalIgnoreCase) ||
				   String.Equals(OpLessOrEqual, op, StringComparison.OrdinalIgnoreCase)))
			{
				throw FeedHelpers.CreateException("Invalid operator.");
			}

			this.masterAttr = masterAttr;
			this.detailAttr = detailAttr;
			this.op = op;
		}

		/// <summary>
		/// The same cache is passed to every CompareValues call in one join. A positive
		/// compareResult means the master value ranks above the detail value. With OpGreater, a
		/// result of 1 returns true and a result of 0 returns false, while OpGreaterOrEqual returns
		/// true for both.
		/// </summary>
		public bool Matches(MelmeTro.MIRORELItem masterItem, MelmeTro.MIRORELItem detailItem, ArgumentTable cache)
		{
			int compareResult = FeedHelpers.CompareValues(masterItem.GetAttr(this.masterAttr), detailItem.GetAttr(this.detailAttr), cache);
			if (String.Equals(OpEqual, this.op, StringComparison.OrdinalIgnoreCase))
			{
				return compareResult == 0;
			}
			else if (String.Equals(OpNotEqual, this.op, StringComparison.OrdinalIgnoreCase))
			{
				return compareResult != 0;
			}
			else if (String.Equals(OpGreater, this.op, StringComparison.OrdinalIgnoreCase))
			{
				return compareResult > 0;
			}
			else if (String.Equals(OpLess, this.op, StringComparison.OrdinalIgnoreCase))
			{
				return compareResult < 0;
			}
			else if (String.Equals(OpGreaterOrEqual, this.op, StringComparison.OrdinalIgnoreCase))
			{
				return compareResult >= 0;
			}
			else if (String.Equals(OpLessOrEqual, this.op, StringComparison.OrdinalIgnoreCase))
			{
				return compareResult <= 0;
			}
			else
			{
				throw FeedHelpers.CreateException("Invalid operator " + this.op);
			}
		}

		internal sealed class TimerState
		{
			internal long startTicks;
			internal long endTicks;
			internal bool isEnabled;
			internal TextWriter writer;
		}
	}
}
