namespace Asn1Codec
{
	/// <summary>
	/// A unary operator over one operand: - negates, ! gives 0 for a positive value and 1 otherwise,
	/// ~ truncates to int before inverting. A non-numeric operand gives the error marker.
	/// </summary>
	internal sealed partial class UnaryExpression : Expression
	{
		private int operatorCode;
		private Expression operand;

		public UnaryExpression(int operatorCode, Expression operand, int flags) : base(flags)
		{
			this.operatorCode = operatorCode;
			this.operand = operand;
		}

		protected internal override object Compute(string[] parts)
		{
			object value = operand.Compute(parts);
			if (IsNumber(value))
			{
				double number = ToDouble(value);
				switch (operatorCode)
				{
					case UnaryMinus:
						return 0d - number;
					case Not:
						return number > 0 ? 0 : 1;
					case BitwiseNot:
						return ~(int)number;
				}
			}
			return ErrorMarker;
		}

		public override int GetPosition()
		{
			return operand.GetPosition();
		}
	}
}
