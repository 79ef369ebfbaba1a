/*
 * Leaf node holding a literal token. Compute converts the token text through StringUtil.rA or,
 * when the text starts with "@p", converts an entry taken from the caller's parts array; every
 * other outcome ends in ExpressionException carrying Position.
 */
using System;

namespace Asn1Codec
{
	sealed class ConstantNode : Expression
	{
		internal int Position;
		string text;
		public ConstantNode(int t, string str, int pos) : base(pos)
		{
			Position = t;
			text = str;
		}
		protected internal override object Compute(string[] parts)
		{
			try
			{
				if (text.StartsWith("@p") == true)
				{
					int index = StringUtil.rW(text.Substring(2), -FirstToken) - FirstToken;
					if (parts != null && (parts.Length > 0) && (index > -FirstToken))
					{
						return StringUtil.rA(parts[index], 0d);
					}
				}
				else
				{
					return StringUtil.rA(text, 0d);
				}

			}
			catch (Exception)
			{
			}
			throw new SqlFunctions.ExpressionException(Position, "Unable to convert the value [" + text + "] to a double.");
		}
		public override int GetPosition()
		{
			return this.Position;
		}
	}
}
