/*
 * Holds two strings, each in its own ByteBuffer3 (state.O and state.x), and an integer count in
 * state.Y that defaults to 2. GetDivFlag calls l() on both buffers and sets the count back to 2.
 * Clone gives the copy new buffers. Equals compares both buffers and the count, while GetHashCode
 * uses only the count, so equal pairs share a hash code.
 */
using System;
using System.Management;

namespace Asn1Codec
{
    internal sealed partial class StringPair : KeyBase
    {
        private StringPairHolders.StringPairState state;

        /// <summary>Basic constructor</summary>
        public StringPair()
        {
            object first = new ByteBuffer3();
            this.state.O = (ByteBuffer3)first;
            object second = new ByteBuffer3();
            this.state.x = (ByteBuffer3)second;
            int count = 2;
            this.state.Y = count;
        }

        /// <summary>Constructor</summary>
        public StringPair(string firstValue, string secondValue)
        {
            object first = new ByteBuffer3();
            this.state.O = first as ByteBuffer3;
            object second = new ByteBuffer3();
            this.state.x = (ByteBuffer3)second;
            this.state.O.x(firstValue);
            this.state.x.x(secondValue);
            int count = 2;
            this.state.Y = count;
        }

        /// <summary>Constructor</summary>
        public StringPair(string firstValue, string secondValue, int count)
        {
            object first = new ByteBuffer3();
            this.state.O = first as ByteBuffer3;
            object second = new ByteBuffer3();
            this.state.x = (ByteBuffer3)second;
            this.state.O.x(firstValue);
            this.state.x.x(secondValue);
            int value = count;
            // Any count is accepted, including zero or negative values.
            this.state.Y = value;
        }

        public string GetRoot()
        {
            return this.state.O.o();
        }

        public void SetFirstValue(string value)
        {
            this.state.O.x(value);
        }

        public string GetSecondValue()
        {
            return this.state.x.o();
        }

        public void SetSecondValue(string value)
        {
            this.state.x.x(value);
        }

        public int GetCount()
        {
            return this.state.Y;
        }

        public void SetCount(int value)
        {
            this.state.Y = value;
        }

        /// <summary>Clears the Data value.</summary>
        public void GetDivFlag()
        {
            this.state.O.l();
            this.state.x.l();
            // The count returns to 2, the value the first two constructors use.
            this.state.Y = 2;
        }

        public override object Clone()
        {
            // The copy gets its own buffers holding copies of the source's strings.
            StringPair copy = (StringPair)this.MemberwiseClone();
            copy.state.O = new ByteBuffer3(this.GetRoot());
            copy.state.x = new ByteBuffer3(this.GetSecondValue());
            return copy;
        }

        public override bool Equals(object other)
        {
            if (other is StringPair)
            {
                StringPair pair = (StringPair)other;
                // Pairs are equal when both buffers agree through hh and the counts match. Other
                // types fall back to base.Equals.
                return pair.state.O.hh(this.state.O.r()) && pair.state.x.hh(this.state.x.r()) && pair.state.Y == this.state.Y;
            }
            else
            {
                return base.Equals(other);
            }
        }

        public override int GetHashCode()
        {
            // The hash code comes from the count, which equal pairs always share.
            int hash = this.state.Y.GetHashCode();
            return hash;
        }
    }
}
