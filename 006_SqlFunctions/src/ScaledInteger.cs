/*
 * Asn1Codec integer type paired with an integer Factor, printed through BigNumber(this, Factor).
 * Each Multiply method compares Factor with the operand's Factor, or with 1, to choose between
 * calling z with the operand and multiplying Factor by sB of it; MultiplyByScaledInverse makes the
 * opposite choice to MultiplyByScaled.
 */
using BigNumber = Asn1Codec.BigNumber;
namespace	SqlFunctions
{
	sealed class ScaledInteger : Asn1Type
	{
		internal int Factor = 1;

		
		internal ScaledInteger()  : base()
		{
		}

		internal ScaledInteger(int value) : base(value)
		{
		}

		

		internal void MultiplyByScaled(ScaledInteger other)
		{
			bool cmpVal = !(Factor == other.Factor);
			if(!cmpVal)
			{
				z(other);
			}
			else
			{
				Factor *= sB(other);
			}
		}

		
		internal void MultiplyByValue(Asn1Type other)
		{
			bool cmpVal = !(Factor == 1);
			if(!cmpVal)
			{
				z(other);
			}
			else
			{
				Factor *= sB(other);
			}
		}

		
		internal void MultiplyByScaledInverse(ScaledInteger other)
		{
			bool cmpVal = !(Factor == other.Factor);
			if (!cmpVal)
			{
				Factor *= sB(other);
			}
			else
			{
				z(other);
			}
		}

		
		public override string ToString()
		{
			BigNumber tostring = new BigNumber((Asn1Type)this, Factor);
			string value = tostring.ToString();
			return	value;
		}
	}
}
