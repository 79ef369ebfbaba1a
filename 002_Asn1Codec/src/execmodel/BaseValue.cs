/*
 * Wraps one .NET value, sorts it into one of eleven internal kinds, and sends comparison,
 * addition, subtraction and conversion for any two kinds through an 11 by 11 table of shared
 * operator objects. Each InternalType gets a rank from a static counter in declaration order, from
 * byte at 0 to unknown at 10. SystemType exposes that rank, which is the row index for the left or
 * source value and the column index for the right or target value. CompareTo, DoPlus, DoMinus and
 * Normalize handle null themselves and then delegate to the operator at
 * dataValueTypecasts[row][column]. Many mixed pairs use a Reversed subclass that swaps the
 * operands and flips the sign, so one implementation serves both orders, and operators that parse
 * a string hand the parsed value back to that operand through FixConstant.
 */
using System;


namespace execmodel 
{
	/// <summary>
    /// Generic IValue (.NET object) wrapper with internal types control
	/// </summary>
    public abstract class BaseValue : IValue
    {
        /// <summary>
        /// Supplied by each concrete subclass. The date operators read it from the operand that is
        /// not the string to choose the format code for parsing the string: 17 is passed on as is
        /// and any other value becomes 6. Normalize does not read it; it passes its own
        /// targetEvdefenType argument to Convert instead.
        /// </summary>
        public abstract int EvdefenType();

        /// <summary>
        /// Kind of storedValue, recomputed by AssignValue on every store. Its rank is what
        /// SystemType returns, so it has to change together with storedValue or table lookups would
        /// pick the operator for the wrong type. It starts null, but the constructor sets it before
        /// any other member can be called.
        /// </summary>
        private BaseValue.InternalType internalType = null;

        internal int dataTypeCode;

        /// <summary>
        /// The wrapped object as given, or a DateTime when the constructor received a FlexDate. A
        /// null reference here is what GetIsNull, CompareTo and the static operations treat as a
        /// null value.
        /// </summary>
        private object storedValue = null;
        /// <summary>
        /// A FlexDate is turned into a DateTime before it is classified, so it lands in the TDate
        /// row and column of the table. Stored as a FlexDate it would classify as TUnknown and
        /// reach only ObjectOperator, and the date operators, which unbox their date side as
        /// DateTime, would not apply.
        /// </summary>
        protected BaseValue(object value)
        {
            if (value is Asn1Codec.FlexDate)
            {
                value = ((Asn1Codec.FlexDate)value).ToDateTime();
            }

            AssignValue(value);
        }

        /// <summary>
        /// The only place where storedValue and internalType change, so both are set on every store
        /// and never disagree.
        /// </summary>
        private void AssignValue(object value)
        {
            internalType = GetInternalType(value);
            storedValue = value;
        }

        /// <summary>
        /// Returns the rank of the current kind, an integer from 0 to 10. The rank indexes
        /// dataValueTypecasts directly, so a change to the order of the InternalType fields without
        /// the same change to the table rows and columns changes which operator serves every pair.
        /// </summary>
        public int SystemType()
        {
            int rank = internalType.Rank();
            return rank;
        }

        /// <summary>
        /// Returns the value
        /// </summary>
        public virtual object GetValue()
        {
            // Returns the stored reference itself. For a value built from a FlexDate this is the
            // converted DateTime, not the original FlexDate.
            object result = storedValue;
            return result;
        }

        /// <summary>
        /// Sets the value
        /// </summary>
        /// <param name="value"></param>
        public virtual void SetValue(object value)
        {
            // Unlike the constructor, this does not convert a FlexDate, so a FlexDate stored here
            // is classified as TUnknown and is compared only through ObjectOperator.
            AssignValue(value);
        }

        /// <summary>
        /// Does nothing in this class. The parsing operators call it on the operand they parsed and
        /// pass the typed result: a short, int, long, float, double, decimal, byte, DateTime or
        /// bool. A subclass can override it to keep that result; on a value without such an
        /// override the call has no effect.
        /// </summary>
        public virtual void FixConstant(object value)
        {
        }

        public override int GetHashCode()
        {
            // A null value hashes to -1. Any other value takes its hash from
            // RdnSequenceElement.GetHashCodeOf applied to the stored object.
            int result = GetIsNull() ? -1 : Asn1Codec.RdnSequenceElement.GetHashCodeOf<object>(storedValue, 560, 620);
            return result;
        }
        /// <summary>
        /// Returns true if the value is equal to IValue v
        /// </summary>
        public virtual bool Equals(IValue v)
        {
            // An overload taking IValue, not an override of object.Equals. Equality is whatever
            // the table's Compare returns for the pair, so values of different kinds can be equal:
            // an int 1 and a bool true meet in IntBoolOperator, which gives 1 - 1 = 0. Any
            // exception from CompareTo, such as a parse error, propagates to the caller.
            bool result = CompareTo(v) == 0;
            return result;
        }

        /// <summary>
        /// Returns true if the value is Null
        /// </summary>
        public virtual bool GetIsNull()
        {
            // Only a null reference counts as null; an empty string, a zero or false do not.
            bool result = storedValue == null;
            return result;
        }
        /// <summary>
        /// Compares two values v1 and v2, returns 0 if v1 = v2, <0 if v1 < v2, >0 otherwise
        /// </summary>
        public virtual int CompareTo(IValue v)
        {
            int result;


            try
            {
                // Nulls are handled before the table is used. Both null gives 0, a null argument
                // against a non-null value gives int.MaxValue, and a null value against a non-null
                // argument gives -int.MaxValue, so nulls order before everything else. A null
                // reference for v counts the same as a null value. Otherwise this value's rank
                // picks the row and the argument's rank the column; for example, a short value
                // against a double argument uses ShortDoubleOperator.
                result = v == null || v.GetIsNull() ? (GetIsNull() ? 0 : int.MaxValue) : (GetIsNull() ? -int.MaxValue : dataValueTypecasts[SystemType()][v.SystemType()].Compare(this, v));
            }
            catch (System.Exception ex)
            {
                // Any failure inside the operator, such as an unboxing cast that does not match or
                // a parse error, is rethrown as a plain Exception. Its message names the
                // argument's type first and this value's type second, with the inner message in
                // brackets, and the original exception is kept as InnerException.
                string msg = string.Concat(new string[] { "Cannot compare data type of ", Asn1Codec.ValueHelper2.ConvertToString<object>(MelmeTro.OdataOps.CheckLicense.ResolveObjectType<object>(v.GetValue(), 746, 'ʳ'), 'ǆ', 485), " to ", Asn1Codec.ValueHelper2.ConvertToString<object>(MelmeTro.OdataOps.CheckLicense.ResolveObjectType<object>(this.GetValue(), 254, '§'), 'ϸ', 987),
                                 " [", Asn1Codec.OperationDispatcher.GetExceptionMessage<System.Exception>(ex, 'ŀ', 367), "]" });
                throw new System.Exception(msg, ex);
            }
            return result;
        }

        private static BaseValue.InternalType GetInternalType(object value)
        {
            // Tests go by the exact runtime type of the boxed value, and a boxed value has only
            // one such type, so the order of the tests does not change the result. Null and any
            // type not listed here, such as uint, char or FlexDate, fall to TUnknown, whose row
            // and column hold only ObjectOperator.
            if (value == null)
                return InternalType.TUnknown;
            if (value is long)
                return InternalType.TLong;
            if (value is int)
                return InternalType.TInteger;
            if (value is double)
                return InternalType.TDouble;
            if (value is float)
                return InternalType.TFloat;
            if (value is bool)
                return InternalType.TBool;
            if (value is string)
                return InternalType.TString;
            if (value is System.DateTime)
                return InternalType.TDate;
            if (value is short)
                return InternalType.TShort;
            if (value is byte)
                return InternalType.TByte;
            if (value is decimal)
                return InternalType.TDecimal;
            return InternalType.TUnknown;
        }

        public static IValue DoPlus(IValue v1, IValue v2)
        {
            // If either side is null, the sum is a null Value and no exception is thrown.
            // Otherwise v1's kind picks the row and v2's the column. For example, a byte 200 and a
            // short 100 use ByteShortOperator; C# widens both to int, so the result is an int 300
            // wrapped in a new Value. Cells holding ObjectOperator, such as two dates, give a
            // Value holding null, and cells holding an UncastableOperator, such as int with bool,
            // throw.
            object result = v1.GetIsNull() || v2.GetIsNull() ? new Value((object)null) : new Value(dataValueTypecasts[v1.SystemType()][v2.SystemType()].Add(v1, v2));
            return (IValue)result;
        }

        public static IValue DoMinus(IValue v1, IValue v2)
        {
            // Same lookup as DoPlus, but through Subtract, so the result type follows C#
            // promotion: a long 10 minus an int 3 in LongIntOperator gives a long 7. In
            // ObjectOperator cells, Subtract returns the CompareTo result of the two objects, not
            // a difference, and it throws when IsAssignable reports neither type assignable to the
            // other.
            object result = v1.GetIsNull() || v2.GetIsNull() ? new Value((object)null) : new Value(dataValueTypecasts[v1.SystemType()][v2.SystemType()].Subtract(v1, v2));
            return (IValue)result;
        }

        public static IValue DoDivideBy(IValue value, long divisor)
        {
            // A null reference, a null value and a zero divisor all give Constant.NullValue, so
            // dividing by zero never raises DivideByZeroException here.
            if (value == null || value.GetIsNull() || divisor == 0L)
                return Constant.NullValue;

            // Every binary floating-point and integer kind is widened to double before the
            // division, so an int 7 divided by 2 gives the double 3.5, not 3. A float input also
            // comes back as a double.
            object v = value.GetValue();
            if (v is float)
                return new Value((object)((double)(float)v / (double)divisor));
            if (v is double)
                return new Value((object)((double)v / divisor));
            if (v is short)
                return new Value((object)((double)(short)v / (double)divisor));
            if (v is int)
                return new Value((object)((double)(int)v / (double)divisor));
            if (v is long)
                return new Value((object)((double)(long)v / (double)divisor));
            if (v is byte)
                return new Value((object)((double)(byte)v / (double)divisor));
            // A decimal stays decimal: the divisor is turned into a decimal by Skein384.ToDecimal,
            // and the division is done by CipherLogBase.Divide.
            if (v is decimal)
                return new Value((object)Asn1Codec.CipherLogBase.Divide((decimal)v, Asn1Codec.Skein384.ToDecimal(divisor, 'ʻ', 715), 488, 393));
            // Strings, booleans, dates and unknown kinds are not divided; each gives
            // Constant.NullValue.
            return Constant.NullValue;
        }

        public static IValue MakeProbe(int coreDataType)
        {
            // Chooses one of the shared ProbeValues instances by the given code. Codes 5, 6 and 17
            // share PlaceholderValue, and any code not listed, including negative ones, gives the
            // null probe. Each call for the same code returns the same instance, so every caller
            // shares it.
            switch (coreDataType)
            {
                case 2:
                    return ProbeValues.ByteZero;
                case 16:
                    return ProbeValues.EmptyString;
                case 11:
                    return ProbeValues.IntZero;
                case 12:
                    return ProbeValues.LongZero;
                case 10:
                    return ProbeValues.ShortZero;
                case 3:
                    return ProbeValues.TrueValue;
                case 15:
                    return ProbeValues.FloatZero;
                case 8:
                    return ProbeValues.DoubleZero;
                case 7:
                    return ProbeValues.DecimalZero;
                case 6:
                case 5:
                case 17:
                    return ProbeValues.PlaceholderValue;
                default:
                    return ProbeValues.NullValue;
            }
        }

        public static IValue Normalize(IValue srcValue, int targetSystemType, int targetEvdefenType)
        {
            IValue result;
            try
            {
                // A null reference or a null value is returned as it is. Otherwise the cell at
                // [source rank][targetSystemType] converts the value. For example, a string "42"
                // with the int target uses ReversedIntStringOperator, which parses it into a new
                // int Value. Many cells return the source unchanged, for instance an int with the
                // string target, so the result is not always of the target kind.
                result = srcValue == null || srcValue.GetIsNull() ? srcValue : dataValueTypecasts[srcValue.SystemType()][targetSystemType].Convert(srcValue, targetEvdefenType);
            }
            catch (System.Exception ex)
            {
                // Failures are rethrown with the source type named and the original exception kept
                // as InnerException. This includes a targetSystemType outside 0 to 10, which makes
                // the array index throw IndexOutOfRangeException.
                string msg = string.Concat(new string[] { "Cannot convert value of type ", Asn1Codec.ValueHelper2.ConvertToString<object>(MelmeTro.OdataOps.CheckLicense.ResolveObjectType<object>(srcValue.GetValue(), 657, 'ˈ'), 'ǵ', 470),
                                 " [", Asn1Codec.OperationDispatcher.GetExceptionMessage<System.Exception>(ex, 'ĥ', 266), "]" });
                throw new System.Exception(msg, ex);
            }
            return result;
        }

        #region InternalType


        /// <summary>
        /// Tags a value's kind with a rank. The private constructor means that only the eleven
        /// static fields below exist, and each takes the next counter value, so ranks follow field
        /// order: TByte 0, TShort 1, TInteger 2, TLong 3, TFloat 4, TDouble 5, TString 6, TBool 7,
        /// TDate 8, TDecimal 9, TUnknown 10. These numbers are the row and column positions in
        /// dataValueTypecasts.
        /// </summary>
        public class InternalType : IComparable<InternalType>
        {
            /// <summary>
            /// Holds the rank in a ValueHolder; Rank and CompareTo both read holder.Value.
            /// </summary>
            private Asn1Codec.ProviderLimits.ValueHolder holder = null;
            private InternalType()
            {
                holder = new Asn1Codec.ProviderLimits.ValueHolder();
                int dummy = 0;
                holder.Value = dummy;
                // Static field initializers run in text order, and the counter is declared before
                // the eleven fields, so it is already 0 when TByte is built. The post-increment
                // hands out 0, 1, 2 and so on, and the value stored here replaces the 0 written
                // just before.
                int localcounter = builtInTypeRankCounter++;
                holder.Value = localcounter;
            }
            public int Rank()
            {
                int rank = holder.Value;
                return rank;
            }

            /// <summary>
            /// This compares this instance's rank with t's rank and returns the result. Neither
            /// rank is changed, so every kind keeps its row and column in the matrix.
            /// </summary>
            public int CompareTo(InternalType t)
            {
                // A null t throws NullReferenceException when its holder is read.
                InternalType current = this;
                int result, counter1, counter2;
                counter1 = current.holder.Value;
                counter2 = t.holder.Value;
                result = counter1.CompareTo(counter2);
                return result;
            }

            // IMPLEMENTATION of InternalType
            private static int builtInTypeRankCounter = 0;

            /// <summary>
            /// Field order is rank order. Adding, removing or moving a field here shifts every
            /// later rank, and the rows and columns of dataValueTypecasts have to be moved to
            /// match.
            /// </summary>
            public static InternalType TByte = new InternalType();
            public static InternalType TShort = new InternalType();
            public static InternalType TInteger = new InternalType();
            public static InternalType TLong = new InternalType();
            public static InternalType TFloat = new InternalType();
            public static InternalType TDouble = new InternalType();
            public static InternalType TString = new InternalType();
            public static InternalType TBool = new InternalType();
            public static InternalType TDate = new InternalType();
            public static InternalType TDecimal = new InternalType();
            /// <summary>
            /// Last, with rank 10. Null and every type not listed in GetInternalType map here, and
            /// its whole row and column use ObjectOperator.
            /// </summary>
            public static InternalType TUnknown = new InternalType();
        }
        #endregion

        #region ValueConversion

        /// <summary>
        /// Operations over a pair of .NET data types
        /// </summary>
        private abstract class ValueOperator
        {
            /// <summary>
            /// Every cell of dataValueTypecasts is one of these. For cell [i][j], the first
            /// argument a has kind i and the second b has kind j. Normalize calls Convert with a
            /// value of kind i, and evdefenType is the target code it was given. No operator has
            /// instance fields; each one is used through a single static instance, and the same
            /// instance serves every call.
            /// </summary>
            public abstract object Add(IValue v1, IValue v2);
            public abstract object Subtract(IValue v1, IValue v2);
            public abstract int Compare(IValue v1, IValue v2);
            public abstract IValue Convert(IValue v, int evdefenType);
        }

        /// <summary>
        /// Fallback for pairs with no typed arithmetic: every pair that involves a date, except
        /// string with date in either order; every pair that involves the unknown kind; and bool
        /// with bool. It is also the base of DateOperator and StringOperator, which inherit its Add
        /// and Subtract.
        /// </summary>
        private class ObjectOperator : ValueOperator
        {
            public override object Add(IValue v1, IValue v2)
            {
                // No sum is defined, so DoPlus wraps this null into a null Value.
                object result = null;
                return result;
            }
            public override object Subtract(IValue v1, IValue v2)
            {
                // Can compare different types
                // if possible
                object v1b = v1.GetValue();
                object v2b = v2.GetValue();

                // Both runtime types are resolved and checked with IsAssignable in each direction.
                // Only when neither check passes is the "Impossible to cast" exception thrown, and
                // its message ends with v1's value as text.
                if (!Asn1Codec.SourceStreamReader.IsAssignable<System.Type, System.Type>(MelmeTro.OdataOps.CheckLicense.ResolveObjectType<object>(v1b, 250, '£'), MelmeTro.OdataOps.CheckLicense.ResolveObjectType<object>(v2b, 304, 'ũ'), 'ή', 945) &&
                    !Asn1Codec.SourceStreamReader.IsAssignable<System.Type, System.Type>(MelmeTro.OdataOps.CheckLicense.ResolveObjectType<object>(v2b, 471, 'Ǝ'), MelmeTro.OdataOps.CheckLicense.ResolveObjectType<object>(v1b, 59, 'b'), 'û', 228))
                {
                    throw new System.Exception(MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(new string[]
                                                                                                 {"Impossible to cast type of ", Asn1Codec.ValueHelper2.ConvertToString<object>(MelmeTro.OdataOps.CheckLicense.ResolveObjectType<object>(v1b, 343, 'Ď'), 'ʎ', 685), " to ",
                                                                                                  Asn1Codec.ValueHelper2.ConvertToString<object>(MelmeTro.OdataOps.CheckLicense.ResolveObjectType<object>(v2b, 876, '̵'), '%', 6), " for value '",
                                                                                                  Asn1Codec.ValueHelper2.ConvertToString<object>(v1b, 'ˣ', 704), "'"}, 174, 179));
                }
                // Comparable objects are ordered by the first value's own CompareTo, with the
                // second value as argument. The int result comes back boxed, which is why Compare
                // can unbox it as int. For two bools, false orders before true.
                if (v1b is System.IComparable && v2b is System.IComparable)
                {
                    return ((System.IComparable)v1b).CompareTo(v2b);
                }
                else
                {
                    // Objects that are not comparable fall back to the difference of their hash
                    // codes, which is 0 whenever the two hash codes match, even for distinct
                    // objects.
                    return v1b.GetHashCode() - v2b.GetHashCode();
                }
            }
            public override int Compare(IValue v1, IValue v2)
            {
                // Relies on Subtract returning a boxed int, and it throws whatever Subtract
                // throws, including the "Impossible to cast" exception.
                int result = (int)Subtract(v1, v2);
                return result;
            }
            public override IValue Convert(IValue v, int evdefenType)
            {
                // Leaves the value as it is, so normalising through this operator keeps the source
                // kind.
                object result = v;
                return (IValue)result;
            }
            public static ObjectOperator ObjectInstance = new ObjectOperator();
        }


        /// <summary>
        /// Serves the string row and date column, where a is a string and b is a DateTime. Add and
        /// Subtract come from ObjectOperator, so adding gives null and subtracting goes through
        /// ObjectOperator's assignability check.
        /// </summary>
        private class DateOperator : ObjectOperator
        {
            protected System.DateTime ToDateTime(IValue a, int evdefenType)
            {
                object value = a.GetValue();
                // The value is first rendered as text by ConvertToString and then parsed by the
                // converter that QueryContext.DataConverter(true) returns. The result is cast to
                // FlexDate, so a converter returning any other type throws InvalidCastException,
                // which CompareTo and Normalize wrap.
                string text = Asn1Codec.ValueHelper2.ConvertToString<object>(value, 'Ä', 224);
                Asn1Codec.FlexDate parsed = (Asn1Codec.FlexDate)QueryContext.DataConverter(true).ConvertValue(text, evdefenType == 17 ? 17 : 6, 0);
                System.DateTime date = parsed.ToDateTime();
                return date;
            }

            public override int Compare(IValue a, IValue b)
            {
                // The string side is parsed with b's EvdefenType, the parsed DateTime is handed
                // back to a through FixConstant, and the two dates are then ordered by
                // DateTime.CompareTo, which returns a negative number, zero or a positive number.
                DateTime adate = ToDateTime(a, b.EvdefenType());
                DateTime bdate = (DateTime)b.GetValue();
                a.FixConstant(adate);
                int value = adate.CompareTo(bdate);
                return value;
            }

            public override IValue Convert(IValue a, int evdefenType)
            {
                // Reached from Normalize when a string is converted to the date kind. Here
                // evdefenType is the target code Normalize was given, not another operand's code.
                object result = (IValue)(new Value((object)ToDateTime(a, evdefenType)));
                return ((IValue)result);
            }
            public static DateOperator DateInstance = new DateOperator();
        }

        /// <summary>
        /// Mirror of DateOperator for the date row and string column: a is already a DateTime and b
        /// is the string, which is parsed with a's EvdefenType and fixed back onto b. Convert
        /// returns the DateTime unchanged, so normalising a date toward the string kind keeps it a
        /// date.
        /// </summary>
        private sealed class DateTimeOperator : DateOperator
        {
            public override int Compare(IValue a, IValue b)
            {
                DateTime adate = (DateTime)a.GetValue();
                DateTime bdate = ToDateTime(b, a.EvdefenType());
                b.FixConstant(bdate);
                return adate.CompareTo(bdate);
            }

            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = a;
                return ((IValue)result);
            }
            public static DateTimeOperator DateTimeInstance = new DateTimeOperator();
        }


        /// <summary>
        /// Serves string with string. Compare goes through Utilities.CompareToIgnoreCase__, while
        /// Subtract, inherited from ObjectOperator, returns string.CompareTo. So CompareTo and
        /// DoMinus on the same two strings use different routines.
        /// </summary>
        private sealed class StringOperator : ObjectOperator
        {
            public override object Add(IValue a, IValue b)
            {
                // Joins a then b through ConcatPair. Both values are unboxed as string, which
                // holds because this cell is reached only when both values have the TString kind.
                object result = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>((string)a.GetValue(), (string)b.GetValue(), 620, 'ɕ');
                return result;
            }
            public override int Compare(IValue a, IValue b)
            {
                int result = Utilities.CompareToIgnoreCase__((string)a.GetValue(), (string)b.GetValue());
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                // Renders the value as text and passes it through GetPathPart before wrapping the
                // result in a new Value; this runs whenever Normalize targets the string kind from
                // a string.
                string conv = Asn1Codec.ValueHelper2.ConvertToString<object>(a.GetValue(), '͟', 891);

                object result = new Value((object)MelmeTro.includes.infoModal_rst.GetPathPart<string>(conv, 624, 583));
                return (IValue)result;
            }
            public static StringOperator StringInstance = new StringOperator();
        }

        /// <summary>
        /// Serves short with float. C# promotes short minus float to float, so Add and Subtract
        /// return a boxed float and Compare can unbox it as float. For example, 3 against 2.5f
        /// gives a difference of 0.5f, so Compare returns 1. Convert turns the short into a float
        /// for Normalize toward the float kind.
        /// </summary>
        private sealed class ShortFloatOperator : ValueOperator
        {
            public override object Add(IValue a, IValue b)
            {
                object result = (short)a.GetValue() + (float)b.GetValue();
                return result;
            }
            public override object Subtract(IValue a, IValue b)
            {
                object result = (short)a.GetValue() - (float)b.GetValue();
                return result;
            }
            public override int Compare(IValue a, IValue b)
            {
                float dif = (float)Subtract(a, b);
                int result = dif == 0 ? 0 : (dif) > 0 ? 1 : -1;
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = (IValue)(new Value((object)(float)(short)a.GetValue()));
                return (IValue)result;
            }
            public static ShortFloatOperator ShortFloatInstance = new ShortFloatOperator();
        }

        /// <summary>
        /// Works like ShortFloatOperator for an int. Int minus float is float in C#, so an int
        /// above 2^24 is rounded before the subtraction: 16777217 against 16777216f gives a
        /// difference of 0, and Compare returns 0.
        /// </summary>
        private sealed class IntFloatOperator : ValueOperator
        {
            public override object Add(IValue a, IValue b)
            {
                object result = (int)a.GetValue() + (float)b.GetValue();
                return result;
            }
            public override object Subtract(IValue a, IValue b)
            {
                object result = (int)a.GetValue() - (float)b.GetValue();
                return result;
            }
            public override int Compare(IValue a, IValue b)
            {
                float dif = (float)Subtract(a, b);
                int result = dif == 0 ? 0 : (dif) > 0 ? 1 : -1;
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = (IValue)(new Value((object)(float)(int)a.GetValue()));
                return (IValue)result;
            }
            public static IntFloatOperator IntFloatInstance = new IntFloatOperator();
        }

        /// <summary>
        /// Serves short with double. Every short is exact as a double, so the sign of the double
        /// difference decides Compare. A NaN difference is neither equal to 0 nor greater than it,
        /// so Compare returns -1 for it.
        /// </summary>
        private sealed class ShortDoubleOperator : ValueOperator
        {
            public override object Add(IValue a, IValue b)
            {
                object result = (short)a.GetValue() + (double)b.GetValue();
                return result;
            }
            public override object Subtract(IValue a, IValue b)
            {
                object result = (short)a.GetValue() - (double)b.GetValue();
                return result;
            }
            public override int Compare(IValue a, IValue b)
            {
                double dif = (double)Subtract(a, b);
                int result = dif == 0 ? 0 : (dif) > 0 ? 1 : -1;
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = (IValue)(new Value((object)(double)(short)a.GetValue()));
                return ((IValue)result);
            }
            public static ShortDoubleOperator ShortDoubleInstance = new ShortDoubleOperator();
        }

        /// <summary>
        /// Serves int with double. Every int is exact as a double, so 7 against 7.0 gives a
        /// difference of 0.0 and Compare returns 0. Convert widens the int to double.
        /// </summary>
        private sealed class IntDoubleOperator : ValueOperator
        {
            public override object Add(IValue a, IValue b)
            {
                object result = (int)a.GetValue() + (double)b.GetValue();
                return result;
            }
            public override object Subtract(IValue a, IValue b)
            {
                object result = (int)a.GetValue() - (double)b.GetValue();
                return result;
            }
            public override int Compare(IValue a, IValue b)
            {
                double dif = (double)Subtract(a, b);
                int result = dif == 0 ? 0 : (dif) > 0 ? 1 : -1;
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = (IValue)(new Value((object)(double)(int)a.GetValue()));
                return ((IValue)result);
            }
            public static IntDoubleOperator IntDoubleInstance = new IntDoubleOperator();
        }

        /// <summary>
        /// Base for every pair of a bool with a number, a string or a decimal. Add and Subtract
        /// call notImplemented, which always throws, so DoPlus and DoMinus fail on such a pair,
        /// while each subclass supplies its own Compare and Convert.
        /// </summary>
        private abstract class UncastableOperator : ValueOperator
        {
            private void notImplemented(IValue a, IValue b)
            {
                // Builds the message from the runtime types of both values, a's first, followed by
                // a's value through ToString.
                object aBase = a.GetValue();
                object bBase = b.GetValue();
                throw new System.Exception("Cannot cast data type of " + 
                    Asn1Codec.ValueHelper2.ConvertToString<object>(MelmeTro.OdataOps.CheckLicense.ResolveObjectType<object>(aBase, 862, '̇'), 'ģ', 256) +
                    " to " + 
                    Asn1Codec.ValueHelper2.ConvertToString<object>(MelmeTro.OdataOps.CheckLicense.ResolveObjectType<object>(bBase, 383, 'Ħ'), 'ŝ', 382) + " for value '" + 
                    aBase.ToString() + "'");
            }
            //<summary>
            // Derived classes of UncastableOperator : Impossible to do sum of two boolean and boolean and number
            //<summary>
            public override object Add(IValue a, IValue b)
            {
                // notImplemented always throws, so the lines after it never run; the same holds in
                // Subtract below.
                notImplemented(a, b);
                object result;
                result = null;
                return result;
            }
            public override object Subtract(IValue a, IValue b)
            {
                notImplemented(a, b);
                object result;
                result = null;
                return result;
            }
        }


        /// <summary>
        /// Serves short with bool at the short row and bool column. Compare maps true to 1 and
        /// false to 0 and returns the int difference, so a short 1 equals true and a short 0 equals
        /// false. Convert gives true only for exactly 1, so a short 2 becomes false.
        /// </summary>
        private class ShortBoolOperator : UncastableOperator
        {
            public override int Compare(IValue a, IValue b)
            {
                short aValue = (short)a.GetValue();
                short destValue = (bool)b.GetValue() ? ((short)(1)) : ((short)(0));
                int result = aValue - destValue;
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = ((IValue)new Value((object)((short)a.GetValue() == 1)));
                return ((IValue)result);
            }
            public static ShortBoolOperator ShortBoolInstance = new ShortBoolOperator();
        }

        /// <summary>
        /// Same rules as ShortBoolOperator for an int: true counts as 1 and false as 0, and Convert
        /// is true only when the int is exactly 1.
        /// </summary>
        private class IntBoolOperator : UncastableOperator
        {
            public override int Compare(IValue a, IValue b)
            {
                int aValue = (int)a.GetValue();
                int destValue = (bool)b.GetValue() ? (1) : (0);
                int result = aValue - destValue;
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = ((IValue)new Value((object)((int)a.GetValue() == 1)));
                return ((IValue)result);
            }
            public static IntBoolOperator IntBoolInstance = new IntBoolOperator();
        }

        /// <summary>
        /// Used at the bool row and short column, where a is the bool. Compare swaps the operands
        /// back into ShortBoolOperator's order and negates the result, so bool true against short 0
        /// becomes -(0 - 1) = 1. Convert leaves the bool unchanged.
        /// </summary>
        private sealed class ReversedShortBoolOperator : ShortBoolOperator
        {
            public override int Compare(IValue a, IValue b)
            {
                int result = -base.Compare(b, a);
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = a;
                return ((IValue)result);
            }
            public static ReversedShortBoolOperator ReversedShortBoolInstance = new ReversedShortBoolOperator();
        }

        /// <summary>
        /// Bool row, int column: Compare swaps and negates as in ReversedShortBoolOperator, so bool
        /// false against int 1 gives -(1 - 0) = -1. Convert returns the bool as it is.
        /// </summary>
        private sealed class ReversedIntBoolOperator : IntBoolOperator
        {
            public override int Compare(IValue a, IValue b)
            {
                int result = -base.Compare(b, a);
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = (a);
                return ((IValue)result);
            }
            public static ReversedIntBoolOperator ReversedIntBoolInstance = new ReversedIntBoolOperator();
        }

        /// <summary>
        /// Serves long with bool, mapping true to 1L and false to 0L. Convert is true only for
        /// exactly 1L.
        /// </summary>
        private class LongBoolOperator : UncastableOperator
        {
            public override int Compare(IValue a, IValue b)
            {
                long aValue = (long)a.GetValue();
                long destValue = (bool)b.GetValue() ? (1L) : (0L);
                int result = (int)(aValue - destValue);
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = ((IValue)new Value((object)((long)a.GetValue() == 1L)));
                return ((IValue)result);
            }
            public static LongBoolOperator LongBoolInstance = new LongBoolOperator();
        }

        /// <summary>
        /// Bool row, long column: Compare swaps into LongBoolOperator's order and negates, and
        /// Convert keeps the bool.
        /// </summary>
        private sealed class ReversedLongBoolOperator : LongBoolOperator
        {
            public override int Compare(IValue a, IValue b)
            {
                int result = -base.Compare(b, a);
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = a;
                return (IValue)result;
            }
            public static ReversedLongBoolOperator ReversedLongBoolInstance = new ReversedLongBoolOperator();
        }

        /// <summary>
        /// Serves float with bool, mapping true to 1f and false to 0f. Convert is true only when
        /// the float equals 1f exactly, so 0.9999f becomes false.
        /// </summary>
        private class FloatBoolOperator : UncastableOperator
        {
            public override int Compare(IValue a, IValue b)
            {

                float aValue = (float)a.GetValue();
                float destValue = (bool)b.GetValue() ? (float)(1) : (float)(0);
                int result = (int)(aValue - destValue);
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = (IValue)(new Value((object)((float)a.GetValue() == 1f)));
                return ((IValue)result);
            }
            public static FloatBoolOperator FloatBoolInstance = new FloatBoolOperator();
        }

        /// <summary>
        /// Bool row, float column: Compare swaps into FloatBoolOperator's order and negates, and
        /// Convert keeps the bool.
        /// </summary>
        private sealed class ReversedFloatBoolOperator : FloatBoolOperator
        {
            public override int Compare(IValue a, IValue b)
            {
                int result = -base.Compare(b, a);
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = a;
                return (IValue)result;
            }
            public static ReversedFloatBoolOperator ReversedFloatBoolInstance = new ReversedFloatBoolOperator();
        }

        /// <summary>
        /// Serves double with bool, mapping true to 1.0 and false to 0.0. Convert is true only when
        /// the double equals 1.0 exactly.
        /// </summary>
        private class DoubleBoolOperator : UncastableOperator
        {
            public override int Compare(IValue a, IValue b)
            {

                double aValue = (double)a.GetValue();
                double destValue = (bool)b.GetValue() ? (double)(1) : (double)(0);
                int result = (int)(aValue - destValue);
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = (IValue)(new Value((object)((double)a.GetValue() == 1d)));
                return ((IValue)result);
            }
            public static DoubleBoolOperator DoubleBoolInstance = new DoubleBoolOperator();
        }

        /// <summary>
        /// Bool row, double column: Compare swaps into DoubleBoolOperator's order and negates, and
        /// Convert keeps the bool.
        /// </summary>
        private sealed class ReversedDoubleBoolOperator : DoubleBoolOperator
        {
            public override int Compare(IValue a, IValue b)
            {
                int result = -base.Compare(b, a);
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = a;
                return ((IValue)result);
            }
            public static ReversedDoubleBoolOperator ReversedDoubleBoolInstance = new ReversedDoubleBoolOperator();
        }

        /// <summary>
        /// Serves string with bool at the string row and bool column. The string is read as a bool
        /// through EqualsIgnoreCase__: "true" or "1" give true, "false" or "0" give false, and any
        /// other text, including an empty string, throws.
        /// </summary>
        private class StringBoolOperator : UncastableOperator
        {
            private bool getbool(IValue a, IValue b)
            {
                string aGoal = (string)a.GetValue();
                bool aValue = Utilities.EqualsIgnoreCase__(aGoal, "true") || Utilities.EqualsIgnoreCase__(aGoal, "1");
                bool known = aValue;
                bool result;
                // Text that matches none of the four accepted spellings is reported by calling
                // base.Subtract, which is UncastableOperator's and always throws "Cannot cast data
                // type". So result is reached only for accepted text, and it is then true exactly
                // when the text matched "true" or "1".
                if (!known)
                {
                    known = Utilities.EqualsIgnoreCase__(aGoal, "false") || Utilities.EqualsIgnoreCase__(aGoal, "0");
                    if (!known)
                        base.Subtract(a, b);
                }
                result = aValue;
                return result;
            }
            public override int Compare(IValue a, IValue b)
            {
                bool aValue = getbool(a, b);
                bool destValue = (bool)b.GetValue();
                // The parsed bool is stored back on the string operand through FixConstant before
                // the difference of the two bools' hash codes is returned; two equal bools give 0.
                a.FixConstant(aValue);
                return aValue.GetHashCode() - destValue.GetHashCode();
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                // Passes a as both operands only so that unrecognised text can be reported; the
                // error message then names the string type twice.
                object result = (IValue)(new Value((object)getbool(a, a)));
                return (IValue)result;
            }
            public static StringBoolOperator StringBoolInstance = new StringBoolOperator();
        }

        /// <summary>
        /// Bool row, string column: Compare hands the string back to StringBoolOperator as its
        /// first operand, so it is parsed there, and negates the result. Convert returns the bool
        /// as it is.
        /// </summary>
        private sealed class ReversedStringBoolOperator : StringBoolOperator
        {
            public override int Compare(IValue a, IValue b)
            {
                int result = -base.Compare(b, a);
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = (a);
                return ((IValue)result);
            }
            public static ReversedStringBoolOperator ReversedStringBoolInstance = new ReversedStringBoolOperator();
        }

        /// <summary>
        /// Serves short with short. C# computes short minus short as int, so Subtract returns a
        /// boxed int and Compare unboxes it as int. For example, 5 - 9 = -4, so Compare returns -1.
        /// The difference of two shorts always fits in an int, so it cannot overflow.
        /// </summary>
        private class ShortOperator : ValueOperator
        {
            public override object Add(IValue a, IValue b)
            {
                object result = (short)a.GetValue() + (short)b.GetValue();
                return result;
            }
            public override object Subtract(IValue a, IValue b)
            {
                object result = (short)a.GetValue() - (short)b.GetValue();
                return result;
            }
            public override int Compare(IValue a, IValue b)
            {
                int dif = (int)Subtract(a, b);
                int result = dif == 0 ? 0 : (dif) > 0 ? 1 : -1;
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = (a);
                return ((IValue)result);
            }
            public static ShortOperator ShortInstance = new ShortOperator();
        }

        /// <summary>
        /// Serves short with string at the short row and string column. It inherits
        /// ShortOperator.Compare, which unboxes the int that Subtract returns, and it parses the
        /// string operand again on every Add or Subtract.
        /// </summary>
        private class ShortStringOperator : ShortOperator
        {
            protected short ParseShort(IValue v)
            {
                short objValueNew;
                try
                {
                    // Renders the value as text, parses it with ShortParser.Parse and hands the
                    // parsed short back to the operand through FixConstant.
                    objValueNew = Asn1Codec.ShortParser.Parse<string>(Asn1Codec.ValueHelper2.ConvertToString<object>(v.GetValue(), '̞', 829), 941, 997);
                    v.FixConstant(objValueNew);
                    return objValueNew;
                }
                catch (System.Exception exc)
                {
                    // A parse failure is rethrown as a plain Exception whose message starts with
                    // "Parsing error". The original exception is not attached as InnerException,
                    // so only its message survives.
                    throw new System.Exception("Parsing error " + Asn1Codec.OperationDispatcher.GetExceptionMessage<System.Exception>(exc, 'Σ', 908));
                }
            }


            public override object Add(IValue a, IValue b)
            {
                // A short plus a parsed short is an int in C#, so a short 10 with a string that
                // parses to 5 gives a boxed int 15, not a short.
                object result = (short)a.GetValue() + ParseShort(b);
                return result;
            }

            public override object Subtract(IValue a, IValue b)
            {
                object result = (short)a.GetValue() - ParseShort(b);
                return result;
            }

            /// <summary>
            /// Returns the short unchanged when normalising toward the string kind, so the result
            /// keeps the short kind.
            /// </summary>
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = (a);
                return ((IValue)result);
            }
            public static ShortStringOperator ShortStringInstance = new ShortStringOperator();
        }

        /// <summary>
        /// Serves int with int, and is also the base whose Compare IntStringOperator and
        /// ReversedIntStringOperator inherit. Add and Subtract use plain C# int arithmetic, which
        /// wraps on overflow in the default unchecked context.
        /// </summary>
        private class IntOperator : ValueOperator
        {
            public override object Add(IValue a, IValue b)
            {
                object result = (int)a.GetValue() + (int)b.GetValue();
                return result;
            }
            public override object Subtract(IValue a, IValue b)
            {
                object result = (int)a.GetValue() - (int)b.GetValue();
                return result;
            }
            public override int Compare(IValue a, IValue b)
            {
                // Two int values are compared directly, so differences beyond the int range
                // cannot wrap around.
                object aRaw = a.GetValue();
                object bRaw = b.GetValue();
                // IntStringOperator and ReversedIntStringOperator inherit this Compare. In their
                // cells one side is a string, so the direct path is skipped and their own Subtract
                // runs, parsing the string.
                if (aRaw is int && bRaw is int)
                {
                    return ((int)aRaw).CompareTo((int)bRaw);
                }
                // Reached only when at least one raw value is not an int; the Subtract that runs
                // here must then return a boxed int for the cast to succeed.
                int dif = (int)Subtract(a, b);
                int result = dif == 0 ? 0 : (dif) > 0 ? 1 : -1;
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = (a);
                return ((IValue)result);
            }
            public static IntOperator IntInstance = new IntOperator();
        }

        /// <summary>
        /// Serves int with string. ParseInt works like ParseShort but uses IntParser.Parse,
        /// including the FixConstant call on the parsed operand and the "Parsing error" rethrow
        /// without InnerException.
        /// </summary>
        private class IntStringOperator : IntOperator
        {
            protected int ParseInt(IValue v)
            {
                int objValueNew;
                try
                {
                    objValueNew = Asn1Codec.IntParser.Parse<string>(Asn1Codec.ValueHelper2.ConvertToString<object>(v.GetValue(), 'Ý', 254), 'Ϝ', 995);
                    v.FixConstant(objValueNew);
                    return objValueNew;
                }
                catch (System.Exception exc)
                {
                    throw new System.Exception("Parsing error " + Asn1Codec.OperationDispatcher.GetExceptionMessage<System.Exception>(exc, 'Q', 126));
                }
            }


            public override object Add(IValue a, IValue b)
            {
                // Int plus parsed int stays an int, so an int 7 with a string that parses to 3
                // gives a boxed int 10.
                object result = (int)a.GetValue() + ParseInt(b);
                return result;
            }

            public override object Subtract(IValue a, IValue b)
            {
                object result = (int)a.GetValue() - ParseInt(b);
                return result;
            }

            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = a;
                return ((IValue)result);
            }
            public static IntStringOperator IntStringInstance = new IntStringOperator();
        }

        /// <summary>
        /// Used at the string row and short column, where a is the string. Add swaps so the short
        /// comes first. Subtract swaps and negates: a string that parses to 10 minus a short 4
        /// becomes -(4 - 10) = 6. Compare comes from ShortOperator and unboxes that int. Convert
        /// parses the string into a new short Value.
        /// </summary>
        private sealed class ReversedShortStringOperator : ShortStringOperator
        {
            public override object Add(IValue a, IValue b)
            {
                object result = base.Add(b, a);
                return result;
            }
            public override object Subtract(IValue a, IValue b)
            {
                object result = -(int)base.Subtract(b, a);
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = (IValue)(new Value((object)ParseShort(a)));
                return (IValue)result;
            }
            public static ReversedShortStringOperator ReversedShortStringInstance = new ReversedShortStringOperator();
        }

        /// <summary>
        /// String row, int column: Add and Subtract swap the operands so IntStringOperator parses
        /// the string, and Subtract negates the result back into string-minus-int order. Convert
        /// parses the string into a new int Value.
        /// </summary>
        private sealed class ReversedIntStringOperator : IntStringOperator
        {
            public override object Add(IValue a, IValue b)
            {
                object result = base.Add(b, a);
                return result;
            }
            public override object Subtract(IValue a, IValue b)
            {
                object result = -(int)base.Subtract(b, a);
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = (IValue)(new Value((object)ParseInt(a)));
                return ((IValue)result);
            }
            public static ReversedIntStringOperator ReversedIntStringInstance = new ReversedIntStringOperator();
        }

        /// <summary>
        /// Serves long with long. Compare unboxes Subtract's result as long and reduces it to its
        /// sign.
        /// </summary>
        private class LongOperator : ValueOperator
        {
            public override object Add(IValue a, IValue b)
            {
                object result = (long)a.GetValue() + (long)b.GetValue();
                return result;
            }
            public override object Subtract(IValue a, IValue b)
            {
                object result = (long)a.GetValue() - (long)b.GetValue();
                return result;
            }
            public override int Compare(IValue a, IValue b)
            {
                long dif = (long)Subtract(a, b);
                int result = dif == 0 ? 0 : (dif) > 0 ? 1 : -1;
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = a;
                return (IValue)result;
            }
            public static LongOperator LongInstance = new LongOperator();
        }

        /// <summary>
        /// Serves long with string. ParseLong renders the value as text, parses it with
        /// EvdeFen.Functions.TOSTRING.ParseLong, fixes the result back onto the operand and
        /// rethrows failures as "Parsing error".
        /// </summary>
        private class LongStringOperator : LongOperator
        {
            protected long ParseLong(IValue a)
            {
                long objValue;
                try
                {
                    objValue = EvdeFen.Functions.TOSTRING.ParseLong<string>(Asn1Codec.ValueHelper2.ConvertToString<object>(a.GetValue(), 'Ǻ', 473), 443, 'ƾ');
                    a.FixConstant(objValue);
                    return objValue;
                }
                catch (System.Exception exc)
                {
                    throw new System.Exception("Parsing error " + Asn1Codec.OperationDispatcher.GetExceptionMessage<System.Exception>(exc, 'Ɵ', 432));
                }
            }

            public override object Add(IValue a, IValue b)
            {
                object result = (long)a.GetValue() + ParseLong(b);
                return result;
            }

            public override object Subtract(IValue a, IValue b)
            {
                object result = (long)a.GetValue() - ParseLong(b);
                return result;
            }

            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = (a);
                return (IValue)result;
            }
            public static LongStringOperator LongStringInstance = new LongStringOperator();
        }

        /// <summary>
        /// String row, long column: operands are swapped so the string is parsed as a long, and
        /// Subtract negates as a long so that LongOperator.Compare can unbox it. Convert parses the
        /// string into a new long Value.
        /// </summary>
        private sealed class ReversedLongStringOperator : LongStringOperator
        {
            public override object Add(IValue v1, IValue v2)
            {
                object result = base.Add(v2, v1);
                return result;
            }
            public override object Subtract(IValue v1, IValue v2)
            {
                object result = -(long)base.Subtract(v2, v1);
                return result;
            }
            public override IValue Convert(IValue v, int evdefenType)
            {
                object result = (IValue)(new Value((object)ParseLong(v)));
                return (IValue)result;
            }
            public static ReversedLongStringOperator ReversedLongStringInstance = new ReversedLongStringOperator();
        }

        /// <summary>
        /// Serves float with float. Compare reduces the float difference to its sign. If either
        /// side is NaN the difference is NaN, which is neither 0 nor above 0, so Compare returns
        /// -1.
        /// </summary>
        private class FloatOperator : ValueOperator
        {
            public override object Add(IValue a, IValue b)
            {
                object result = (float)a.GetValue() + (float)b.GetValue();
                return result;
            }
            public override object Subtract(IValue a, IValue b)
            {
                object result = (float)a.GetValue() - (float)b.GetValue();
                return result;
            }
            public override int Compare(IValue a, IValue b)
            {
                float dif = (float)Subtract(a, b);
                int result = dif == 0 ? 0 : (dif) > 0 ? 1 : -1;
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = (a);
                return ((IValue)result);
            }
            public static FloatOperator FloatInstance = new FloatOperator();
        }

        /// <summary>
        /// Serves float with string. ParseFloat renders the value as text, parses it with
        /// TimeoutGuard.ParseFloatValue, fixes the parsed float back onto the operand and rethrows
        /// failures as "Parsing error".
        /// </summary>
        private class FloatStringOperator : FloatOperator
        {
            protected float ParseFloat(IValue v)
            {
                float xvalue;
                try
                {
                    xvalue = Asn1Codec.TimeoutGuard.ParseFloatValue<string>(Asn1Codec.ValueHelper2.ConvertToString<object>(v.GetValue(), 'ʤ', 647), 442, 441);
                    v.FixConstant(xvalue);
                    return xvalue;
                }
                catch (System.Exception x)
                {
                    throw new System.Exception("Parsing error " + Asn1Codec.OperationDispatcher.GetExceptionMessage<System.Exception>(x, '˪', 709));
                }
            }

            public override object Add(IValue a, IValue b)
            {
                object result = (float)a.GetValue() + ParseFloat(b);
                return result;
            }

            public override object Subtract(IValue a, IValue b)
            {
                object result = (float)a.GetValue() - ParseFloat(b);
                return result;
            }

            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = (a);
                return ((IValue)result);
            }
            public static FloatStringOperator FloatStringInstance = new FloatStringOperator();
        }

        /// <summary>
        /// String row, float column: swaps the operands and negates as a float. Convert parses the
        /// string into a new float Value.
        /// </summary>
        private sealed class ReversedFloatStringOperator : FloatStringOperator
        {
            public override object Add(IValue a, IValue b)
            {
                object result = base.Add(b, a);
                return result;
            }
            public override object Subtract(IValue a, IValue b)
            {
                object result = -(float)base.Subtract(b, a);
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = (IValue)(new Value((object)ParseFloat(a)));
                return ((IValue)result);
            }
            public static ReversedFloatStringOperator ReversedFloatStringInstance = new ReversedFloatStringOperator();
        }

        /// <summary>
        /// Serves double with double. Compare takes the sign of the difference, so two equal
        /// doubles give 0.
        /// </summary>
        private class DoubleOperator : ValueOperator
        {
            public override object Add(IValue a, IValue b)
            {
                object result = (double)a.GetValue() + (double)b.GetValue();
                return result;
            }
            public override object Subtract(IValue a, IValue b)
            {
                object result = (double)a.GetValue() - (double)b.GetValue();
                return result;
            }
            public override int Compare(IValue a, IValue b)
            {
                double dif = (double)Subtract(a, b);
                int result = dif == 0 ? 0 : (dif) > 0 ? 1 : -1;
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = (a);
                return ((IValue)result);
            }
            public static DoubleOperator DoubleInstance = new DoubleOperator();
        }

        /// <summary>
        /// Serves double with string. ParseDouble renders the value as text, parses it with
        /// AsnNull.ParseDouble, fixes the result back onto the operand and rethrows failures as
        /// "Parsing error".
        /// </summary>
        private class DoubleStringOperator : DoubleOperator
        {
            protected double ParseDouble(IValue a)
            {
                double objValueNew;
                try
                {
                    objValueNew = Asn1Codec.AsnNull.ParseDouble<string>(Asn1Codec.ValueHelper2.ConvertToString<object>(a.GetValue(), 'ʭ', 654), 210, 229);
                    a.FixConstant(objValueNew);
                    return objValueNew;
                }
                catch (System.Exception exc)
                {
                    throw new System.Exception("Parsing error " + Asn1Codec.OperationDispatcher.GetExceptionMessage<System.Exception>(exc, 'Ł', 366));
                }
            }
            public override object Add(IValue a, IValue b)
            {
                object result = (double)a.GetValue() + ParseDouble(b);
                return result;
            }

            public override object Subtract(IValue a, IValue b)
            {
                object result = (double)a.GetValue() - ParseDouble(b);
                return result;
            }


            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = (a);
                return ((IValue)result);
            }
            public static DoubleStringOperator DoubleStringInstance = new DoubleStringOperator();
        }

        /// <summary>
        /// String row, double column: swaps the operands and negates as a double. Convert parses
        /// the string into a new double Value.
        /// </summary>
        private sealed class ReversedDoubleStringOperator : DoubleStringOperator
        {
            public override object Add(IValue a, IValue b)
            {
                object result = base.Add(b, a);
                return result;
            }
            public override object Subtract(IValue a, IValue b)
            {
                object result = -(double)base.Subtract(b, a);
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = (IValue)(new Value((object)ParseDouble(a)));
                return (IValue)result;
            }
            public static ReversedDoubleStringOperator ReversedDoubleStringInstance = new ReversedDoubleStringOperator();
        }

        /// <summary>
        /// Serves long with float. Long minus float is float in C#, so large longs are rounded to
        /// float before the sign is taken. Convert turns the long into a float.
        /// </summary>
        private sealed class LongFloatOperator : ValueOperator
        {
            public override object Add(IValue a, IValue b)
            {
                object result = (long)a.GetValue() + (float)b.GetValue();
                return result;
            }
            public override object Subtract(IValue a, IValue b)
            {
                object result = (long)a.GetValue() - (float)b.GetValue();
                return result;
            }
            public override int Compare(IValue a, IValue b)
            {
                float dif = (float)Subtract(a, b);
                int result = dif == 0 ? 0 : (dif) > 0 ? 1 : -1;
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = (IValue)(new Value((object)(float)(long)a.GetValue()));
                return (IValue)result;
            }
            public static LongFloatOperator LongFloatInstance = new LongFloatOperator();
        }

        /// <summary>
        /// Serves long with double. Long minus double is double, so a long beyond 2^53 can round:
        /// 9007199254740993 against 9007199254740992.0 gives a difference of 0, and Compare returns
        /// 0.
        /// </summary>
        private sealed class LongDoubleOperator : ValueOperator
        {
            public override object Add(IValue a, IValue b)
            {
                object result = (long)a.GetValue() + (double)b.GetValue();
                return result;
            }
            public override object Subtract(IValue a, IValue b)
            {
                object result = (long)a.GetValue() - (double)b.GetValue();
                return result;
            }
            public override int Compare(IValue a, IValue b)
            {
                double dif = (double)Subtract(a, b);
                int result = dif == 0 ? 0 : (dif) > 0 ? 1 : -1;
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = (IValue)(new Value((object)(double)(long)a.GetValue()));
                return ((IValue)result);
            }
            public static LongDoubleOperator LongDoubleInstance = new LongDoubleOperator();
        }

        /// <summary>
        /// Serves short with int. Short minus int is int, and Convert widens the short to an int
        /// Value.
        /// </summary>
        private sealed class ShortIntOperator : ValueOperator
        {
            public override object Add(IValue a, IValue b)
            {
                object result = (short)a.GetValue() + (int)b.GetValue();
                return result;
            }
            public override object Subtract(IValue a, IValue b)
            {
                object result = (short)a.GetValue() - (int)b.GetValue();
                return result;
            }
            public override int Compare(IValue a, IValue b)
            {
                int dif = (int)Subtract(a, b);
                int result = dif == 0 ? 0 : (dif) > 0 ? 1 : -1;
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = (IValue)(new Value((object)(int)(short)a.GetValue()));
                return (IValue)result;
            }
            public static ShortIntOperator ShortIntInstance = new ShortIntOperator();
        }

        /// <summary>
        /// Serves short with long. The difference is a long, which Compare reduces to its sign, and
        /// Convert widens the short to long.
        /// </summary>
        private sealed class ShortLongOperator : ValueOperator
        {
            public override object Add(IValue a, IValue b)
            {
                object result = (short)a.GetValue() + (long)b.GetValue();
                return result;
            }
            public override object Subtract(IValue a, IValue b)
            {
                object result = (short)a.GetValue() - (long)b.GetValue();
                return result;
            }
            public override int Compare(IValue a, IValue b)
            {
                long dif = (long)Subtract(a, b);
                int result = dif == 0 ? 0 : (dif) > 0 ? 1 : -1;
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = (IValue)(new Value((object)(long)(short)a.GetValue()));
                return ((IValue)result);
            }
            public static ShortLongOperator ShortLongInstance = new ShortLongOperator();
        }

        /// <summary>
        /// Serves int with short at the int row. Convert returns the int unchanged when normalising
        /// toward the short kind, so the result keeps the int kind.
        /// </summary>
        private sealed class IntShortOperator : ValueOperator
        {
            public override object Add(IValue a, IValue b)
            {
                object result = (int)a.GetValue() + (short)b.GetValue();
                return result;
            }
            public override object Subtract(IValue a, IValue b)
            {
                object result = (int)a.GetValue() - (short)b.GetValue();
                return result;
            }
            public override int Compare(IValue a, IValue b)
            {
                int dif = (int)Subtract(a, b);
                int result = dif == 0 ? 0 : (dif) > 0 ? 1 : -1;
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = (a);
                return ((IValue)result);
            }
            public static IntShortOperator IntShortInstance = new IntShortOperator();
        }

        /// <summary>
        /// Serves int with long. The difference is a long, and Convert widens the int to a long
        /// Value.
        /// </summary>
        private sealed class IntLongOperator : ValueOperator
        {
            public override object Add(IValue a, IValue b)
            {
                object result = (int)a.GetValue() + (long)b.GetValue();
                return result;
            }
            public override object Subtract(IValue a, IValue b)
            {
                object result = (int)a.GetValue() - (long)b.GetValue();
                return result;
            }
            public override int Compare(IValue a, IValue b)
            {
                long dif = (long)Subtract(a, b);
                int result = dif == 0 ? 0 : (dif) > 0 ? 1 : -1;
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = (IValue)(new Value((object)(long)(int)a.GetValue()));
                return ((IValue)result);
            }
            public static IntLongOperator IntLongInstance = new IntLongOperator();
        }

        /// <summary>
        /// Serves long with short. The short is widened to long, and Convert keeps the long as it
        /// is.
        /// </summary>
        private sealed class LongShortOperator : ValueOperator
        {
            public override object Add(IValue a, IValue b)
            {
                object result = (long)a.GetValue() + (short)b.GetValue();
                return result;
            }
            public override object Subtract(IValue a, IValue b)
            {
                object result = (long)a.GetValue() - (short)b.GetValue();
                return result;
            }
            public override int Compare(IValue a, IValue b)
            {
                long dif = (long)Subtract(a, b);
                int result = dif == 0 ? 0 : (dif) > 0 ? 1 : -1;
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = (a);
                return ((IValue)result);
            }
            public static LongShortOperator LongShortInstance = new LongShortOperator();
        }

        /// <summary>
        /// Serves long with int. The int is widened to long, and Convert keeps the long as it is.
        /// </summary>
        private sealed class LongIntOperator : ValueOperator
        {
            public override object Add(IValue a, IValue c)
            {
                object result = (long)a.GetValue() + (int)c.GetValue();
                return result;
            }
            public override object Subtract(IValue a, IValue c)
            {
                object result = (long)a.GetValue() - (int)c.GetValue();
                return result;
            }
            public override int Compare(IValue a, IValue c)
            {
                long dif = (long)Subtract(a, c);
                int result = dif == 0 ? 0 : (dif) > 0 ? 1 : -1;
                return result;
            }
            public override IValue Convert(IValue a, int c)
            {
                object result = a;
                return (IValue)result;
            }
            public static LongIntOperator LongIntInstance = new LongIntOperator();
        }

        /// <summary>
        /// Serves float with short. The short is widened to float, and Convert keeps the float.
        /// </summary>
        private sealed class FloatShortOperator : ValueOperator
        {
            public override object Add(IValue a, IValue b)
            {
                object result = (float)a.GetValue() + (short)b.GetValue();
                return result;
            }
            public override object Subtract(IValue a, IValue b)
            {
                object result = (float)a.GetValue() - (short)b.GetValue();
                return result;
            }
            public override int Compare(IValue a, IValue b)
            {
                float dif = (float)Subtract(a, b);
                int result = dif == 0 ? 0 : (dif) > 0 ? 1 : -1;
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = (a);
                return ((IValue)result);
            }
            public static FloatShortOperator FloatShortInstance = new FloatShortOperator();
        }

        /// <summary>
        /// Serves float with int. Float minus int is float, so ints above 2^24 are rounded before
        /// the sign is taken. Convert keeps the float.
        /// </summary>
        private sealed class FloatIntOperator : ValueOperator
        {
            public override object Add(IValue a, IValue b)
            {
                object result = (float)a.GetValue() + (int)b.GetValue();
                return result;
            }
            public override object Subtract(IValue a, IValue b)
            {
                object result = (float)a.GetValue() - (int)b.GetValue();
                return result;
            }
            public override int Compare(IValue a, IValue b)
            {
                float dif = (float)Subtract(a, b);
                int result = dif == 0 ? 0 : (dif) > 0 ? 1 : -1;
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = a;
                return ((IValue)result);
            }
            public static FloatIntOperator FloatIntInstance = new FloatIntOperator();
        }

        /// <summary>
        /// Serves double with short. Every short is exact as a double, and Convert keeps the
        /// double.
        /// </summary>
        private sealed class DoubleShortOperator : ValueOperator
        {
            public override object Add(IValue a, IValue b)
            {
                object result = (double)a.GetValue() + (short)b.GetValue();
                return result;
            }
            public override object Subtract(IValue a, IValue b)
            {
                object result = (double)a.GetValue() - (short)b.GetValue();
                return result;
            }
            public override int Compare(IValue a, IValue b)
            {
                double dif = (double)Subtract(a, b);
                int result = dif == 0 ? 0 : (dif) > 0 ? 1 : -1;
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = a;
                return ((IValue)result);
            }
            public static DoubleShortOperator DoubleShortInstance = new DoubleShortOperator();
        }

        /// <summary>
        /// Serves double with int. The int is widened exactly to double, and Convert keeps the
        /// double.
        /// </summary>
        private sealed class DoubleIntOperator : ValueOperator
        {
            public override object Add(IValue a, IValue c)
            {
                object result = (double)a.GetValue() + (int)c.GetValue();
                return result;
            }
            public override object Subtract(IValue a, IValue c)
            {
                object result = (double)a.GetValue() - (int)c.GetValue();
                return result;
            }
            public override int Compare(IValue a, IValue c)
            {
                double dif = (double)Subtract(a, c);
                int result = dif == 0 ? 0 : (dif) > 0 ? 1 : -1;
                return result;
            }
            public override IValue Convert(IValue a, int c)
            {
                object result = a;
                return (IValue)result;
            }
            public static DoubleIntOperator DoubleIntInstance = new DoubleIntOperator();
        }

        /// <summary>
        /// Serves float with long. Float minus long is float, so large longs lose precision.
        /// Convert keeps the float.
        /// </summary>
        private sealed class FloatLongOperator : ValueOperator
        {
            public override object Add(IValue a, IValue b)
            {
                object result = (float)a.GetValue() + (long)b.GetValue();
                return result;
            }
            public override object Subtract(IValue a, IValue b)
            {
                object result = (float)a.GetValue() - (long)b.GetValue();
                return result;
            }
            public override int Compare(IValue a, IValue b)
            {
                float dif = (float)Subtract(a, b);
                int result = dif == 0 ? 0 : (dif) > 0 ? 1 : -1;
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = (a);
                return ((IValue)result);
            }
            public static FloatLongOperator FloatLongInstance = new FloatLongOperator();
        }

        /// <summary>
        /// Serves double with long. The long is widened to double, which can round beyond 2^53, and
        /// Convert keeps the double.
        /// </summary>
        private sealed class DoubleLongOperator : ValueOperator
        {
            public override object Add(IValue a, IValue b)
            {
                object result = (double)a.GetValue() + (long)b.GetValue();
                return result;
            }
            public override object Subtract(IValue a, IValue b)
            {
                object result = (double)a.GetValue() - (long)b.GetValue();
                return result;
            }
            public override int Compare(IValue a, IValue b)
            {
                double dif = (double)Subtract(a, b);
                int result = dif == 0 ? 0 : (dif) > 0 ? 1 : -1;
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = a;
                return (IValue)result;
            }
            public static DoubleLongOperator DoubleLongInstance = new DoubleLongOperator();
        }

        /// <summary>
        /// Serves double with float. The float is widened exactly to double, and Convert keeps the
        /// double.
        /// </summary>
        private sealed class DoubleFloatOperator : ValueOperator
        {
            public override object Add(IValue a, IValue b)
            {
                object result = (double)a.GetValue() + (float)b.GetValue();
                return result;
            }
            public override object Subtract(IValue a, IValue b)
            {
                object result = (double)a.GetValue() - (float)b.GetValue();
                return result;
            }
            public override int Compare(IValue a, IValue b)
            {
                double dif = (double)Subtract(a, b);
                int result = dif == 0 ? 0 : (dif) > 0 ? 1 : -1;
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = (a);
                return ((IValue)result);
            }
            public static DoubleFloatOperator DoubleFloatInstance = new DoubleFloatOperator();
        }

        /// <summary>
        /// Serves float with double. The float is widened to double, so 0.1f becomes
        /// 0.100000001490116...; compared with the double 0.1 the difference is positive and
        /// Compare returns 1. Convert widens the float to a double Value.
        /// </summary>
        private sealed class FloatDoubleOperator : ValueOperator
        {
            public override object Add(IValue a, IValue b)
            {
                object result = (float)a.GetValue() + (double)b.GetValue();
                return result;
            }
            public override object Subtract(IValue a, IValue b)
            {
                object result = (float)a.GetValue() - (double)b.GetValue();
                return result;
            }
            public override int Compare(IValue a, IValue b)
            {
                double dif = (double)Subtract(a, b);
                int result = dif == 0 ? 0 : (dif) > 0 ? 1 : -1;
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = (IValue)(new Value((object)(double)(float)a.GetValue()));
                return ((IValue)result);
            }
            public static FloatDoubleOperator FloatDoubleInstance = new FloatDoubleOperator();
        }

        /// <summary>
        /// Serves decimal with decimal, and is the base of every other decimal operator except
        /// BoolDecimalOperator, all of which inherit this Compare. Add uses DecimalArithmetic.Add
        /// and Subtract uses CalviLia_p_CacheProvider_rst.Subtract.
        /// </summary>
        private class DecimalOperator : ValueOperator
        {
            public override object Add(IValue a, IValue b)
            {
                object result = Asn1Codec.DecimalArithmetic.Add((decimal)a.GetValue(), (decimal)b.GetValue(), ')', 'A');
                return result;
            }
            public override object Subtract(IValue a, IValue b)
            {
                object result = MelmeTro.help.odata.CalviLia_p_CacheProvider_rst.Subtract((decimal)a.GetValue(), (decimal)b.GetValue(), 'ů', 302);
                return result;
            }
            public override int Compare(IValue a, IValue b)
            {
                decimal dif = (decimal)Subtract(a, b);
                // The decimal difference becomes 1 when DecimalPredicates.GreaterThan holds
                // against zero, -1 when BerCodec.CompareValues holds against zero, and 0
                // otherwise.
                int result = Asn1Codec.DecimalPredicates.GreaterThan(dif, new decimal(0), 284, 'Ĳ') ? 1 : Asn1Codec.BerCodec.CompareValues(dif, new decimal(0), 385, 467) ? -1 : 0;
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = a;
                return ((IValue)result);
            }
            public static DecimalOperator DecimalInstance = new DecimalOperator();
        }

        /// <summary>
        /// Serves decimal with long. The long becomes a decimal through new decimal(long), which is
        /// exact for every long. Convert keeps the decimal.
        /// </summary>
        private class DecimalLongOperator : DecimalOperator
        {
            public override object Add(IValue a, IValue b)
            {
                object result = Asn1Codec.DecimalArithmetic.Add((decimal)a.GetValue(), new decimal((long)b.GetValue()), 'Ȱ', 'ɘ');
                return result;
            }
            public override object Subtract(IValue a, IValue b)
            {
                object result = MelmeTro.help.odata.CalviLia_p_CacheProvider_rst.Subtract((decimal)a.GetValue(), new decimal((long)b.GetValue()), 'ȱ', 624);
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = a;
                return ((IValue)result);
            }
            public static DecimalLongOperator DecimalLongInstance = new DecimalLongOperator();
        }

        /// <summary>
        /// Long row, decimal column, where a is the long. Add swaps the operands; Subtract swaps
        /// them and passes the decimal result through Negate, keeping the long-minus-decimal order
        /// for Compare. Convert turns the long into a decimal Value.
        /// </summary>
        private sealed class ReversedDecimalLongOperator : DecimalLongOperator
        {
            public override object Add(IValue a, IValue b)
            {
                object result = base.Add(b, a);
                return result;
            }
            public override object Subtract(IValue a, IValue b)
            {
                object result = MelmeTro.Formatters.now.Negate((decimal)base.Subtract(b, a), 'ɬ', 584);
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = new Value((object)new decimal((long)a.GetValue()));
                return ((IValue)result);
            }
            public static ReversedDecimalLongOperator ReversedDecimalLongInstance = new ReversedDecimalLongOperator();
        }

        /// <summary>
        /// Serves decimal with short. The short is widened through int into a decimal, exactly.
        /// Convert keeps the decimal.
        /// </summary>
        private class DecimalShortOperator : DecimalOperator
        {
            public override object Add(IValue a, IValue b)
            {
                object result = Asn1Codec.DecimalArithmetic.Add((decimal)a.GetValue(), new decimal((int)(short)b.GetValue()), 'ſ', 'ė');
                return result;
            }
            public override object Subtract(IValue a, IValue b)
            {
                object result = MelmeTro.help.odata.CalviLia_p_CacheProvider_rst.Subtract((decimal)a.GetValue(), new decimal((int)(short)b.GetValue()), 'Đ', 337);
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = a;
                return ((IValue)result);
            }
            public static DecimalShortOperator DecimalShortInstance = new DecimalShortOperator();
        }

        /// <summary>
        /// Serves decimal with int. The int becomes a decimal exactly, and Convert keeps the
        /// decimal.
        /// </summary>
        private class DecimalIntOperator : DecimalOperator
        {
            public override object Add(IValue a, IValue b)
            {
                object result = Asn1Codec.DecimalArithmetic.Add((decimal)a.GetValue(), new decimal((int)b.GetValue()), '"', 'J');
                return result;
            }
            public override object Subtract(IValue a, IValue b)
            {
                object result = MelmeTro.help.odata.CalviLia_p_CacheProvider_rst.Subtract((decimal)a.GetValue(), new decimal((int)b.GetValue()), '̯', 878);
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = a;
                return ((IValue)result);
            }
            public static DecimalIntOperator DecimalIntInstance = new DecimalIntOperator();
        }

        /// <summary>
        /// Short row, decimal column: swaps the operands, negates the difference through Negate,
        /// and in Convert turns the short into a decimal Value.
        /// </summary>
        private sealed class ReversedDecimalShortOperator : DecimalShortOperator
        {
            public override object Add(IValue a, IValue b)
            {
                object result = base.Add(b, a);
                return result;
            }
            public override object Subtract(IValue a, IValue b)
            {
                object result = MelmeTro.Formatters.now.Negate((decimal)base.Subtract(b, a), 'Ļ', 287);
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = new Value((object)new decimal((int)(short)a.GetValue()));
                return ((IValue)result);
            }
            public static ReversedDecimalShortOperator ReversedDecimalShortInstance = new ReversedDecimalShortOperator();
        }

        /// <summary>
        /// Int row, decimal column: swaps the operands, negates the difference through Negate, and
        /// in Convert turns the int into a decimal Value.
        /// </summary>
        private sealed class ReversedDecimalIntOperator : DecimalIntOperator
        {
            public override object Add(IValue a, IValue b)
            {
                object result = base.Add(b, a);
                return result;
            }
            public override object Subtract(IValue a, IValue b)
            {
                object result = MelmeTro.Formatters.now.Negate((decimal)base.Subtract(b, a), 'K', 111);
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = new Value((object)new decimal((int)a.GetValue()));
                return ((IValue)result);
            }
            public static ReversedDecimalIntOperator ReversedDecimalIntInstance = new ReversedDecimalIntOperator();
        }

        /// <summary>
        /// Serves decimal with float. new decimal(float) keeps at most 7 significant digits, so a
        /// float holding 1.2345679 takes part as 1.234568. It throws OverflowException for NaN,
        /// infinities or magnitudes beyond the decimal range, and CompareTo and Normalize wrap that
        /// exception.
        /// </summary>
        private class DecimalFloatOperator : DecimalOperator
        {
            public override object Add(IValue a, IValue b)
            {
                object result = Asn1Codec.DecimalArithmetic.Add((decimal)a.GetValue(), new decimal((float)b.GetValue()), '|', '\u0014');
                return result;
            }
            public override object Subtract(IValue a, IValue b)
            {
                object result = MelmeTro.help.odata.CalviLia_p_CacheProvider_rst.Subtract((decimal)a.GetValue(), new decimal((float)b.GetValue()), '̶', 887);
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = a;
                return ((IValue)result);
            }
            public static DecimalFloatOperator DecimalFloatInstance = new DecimalFloatOperator();
        }

        /// <summary>
        /// Float row, decimal column: swaps the operands and negates. Convert turns the float into
        /// a decimal with the same 7-digit rounding and overflow rules.
        /// </summary>
        private sealed class ReversedDecimalFloatOperator : DecimalFloatOperator
        {
            public override object Add(IValue a, IValue b)
            {
                object result = base.Add(b, a);
                return result;
            }
            public override object Subtract(IValue a, IValue b)
            {
                object result = MelmeTro.Formatters.now.Negate((decimal)base.Subtract(b, a), 'ʼ', 664);
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = new Value((object)new decimal((float)a.GetValue()));
                return ((IValue)result);
            }
            public static ReversedDecimalFloatOperator ReversedDecimalFloatInstance = new ReversedDecimalFloatOperator();
        }

        /// <summary>
        /// Serves decimal with double. new decimal(double) keeps at most 15 significant digits and
        /// throws OverflowException for NaN, infinities or values beyond the decimal range.
        /// </summary>
        private class DecimalDoubleOperator : DecimalOperator
        {
            public override object Add(IValue a, IValue b)
            {
                object result = Asn1Codec.DecimalArithmetic.Add((decimal)a.GetValue(), new decimal((double)b.GetValue()), 'f', '\u000E');
                return result;
            }
            public override object Subtract(IValue a, IValue b)
            {
                object result = MelmeTro.help.odata.CalviLia_p_CacheProvider_rst.Subtract((decimal)a.GetValue(), new decimal((double)b.GetValue()), 'ɵ', 564);
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = a;
                return ((IValue)result);
            }
            public static DecimalDoubleOperator DecimalDoubleInstance = new DecimalDoubleOperator();
        }

        /// <summary>
        /// Double row, decimal column: swaps the operands and negates. Convert turns the double
        /// into a decimal with the 15-digit rounding and the overflow rule above.
        /// </summary>
        private sealed class ReversedDecimalDoubleOperator : DecimalDoubleOperator
        {
            public override object Add(IValue a, IValue b)
            {
                object result = base.Add(b, a);
                return result;
            }
            public override object Subtract(IValue a, IValue b)
            {
                object result = MelmeTro.Formatters.now.Negate((decimal)base.Subtract(b, a), 'î', 202);
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = new Value((object)new decimal((double)a.GetValue()));
                return ((IValue)result);
            }
            public static ReversedDecimalDoubleOperator ReversedDecimalDoubleInstance = new ReversedDecimalDoubleOperator();
        }

        /// <summary>
        /// Serves decimal with string. ParseDecimal renders the value as text, parses it with
        /// EvdeFen.Functions.LTRIM.ParseDecimal, fixes the parsed decimal back onto the operand and
        /// rethrows failures as "Parsing error".
        /// </summary>
        private class DecimalStringOperator : DecimalOperator
        {
            protected decimal ParseDecimal(IValue v)
            {
                decimal decimalValueNew;
                try
                {
                    decimalValueNew = EvdeFen.Functions.LTRIM.ParseDecimal<string>(Asn1Codec.ValueHelper2.ConvertToString<object>(v.GetValue(), '\u008D', 174), 440, 401);
                    v.FixConstant(decimalValueNew);
                    return decimalValueNew;
                }
                catch (System.Exception exc)
                {
                    throw new System.Exception("Parsing error " + Asn1Codec.OperationDispatcher.GetExceptionMessage<System.Exception>(exc, 'ɯ', 576));
                }
            }

            public override object Add(IValue a, IValue b)
            {
                object result = Asn1Codec.DecimalArithmetic.Add((decimal)a.GetValue(), ParseDecimal(b), '̪', '͂');
                return result;
            }
            public override object Subtract(IValue a, IValue b)
            {
                object result = MelmeTro.help.odata.CalviLia_p_CacheProvider_rst.Subtract((decimal)a.GetValue(), ParseDecimal(b), '̽', 892);
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = (a);
                return ((IValue)result);
            }
            public static DecimalStringOperator DecimalStringInstance = new DecimalStringOperator();
        }

        /// <summary>
        /// String row, decimal column: swaps so that the string is parsed as the second operand,
        /// negates the decimal difference, and in Convert parses the string into a new decimal
        /// Value.
        /// </summary>
        private sealed class ReversedDecimalStringOperator : DecimalStringOperator
        {
            public override object Add(IValue a, IValue b)
            {
                object result = base.Add(b, a);
                return result;
            }
            public override object Subtract(IValue a, IValue b)
            {
                object result = MelmeTro.Formatters.now.Negate((decimal)base.Subtract(b, a), '̭', 777);
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = new Value((object)ParseDecimal(a));
                return ((IValue)result);
            }
            public static ReversedDecimalStringOperator ReversedDecimalStringInstance = new ReversedDecimalStringOperator();
        }

        /// <summary>
        /// Serves the decimal row and bool column, so a is the decimal. Compare subtracts 1 for
        /// true or 0 for false and turns the decimal difference into an int with
        /// JspCodeBuilder.ConvertToInt. Convert is true only when DecimalComparer.Compare against 1
        /// returns 0.
        /// </summary>
        private class BoolDecimalOperator : UncastableOperator
        {
            public override int Compare(IValue a, IValue b)
            {

                decimal aValue = (decimal)a.GetValue();
                decimal destValue = (bool)b.GetValue() ? new decimal(1) : new decimal(0);
                int result = Asn1Codec.JspCodeBuilder.ConvertToInt(MelmeTro.help.odata.CalviLia_p_CacheProvider_rst.Subtract(aValue, destValue, 'I', 8), 813, 890);
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                bool result = Asn1Codec.DecimalComparer.Compare((decimal)a.GetValue(), new decimal(1), 359, 360) == 0;
                return ((IValue)(new Value((object)result)));
            }
            public static BoolDecimalOperator BoolDecimalInstance = new BoolDecimalOperator();
        }

        /// <summary>
        /// Bool row, decimal column: Compare swaps back into decimal-first order and negates, and
        /// Convert keeps the bool.
        /// </summary>
        private sealed class ReversedBoolDecimalOperator : BoolDecimalOperator
        {
            public override int Compare(IValue a, IValue b)
            {
                return -base.Compare(b, a);
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                return a;
            }
            public static ReversedBoolDecimalOperator ReversedBoolDecimalInstance = new ReversedBoolDecimalOperator();
        }

        /// <summary>
        /// Serves byte with byte. Byte arithmetic is int in C#, so Add can exceed 255 and Subtract
        /// can be negative: 3 - 200 = -197, and Compare returns -1. Both results are boxed ints,
        /// not bytes.
        /// </summary>
        private class ByteOperator : ValueOperator
        {
            public override object Add(IValue a, IValue b)
            {
                object result = (byte)a.GetValue() + (byte)b.GetValue();
                return result;
            }
            public override object Subtract(IValue a, IValue b)
            {
                object result = (byte)a.GetValue() - (byte)b.GetValue();
                return result;
            }
            public override int Compare(IValue a, IValue b)
            {
                int dif = (int)Subtract(a, b);
                int result = dif == 0 ? 0 : (dif) > 0 ? 1 : -1;
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = (a);
                return ((IValue)result);
            }
            public static ByteOperator ByteInstance = new ByteOperator();
        }

        /// <summary>
        /// Serves byte with short. The sum and difference are ints, and Convert widens the byte to
        /// a short Value.
        /// </summary>
        private class ByteShortOperator : ValueOperator
        {
            public override object Add(IValue a, IValue b)
            {
                object result = (byte)a.GetValue() + (short)b.GetValue();
                return result;
            }
            public override object Subtract(IValue a, IValue b)
            {
                object result = (byte)a.GetValue() - (short)b.GetValue();
                return result;
            }
            public override int Compare(IValue a, IValue b)
            {
                int dif = (int)Subtract(a, b);
                int result = dif == 0 ? 0 : (dif) > 0 ? 1 : -1;
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = (IValue)(new Value((object)(short)(byte)a.GetValue()));
                return ((IValue)result);
            }
            public static ByteShortOperator ByteShortInstance = new ByteShortOperator();
        }

        /// <summary>
        /// Serves byte with int. The arithmetic is in int, and Convert widens the byte to an int
        /// Value.
        /// </summary>
        private class ByteIntOperator : ValueOperator
        {
            public override object Add(IValue a, IValue b)
            {
                object result = (byte)a.GetValue() + (int)b.GetValue();
                return result;
            }
            public override object Subtract(IValue a, IValue b)
            {
                object result = (byte)a.GetValue() - (int)b.GetValue();
                return result;
            }
            public override int Compare(IValue a, IValue b)
            {
                int dif = (int)Subtract(a, b);
                int result = dif == 0 ? 0 : (dif) > 0 ? 1 : -1;
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = (IValue)(new Value((object)(int)(byte)a.GetValue()));
                return ((IValue)result);
            }
            public static ByteIntOperator ByteIntInstance = new ByteIntOperator();
        }

        /// <summary>
        /// Serves byte with long. The difference is a long, which Compare reduces to its sign, and
        /// Convert widens the byte to long.
        /// </summary>
        private class ByteLongOperator : ValueOperator
        {
            public override object Add(IValue a, IValue b)
            {
                object result = (byte)a.GetValue() + (long)b.GetValue();
                return result;
            }
            public override object Subtract(IValue a, IValue b)
            {
                object result = (byte)a.GetValue() - (long)b.GetValue();
                return result;
            }
            public override int Compare(IValue a, IValue b)
            {
                long dif = (long)Subtract(a, b);
                int result = dif == 0 ? 0 : (dif) > 0 ? 1 : -1;
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = (IValue)(new Value((object)(long)(byte)a.GetValue()));
                return ((IValue)result);
            }
            public static ByteLongOperator ByteLongInstance = new ByteLongOperator();
        }

        /// <summary>
        /// Serves byte with float. The byte is widened to float, and Convert returns a float Value.
        /// </summary>
        private class ByteFloatOperator : ValueOperator
        {
            public override object Add(IValue a, IValue b)
            {
                object result = (byte)a.GetValue() + (float)b.GetValue();
                return result;
            }
            public override object Subtract(IValue a, IValue b)
            {
                object result = (byte)a.GetValue() - (float)b.GetValue();
                return result;
            }
            public override int Compare(IValue a, IValue b)
            {
                float dif = (float)Subtract(a, b);
                int result = dif == 0 ? 0 : (dif) > 0 ? 1 : -1;
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = (IValue)(new Value((object)(float)(byte)a.GetValue()));
                return (IValue)result;
            }
            public static ByteFloatOperator ByteFloatInstance = new ByteFloatOperator();
        }

        /// <summary>
        /// Serves byte with double. The byte is widened to double, and Convert returns a double
        /// Value.
        /// </summary>
        private class ByteDoubleOperator : ValueOperator
        {
            public override object Add(IValue a, IValue b)
            {
                object result = (byte)a.GetValue() + (double)b.GetValue();
                return result;
            }
            public override object Subtract(IValue a, IValue b)
            {
                object result = (byte)a.GetValue() - (double)b.GetValue();
                return result;
            }
            public override int Compare(IValue a, IValue b)
            {
                double dif = (double)Subtract(a, b);
                int result = dif == 0 ? 0 : (dif) > 0 ? 1 : -1;
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = (IValue)(new Value((object)(double)(byte)a.GetValue()));
                return (IValue)result;
            }
            public static ByteDoubleOperator ByteDoubleInstance = new ByteDoubleOperator();
        }

        /// <summary>
        /// Short row, byte column, where a is the short. Subtract calls ByteShortOperator with the
        /// operands swapped and negates: short 10 against byte 3 gives -(3 - 10) = 7, so the
        /// inherited Compare returns 1. Convert keeps the short.
        /// </summary>
        private sealed class ReversedByteShortOperator : ByteShortOperator
        {
            public override object Add(IValue a, IValue b)
            {
                object result = base.Add(b, a);
                return result;
            }

            public override object Subtract(IValue a, IValue b)
            {
                object result = -(int)base.Subtract(b, a);
                return result;
            }

            public override IValue Convert(IValue aa, int evdefenType)
            {
                object result = (aa);
                return ((IValue)result);
            }
            public static ReversedByteShortOperator ReversedByteShortInstance = new ReversedByteShortOperator();
        }

        /// <summary>
        /// Int row, byte column: swaps into byte-first order and negates the int difference, and
        /// Convert keeps the int.
        /// </summary>
        private sealed class ReversedByteIntOperator : ByteIntOperator
        {
            public override object Add(IValue a, IValue b)
            {
                object result = base.Add(b, a);
                return result;
            }
            public override object Subtract(IValue a, IValue b)
            {
                object result = -(int)base.Subtract(b, a);
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = a;
                return ((IValue)result);
            }
            public static ReversedByteIntOperator ReversedByteIntInstance = new ReversedByteIntOperator();
        }

        /// <summary>
        /// Long row, byte column: swaps into byte-first order and negates as a long, so the
        /// inherited Compare can unbox it. Convert keeps the long.
        /// </summary>
        private sealed class ReversedByteLongOperator : ByteLongOperator
        {
            public override object Add(IValue b, IValue c)
            {
                object result = base.Add(c, b);
                return result;
            }

            public override object Subtract(IValue b, IValue c)
            {
                object result = -(long)base.Subtract(c, b);
                return result;
            }

            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = (a);
                return ((IValue)result);
            }
            public static ReversedByteLongOperator ReversedByteLongInstance = new ReversedByteLongOperator();
        }

        /// <summary>
        /// Float row, byte column: swaps into byte-first order and negates as a float, and Convert
        /// keeps the float.
        /// </summary>
        private sealed class ReversedByteFloatOperator : ByteFloatOperator
        {
            public override object Add(IValue a, IValue b)
            {
                object result = base.Add(b, a);
                return result;
            }
            public override object Subtract(IValue a, IValue b)
            {
                object result = -(float)base.Subtract(b, a);
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = (a);
                return (IValue)result;
            }
            public static ReversedByteFloatOperator ReversedByteFloatInstance = new ReversedByteFloatOperator();
        }

        /// <summary>
        /// Double row, byte column: swaps into byte-first order and negates as a double, and
        /// Convert keeps the double.
        /// </summary>
        private sealed class ReversedByteDoubleOperator : ByteDoubleOperator
        {
            public override object Add(IValue a, IValue b)
            {
                object result = base.Add(b, a);
                return result;
            }
            public override object Subtract(IValue a, IValue b)
            {
                object result = -(double)base.Subtract(b, a);
                return result;
            }

            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = (a);
                return ((IValue)result);
            }
            public static ReversedByteDoubleOperator ReversedByteDoubleInstance = new ReversedByteDoubleOperator();
        }

        /// <summary>
        /// Serves the decimal row and byte column, so a is the decimal and b the byte, which is
        /// widened through int into a decimal. Convert keeps the decimal.
        /// </summary>
        private class ByteDecimalOperator : DecimalOperator
        {
            public override object Add(IValue a, IValue b)
            {
                object result = Asn1Codec.DecimalArithmetic.Add((decimal)a.GetValue(), new decimal((int)(byte)b.GetValue()), 'Μ', 'ϴ');
                return result;
            }
            public override object Subtract(IValue a, IValue b)
            {
                object result = MelmeTro.help.odata.CalviLia_p_CacheProvider_rst.Subtract((decimal)a.GetValue(), new decimal((int)(byte)b.GetValue()), '8', 121);
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = a;
                return (IValue)result;
            }
            public static ByteDecimalOperator ByteDecimalInstance = new ByteDecimalOperator();
        }

        /// <summary>
        /// Byte row, decimal column: swaps the operands, negates the decimal difference through
        /// Negate, and in Convert turns the byte into a decimal Value.
        /// </summary>
        private sealed class ReversedByteDecimalOperator : ByteDecimalOperator
        {
            public override object Add(IValue a, IValue b)
            {
                object result = base.Add(b, a);
                return result;
            }
            public override object Subtract(IValue a, IValue b)
            {
                object result = MelmeTro.Formatters.now.Negate((decimal)base.Subtract(b, a), '^', 122);
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                decimal x = new decimal((int)(byte)a.GetValue());
                object result = new Value((object)x);
                return ((IValue)result);
            }
            public static ReversedByteDecimalOperator ReversedByteDecimalInstance = new ReversedByteDecimalOperator();
        }

        /// <summary>
        /// Serves byte with string. ParseByte renders the value as text, parses it with
        /// ByteParser.Parse, fixes the byte back onto the operand and rethrows failures as "Parsing
        /// error". Add returns an int, so 250 plus a string that parses to 10 gives 260.
        /// </summary>
        private class ByteStringOperator : ByteOperator
        {
            protected byte ParseByte(IValue v)
            {
                byte objValueNew;
                try
                {
                    objValueNew = Asn1Codec.ByteParser.Parse<string>(Asn1Codec.ValueHelper2.ConvertToString<object>(v.GetValue(), 'ʛ', 696), 'ʖ', 706);
                    v.FixConstant(objValueNew);
                    return objValueNew;
                }
                catch (System.Exception exc)
                {
                    throw new System.Exception("Parsing error " + Asn1Codec.OperationDispatcher.GetExceptionMessage<System.Exception>(exc, '̭', 770));
                }
            }

            public override object Add(IValue a, IValue b)
            {
                object result = (byte)a.GetValue() + ParseByte(b);
                return result;
            }

            public override object Subtract(IValue a, IValue b)
            {
                object result = (byte)a.GetValue() - ParseByte(b);
                return result;
            }

            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = (a);
                return ((IValue)result);
            }
            public static ByteStringOperator ByteStringInstance = new ByteStringOperator();
        }

        /// <summary>
        /// String row, byte column: swaps the operands and negates the int difference. Convert
        /// parses the string into a new byte Value.
        /// </summary>
        private sealed class ReversedByteStringOperator : ByteStringOperator
        {
            public override object Add(IValue a, IValue b)
            {
                object result = base.Add(b, a);
                return result;
            }
            public override object Subtract(IValue a, IValue b)
            {
                object result = -(int)base.Subtract(b, a);
                return result;
            }
            public override IValue Convert(IValue a, int evdefenType)
            {
                object result = (IValue)(new Value((object)ParseByte(a)));
                return ((IValue)result);
            }
            public static ReversedByteStringOperator ReversedByteStringInstance = new ReversedByteStringOperator();
        }

        /// <summary>
        /// Serves the byte row and bool column. Compare returns the byte minus 1 or 0 rather than
        /// just a sign, so byte 5 against true gives 4. Convert is true for any non-zero byte,
        /// while the short, int and long operators need exactly 1.
        /// </summary>
        private class BoolByteOperator : UncastableOperator
        {
            public override int Compare(IValue x, IValue y)
            {
                byte aValue = (byte)x.GetValue();
                byte destValue = (bool)y.GetValue() ? (byte)1 : (byte)0;
                int result = aValue - destValue;
                return result;
            }

            public override IValue Convert(IValue x2, int evdefenType)
            {
                bool objValue = (byte)x2.GetValue() == 0;

                object result = new Value((object)!(objValue));
                return ((IValue)result);
            }
            public static BoolByteOperator BoolByteInstance = new BoolByteOperator();
        }

        /// <summary>
        /// Bool row, byte column: Compare swaps into byte-first order and negates, and Convert
        /// keeps the bool.
        /// </summary>
        private sealed class ReversedBoolByteOperator : BoolByteOperator
        {
            public override int Compare(IValue x0, IValue x1)
            {
                return -base.Compare(x1, x0);
            }

            public override IValue Convert(IValue x2, int evdefenType)
            {
                return x2;
            }
            public static ReversedBoolByteOperator ReversedBoolByteInstance = new ReversedBoolByteOperator();
        }
        #endregion
        /// <summary>
        /// Matrix
        /// </summary>
        private static ValueOperator[][] dataValueTypecasts =
        {
            // IByte
            new ValueOperator[] {
                // IByte        IShort        IInt        ILong        ISingle        IDouble        IString        IBool        IDate        IDecimal        IUnknown
                ByteOperator.ByteInstance, ByteShortOperator.ByteShortInstance, ByteIntOperator.ByteIntInstance, ByteLongOperator.ByteLongInstance, ByteFloatOperator.ByteFloatInstance, ByteDoubleOperator.ByteDoubleInstance,
                ByteStringOperator.ByteStringInstance, BoolByteOperator.BoolByteInstance, ObjectOperator.ObjectInstance, ReversedByteDecimalOperator.ReversedByteDecimalInstance, ObjectOperator.ObjectInstance
            },

            // IShort
            new ValueOperator[] {
                ReversedByteShortOperator.ReversedByteShortInstance, ShortOperator.ShortInstance, ShortIntOperator.ShortIntInstance, ShortLongOperator.ShortLongInstance, ShortFloatOperator.ShortFloatInstance, ShortDoubleOperator.ShortDoubleInstance,
                ShortStringOperator.ShortStringInstance, ShortBoolOperator.ShortBoolInstance, ObjectOperator.ObjectInstance, ReversedDecimalShortOperator.ReversedDecimalShortInstance, ObjectOperator.ObjectInstance
            },

            // IInt
            new ValueOperator[] {
                ReversedByteIntOperator.ReversedByteIntInstance, IntShortOperator.IntShortInstance, IntOperator.IntInstance, IntLongOperator.IntLongInstance, IntFloatOperator.IntFloatInstance, IntDoubleOperator.IntDoubleInstance,
                IntStringOperator.IntStringInstance, IntBoolOperator.IntBoolInstance, ObjectOperator.ObjectInstance, ReversedDecimalIntOperator.ReversedDecimalIntInstance, ObjectOperator.ObjectInstance
            },

            // ILong
            new ValueOperator[] {
                ReversedByteLongOperator.ReversedByteLongInstance, LongShortOperator.LongShortInstance, LongIntOperator.LongIntInstance, LongOperator.LongInstance, LongFloatOperator.LongFloatInstance, LongDoubleOperator.LongDoubleInstance,
                LongStringOperator.LongStringInstance, LongBoolOperator.LongBoolInstance, ObjectOperator.ObjectInstance, ReversedDecimalLongOperator.ReversedDecimalLongInstance, ObjectOperator.ObjectInstance
            },

            // ISingle
            new ValueOperator[] {
                ReversedByteFloatOperator.ReversedByteFloatInstance, FloatShortOperator.FloatShortInstance, FloatIntOperator.FloatIntInstance, FloatLongOperator.FloatLongInstance, FloatOperator.FloatInstance, FloatDoubleOperator.FloatDoubleInstance,
                FloatStringOperator.FloatStringInstance, FloatBoolOperator.FloatBoolInstance, ObjectOperator.ObjectInstance, ReversedDecimalFloatOperator.ReversedDecimalFloatInstance, ObjectOperator.ObjectInstance
            },

            // IDouble
            new ValueOperator[] {
                ReversedByteDoubleOperator.ReversedByteDoubleInstance, DoubleShortOperator.DoubleShortInstance, DoubleIntOperator.DoubleIntInstance, DoubleLongOperator.DoubleLongInstance, DoubleFloatOperator.DoubleFloatInstance, DoubleOperator.DoubleInstance,
                DoubleStringOperator.DoubleStringInstance, DoubleBoolOperator.DoubleBoolInstance, ObjectOperator.ObjectInstance, ReversedDecimalDoubleOperator.ReversedDecimalDoubleInstance, ObjectOperator.ObjectInstance
            },

            // IString
            new ValueOperator[] {
                ReversedByteStringOperator.ReversedByteStringInstance, ReversedShortStringOperator.ReversedShortStringInstance, ReversedIntStringOperator.ReversedIntStringInstance, ReversedLongStringOperator.ReversedLongStringInstance, ReversedFloatStringOperator.ReversedFloatStringInstance, ReversedDoubleStringOperator.ReversedDoubleStringInstance,
                StringOperator.StringInstance, StringBoolOperator.StringBoolInstance, DateOperator.DateInstance, ReversedDecimalStringOperator.ReversedDecimalStringInstance, ObjectOperator.ObjectInstance
            },

            // IBool
            new ValueOperator[] {
                ReversedBoolByteOperator.ReversedBoolByteInstance, ReversedShortBoolOperator.ReversedShortBoolInstance, ReversedIntBoolOperator.ReversedIntBoolInstance, ReversedLongBoolOperator.ReversedLongBoolInstance, ReversedFloatBoolOperator.ReversedFloatBoolInstance, ReversedDoubleBoolOperator.ReversedDoubleBoolInstance,
                ReversedStringBoolOperator.ReversedStringBoolInstance, ObjectOperator.ObjectInstance, ObjectOperator.ObjectInstance, ReversedBoolDecimalOperator.ReversedBoolDecimalInstance, ObjectOperator.ObjectInstance
            },

            // IDate
            new ValueOperator[] {
                ObjectOperator.ObjectInstance, ObjectOperator.ObjectInstance, ObjectOperator.ObjectInstance, ObjectOperator.ObjectInstance, ObjectOperator.ObjectInstance, ObjectOperator.ObjectInstance,
                DateTimeOperator.DateTimeInstance, ObjectOperator.ObjectInstance, ObjectOperator.ObjectInstance, ObjectOperator.ObjectInstance, ObjectOperator.ObjectInstance
            },

            // IDecimal
            new ValueOperator[] {
                ByteDecimalOperator.ByteDecimalInstance, DecimalShortOperator.DecimalShortInstance, DecimalIntOperator.DecimalIntInstance, DecimalLongOperator.DecimalLongInstance, DecimalFloatOperator.DecimalFloatInstance, DecimalDoubleOperator.DecimalDoubleInstance,
                DecimalStringOperator.DecimalStringInstance, BoolDecimalOperator.BoolDecimalInstance, ObjectOperator.ObjectInstance, DecimalOperator.DecimalInstance, ObjectOperator.ObjectInstance
            },

            // IUnknown ... Null (last)
            new ValueOperator[] {
                ObjectOperator.ObjectInstance, ObjectOperator.ObjectInstance, ObjectOperator.ObjectInstance, ObjectOperator.ObjectInstance, ObjectOperator.ObjectInstance, ObjectOperator.ObjectInstance,
                ObjectOperator.ObjectInstance, ObjectOperator.ObjectInstance, ObjectOperator.ObjectInstance, ObjectOperator.ObjectInstance, ObjectOperator.ObjectInstance
            }
        };


        /// <summary>
        /// Shared sample values that MakeProbe hands out: zeros for the numeric kinds, an empty
        /// string, true, a placeholder and a null Value. Each is created once, with the class's
        /// static fields, and reused by every caller.
        /// </summary>
        private sealed class ProbeValues
        {
            public static IValue ByteZero = (IValue)(new Value((object)(byte)0));
            public static IValue ShortZero = new Value((object)(short)0);
            public static IValue IntZero = new Value((object)0);
            public static IValue LongZero = new Value((object)(long)0);
            public static IValue FloatZero = new Value((object)(float)0);
            public static IValue DoubleZero = new Value((object)(double)0);
            public static IValue EmptyString = new Value((object)"");
            public static IValue TrueValue = new Value((object)true);
            /// <summary>
            /// Holds whatever DistinguishedNameWrapper.GetCurrentTime returned when these static
            /// fields were initialised; later MakeProbe calls do not refresh it.
            /// </summary>
            public static IValue PlaceholderValue = new Value((object)Asn1Codec.DistinguishedNameWrapper.GetCurrentTime(78, '\u0006'));
            public static IValue DecimalZero = new Value((object)new decimal(0));
            public static IValue NullValue = new Value((object)null);
        }
    }
}
