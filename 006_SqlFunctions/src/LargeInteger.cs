using System;
using System.Globalization;

namespace SqlFunctions
{
    internal class LargeInteger
    {
        private int sign;

        private uint[] bits;

        /// <summary>
        /// Returns the value of this instance in the form [-]digits.
        /// </summary>
        /// <returns>
        /// The string that contains the value of this object with optional
        /// negative sign.
        /// </returns>
        public override String ToString()
        {
            return FormatValue(this);
        }

        /// <summary>
        /// Determines the significant length of an array of unsigned integers.
        /// </summary>
        /// <param name="bits">An array of unsigned (UInt32) integers.</param>
        /// <returns>An int32 number.</returns>
        internal static int GetSignificantLength(uint[] bits)
        {
            // Only the top word is checked, so a single trailing zero word is dropped; deeper zero
            // words are still counted.
            int i = bits.Length;
            int result;
            if (bits[i - 1] != 0)
            {
                result = i;
            }
            else
            {
                result = i - 1;
            }

            return result;
        }

        /// <summary>
        /// Returns the value of this instance in the form [-]digits, where digits are a
        /// sequence of number characters from 0 through 9.
        /// </summary>
        /// <param name="c">An instance of the LargeInteger type.</param>
        /// <returns>
        /// The string that contains the value of this object with
        /// optional negative sign.
        /// </returns>
        private String FormatValue(LargeInteger c)
        {
            string result;
            if (null == c.bits)
            {
                // With no word array the value is held entirely in sign.
                result = c.sign.ToString("D", NumberFormatInfo.CurrentInfo);
            }
            else
            {
                // Find the length of array.
                int length = GetSignificantLength(c.bits);

                // Compute the maximum possible length of the decimal value.
                int decMaxLength;
                try
                {
                    // Each 32-bit word needs at most 10/9 base-10^9 words, plus two spare; checked
                    // turns overflow into a FormatException.
                    decMaxLength = checked(length * 10 / 9 + 2);
                }
                catch (OverflowException ex)
                {
                    throw new FormatException("Format_TooLarge", ex);
                }

                uint[] tmpBuffer = new uint[decMaxLength];
                int tmpSize = 0;

                // Convert buffer into decimal format.
                for (int i = length - 1; i >= 0; i--) // work from MSB to LSB
                {
                    // Partial remainder from above
                    uint remainder = c.bits[i];

                    // Multiplies the decimal accumulator by 2^32 and adds the next word, carrying
                    // in base 10^9; CombineWords(d, r) forms d*2^32 + r.
                    for (int j = 0; j < tmpSize; j++)
                    {
                        ulong  tmp2 = CombineWords(tmpBuffer[j], remainder);
                        tmpBuffer[j] = (uint)(tmp2 % 1000000000);
                        remainder = (uint)(tmp2 / 1000000000);
                    }

                    // A carry left over extends the accumulator by one or two base-10^9 words.
                    if (remainder != 0)
                    {
                        // Source also from above.
                        tmpBuffer[tmpSize++] = remainder % 1000000000;
                        remainder /= 1000000000;

                        if (remainder != 0)
                        {
                            tmpBuffer[tmpSize++] = remainder;
                        }
                    }
                }

                int outputSize;
                try
                {
                    // Nine digits per word, plus one character for a minus sign, plus one spare.
                    outputSize = checked(tmpSize * 9);

                    if (c.sign < 0)
                    {
                        outputSize = checked(outputSize + 1);
                    }

                    outputSize = checked(outputSize + 1);
                }
                catch (OverflowException ex)
                {
                    throw new FormatException("Format_TooLarge", ex);
                }

                char[] output = new char[outputSize];

                int newDigit;

                int targetCharPos = outputSize;
                // Every word but the top one is written as exactly nine digits so inner zeros are
                // kept: 5 is written as 000000005.
                for (int i = 0; i < tmpSize - 1; i++)
                {
                    uint tmp3 = tmpBuffer[i];
                    for (int j = 0; j < 9; j++)
                    {
                        newDigit = (int)(tmp3 % 10);
                        tmp3 /= 10;
                        output[--targetCharPos] = (char)('0' + newDigit);
                    }
                }

                // The top word is written without leading zeros; tmpSize must be at least 1 here,
                // or this indexes -1.
                uint part = tmpBuffer[tmpSize - 1];
                do
                {
                    newDigit = (int)(part % 10);
                    part /= 10;
                    output[--targetCharPos] = (char)('0' + newDigit);
                }
                while (part != 0);

                if (c.sign < 0)
                {
                    output[--targetCharPos] = '-';
                }

                // The array is filled from the end, so the text starts at targetCharPos and any
                // unused leading slots are skipped.
                result = new string(output, targetCharPos, outputSize - targetCharPos);
            }

            return result;
        }

        public static ulong CombineWords(uint x, uint y)
        {
            // Example: x = 1, y = 2 gives 0x0000000100000002.
            ulong result = ((ulong)x) << 32 | y;
            return result;
        }
    }
}
