/*
 * Converts loosely typed database values into concrete CLR types for the function classes, and
 * converts numbers, text and times back into FlexDate. Each numeric and boolean GetValueAs method
 * tests types in the same order. Null yields the caller's fallback, and text goes through one
 * SqlValueConverter kept in a static field. FlexDate, DateTime and TimeSpan go through their
 * GetTicks or GetTimeoutTicks helpers, and anything else falls to System.Convert. The string
 * branches differ mainly in the type code handed to ConvertValue. The FlexDate method reuses
 * GetValueAsLong and GetValueAsString.
 */
using System;

namespace EvdeFen.Functions
{
    public class ValueTypeConverter
    {
        /// <summary>
        /// Null until GetConverter first runs; because the field is static, the converter it then
        /// holds is shared by every instance.
        /// </summary>
        private static Asn1Codec.SqlValueConverter converter = null;

        /// <summary>
        /// The first call copies SqlValueConverter.Default into the field and later calls return
        /// the stored reference, so all string and formatting branches below use one converter.
        /// </summary>
        private static Asn1Codec.SqlValueConverter GetConverter()
        {
            if (converter == null)
                converter = Asn1Codec.SqlValueConverter.Default;
            return converter;
        }

        public double GetValueAsDouble(object objVal, double nullVal)
        {
          double valueAsDouble;
          if (objVal == null)
            valueAsDouble = nullVal;
          else if (objVal is string)
            valueAsDouble = (double) GetConverter().ConvertValue(Asn1Codec.ValueHelper2.ConvertToString<object>(objVal, 'ÿ', 220), 8, 0);
          else if (objVal is Asn1Codec.FlexDate)
            valueAsDouble = ((Asn1Codec.FlexDate) objVal).GetTicks();
          else if (objVal is DateTime)
          {
            DateTime dateTime = (DateTime) objVal;
            valueAsDouble = MelmeTro.DbOps.BeginTransaction.ConvertToDouble(Asn1Codec.CommandBase.GetTicks(ref dateTime, 134, '\u0081'), 119, 77);
          }
          else if (objVal is TimeSpan)
          {
            TimeSpan timeSpan = (TimeSpan) objVal;
            valueAsDouble = Convert.ToDouble((object) Asn1Codec.UdpControl.GetTimeoutTicks(ref timeSpan, 290, 358));
          }
          else
            valueAsDouble = Convert.ToDouble(objVal);
          return valueAsDouble;
        }

        /// <summary>
        /// Same dispatch as GetValueAsDouble, with type code 15 for text, but each branch returns
        /// at once. The FlexDate branch casts the long tick count to float, so counts above 2^24
        /// lose low digits: 16777217 ticks become 16777216.
        /// </summary>
        public float GetValueAsFloat(object objVal, float nullVal)
        {
            if (objVal == null)
                return nullVal;
            if (objVal is string)
                return (float) GetConverter().ConvertValue(Asn1Codec.ValueHelper2.ConvertToString<object>(objVal, '3', 16), 15, 0);
            if (objVal is Asn1Codec.FlexDate)
                return (float) ((Asn1Codec.FlexDate) objVal).GetTicks();
            if (objVal is DateTime)
            {
                DateTime dateTime = (DateTime) objVal;
                return Asn1Codec.ConnectionManager.ConvertToFloat(Asn1Codec.CommandBase.GetTicks(ref dateTime, 251, 'ü'), 'ɖ', 639);
            }
            // Anything that is still not a TimeSpan at this point goes straight to
            // Convert.ToSingle; only the TimeSpan case continues below.
            if (!(objVal is TimeSpan))
                return Convert.ToSingle(objVal);
            TimeSpan timeSpan = (TimeSpan) objVal;
            return Convert.ToSingle((object) Asn1Codec.UdpControl.GetTimeoutTicks(ref timeSpan, 1009, 949));
        }

        /// <summary>
        /// FlexDate ticks are converted to int with a range check, so large tick counts throw rather
        /// than wrap.
        /// </summary>
        public int GetValueAsInt(object objVal, int nullVal)
        {
          int valueAsInt;
          if (objVal == null)
            valueAsInt = nullVal;
          else if (objVal is string)
            valueAsInt = (int) GetConverter().ConvertValue(Asn1Codec.ValueHelper2.ConvertToString<object>(objVal, 'Ğ', 317), 11, 0);
          else if (objVal is Asn1Codec.FlexDate)
            valueAsInt = Convert.ToInt32(((Asn1Codec.FlexDate) objVal).GetTicks());
          else if (objVal is DateTime)
          {
            DateTime dateTime = (DateTime) objVal;
            valueAsInt = Asn1Codec.SubjectAltNameCodec.ConvertToInt(Asn1Codec.CommandBase.GetTicks(ref dateTime, 510, 'ǹ'), 682, 699);
          }
          else if (objVal is TimeSpan)
          {
            TimeSpan timeSpan = (TimeSpan) objVal;
            // Convert.ToInt32 on the boxed count is range-checked, so a TimeSpan whose count lies
            // outside the int range throws OverflowException rather than being truncated.
            valueAsInt = Convert.ToInt32((object) Asn1Codec.UdpControl.GetTimeoutTicks(ref timeSpan, 76, 8));
          }
          else
            valueAsInt = Convert.ToInt32(objVal);
          return valueAsInt;
        }

        /// <summary>
        /// Text uses type code 12. FlexDate ticks are returned unchanged because they already fit a
        /// long, which is why GetValueAsMIRORELDateTime sends every listed numeric type through
        /// this method.
        /// </summary>
        public long GetValueAsLong(object objVal, long nullVal)
        {
          long valueAsLong;
          if (objVal == null)
            valueAsLong = nullVal;
          else if (objVal is string)
            valueAsLong = (long) GetConverter().ConvertValue(Asn1Codec.ValueHelper2.ConvertToString<object>(objVal, 'ƴ', 407), 12, 0);
          else if (objVal is Asn1Codec.FlexDate)
            valueAsLong = ((Asn1Codec.FlexDate) objVal).GetTicks();
          else if (objVal is DateTime)
          {
            DateTime dateTime = (DateTime) objVal;
            valueAsLong = Asn1Codec.RsaKeyFactory.ConvertToLong(Asn1Codec.CommandBase.GetTicks(ref dateTime, 339, 'Ŕ'), 'Ż', 302);
          }
          else if (objVal is TimeSpan)
          {
            TimeSpan timeSpan = (TimeSpan) objVal;
            valueAsLong = Convert.ToInt64((object) Asn1Codec.UdpControl.GetTimeoutTicks(ref timeSpan, 109, 41));
          }
          else
            valueAsLong = Convert.ToInt64(objVal);
          return valueAsLong;
        }

        /// <summary>
        /// Text is cast directly to string and given type code 10. The FlexDate branch narrows with
        /// a plain (short) cast, which in an unchecked build keeps only the low 16 bits, so 65537
        /// ticks become 1. The DateTime and TimeSpan branches instead go through
        /// Formatters.Core.ConvertToShort.
        /// </summary>
        public short GetValueAsShort(object objVal, short nullVal)
        {
          short num;
          if (objVal == null)
            num = nullVal;
          else if (objVal is string)
            num = (short) GetConverter().ConvertValue((string) objVal, 10, 0);
          else if (objVal is Asn1Codec.FlexDate)
            num = (short) ((Asn1Codec.FlexDate) objVal).GetTicks();
          else if (objVal is DateTime)
          {
            DateTime dateTime = (DateTime) objVal;
            num = MelmeTro.Formatters.Core.ConvertToShort(Asn1Codec.CommandBase.GetTicks(ref dateTime, 726, 'ˑ'), 'Ü', 220);
          }
          else if (objVal is TimeSpan)
          {
            TimeSpan timeSpan = (TimeSpan) objVal;
            num = MelmeTro.Formatters.Core.ConvertToShort(Asn1Codec.UdpControl.GetTimeoutTicks(ref timeSpan, 587, 527), '͔', 852);
          }
          else
            num = Convert.ToInt16(objVal);
          return num;
        }

        /// <summary>
        /// Text uses type code 2. As in GetValueAsShort, FlexDate ticks are narrowed by a plain
        /// cast, so 257 ticks give 1 in an unchecked build. Values reaching the last branch use
        /// Convert.ToByte, which throws OverflowException outside 0 to 255.
        /// </summary>
        public byte GetValueAsByte(object objVal, byte nullVal)
        {
          byte num;
          if (objVal == null)
            num = nullVal;
          else if (objVal is string)
            num = (byte) GetConverter().ConvertValue(Asn1Codec.ValueHelper2.ConvertToString<object>(objVal, 'ͭ', 846), 2, 0);
          else if (objVal is Asn1Codec.FlexDate)
            num = (byte) ((Asn1Codec.FlexDate) objVal).GetTicks();
          else if (objVal is DateTime)
          {
            DateTime dateTime = (DateTime) objVal;
            num = execmodel.BaseOperand.ConvertToByte(Asn1Codec.CommandBase.GetTicks(ref dateTime, 245, 'ò'), 619, 638);
          }
          else if (objVal is TimeSpan)
          {
            TimeSpan timeSpan = (TimeSpan) objVal;
            num = Convert.ToByte((object) Asn1Codec.UdpControl.GetTimeoutTicks(ref timeSpan, 60, 120));
          }
          else
            num = Convert.ToByte(objVal);
          return num;
        }

        /// <summary>
        /// Text uses type code 3, and the result from ConvertValue is unboxed as bool.
        /// </summary>
        public bool GetValueAsBoolean(object objVal, bool nullVal)
        {
          bool flag;
          if (objVal == null)
            flag = nullVal;
          else if (objVal is string)
            flag = (bool) GetConverter().ConvertValue(Asn1Codec.ValueHelper2.ConvertToString<object>(objVal, '͛', 888), 3, 0);
          else if (objVal is Asn1Codec.FlexDate)
          {
            long l = ((Asn1Codec.FlexDate) objVal).GetTicks();
            // Any nonzero tick count, negative ones included, gives true; only exactly 0 ticks
            // gives false.
            flag = (l == 0L ? 0 : 1) != 0;
          }
          else if (objVal is DateTime)
          {
            DateTime dateTime = (DateTime) objVal;
            flag = Asn1Codec.Pkcs7SignatureReader.TestFlagState(Asn1Codec.CommandBase.GetTicks(ref dateTime, 189, 'º'), 572, 601);
          }
          else if (objVal is TimeSpan)
          {
            TimeSpan timeSpan = (TimeSpan) objVal;
            // Convert.ToBoolean on a boxed number follows the same rule as the FlexDate branch:
            // zero is false and any other count is true.
            flag = Convert.ToBoolean((object) Asn1Codec.UdpControl.GetTimeoutTicks(ref timeSpan, 209, 149));
          }
          else
            flag = Convert.ToBoolean(objVal);
          return flag;
        }


        /// <summary>
        /// Builds a FlexDate by the reverse route, and the order of tests matters. Text is parsed
        /// from its GetValueAsString form by FlexDate.TryParse. The six listed numeric types become
        /// a tick count through GetValueAsLong, where Convert.ToInt64 rounds halves to even, so 2.5
        /// gives 2 ticks and 3.5 gives 4. TimeSpan and DateTime use their own constructor calls.
        /// Any other type, decimal or uint among them, reaches the exception.
        /// </summary>
        public Asn1Codec.FlexDate GetValueAsMIRORELDateTime(object objVal, Asn1Codec.FlexDate nullVal)
        {
          if (objVal == null)
            return nullVal;
          if (objVal is string)
            return Asn1Codec.FlexDate.TryParse(GetValueAsString(objVal, ""));
          if (objVal is Asn1Codec.FlexDate)
            return (Asn1Codec.FlexDate) objVal;
          if (objVal is float || objVal is double || (objVal is int || objVal is short) || (objVal is byte || objVal is long))
          {
            // The 0L fallback cannot apply here, because objVal is already known to be non-null.
            long valueAsLong = GetValueAsLong(objVal, 0L);
            return new Asn1Codec.FlexDate(valueAsLong);
          }
          if (objVal is TimeSpan)
          {
            TimeSpan timeSpan = (TimeSpan) objVal;
            long l = Asn1Codec.UdpControl.GetTimeoutTicks(ref timeSpan, 162, 230);
            return new Asn1Codec.FlexDate(l);
          }
          if (objVal is DateTime)
            return new Asn1Codec.FlexDate((DateTime) objVal);
          // Fills {0} with the string form of what CheckLicense.ResolveObjectType returns for
          // objVal, and {1} with the target name Date.
          object[] objArray = new object[2]
        {
            (object) Asn1Codec.ValueHelper2.ConvertToString<object>(MelmeTro.OdataOps.CheckLicense.ResolveObjectType<object>(objVal, 394, 'Ǔ'), 'ʛ', 696),
            (object) "Date"
        };
          throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("It doesn't support to convert the '{0}' to '{1}'.", objArray), new object[0]);
        }

        /// <summary>
        /// Null gives an empty string; every other value is formatted by the shared converter's
        /// FormatAsString.
        /// </summary>
        public string GetValueAsString(object objVal, string nullValue)
        {
           string name;
            if (objVal == null)
                name = "";
            else
                name = GetConverter().FormatAsString(objVal);
            return name;
          
        }

    }
}
