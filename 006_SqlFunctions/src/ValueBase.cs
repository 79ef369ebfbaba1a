/*
 * Holds one boxed value of a fixed set of primitive kinds and compares, adds, subtracts, divides
 * and converts pairs of such values, even when their kinds differ. Each time a value is assigned,
 * a ValueKind is computed from its runtime type. The ordinals of two operands pick a cell in a
 * static 11 by 11 table of shared operation objects: the row comes from the left operand and the
 * column from the right. The chosen object casts the raw values, may parse a string operand and
 * hand the parsed value back through WriteBack, and returns a raw result that the static entry
 * points wrap in a ValueWrapper. Null-valued operands are dealt with before the table is
 * consulted.
 */
using System;
using System.Data;

namespace SqlFunctions
{
    /// <summary>
    /// Subclasses supply GetTypeCode. They may also override WriteBack to receive values that the
    /// parsing operations derive from a string operand, and may override GetValue or SetValue.
    /// Every table lookup relies on kind and value being set together by the private Assign.
    /// </summary>
    abstract class ValueBase : DynamicValue
    {
        /// <summary>
        /// Kind of the current value. Its ordinal is used directly as the row or column index into
        /// operations. After construction it is never null, because the constructor always calls
        /// Assign.
        /// </summary>
        private ValueKind kind = null;
        /// <summary>
        /// Filled once by the static constructor and indexed as operations[left kind ordinal][right
        /// kind ordinal]. Its 11 by 11 shape must match both the count and the declaration order of
        /// the ValueKind instances, otherwise lookups pick the wrong cell or go out of range.
        /// </summary>
        private static OperationBase[][] operations = null;
        /// <summary>
        /// DateOperation and DateTimeOperation read this from the opposite operand to choose the
        /// mode in which a string is parsed into a date. ParseDate passes 17 through unchanged and
        /// maps every other code to 6.
        /// </summary>
        public abstract int GetTypeCode();
        /// <summary>
        /// Raw boxed value. A null reference here is what IsNull, GetHashCode and Compare treat as
        /// a null value, whatever the kind says.
        /// </summary>
        private object value = null;

        /// <summary>
        /// A DateValue is unwrapped into a DateTime before assignment, because KindOf has no
        /// DateValue test and would otherwise give it the Null kind. Any other source, including a
        /// null reference, is stored exactly as given.
        /// </summary>
        protected ValueBase(object source) 
        {
            bool isNotDate = !(source is DateValue);
            if (!isNotDate)
            {
                DateValue date = (DateValue)source;
                // From here on source is a DateTime, so KindOf assigns the DateTime kind, ordinal
                // 8, which routes comparisons against strings to DateTimeOperation.
                source = date.ToDateTime();
            }
            Assign(source);
        }
        /// <summary>
        /// The only place where value and kind change. The kind is computed from the same object
        /// that is stored, so GetKindIndex always describes what the stored value holds when the
        /// table is consulted.
        /// </summary>
        private void Assign(object newValue) 
        {
            kind = KindOf(newValue);
            value = newValue;
        }
        /// <summary>
        /// Returns 0 for Byte up to 10 for Null, following the declaration order in ValueKind. The
        /// result goes straight into an array index, so it has to stay within 0 to 10.
        /// </summary>
        public int GetKindIndex()
        {
            int index = kind.GetOrdinal();
            return index;
        }
        /// <summary>
        /// The operations read operands only through GetValue. An override therefore changes what
        /// is added, compared and converted, while the row or column index still comes from the
        /// kind of the stored value.
        /// </summary>
        public virtual Object GetValue() 
        {
            object result = value;
            return result;
        }

        /// <summary>
        /// Recomputes the kind from the new object. Unlike the constructor, it does not turn a
        /// DateValue into a DateTime first, so a DateValue stored here gets the Null kind.
        /// </summary>
        public virtual void SetValue(object newValue)
        {
            Assign(newValue);
        }
        
        /// <summary>
        /// Hook called by the parsing operations, DateOperation, DateTimeOperation and
        /// StringBooleanOperation with the value they parsed from this operand. For example, it
        /// receives an Int16 12 parsed from the string "12". The base ignores it, so the stored
        /// string stays as it was unless a subclass overrides this.
        /// </summary>
        public virtual void WriteBack(object newValue){}

        // -------------------------------------------------------------
        // ---- Object methods
        // -------------------------------------------------------------
        public override int GetHashCode()
        {
            // Every null-valued instance hashes to -1. Any other instance returns the boxed
            // value's own hash code.
            int hash = IsNull() ? -1 : value.GetHashCode();
            return hash;
        }
        /// <summary>
        /// Equality means Compare returns 0, so it goes through the same kind dispatch. Two
        /// null-valued instances are equal, and an int 3 equals a double 3.0 through
        /// IntDoubleOperation. Any exception thrown by Compare propagates out of this method.
        /// </summary>
        public virtual bool Equals(DynamicValue other)
        {
            bool equal = Compare(other) == 0;
            return equal;
        }
        // -------------------------------------------------------------
        // ---- Check data validity
        // -------------------------------------------------------------
        public virtual bool IsNull()
        {
            // Checks only the stored reference. A value of an unrecognised type gets the Null kind
            // from KindOf yet still reports false here, so it is dispatched to ObjectOperation
            // instead of being handled as null.
            bool isNull = value == null;
            return isNull;
        }

        /// <summary>
        /// Null handling comes before dispatch. If the other operand is a null reference or
        /// null-valued, the result is 0 when this is also null and 2147483647 otherwise. If only
        /// this is null, the result is -2147483647. Otherwise the cell [this kind][other kind]
        /// compares the two values. Only the sign of the result is a dependable order.
        /// </summary>
        public virtual int Compare(DynamicValue other)
        {
            string message = null;
            try
            {
                // With this as an int 3 and other as the string "3", the cell is
                // IntParsingOperation. It parses the string, writes 3 back into the other operand
                // through WriteBack, and returns 0.
                return (other != null && !other.IsNull()) ? ((!this.IsNull()) ? ((operations[GetKindIndex()][other.GetKindIndex()].CompareValues(this, other))) :
                                 -2147483647) : ((this.IsNull()) ? 0 : 2147483647);
            }
            catch (Exception ex)
            {
                // Any failure inside the selected operation, such as an invalid unboxing cast or a
                // parse error, is rethrown. The new message gives the other operand's runtime type
                // first, then this one's, then the inner message, and the original exception is
                // kept as InnerException.
                message = "Cannot compare data type of " + ((other.GetValue().GetType()).ToString()) + " to " + 
                                                ((GetValue().GetType()).ToString()) + " [" + ((ex.Message)) + "]";
                throw new Exception(message, ex);
            }
        }
        // -------------------------------------------------------------
        // ---- Data type
        // -------------------------------------------------------------
        private static ValueKind KindOf(object candidate) 
        {
            // Tests the runtime type in a fixed order and returns the first match. A boxed int
            // does not match the long test, so a boxed 5 gets Int, ordinal 2. Null and any type
            // not listed, such as char or DateValue, both map to ValueKind.Null, which sends every
            // operation on that value to ObjectOperation.
            ValueKind result;
            bool notMatched = !(candidate == null);
            if (!notMatched)
            {
                // A null reference gives the Null kind. Together with the null value, this makes
                // IsNull true.
                result = ValueKind.Null;
            }
            else
            {
                notMatched = !(candidate is long);
                if (!notMatched)
                {
                    result = ValueKind.Long;
                }
                else
                {
                    notMatched = !(candidate is int);
                    if (!notMatched)
                    {
                        result = ValueKind.Int;
                    }
                    else
                    {
                        notMatched = !(candidate is double);
                        if (!notMatched)
                        {
                            result = ValueKind.Double;
                        }
                        else
                        {
                            notMatched = !(candidate is Single);
                            if (!notMatched)
                            {
                                result = ValueKind.Single;
                            }
                            else
                            {
                                notMatched = !(candidate is bool);
                                if (!notMatched)
                                {
                                    result = ValueKind.Boolean;
                                }
                                else
                                {
                                    notMatched = !(candidate is String);
                                    if (!notMatched)
                                    {
                                        result = ValueKind.String;
                                    }
                                    else
                                    {
                                        notMatched = !(candidate is DateTime);
                                        if (!notMatched)
                                        {
                                            result = ValueKind.DateTime;
                                        }
                                        else
                                        {
                                            notMatched = !(candidate is short);
                                            if (!notMatched)
                                            {
                                                result = ValueKind.Short;
                                            }
                                            else
                                            {
                                                notMatched = !(candidate is byte);
                                                if (!notMatched)
                                                {
                                                    result = ValueKind.Byte;
                                                }
                                                else
                                                {
                                                    notMatched = !(candidate is decimal);
                                                    if (!notMatched)
                                                    {
                                                        result = ValueKind.Decimal;
                                                    }
                                                    else
                                                    {
                                                        // Unrecognised types end here. Their value is still
                                                        // stored, so IsNull stays false while the kind index
                                                        // is 10.
                                                        result = ValueKind.Null;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }
        // -------------------------------------------------------------
        // ---- Operators methods
        // -------------------------------------------------------------
        public static DynamicValue Add(DynamicValue left, DynamicValue right) 
        {
            // If either side is null-valued, the sum is a wrapper around null. Otherwise the cell
            // [left kind][right kind] adds the values, and C# numeric promotion decides the result
            // type: two shorts give an int, and a short plus a float gives a float. Both arguments
            // must be non-null references, because IsNull is called on each.
            DynamicValue result = (left.IsNull() || right.IsNull()) ? new ValueWrapper((object)null) : new ValueWrapper(operations[left.GetKindIndex()][right.GetKindIndex()].AddValues(left, right));
            return result;
        }
        public static DynamicValue Subtract(DynamicValue left, DynamicValue right) 
        {
            // Uses the same null rule and dispatch as Add. For the bytes 3 and 5, ByteOperation
            // returns the int -2. Cells that map to ObjectOperation return an ordering instead of
            // a difference, so subtracting two booleans true and false gives 1.
            DynamicValue result = (left.IsNull() || right.IsNull()) ? new ValueWrapper((object)null) : new ValueWrapper(operations[left.GetKindIndex()][right.GetKindIndex()].SubtractValues(left, right));
            return result;
        }
        /// <summary>
        /// Divides by a long without using the table. A null reference, a null value or a zero
        /// divisor gives ConstantValue.Null, and so does a dividend of any kind not tested below.
        /// Float, double, short, int, long and byte dividends become double, so int 7 divided by 2
        /// gives 3.5. A decimal dividend stays decimal, so 7m divided by 2 gives 3.5m.
        /// </summary>
        public static DynamicValue Divide(DynamicValue dividend, long divisor)
        {
            object raw = null;
            DynamicValue result = null;
            // Testing the divisor here keeps the double branches from producing infinity or NaN,
            // and keeps the decimal branch from throwing DivideByZeroException.
            bool flag = dividend != null && !dividend.IsNull() && divisor != 0L;
            if (!flag)
            {
                result = ConstantValue.Null;
            }
            else
            {
                raw = dividend.GetValue();
                flag = !(raw is float);
                if (!flag)
                {
                    // The float is widened to double before dividing, so the result has the Double
                    // kind, not Single.
                    result = new ValueWrapper((object)((double)(float)raw / divisor));
                }
                else
                {
                    flag = !(raw is double);
                    if (!flag)
                    {
                        result = new ValueWrapper((object)((double)raw / divisor));
                    }
                    else
                    {
                        flag = !(raw is short);
                        if (!flag)
                        {
                            result = new ValueWrapper((object)((double)(short)raw / divisor));
                        }
                        else
                        {
                            flag = !(raw is int);
                            if (!flag)
                            {
                                result = new ValueWrapper((object)((double)(int)raw / divisor));
                            }
                            else
                            {
                                flag = !(raw is long);
                                if (!flag)
                                {
                                    // A long whose magnitude is beyond 2 to the 53rd loses
                                    // low-order digits when widened to double, before the division
                                    // takes place.
                                    result = new ValueWrapper((object)((double)((long)raw) / divisor));
                                }
                                else
                                {
                                    flag = !(raw is byte);
                                    if (!flag)
                                    {
                                        result = new ValueWrapper((object)((double)(Byte)raw / divisor));
                                    }
                                    else
                                    {
                                        flag = !(raw is decimal);
                                        if (!flag)
                                        {
                                            // Decimal keeps base-10 precision, so 1m divided by 3
                                            // gives 0.3333333333333333333333333333 rather than a
                                            // double approximation.
                                            result = new ValueWrapper((object)((decimal)raw / divisor));
                                        }
                                        else
                                        {
                                            // Reached by strings, booleans, DateTime values and
                                            // unrecognised types. Each of them gives the shared
                                            // ConstantValue.Null rather than a new wrapper.
                                            result = ConstantValue.Null;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        // -------------------------------------------------------------
        // ---- Operation cast
        // -------------------------------------------------------------
        public static DynamicValue DefaultValueFor(int typeCode)
        {
            // Maps a numeric type code to a shared default. Code 2 gives byte 0, 10 gives short 0,
            // 11 gives int 0, 12 gives long 0, 15 gives float 0, 8 gives double 0, 7 gives decimal
            // 0, 16 gives an empty string and 3 gives true. Codes 5, 6 and 17 all give the same
            // stored DateTime, and any other code gives a wrapper around null. Each call returns
            // the same instance, not a copy.
            DynamicValue result;
            int code = typeCode;
            switch (code)
            {
                case 2:
                    result = DefaultValues.ZeroByte;
                    break;
                case 16:
                    result = DefaultValues.EmptyString;
                    break;
                case 11:
                    result = DefaultValues.ZeroInt;
                    break;
                case 12:
                    result = DefaultValues.ZeroLong;
                    break;
                case 10:
                    result = DefaultValues.ZeroShort;
                    break;
                case 3:
                    result = DefaultValues.TrueValue;
                    break;
                case 15:
                    result = DefaultValues.ZeroFloat;
                    break;
                case 8:
                    result = DefaultValues.ZeroDouble;
                    break;
                case 7:
                    result = DefaultValues.ZeroDecimal;
                    break;
                case 6:
                    result = DefaultValues.CurrentTime;
                    break;
                case 5:
                    result = DefaultValues.CurrentTime;
                    break;
                case 17:
                    result = DefaultValues.CurrentTime;
                    break;
                default:
                    result = DefaultValues.NullValue;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Converts source toward the kind whose ordinal is kindIndex, using the cell [source
        /// kind][kindIndex]. typeCode is read only by DateOperation. Null references and
        /// null-valued sources come back unchanged. Widening cells build a new wrapper, so int 7 to
        /// Long gives long 7. Narrowing cells such as int to Short return the source itself, kind
        /// unchanged. String to a numeric kind parses, so "42" to Int gives int 42.
        /// </summary>
        public static DynamicValue ConvertTo(DynamicValue source, int kindIndex, int typeCode)
        {
            string message = null;
            try
            {
                return (source == null || source.IsNull()) ? source : operations[source.GetKindIndex()][kindIndex].ConvertValue(source, typeCode);
            }
            catch (Exception ex)
            {
                // Parse failures and invalid unboxing casts reach this point. They are rethrown
                // with the source's runtime type name and the inner message, and the original
                // exception is kept as InnerException.
                message = "Cannot convert value of type " + (source.GetValue().GetType()).ToString() + " [" + ((ex.Message)) + "]";
                throw new Exception(message, ex);
            }
        }

        /// <summary>
        /// Runs before any static member of ValueBase is first used, so operations is filled before
        /// the first Add, Compare or ConvertTo. Each cell holds a shared instance with no fields of
        /// its own, so one object serves every call. Reversed classes sit in the mirror cell of
        /// their base and swap the operands. The String column of the numeric rows holds the
        /// parsing operations. DateTime meets only String through a typed rule. The Null row and
        /// column are all ObjectOperation.
        /// </summary>
        static ValueBase()
        {
            // rows and columns follow the ordinals of ValueKind:
            // Byte, Short, Int, Long, Single, Double, String, Boolean, DateTime, Decimal, Null
            operations = new OperationBase[][]
            {
                new OperationBase[]
                {
                    ByteOperation.Instance, ByteShortOperation.Instance, ByteIntOperation.Instance, ByteLongOperation.Instance,
                    ByteFloatOperation.Instance, ByteDoubleOperation.Instance, ByteParsingOperation.Instance35, ByteBooleanOperation.Instance,
                    ObjectOperation.Instance, ReversedByteDecimalOperation.Instance33, ObjectOperation.Instance
                },
                new OperationBase[]
                {
                    ReversedByteShortOperation.Instance38, ShortOperation.Instance, ShortIntOperation.Instance, ShortLongOperation.Instance,
                    ShortFloatOperation.Instance, ShortDoubleOperation.Instance, ShortParsingOperation.Instance6, ShortBooleanOperation.Instance,
                    ObjectOperation.Instance, ReversedDecimalShortOperation.Instance26, ObjectOperation.Instance
                },
                new OperationBase[]
                {
                    ReversedByteIntOperation.Instance36, IntShortOperation.Instance, IntOperation.Instance, IntLongOperation.Instance,
                    IntFloatOperation.Instance, IntDoubleOperation.Instance, IntParsingOperation.Instance9, IntBooleanOperation.Instance,
                    ObjectOperation.Instance, ReversedDecimalIntOperation.Instance23, ObjectOperation.Instance
                },
                new OperationBase[]
                {
                    ReversedByteLongOperation.Instance42, LongShortOperation.Instance, LongIntOperation.Instance, LongOperation.Instance,
                    LongFloatOperation.Instance, LongDoubleOperation.Instance, LongParsingOperation.Instance12, LongBooleanOperation.Instance,
                    ObjectOperation.Instance, ReversedDecimalLongOperation.Instance22, ObjectOperation.Instance
                },
                new OperationBase[]
                {
                    ReversedByteFloatOperation.Instance39, FloatShortOperation.Instance, FloatIntOperation.Instance, FloatLongOperation.Instance,
                    FloatOperation.Instance, FloatDoubleOperation.Instance, FloatParsingOperation.Instance, FloatBooleanOperation.Instance,
                    ObjectOperation.Instance, ReversedDecimalFloatOperation.Instance27, ObjectOperation.Instance
                },
                new OperationBase[]
                {
                    ReversedByteDoubleOperation.Instance31, DoubleShortOperation.Instance, DoubleIntOperation.Instance, DoubleLongOperation.Instance,
                    DoubleFloatOperation.Instance, DoubleOperation.Instance, DoubleParsingOperation.Instance17, DoubleBooleanOperation.Instance,
                    ObjectOperation.Instance, ReversedDecimalDoubleOperation.Instance41, ObjectOperation.Instance
                },
                new OperationBase[]
                {
                    ReversedByteParsingOperation.Instance37, ReversedShortParsingOperation.Instance7, ReversedIntParsingOperation.Instance10, ReversedLongParsingOperation.Instance15,
                    ReversedFloatParsingOperation.Instance13, ReversedDoubleParsingOperation.Instance28, StringOperation.Instance4, StringBooleanOperation.Instance,
                    DateOperation.Instance2, ReversedDecimalParsingOperation.Instance30, ObjectOperation.Instance
                },
                new OperationBase[]
                {
                    ReversedByteBooleanOperation.Instance40, ReversedShortBooleanOperation.Instance16, ReversedIntBooleanOperation.Instance5, ReversedLongBooleanOperation.Instance11,
                    ReversedFloatBooleanOperation.Instance18, ReversedDoubleBooleanOperation.Instance8, ReversedStringBooleanOperation.Instance14, ObjectOperation.Instance,
                    ObjectOperation.Instance, SwappedDecimalBooleanOperation.Instance34, ObjectOperation.Instance
                },
                new OperationBase[]
                {
                    ObjectOperation.Instance, ObjectOperation.Instance, ObjectOperation.Instance, ObjectOperation.Instance,
                    ObjectOperation.Instance, ObjectOperation.Instance, DateTimeOperation.Instance3, ObjectOperation.Instance,
                    ObjectOperation.Instance, ObjectOperation.Instance, ObjectOperation.Instance
                },
                new OperationBase[]
                {
                    ByteDecimalOperation.Instance32, DecimalShortOperation.Instance24, DecimalIntOperation.Instance19, DecimalLongOperation.Instance21,
                    DecimalFloatOperation.Instance20, DecimalDoubleOperation.Instance25, DecimalParsingOperation.Instance29, DecimalBooleanOperation.Instance,
                    ObjectOperation.Instance, DecimalOperation.Instance, ObjectOperation.Instance
                },
                new OperationBase[]
                {
                    ObjectOperation.Instance, ObjectOperation.Instance, ObjectOperation.Instance, ObjectOperation.Instance,
                    ObjectOperation.Instance, ObjectOperation.Instance, ObjectOperation.Instance, ObjectOperation.Instance,
                    ObjectOperation.Instance, ObjectOperation.Instance, ObjectOperation.Instance
                }
            };
        }

        // -------------------------------------------------------------
        // ---- Operator methods definition per class type
        // -------------------------------------------------------------
        private abstract class OperationBase
        {
            /// <summary>
            /// Implementations cast left to the row kind and right to the column kind. A mismatch
            /// throws InvalidCastException, which Compare wraps. The result is a boxed raw value
            /// whose type comes from C# promotion, and the static Add and Subtract wrap it.
            /// </summary>
            public abstract object AddValues(DynamicValue left, DynamicValue right);
            /// <summary>
            /// Most CompareValues implementations call this virtually and keep only the sign. A
            /// subclass that overrides it therefore also changes how the inherited CompareValues
            /// orders values.
            /// </summary>
            public abstract object SubtractValues(DynamicValue left, DynamicValue right);
            /// <summary>
            /// Returns a negative, zero or positive int. Several implementations return a raw
            /// difference, such as 4 or -3, rather than -1, 0 or 1, so only the sign carries
            /// meaning.
            /// </summary>
            public abstract int CompareValues(DynamicValue left, DynamicValue right);
            /// <summary>
            /// Converts source, which has the row kind, toward the column kind. Returning source
            /// unchanged is a valid outcome and leaves its kind as it was.
            /// </summary>
            public abstract DynamicValue ConvertValue(DynamicValue source, int typeCode);
        }

        /// <summary>
        /// Fallback for cells without a typed rule, including the whole Null row and column,
        /// Boolean against Boolean, and most cells involving DateTime. It is also the base of
        /// DateOperation and StringOperation, which inherit its SubtractValues.
        /// </summary>
        private class ObjectOperation : OperationBase
        {
            /// <summary>
            /// Returns null, so Add on such a pair yields a null-valued wrapper instead of
            /// throwing.
            /// </summary>
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = null;
                return result;
            }

            /// <summary>
            /// Produces an ordering, not a difference. The two types must be assignable one way or
            /// the other, otherwise it throws an exception naming both types and the left value.
            /// Comparable values use IComparable.CompareTo. Anything else falls back to the
            /// difference of the two hash codes, boxed as int.
            /// </summary>
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                object leftRaw = left.GetValue();
                object rightRaw = right.GetValue();
                string[] parts = null;
                object result = null;
                // Identical types always pass this test. Unrelated types, such as a char stored
                // under the Null kind and a boxed int, fail it.
                bool flag = leftRaw.GetType().IsAssignableFrom(rightRaw.GetType()) || rightRaw.GetType().IsAssignableFrom(leftRaw.GetType());
                if (!flag)
                {
                    parts = new string[7];
                    parts[0] = "Impossible to cast type of "; parts[1] = (leftRaw.GetType()).ToString(); 
                    parts[2] = " to "; parts[3] = (rightRaw.GetType()).ToString(); 
                    parts[4] = " for value '"; parts[5] = (leftRaw.ToString()); parts[6] = "'";
                    throw new Exception(String.Concat(parts));
                }
                // Two DateTime values, which meet in the DateTime row's DateTime column, pass here
                // and are ordered by DateTime.CompareTo.
                flag = !(leftRaw is System.IComparable) || !(rightRaw is System.IComparable);
                if (!flag)
                {
                    result = ((System.IComparable)leftRaw).CompareTo(rightRaw);
                }
                else
                {
                    result = leftRaw.GetHashCode() - rightRaw.GetHashCode();
                }
                return result;
            }

            /// <summary>
            /// The unboxing assumes SubtractValues returned an int. DateOperation and
            /// StringOperation inherit this class without overriding SubtractValues, so that
            /// assumption holds for them.
            /// </summary>
            public override int CompareValues(DynamicValue left, DynamicValue right)
            {
                int order = (int)SubtractValues(left, right);
                return order;
            }

            /// <summary>
            /// Leaves the value untouched, so ConvertTo through a fallback cell returns the source
            /// with its original kind.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = source;
                return result;
            }

            /// <summary>
            /// Shared instance placed in every fallback cell of the table.
            /// </summary>
            public static ObjectOperation Instance = new ObjectOperation();
        }

        /// <summary>
        /// Handles the String row's DateTime column: a string on the left, a DateTime on the right.
        /// The string becomes a DateTime through the converter obtained from
        /// QueryCommand.GetConverter(true).
        /// </summary>
        private class DateOperation : ObjectOperation
        {
            /// <summary>
            /// Formats the raw value with Convert.ToString and asks the converter for a DateValue,
            /// using code 17 when typeCode is 17 and 6 otherwise. It then unwraps the DateValue
            /// into a DateTime. A converter result that is not a DateValue throws
            /// InvalidCastException.
            /// </summary>
            protected DateTime ParseDate(DynamicValue source, int typeCode)
            {
                object raw = source.GetValue();
                string text = Convert.ToString(raw);
                DateValue date = (DateValue)QueryCommand.GetConverter(true).ConvertValue(text, typeCode == 17 ? 17 : 6, 0);
                DateTime result = date.ToDateTime();
                return result;
            }

            /// <summary>
            /// Parses the left string using the right operand's type code, then stores the parsed
            /// DateTime back into the left operand through WriteBack. Only then does it order the
            /// two dates with DateTime.CompareTo, which returns -1, 0 or 1.
            /// </summary>
            public override int CompareValues(DynamicValue left, DynamicValue right)
            {
                DateTime leftDate = ParseDate(left, right.GetTypeCode());
                DateTime rightDate = (DateTime)right.GetValue();
                left.WriteBack((object)leftDate);
                int order = leftDate.CompareTo(rightDate);
                return order;
            }

            /// <summary>
            /// Used when ConvertTo turns a String value into the DateTime kind. The caller's
            /// typeCode picks the parse mode, as in ParseDate.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = new ValueWrapper((object)ParseDate(source, typeCode));
                return result;
            }

            public static DateOperation Instance2 = new DateOperation();
        }

        /// <summary>
        /// Mirror of DateOperation for the DateTime row's String column. The left operand is
        /// already a DateTime, and the right string is parsed using the left operand's type code.
        /// </summary>
        private sealed class DateTimeOperation : DateOperation
        {
            public override int CompareValues(DynamicValue left, DynamicValue right)
            {
                DateTime leftDate = (DateTime)left.GetValue();
                DateTime rightDate = ParseDate(right, left.GetTypeCode());
                // The parsed date goes to the string-side operand, and this happens whatever the
                // comparison result turns out to be.
                right.WriteBack((object)rightDate);
                int order = leftDate.CompareTo(rightDate);
                return order;
            }

            /// <summary>
            /// Returns the source unchanged, so ConvertTo from DateTime to String keeps the
            /// DateTime value and its kind.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = source;
                return result;
            }

            public static DateTimeOperation Instance3 = new DateTimeOperation();
        }

        /// <summary>
        /// Handles the String row's String column, both for ordering two strings and for conversion
        /// to String.
        /// </summary>
        private sealed class StringOperation : ObjectOperation
        {
            /// <summary>
            /// Concatenates, keeping case, so "ab" plus "CD" gives "abCD".
            /// </summary>
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = (string)left.GetValue() + (string)right.GetValue();
                return result;
            }

            /// <summary>
            /// Ordering comes from StringHelpers.CompareIgnoreCase. SubtractValues, inherited from
            /// ObjectOperation, plays no part here.
            /// </summary>
            public override int CompareValues(DynamicValue left, DynamicValue right)
            {
                int order = StringHelpers.CompareIgnoreCase((string)left.GetValue(), (string)right.GetValue());
                return order;
            }

            /// <summary>
            /// Convert.ToString gives the text, which is then lower-cased with ToLower, using the
            /// current culture's rules, so "ABC" becomes "abc". ConvertTo never passes a
            /// null-valued source here.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                string text = Convert.ToString(source.GetValue());
                DynamicValue result = new ValueWrapper((object)(text.ToLower()));
                return result;
            }
            
            public static StringOperation Instance4 = new StringOperation();
        }

        /// <summary>
        /// Short left, float right. The short is promoted to float, so 3 plus 0.5f gives the float
        /// 3.5.
        /// </summary>
        private sealed class ShortFloatOperation : OperationBase
        {
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = (short)left.GetValue() + (Single)right.GetValue();
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                object result = (short)left.GetValue() - (Single)right.GetValue();
                return result;
            }
            public override int CompareValues(DynamicValue left, DynamicValue right)
            {
                // The float difference is reduced to -1, 0 or 1. Every short fits exactly in a
                // float, so the short side loses nothing in the promotion.
                Single difference = (Single)SubtractValues(left, right);
                int sign = difference == 0f ? 0 : difference > 0 ? 1 : -1;
                return sign;
            }
            /// <summary>
            /// Widens the short to float, producing a new value with the Single kind.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = new ValueWrapper((object)(Single)(short)source.GetValue());
                return result;
            }

            public static ShortFloatOperation Instance = new ShortFloatOperation();
        }

        /// <summary>
        /// Int left, float right. The int is promoted to float, which holds integers exactly only
        /// up to 16777216, so larger ints may be rounded before the subtraction.
        /// </summary>
        private sealed class IntFloatOperation : OperationBase
        {
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = (int)left.GetValue() + (Single)right.GetValue();
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                object result = (int)left.GetValue() - (Single)right.GetValue();
                return result;
            }
            public override int CompareValues(DynamicValue left, DynamicValue right)
            {
                Single difference = (Single)SubtractValues(left, right);
                int sign = difference == 0f ? 0 : difference > 0 ? 1 : -1;
                return sign;
            }
            /// <summary>
            /// Widens the int to float, with the same rounding for large magnitudes.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = new ValueWrapper((object)(Single)(int)source.GetValue());
                return result;
            }

            public static IntFloatOperation Instance = new IntFloatOperation();
        }

        /// <summary>
        /// Short left, double right. The short widens exactly, so short 2 minus 2.5 gives -0.5, and
        /// CompareValues returns -1.
        /// </summary>
        private sealed class ShortDoubleOperation : OperationBase
        {
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = (short)left.GetValue() + (double)right.GetValue();
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                object result = (short)left.GetValue() - (double)right.GetValue();
                return result;
            }
            public override int CompareValues(DynamicValue left, DynamicValue right)
            {
                double difference = (double)SubtractValues(left, right);
                int sign = difference == 0d ? 0 : difference > 0d ? 1 : -1;
                return sign;
            }
            /// <summary>
            /// Widens the short to double, producing a new value with the Double kind.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = new ValueWrapper((object)(double)(short)source.GetValue());
                return result;
            }

            public static ShortDoubleOperation Instance = new ShortDoubleOperation();
        }

        /// <summary>
        /// Int left, double right. Every int is exact in double, so int 3 against double 3.0
        /// subtracts to 0.0, and CompareValues returns 0.
        /// </summary>
        private sealed class IntDoubleOperation : OperationBase
        {
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = (int)left.GetValue() + (double)right.GetValue();
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                object result = (int)left.GetValue() - (double)right.GetValue();
                return result;
            }
            public override int CompareValues(DynamicValue left, DynamicValue right)
            {
                double difference = (double)SubtractValues(left, right);
                int sign = difference == 0d ? 0 : difference > 0d ? 1 : -1;
                return sign;
            }
            /// <summary>
            /// Widens the int to double without loss.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = new ValueWrapper((object)(double)(int)source.GetValue());
                return result;
            }

            public static IntDoubleOperation Instance = new IntDoubleOperation();
        }

        /// <summary>
        /// Base for cells that set a numeric or string left operand against a boolean right
        /// operand. Addition and subtraction are refused there, and subclasses supply only
        /// CompareValues and ConvertValue.
        /// </summary>
        private abstract class BooleanOperationBase : OperationBase
        {
            /// <summary>
            /// Always throws. The message names the left type, the right type and the left value.
            /// For a short 5 against true it reads: Cannot cast data type of System.Int16 to
            /// System.Boolean for value '5'.
            /// </summary>
            private void ThrowCastError(DynamicValue left, DynamicValue right)
            {
                object leftRaw = left.GetValue();
                object rightRaw = right.GetValue();
                string[] parts = null;
                parts = new string[7];
                parts[0] = "Cannot cast data type of "; parts[1] = (leftRaw.GetType()).ToString(); 
                parts[2] = " to "; parts[3] = (rightRaw.GetType()).ToString(); 
                parts[4] = " for value '"; parts[5] = (leftRaw.ToString()); parts[6] = "'";
                throw new Exception(String.Concat(parts));
            }
            
            /// <summary>
            /// The lines after ThrowCastError never run, because that method always throws.
            /// </summary>
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                ThrowCastError(left, right);
                object result = null;
                return result;
            }
            
            /// <summary>
            /// Besides arithmetic on a boolean pair, StringBooleanOperation calls this through
            /// base.SubtractValues to reject text that is not a recognised boolean.
            /// </summary>
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                ThrowCastError(left, right);
                object result = null;
                return result;
            }            
        }

        /// <summary>
        /// Short left, boolean right. true counts as 1 and false as 0.
        /// </summary>
        private class ShortBooleanOperation : BooleanOperationBase
        {
            /// <summary>
            /// Returns the plain difference, not a sign. Short 5 against true gives 4, and short -3
            /// against false gives -3.
            /// </summary>
            public override int CompareValues(DynamicValue left, DynamicValue right)
            {
                Int16 leftNumber = (Int16)left.GetValue();
                Int16 rightNumber = ((bool)right.GetValue() == true) ? (Int16)1 : (Int16)0;
                int difference = leftNumber - rightNumber;
                return difference;
            }
            /// <summary>
            /// Only exactly 1 becomes true. The values 0, 2 and -1 all become false.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = new ValueWrapper((object)((Int16)source.GetValue() == 1));
                return result;
            }

            public static ShortBooleanOperation Instance = new ShortBooleanOperation();
        }
        
        /// <summary>
        /// Int left, boolean right, with true counted as 1 and false as 0.
        /// </summary>
        private class IntBooleanOperation : BooleanOperationBase
        {
            /// <summary>
            /// Returns the plain difference, so int 0 against true gives -1, and int 7 against
            /// false gives 7.
            /// </summary>
            public override int CompareValues(DynamicValue left, DynamicValue right)
            {
                int leftNumber = (int)left.GetValue();
                int rightNumber = (bool)right.GetValue() == true ? 1 : 0;
                int difference = leftNumber - rightNumber;
                return difference;
            }
            /// <summary>
            /// Only the int 1 becomes true. Every other int becomes false.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = new ValueWrapper((object)((int)source.GetValue() == 1));
                return result;
            }

            public static IntBooleanOperation Instance = new IntBooleanOperation();
        }

        /// <summary>
        /// Boolean left, short right. The operands are swapped to reuse the short-first rule and
        /// the result is negated, so true against short 5 gives -(5 - 1) = -4.
        /// </summary>
        private sealed class ReversedShortBooleanOperation : ShortBooleanOperation
        {
            public override int CompareValues(DynamicValue left, DynamicValue right)
            {
                int order = -(base.CompareValues(right, left));
                return order;
            }
            /// <summary>
            /// Boolean to Short is not converted. The boolean source comes back unchanged with its
            /// Boolean kind.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = source;
                return result;
            }
            
            public static ReversedShortBooleanOperation Instance16 = new ReversedShortBooleanOperation();
        }

        /// <summary>
        /// Boolean left, int right. The operands are swapped and the result negated, so false
        /// against int 2 gives -(2 - 0) = -2.
        /// </summary>
        private sealed class ReversedIntBooleanOperation : IntBooleanOperation
        {
            public override int CompareValues(DynamicValue left, DynamicValue right)
            {
                int order = -(base.CompareValues(right, left));
                return order;
            }
            /// <summary>
            /// Boolean to Int is not converted. The boolean source comes back unchanged.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = source;
                return result;
            }
            
            public static ReversedIntBooleanOperation Instance5 = new ReversedIntBooleanOperation();
        }
        
        /// <summary>
        /// Long left, boolean right. The long difference is cast to int before being returned.
        /// </summary>
        private class LongBooleanOperation : BooleanOperationBase
        {
            public override int CompareValues(DynamicValue left, DynamicValue right)
            {
                long leftNumber = (long)left.GetValue();
                long rightNumber = ((bool)right.GetValue() == true) ? 1L : 0L;
                int difference = (int)(leftNumber - rightNumber);
                return difference;
            }
            /// <summary>
            /// Only 1L becomes true. Every other long becomes false.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = new ValueWrapper((object)((long)source.GetValue() == 1L));
                return result;
            }
            
            public static LongBooleanOperation Instance = new LongBooleanOperation();
        }

        /// <summary>
        /// Boolean left, long right. The operands are swapped and the result negated, so true
        /// against 10L gives -(10 - 1) = -9.
        /// </summary>
        private sealed class ReversedLongBooleanOperation : LongBooleanOperation
        {
            public override int CompareValues(DynamicValue left, DynamicValue right)
            {
                int order = -(base.CompareValues(right, left));
                return order;
            }
            /// <summary>
            /// Boolean to Long is not converted. The boolean source comes back unchanged.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = source;
                return result;
            }
            
            public static ReversedLongBooleanOperation Instance11 = new ReversedLongBooleanOperation();
        }
        
        /// <summary>
        /// Float left, boolean right. The float difference is cast to int, which drops any
        /// fractional part, so 3.5f against true gives 2.
        /// </summary>
        private class FloatBooleanOperation : BooleanOperationBase
        {
            public override int CompareValues(DynamicValue left, DynamicValue right)
            {
                Single leftNumber = (Single)left.GetValue();
                Single rightNumber = ((bool)right.GetValue() == true) ? 1f : 0f;
                int difference = (int)(leftNumber - rightNumber);
                return difference;
            }
            /// <summary>
            /// Only exactly 1f becomes true. 1.5f and 0.9999f both become false.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = new ValueWrapper((object)((Single)source.GetValue() == 1f));
                return result;
            }

            public static FloatBooleanOperation Instance = new FloatBooleanOperation();
        }

        /// <summary>
        /// Boolean left, float right. The operands are swapped and the result negated, so true
        /// against 4f gives -(int)(4 - 1) = -3.
        /// </summary>
        private sealed class ReversedFloatBooleanOperation : FloatBooleanOperation
        {
            public override int CompareValues(DynamicValue left, DynamicValue right)
            {
                int order = -(base.CompareValues(right, left));
                return order;
            }
            /// <summary>
            /// Boolean to Single is not converted. The boolean source comes back unchanged.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = source;
                return result;
            }
            
            public static ReversedFloatBooleanOperation Instance18 = new ReversedFloatBooleanOperation();
        }

        /// <summary>
        /// Double left, boolean right. The difference is truncated by the same int cast as in the
        /// float version, so -2.0 against false gives -2.
        /// </summary>
        private class DoubleBooleanOperation : BooleanOperationBase
        {
            public override int CompareValues(DynamicValue left, DynamicValue right)
            {
                double leftNumber = (double)left.GetValue();
                double rightNumber = ((bool)right.GetValue() == true) ? 1d : 0d;
                int difference = (int)(leftNumber - rightNumber);
                return difference;
            }
            /// <summary>
            /// Only exactly 1.0 becomes true. Every other double, including 0.5, becomes false.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = new ValueWrapper((object)((double)source.GetValue() == 1d));
                return result;
            }
            
            public static DoubleBooleanOperation Instance = new DoubleBooleanOperation();
        }
        
        /// <summary>
        /// Boolean left, double right. The operands are swapped and the result negated, so false
        /// against 3.0 gives -3.
        /// </summary>
        private sealed class ReversedDoubleBooleanOperation : DoubleBooleanOperation
        {
            public override int CompareValues(DynamicValue left, DynamicValue right)
            {
                int order = -(base.CompareValues(right, left));
                return order;
            }
            /// <summary>
            /// Boolean to Double is not converted. The boolean source comes back unchanged.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = source;
                return result;
            }
            
            public static ReversedDoubleBooleanOperation Instance8 = new ReversedDoubleBooleanOperation();
        }

        /// <summary>
        /// String left, boolean right. The string is read as a boolean before anything else
        /// happens.
        /// </summary>
        private class StringBooleanOperation : BooleanOperationBase
        {
            /// <summary>
            /// Returns true for "true" or "1" and false for "false" or "0", each matched with
            /// StringHelpers.AreEqualIgnoreCase. Any other text goes to base.SubtractValues, which
            /// always throws the cast error. The right parameter is used only to build that error
            /// message.
            /// </summary>
            private bool ParseBoolean(DynamicValue left, DynamicValue right)
            {
                string text = (string)left.GetValue();
                bool isTrue = StringHelpers.AreEqualIgnoreCase(text, "true") || StringHelpers.AreEqualIgnoreCase(text, "1");
                bool known = isTrue;
                if (!known)
                {
                    known = StringHelpers.AreEqualIgnoreCase(text, "false") || StringHelpers.AreEqualIgnoreCase(text, "0");
                    if (!known)
                    {
                        base.SubtractValues(left, right);
                    }
                }
                return isTrue;
            }
            /// <summary>
            /// Writes the parsed flag back into the left operand, then subtracts hash codes.
            /// bool.GetHashCode gives 1 for true and 0 for false, so "1" against false gives 1, and
            /// "false" against true gives -1.
            /// </summary>
            public override int CompareValues(DynamicValue left, DynamicValue right)
            {
                bool leftFlag = ParseBoolean(left, right);
                bool rightFlag = (bool)right.GetValue();
                left.WriteBack((object)leftFlag);
                int difference = leftFlag.GetHashCode() - rightFlag.GetHashCode();
                return difference;
            }
            /// <summary>
            /// Passes source as both operands. An unparseable string therefore yields the cast
            /// error with System.String named on both sides of the message.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = new ValueWrapper((object)(ParseBoolean(source, source)));
                return result;
            }

            public static StringBooleanOperation Instance = new StringBooleanOperation();
        }

        /// <summary>
        /// Boolean left, string right. The operands are swapped and the result negated. true
        /// against "0" parses "0" as false, takes 0 - 1 = -1 and negates it to 1, writing false
        /// back into the string-side operand.
        /// </summary>
        private sealed class ReversedStringBooleanOperation : StringBooleanOperation
        {
            public override int CompareValues(DynamicValue left, DynamicValue right)
            {
                int order = -(base.CompareValues(right, left));
                return order;
            }
            /// <summary>
            /// Boolean to String is not converted. The boolean source comes back unchanged.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = source;
                return result;
            }
            
            public static ReversedStringBooleanOperation Instance14 = new ReversedStringBooleanOperation();
        }

        /// <summary>
        /// Two shorts. C# promotes both to int, so results are boxed ints, and adding two short
        /// values produces an Int-kind result.
        /// </summary>
        private class ShortOperation : OperationBase
        {
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = (short)left.GetValue() + (short)right.GetValue();
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                object result = (short)left.GetValue() - (short)right.GetValue();
                return result;
            }
            /// <summary>
            /// Unboxes as int because of that promotion. 100 minus 300 gives -200, which is
            /// reported as -1. SubtractValues is called virtually, so the parsing subclasses that
            /// inherit this method run their parse step here.
            /// </summary>
            public override int CompareValues(DynamicValue left, DynamicValue right)
            {
                int difference = (int)SubtractValues(left, right);
                int sign = difference == 0 ? 0 : difference > 0 ? 1 : -1;
                return sign;
            }
            /// <summary>
            /// Covers Short to Short and, through inheritance, the parsing subclass that does not
            /// override it. The source is returned unchanged.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = source;
                return result;
            }
            
            public static ShortOperation Instance = new ShortOperation();
        }

        /// <summary>
        /// Short left, string right. The string is parsed as Int16 before any arithmetic or
        /// comparison.
        /// </summary>
        private class ShortParsingOperation : ShortOperation
        {
            /// <summary>
            /// Parses the value's ToString with Int16.Parse under the current culture and hands the
            /// result to WriteBack. A failure, including text such as "40000" that is outside the
            /// short range, is rethrown as a new exception whose message starts with "Parsing error
            /// ", with no inner exception attached.
            /// </summary>
            protected Int16 ParseShort(DynamicValue source)
            {
                try
                {
                    Int16 parsed = Int16.Parse(source.GetValue().ToString());
                    source.WriteBack(parsed);
                    return parsed;
                }
                catch (Exception ex)
                {
                    throw new Exception("Parsing error " + ex.Message);
                }
            }
            /// <summary>
            /// Short 5 plus "7" parses 7, writes it back, and returns the int 12.
            /// </summary>
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = (short)left.GetValue() + this.ParseShort(right);
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                object result = (short)left.GetValue() - this.ParseShort(right);
                return result;
            }
            /// <summary>
            /// Short to String is not converted. The short source comes back unchanged.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = source;
                return result;
            }
            
            public static ShortParsingOperation Instance6 = new ShortParsingOperation();
        }

        /// <summary>
        /// Two ints. Sums and differences are boxed as int, so the Int kind is kept.
        /// </summary>
        private class IntOperation : OperationBase
        {
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = (int)left.GetValue() + (int)right.GetValue();
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                object result = (int)left.GetValue() - (int)right.GetValue();
                return result;
            }
            public override int CompareValues(DynamicValue left, DynamicValue right)
            {
                // Two int values are compared directly, so differences beyond the int range
                // cannot wrap around.
                object leftRaw = left.GetValue();
                object rightRaw = right.GetValue();
                // The type test matters for IntParsingOperation, which inherits this method. There
                // one operand is a string, so the test fails and the code below reaches the
                // overridden SubtractValues, which parses it.
                if (leftRaw is int && rightRaw is int)
                {
                    return ((int)leftRaw).CompareTo((int)rightRaw);
                }
                // On the fallback path, int 5 against "9" in IntParsingOperation subtracts to -4,
                // writes 9 back into the string operand, and returns -1.
                int difference = (int)SubtractValues(left, right);
                int sign = difference == 0 ? 0 : difference > 0 ? 1 : -1;
                return sign;
            }
            /// <summary>
            /// Int to Int, and the inherited Int to String in IntParsingOperation's parent chain,
            /// both return the source.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = source;
                return result;
            }
            
            public static IntOperation Instance = new IntOperation();
        }

        /// <summary>
        /// Int left, string right. The string is parsed with int.Parse under the current culture.
        /// </summary>
        private class IntParsingOperation : IntOperation
        {
            /// <summary>
            /// Follows the ParseShort pattern: parse, then WriteBack, and on failure rethrow with
            /// "Parsing error " plus the original message, dropping the original exception.
            /// </summary>
            protected int ParseInt(DynamicValue source)
            {
                try
                {
                    int parsed = int.Parse(source.GetValue().ToString());
                    source.WriteBack(parsed);
                    return parsed;
                }
                catch (Exception ex)
                {
                    throw new Exception("Parsing error " + ex.Message);
                }
            }
            /// <summary>
            /// Int 10 plus "-4" parses -4 and returns the int 6.
            /// </summary>
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = (int)left.GetValue() + this.ParseInt(right);
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                object result = (int)left.GetValue() - this.ParseInt(right);
                return result;
            }
            /// <summary>
            /// Int to String is not converted. The int source comes back unchanged.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = source;
                return result;
            }
            
            public static IntParsingOperation Instance9 = new IntParsingOperation();
        }

        /// <summary>
        /// String left, short right. Both arithmetic methods swap the operands to reuse the
        /// short-first base. Subtraction also negates, so "10" minus short 3 gives -(3 - 10) = 7.
        /// CompareValues, inherited from ShortOperation, calls this SubtractValues, so the sign
        /// comes out right for string against short.
        /// </summary>
        private sealed class ReversedShortParsingOperation : ShortParsingOperation
        {
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = base.AddValues(right, left);
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                // The base returns a boxed int because short minus short promotes to int, which is
                // why the result is unboxed as int before negating.
                object result = -(int)base.SubtractValues(right, left);
                return result;
            }
            /// <summary>
            /// Converting a String value to Short parses it, so "42" becomes short 42. The parsed
            /// value is also written back into the source.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = new ValueWrapper((object)(this.ParseShort(source)));
                return result;
            }
            
            public static ReversedShortParsingOperation Instance7 = new ReversedShortParsingOperation();
        }

        /// <summary>
        /// String left, int right. The operands are swapped, so "5" plus int 2 gives 7, and "5"
        /// minus int 2 gives -(2 - 5) = 3.
        /// </summary>
        private sealed class ReversedIntParsingOperation : IntParsingOperation
        {
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = base.AddValues(right, left);
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                object result = -(int)base.SubtractValues(right, left);
                return result;
            }
            /// <summary>
            /// Converting a String value to Int parses it with int.Parse and writes the result back
            /// into the source.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = new ValueWrapper((object)(this.ParseInt(source)));
                return result;
            }
            
            public static ReversedIntParsingOperation Instance10 = new ReversedIntParsingOperation();
        }
        
        /// <summary>
        /// Two longs, with results boxed as long so the Long kind is kept.
        /// </summary>
        private class LongOperation : OperationBase
        {
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = (long)left.GetValue() + (long)right.GetValue();
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                object result = (long)left.GetValue() - (long)right.GetValue();
                return result;
            }
            /// <summary>
            /// Reduces the long difference to -1, 0 or 1 without an int cast, so a difference such
            /// as 5000000000 keeps its positive sign.
            /// </summary>
            public override int CompareValues(DynamicValue left, DynamicValue right)
            {
                long difference = (long)SubtractValues(left, right);
                int sign = difference == 0L ? 0 : difference > 0L ? 1 : -1;
                return sign;
            }
            /// <summary>
            /// Long to Long returns the source unchanged.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = source;
                return result;
            }
            
            public static LongOperation Instance = new LongOperation();
        }

        /// <summary>
        /// Long left, string right. The string is parsed with long.Parse under the current culture.
        /// </summary>
        private class LongParsingOperation : LongOperation
        {
            /// <summary>
            /// Follows the ParseShort pattern: parse, then WriteBack, and on failure rethrow with a
            /// "Parsing error " message and no inner exception.
            /// </summary>
            protected long ParseLong(DynamicValue source)
            {
                try
                {
                    long parsed = long.Parse(source.GetValue().ToString());
                    source.WriteBack(parsed);
                    return parsed;
                }
                catch (Exception ex)
                {
                    throw new Exception("Parsing error " + ex.Message);
                }
            }
            /// <summary>
            /// Long 1 plus "2" parses 2 and returns the long 3.
            /// </summary>
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = (long)left.GetValue() + ParseLong(right);
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                object result = (long)left.GetValue() - ParseLong(right);
                return result;
            }
            /// <summary>
            /// Long to String is not converted. The long source comes back unchanged.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = source;
                return result;
            }
            
            public static LongParsingOperation Instance12 = new LongParsingOperation();
        }

        /// <summary>
        /// String left, long right. The operands are swapped and subtraction is negated, so "100"
        /// minus 40L gives -(40 - 100) = 60, and the inherited CompareValues returns 1.
        /// </summary>
        private sealed class ReversedLongParsingOperation : LongParsingOperation
        {
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = base.AddValues(right, left);
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                // The base returns a boxed long, so the result is unboxed as long before negating.
                object result = -(long)base.SubtractValues(right, left);
                return result;
            }
            /// <summary>
            /// Converting a String value to Long parses it with long.Parse and writes the result
            /// back into the source.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = new ValueWrapper((object)(ParseLong(source)));
                return result;
            }
            
            public static ReversedLongParsingOperation Instance15 = new ReversedLongParsingOperation();
        }

        /// <summary>
        /// Two floats. A NaN difference fails both the equality and the greater-than tests in
        /// CompareValues, so it is reported as -1.
        /// </summary>
        private class FloatOperation : OperationBase
        {
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = (Single)left.GetValue() + (Single)right.GetValue();
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                object result = (Single)left.GetValue() - (Single)right.GetValue();
                return result;
            }
            public override int CompareValues(DynamicValue left, DynamicValue right)
            {
                // The float difference is reduced to -1, 0 or 1. For example, 2.5f against 1f
                // gives 1.
                Single difference = (Single)SubtractValues(left, right);
                int sign = difference == 0 ? 0 : difference > 0 ? 1 : -1;
                return sign;
            }
            /// <summary>
            /// Single to Single returns the source unchanged.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = source;
                return result;
            }
            
            public static FloatOperation Instance = new FloatOperation();
        }

        /// <summary>
        /// Float left, string right. The string is parsed with Single.Parse under the current
        /// culture, so "1.5" reads as 1.5 only where the culture uses a point as its decimal
        /// separator.
        /// </summary>
        private class FloatParsingOperation : FloatOperation
        {
            /// <summary>
            /// Follows the ParseShort pattern: parse, then WriteBack, and on failure rethrow with a
            /// "Parsing error " message and no inner exception.
            /// </summary>
            protected Single ParseFloat(DynamicValue source)
            {
                try
                {
                    Single parsed = Single.Parse(source.GetValue().ToString());
                    source.WriteBack(parsed);
                    return parsed;
                }
                catch (Exception ex)
                {
                    throw new Exception("Parsing error " + ex.Message);
                }
            }
            /// <summary>
            /// Float 1f plus "0.5" returns the float 1.5 under a culture that uses a point as its
            /// separator.
            /// </summary>
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = (Single)left.GetValue() + this.ParseFloat(right);
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                object result = (Single)left.GetValue() - this.ParseFloat(right);
                return result;
            }
            /// <summary>
            /// Single to String is not converted. The float source comes back unchanged.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = source;
                return result;
            }
            
            public static FloatParsingOperation Instance = new FloatParsingOperation();
        }

        /// <summary>
        /// String left, float right. The operands are swapped and subtraction is negated, so "3"
        /// minus 1.5f gives -(1.5 - 3) = 1.5.
        /// </summary>
        private sealed class ReversedFloatParsingOperation : FloatParsingOperation
        {
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = base.AddValues(right, left);
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                // The base returns a boxed float, so the result is unboxed as Single before
                // negating.
                object result = -(Single)base.SubtractValues(right, left);
                return result;
            }
            /// <summary>
            /// Converting a String value to Single parses it and writes the parsed float back into
            /// the source.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = new ValueWrapper((object)(this.ParseFloat(source)));
                return result;
            }
            
            public static ReversedFloatParsingOperation Instance13 = new ReversedFloatParsingOperation();
        }

        /// <summary>
        /// Two doubles, with results boxed as double. Comparison reduces the difference to -1, 0 or
        /// 1.
        /// </summary>
        private class DoubleOperation : OperationBase
        {
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = (double)left.GetValue() + (double)right.GetValue();
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                object result = (double)left.GetValue() - (double)right.GetValue();
                return result;
            }
            public override int CompareValues(DynamicValue left, DynamicValue right)
            {
                // A NaN difference fails both tests and is reported as -1, while 2.0 against 2.0
                // gives 0.
                double difference = (double)SubtractValues(left, right);
                int sign = difference == 0d ? 0 : difference > 0d ? 1 : -1;
                return sign;
            }
            /// <summary>
            /// Double to Double returns the source unchanged.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = source;
                return result;
            }
            
            public static DoubleOperation Instance = new DoubleOperation();
        }

        /// <summary>
        /// Double left, string right. The string is parsed with double.Parse under the current
        /// culture.
        /// </summary>
        private class DoubleParsingOperation : DoubleOperation
        {
            /// <summary>
            /// Follows the ParseShort pattern: parse, then WriteBack, and on failure rethrow with a
            /// "Parsing error " message and no inner exception.
            /// </summary>
            protected double ParseDouble(DynamicValue source)
            {
                try
                {
                    double parsed = double.Parse(source.GetValue().ToString());
                    source.WriteBack(parsed);
                    return parsed;
                }
                catch (Exception ex)
                {
                    throw new Exception("Parsing error " + ex.Message);
                }
            }
            /// <summary>
            /// Double 1.0 plus "2" parses 2.0 and returns 3.0.
            /// </summary>
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = (double)left.GetValue() + ParseDouble(right);
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                object result = (double)left.GetValue() - ParseDouble(right);
                return result;
            }
            /// <summary>
            /// Double to String is not converted. The double source comes back unchanged.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = source;
                return result;
            }
            
            public static DoubleParsingOperation Instance17 = new DoubleParsingOperation();
        }

        /// <summary>
        /// String left, double right. The operands are swapped and subtraction is negated, so "1"
        /// minus 0.25 gives -(0.25 - 1) = 0.75.
        /// </summary>
        private sealed class ReversedDoubleParsingOperation : DoubleParsingOperation
        {
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = base.AddValues(right, left);
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                // The base returns a boxed double, so the result is unboxed as double before
                // negating.
                object result = -(double)base.SubtractValues(right, left);
                return result;
            }
            /// <summary>
            /// Converting a String value to Double parses it and writes the parsed double back into
            /// the source.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = new ValueWrapper((object)(ParseDouble(source)));
                return result;
            }
            
            public static ReversedDoubleParsingOperation Instance28 = new ReversedDoubleParsingOperation();
        }

        /// <summary>
        /// Long left, float right. The long is converted to float, so sums and differences carry
        /// only float precision.
        /// </summary>
        private sealed class LongFloatOperation : OperationBase
        {
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = (long)left.GetValue() + (Single)right.GetValue();
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                object result = (long)left.GetValue() - (Single)right.GetValue();
                return result;
            }
            public override int CompareValues(DynamicValue left, DynamicValue right)
            {
                // Reduces the float difference to -1, 0 or 1. Long 3 against 2.5f gives 0.5 and
                // therefore 1.
                Single difference = (Single)SubtractValues(left, right);
                int sign = difference == 0f ? 0 : difference > 0 ? 1 : -1;
                return sign;
            }
            /// <summary>
            /// Converts the long to float, which rounds magnitudes above 16777216 to the nearest
            /// representable float.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = new ValueWrapper((object)(Single)(long)source.GetValue());
                return result;
            }
            
            public static LongFloatOperation Instance = new LongFloatOperation();
        }

        /// <summary>
        /// Long left, double right. The long is widened to double, so results are doubles.
        /// </summary>
        private sealed class LongDoubleOperation : OperationBase
        {
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = (long)left.GetValue() + (double)right.GetValue();
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                object result = (long)left.GetValue() - (double)right.GetValue();
                return result;
            }
            public override int CompareValues(DynamicValue left, DynamicValue right)
            {
                // Long 4 against 4.5 gives -0.5, which is reported as -1.
                double difference = (double)SubtractValues(left, right);
                int sign = difference == 0d ? 0 : difference > 0d ? 1 : -1;
                return sign;
            }
            /// <summary>
            /// Widens the long to double, producing a new value with the Double kind.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = new ValueWrapper((object)(double)(long)source.GetValue());
                return result;
            }
            
            public static LongDoubleOperation Instance = new LongDoubleOperation();
        }

        /// <summary>
        /// Short left, int right. The short is promoted to int, so results are boxed ints.
        /// </summary>
        private sealed class ShortIntOperation : OperationBase
        {
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = (short)left.GetValue() + (int)right.GetValue();
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                object result = (short)left.GetValue() - (int)right.GetValue();
                return result;
            }
            public override int CompareValues(DynamicValue left, DynamicValue right)
            {
                // Short 7 against int 70000 gives -69993, which is reported as -1.
                int difference = (int)SubtractValues(left, right);
                int sign = difference == 0 ? 0 : difference > 0 ? 1 : -1;
                return sign;
            }
            /// <summary>
            /// Widens the short to int, producing a new value with the Int kind.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = new ValueWrapper((object)(int)(short)source.GetValue());
                return result;
            }
            
            public static ShortIntOperation Instance = new ShortIntOperation();
        }

        /// <summary>
        /// Short left, long right. The short is promoted to long, so results are boxed longs.
        /// </summary>
        private sealed class ShortLongOperation : OperationBase
        {
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = (short)left.GetValue() + (long)right.GetValue();
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                object result = (short)left.GetValue() - (long)right.GetValue();
                return result;
            }
            public override int CompareValues(DynamicValue left, DynamicValue right)
            {
                // The difference is unboxed as long, matching the promoted result type.
                long difference = (long)SubtractValues(left, right);
                int sign = difference == 0L ? 0 : difference > 0L ? 1 : -1;
                return sign;
            }
            /// <summary>
            /// Widens the short to long, producing a new value with the Long kind.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = new ValueWrapper((object)(long)(short)source.GetValue());
                return result;
            }
            
            public static ShortLongOperation Instance = new ShortLongOperation();
        }

        /// <summary>
        /// Int left, short right. The short is promoted to int, so results are boxed ints.
        /// </summary>
        private sealed class IntShortOperation : OperationBase
        {
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = (int)left.GetValue() + (short)right.GetValue();
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                object result = (int)left.GetValue() - (short)right.GetValue();
                return result;
            }
            public override int CompareValues(DynamicValue left, DynamicValue right)
            {
                // The int difference is held in a long before its sign is taken, which gives the
                // same sign as testing the int directly.
                long difference = (int)SubtractValues(left, right);
                int sign = difference == 0L ? 0 : difference > 0L ? 1 : -1;
                return sign;
            }
            /// <summary>
            /// Int to Short would narrow, so the int source is returned unchanged and keeps the Int
            /// kind.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = source;
                return result;
            }
            
            public static IntShortOperation Instance = new IntShortOperation();
        }

        /// <summary>
        /// Int left, long right. The int is promoted to long, so results are boxed longs.
        /// </summary>
        private sealed class IntLongOperation : OperationBase
        {
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = (int)left.GetValue() + (long)right.GetValue();
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                object result = (int)left.GetValue() - (long)right.GetValue();
                return result;
            }
            public override int CompareValues(DynamicValue left, DynamicValue right)
            {
                // Int 1 against 3000000000L gives -2999999999, which is reported as -1.
                long difference = (long)SubtractValues(left, right);
                int sign = difference == 0L ? 0 : difference > 0L ? 1 : -1;
                return sign;
            }
            /// <summary>
            /// Widens the int to long, producing a new value with the Long kind.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = new ValueWrapper((object)(long)(int)source.GetValue());
                return result;
            }
            
            public static IntLongOperation Instance = new IntLongOperation();
        }
        
        /// <summary>
        /// Long left, short right. The short is promoted to long, so results are boxed longs.
        /// </summary>
        private sealed class LongShortOperation : OperationBase
        {
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = (long)left.GetValue() + (short)right.GetValue();
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                object result = (long)left.GetValue() - (short)right.GetValue();
                return result;
            }
            public override int CompareValues(DynamicValue left, DynamicValue right)
            {
                long difference = (long)SubtractValues(left, right);
                int sign = difference == 0L ? 0 : difference > 0L ? 1 : -1;
                return sign;
            }
            /// <summary>
            /// Long to Short would narrow, so the long source is returned unchanged.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = source;
                return result;
            }
            
            public static LongShortOperation Instance = new LongShortOperation();
        }

        /// <summary>
        /// Long left, int right. The int is promoted to long, so results are boxed longs.
        /// </summary>
        private sealed class LongIntOperation : OperationBase
        {
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = (long)left.GetValue() + (int)right.GetValue();
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                object result = (long)left.GetValue() - (int)right.GetValue();
                return result;
            }
            public override int CompareValues(DynamicValue left, DynamicValue right)
            {
                long difference = (long)SubtractValues(left, right);
                int sign = difference == 0L ? 0 : difference > 0L ? 1 : -1;
                return sign;
            }
            /// <summary>
            /// Long to Int would narrow, so the long source is returned unchanged.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = source;
                return result;
            }
            
            public static LongIntOperation Instance = new LongIntOperation();
        }

        /// <summary>
        /// Float left, short right. The short is promoted to float, so results are boxed floats.
        /// </summary>
        private sealed class FloatShortOperation : OperationBase
        {
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = (Single)left.GetValue() + (short)right.GetValue();
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                object result = (Single)left.GetValue() - (short)right.GetValue();
                return result;
            }
            public override int CompareValues(DynamicValue left, DynamicValue right)
            {
                Single difference = (Single)SubtractValues(left, right);
                int sign = difference == 0 ? 0 : difference > 0 ? 1 : -1;
                return sign;
            }
            /// <summary>
            /// Single to Short would narrow, so the float source is returned unchanged.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = source;
                return result;
            }
            
            public static FloatShortOperation Instance = new FloatShortOperation();
        }

        /// <summary>
        /// Float left, int right. The int is converted to float before the arithmetic, so results
        /// are boxed floats.
        /// </summary>
        private sealed class FloatIntOperation : OperationBase
        {
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = (Single)left.GetValue() + (int)right.GetValue();
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                object result = (Single)left.GetValue() - (int)right.GetValue();
                return result;
            }
            public override int CompareValues(DynamicValue left, DynamicValue right)
            {
                Single difference = (Single)SubtractValues(left, right);
                int sign = difference == 0 ? 0 : difference > 0 ? 1 : -1;
                return sign;
            }
            /// <summary>
            /// Single to Int would narrow, so the float source is returned unchanged.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = source;
                return result;
            }
            
            public static FloatIntOperation Instance = new FloatIntOperation();
        }

        /// <summary>
        /// Double left, short right. The short widens exactly to double.
        /// </summary>
        private sealed class DoubleShortOperation : OperationBase
        {
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = (double)left.GetValue() + (short)right.GetValue();
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                object result = (double)left.GetValue() - (short)right.GetValue();
                return result;
            }
            public override int CompareValues(DynamicValue left, DynamicValue right)
            {
                double difference = (double)SubtractValues(left, right);
                int sign = difference == 0d ? 0 : difference > 0d ? 1 : -1;
                return sign;
            }
            /// <summary>
            /// Double to Short would narrow, so the double source is returned unchanged.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = source;
                return result;
            }
            
            public static DoubleShortOperation Instance = new DoubleShortOperation();
        }

        /// <summary>
        /// Double left, int right. The int widens exactly to double, so 2.5 against int 2 gives
        /// 0.5, which is reported as 1.
        /// </summary>
        private sealed class DoubleIntOperation : OperationBase
        {
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = (double)left.GetValue() + (int)right.GetValue();
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                object result = (double)left.GetValue() - (int)right.GetValue();
                return result;
            }
            public override int CompareValues(DynamicValue left, DynamicValue right)
            {
                double difference = (double)SubtractValues(left, right);
                int sign = difference == 0d ? 0 : difference > 0d ? 1 : -1;
                return sign;
            }
            /// <summary>
            /// Double to Int would narrow, so the double source is returned unchanged.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = source;
                return result;
            }
            
            public static DoubleIntOperation Instance = new DoubleIntOperation();
        }

        /// <summary>
        /// Float left, long right. The long is converted to float, so large longs are rounded
        /// before the subtraction.
        /// </summary>
        private sealed class FloatLongOperation : OperationBase
        {
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = (Single)left.GetValue() + (long)right.GetValue();
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                object result = (Single)left.GetValue() - (long)right.GetValue();
                return result;
            }
            public override int CompareValues(DynamicValue left, DynamicValue right)
            {
                Single difference = (Single)SubtractValues(left, right);
                int sign = difference == 0 ? 0 : difference > 0 ? 1 : -1;
                return sign;
            }
            /// <summary>
            /// Single to Long returns the float source unchanged.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = source;
                return result;
            }
            
            public static FloatLongOperation Instance = new FloatLongOperation();
        }

        /// <summary>
        /// Double left, long right. The long is widened to double before the arithmetic.
        /// </summary>
        private sealed class DoubleLongOperation : OperationBase
        {
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = (double)left.GetValue() + (long)right.GetValue();
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                object result = (double)left.GetValue() - (long)right.GetValue();
                return result;
            }
            public override int CompareValues(DynamicValue left, DynamicValue right)
            {
                double difference = (double)SubtractValues(left, right);
                int sign = difference == 0d ? 0 : difference > 0d ? 1 : -1;
                return sign;
            }
            /// <summary>
            /// Double to Long would narrow, so the double source is returned unchanged.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = source;
                return result;
            }
            
            public static DoubleLongOperation Instance = new DoubleLongOperation();
        }

        /// <summary>
        /// Double left, float right. The float widens exactly, but 0.1f is about 0.10000000149 as a
        /// double, so double 0.1 minus float 0.1f is about -1.49e-9, which is reported as -1.
        /// </summary>
        private sealed class DoubleFloatOperation : OperationBase
        {
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = (double)left.GetValue() + (Single)right.GetValue();
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                object result = (double)left.GetValue() - (Single)right.GetValue();
                return result;
            }
            public override int CompareValues(DynamicValue left, DynamicValue right)
            {
                double difference = (double)SubtractValues(left, right);
                int sign = difference == 0d ? 0 : difference > 0d ? 1 : -1;
                return sign;
            }
            /// <summary>
            /// Double to Single would narrow, so the double source is returned unchanged.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = source;
                return result;
            }
            
            public static DoubleFloatOperation Instance = new DoubleFloatOperation();
        }

        /// <summary>
        /// Float left, double right. The float is widened to double, so results are boxed doubles.
        /// </summary>
        private sealed class FloatDoubleOperation : OperationBase
        {
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = (Single)left.GetValue() + (double)right.GetValue();
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                object result = (Single)left.GetValue() - (double)right.GetValue();
                return result;
            }
            public override int CompareValues(DynamicValue left, DynamicValue right)
            {
                double difference = (double)SubtractValues(left, right);
                int sign = difference == 0d ? 0 : difference > 0d ? 1 : -1;
                return sign;
            }
            /// <summary>
            /// Widens the float to double, producing a new value with the Double kind.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = new ValueWrapper((object)(double)(Single)source.GetValue());
                return result;
            }
            
            public static FloatDoubleOperation Instance = new FloatDoubleOperation();
        }

        /// <summary>
        /// Two decimals. Decimal arithmetic throws OverflowException when a result is outside the
        /// decimal range instead of wrapping.
        /// </summary>
        private class DecimalOperation : OperationBase
        {
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = (decimal)left.GetValue() + (decimal)right.GetValue();
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                object result = (decimal)left.GetValue() - (decimal)right.GetValue();
                return result;
            }
            public override int CompareValues(DynamicValue left, DynamicValue right)
            {
                // Compares the difference against zero and returns -1, 0 or 1. The decimal
                // subclasses inherit this and reach their own SubtractValues through the virtual
                // call.
                decimal difference = (decimal)SubtractValues(left, right);
                int sign = difference > new decimal(0) ? 1 : difference < new decimal(0) ? -1 : 0;
                return sign;
            }
            /// <summary>
            /// Decimal to Decimal returns the source unchanged.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = source;
                return result;
            }
            
            public static DecimalOperation Instance = new DecimalOperation();
        }
        
        /// <summary>
        /// Decimal left, long right. new decimal(long) represents every long exactly.
        /// </summary>
        private class DecimalLongOperation : DecimalOperation
        {
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = (decimal)left.GetValue() + new decimal((long)right.GetValue());
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                object result = (decimal)left.GetValue() - new decimal((long)right.GetValue());
                return result;
            }
            /// <summary>
            /// Decimal to Long would narrow, so the decimal source is returned unchanged.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = source;
                return result;
            }
            
            public static DecimalLongOperation Instance21 = new DecimalLongOperation();
        }

        /// <summary>
        /// Long left, decimal right. The operands are swapped into the decimal-first base, so long
        /// 5 minus 1.5m gives -(1.5 - 5) = 3.5. The inherited CompareValues calls this
        /// SubtractValues, which keeps the sign right.
        /// </summary>
        private sealed class ReversedDecimalLongOperation : DecimalLongOperation
        {
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = base.AddValues(right, left);
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                object result = -(decimal)base.SubtractValues(right, left);
                return result;
            }
            /// <summary>
            /// Converts a long exactly into decimal, producing a new value with the Decimal kind.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = new ValueWrapper((object)(new decimal((long)source.GetValue())));
                return result;
            }
            
            public static ReversedDecimalLongOperation Instance22 = new ReversedDecimalLongOperation();
        }
        
        /// <summary>
        /// Decimal left, short right. The short is widened through int into an exact decimal.
        /// </summary>
        private class DecimalShortOperation : DecimalOperation
        {
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = (decimal)left.GetValue() + new decimal((int)(short)right.GetValue());
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                object result = (decimal)left.GetValue() - new decimal((int)(short)right.GetValue());
                return result;
            }
            /// <summary>
            /// Decimal to Short would narrow, so the decimal source is returned unchanged.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = source;
                return result;
            }
            
            public static DecimalShortOperation Instance24 = new DecimalShortOperation();
        }
        
        /// <summary>
        /// Decimal left, int right. The int converts exactly into decimal.
        /// </summary>
        private class DecimalIntOperation : DecimalOperation
        {
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = (decimal)left.GetValue() + new decimal((int)right.GetValue());
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                object result = (decimal)left.GetValue() - new decimal((int)right.GetValue());
                return result;
            }
            /// <summary>
            /// Decimal to Int would narrow, so the decimal source is returned unchanged.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = source;
                return result;
            }
            
            public static DecimalIntOperation Instance19 = new DecimalIntOperation();
        }
        
        /// <summary>
        /// Short left, decimal right. The operands are swapped and subtraction is negated, so short
        /// 2 minus 0.5m gives 1.5.
        /// </summary>
        private sealed class ReversedDecimalShortOperation : DecimalShortOperation
        {
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = base.AddValues(right, left);
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                object result = -(decimal)base.SubtractValues(right, left);
                return result;
            }
            /// <summary>
            /// Converts a short exactly into decimal through int.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = new ValueWrapper((object)(new decimal((int)(short)source.GetValue())));
                return result;
            }
            
            public static ReversedDecimalShortOperation Instance26 = new ReversedDecimalShortOperation();
        }

        /// <summary>
        /// Int left, decimal right. The operands are swapped and subtraction is negated, so int 10
        /// minus 2.25m gives 7.75.
        /// </summary>
        private sealed class ReversedDecimalIntOperation : DecimalIntOperation
        {
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = base.AddValues(right, left);
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                object result = -(decimal)base.SubtractValues(right, left);
                return result;
            }
            /// <summary>
            /// Converts an int exactly into decimal.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = new ValueWrapper((object)(new decimal((int)source.GetValue())));
                return result;
            }
            
            public static ReversedDecimalIntOperation Instance23 = new ReversedDecimalIntOperation();
        }

        /// <summary>
        /// Decimal left, float right. new decimal(float) keeps at most seven significant digits,
        /// and it throws OverflowException for NaN, infinity or values outside the decimal range.
        /// </summary>
        private class DecimalFloatOperation : DecimalOperation
        {
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = (decimal)left.GetValue() + new decimal((Single)right.GetValue());
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                object result = (decimal)left.GetValue() - new decimal((Single)right.GetValue());
                return result;
            }
            /// <summary>
            /// Decimal to Single returns the decimal source unchanged.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = source;
                return result;
            }
            
            public static DecimalFloatOperation Instance20 = new DecimalFloatOperation();
        }
        
        /// <summary>
        /// Float left, decimal right. The operands are swapped and subtraction is negated, so the
        /// float goes through the same seven-digit decimal conversion.
        /// </summary>
        private sealed class ReversedDecimalFloatOperation : DecimalFloatOperation
        {
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = base.AddValues(right, left);
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                object result = -(decimal)base.SubtractValues(right, left);
                return result;
            }
            /// <summary>
            /// Converts a float to decimal, with the same rounding and overflow behaviour as the
            /// base class.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = new ValueWrapper((object)(new decimal((Single)source.GetValue())));
                return result;
            }
            
            public static ReversedDecimalFloatOperation Instance27 = new ReversedDecimalFloatOperation();
        }
        
        /// <summary>
        /// Decimal left, double right. new decimal(double) keeps at most fifteen significant digits
        /// and throws OverflowException for NaN, infinity or out-of-range values.
        /// </summary>
        private class DecimalDoubleOperation : DecimalOperation
        {
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = (decimal)left.GetValue() + new decimal((double)right.GetValue());
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                object result = (decimal)left.GetValue() - new decimal((double)right.GetValue());
                return result;
            }
            /// <summary>
            /// Decimal to Double returns the decimal source unchanged.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = source;
                return result;
            }
            
            public static DecimalDoubleOperation Instance25 = new DecimalDoubleOperation();
        }

        /// <summary>
        /// Double left, decimal right. The operands are swapped and subtraction is negated, so
        /// double 4.0 minus 1m gives 3.
        /// </summary>
        private sealed class ReversedDecimalDoubleOperation : DecimalDoubleOperation
        {
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = base.AddValues(right, left);
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                object result = -(decimal)base.SubtractValues(right, left);
                return result;
            }
            /// <summary>
            /// Converts a double to decimal, with the same fifteen-digit rounding and overflow
            /// rules.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = new ValueWrapper((object)(new decimal((double)source.GetValue())));
                return result;
            }
            
            public static ReversedDecimalDoubleOperation Instance41 = new ReversedDecimalDoubleOperation();
        }
        
        /// <summary>
        /// Decimal left, string right. The string is parsed with decimal.Parse under the current
        /// culture.
        /// </summary>
        private class DecimalParsingOperation : DecimalOperation
        {
            /// <summary>
            /// Follows the ParseShort pattern: parse, then WriteBack, and on failure rethrow with a
            /// "Parsing error " message and no inner exception.
            /// </summary>
            protected decimal ParseDecimal(DynamicValue source)
            {
                try
                {
                    decimal parsed = decimal.Parse(source.GetValue().ToString());
                    source.WriteBack(parsed);
                    return parsed;
                }
                catch (Exception ex)
                {
                    throw new Exception("Parsing error " + ex.Message);
                }
            }
            /// <summary>
            /// Decimal 1m plus "2.5" returns 3.5m under a culture that uses a point as its
            /// separator.
            /// </summary>
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = (decimal)left.GetValue() + ParseDecimal(right);
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                object result = (decimal)left.GetValue() - ParseDecimal(right);
                return result;
            }
            /// <summary>
            /// Decimal to String is not converted. The decimal source comes back unchanged.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = source;
                return result;
            }
            
            public static DecimalParsingOperation Instance29 = new DecimalParsingOperation();
        }
        
        /// <summary>
        /// String left, decimal right. The operands are swapped, so "2.5" plus 1m gives 3.5m, and
        /// "2.5" minus 1m gives -(1 - 2.5) = 1.5m.
        /// </summary>
        private sealed class ReversedDecimalParsingOperation : DecimalParsingOperation
        {
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = base.AddValues(right, left);
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                object result = -(decimal)base.SubtractValues(right, left);
                return result;
            }
            /// <summary>
            /// Converting a String value to Decimal parses it and writes the parsed decimal back
            /// into the source.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = new ValueWrapper((object)(ParseDecimal(source)));
                return result;
            }
            
            public static ReversedDecimalParsingOperation Instance30 = new ReversedDecimalParsingOperation();
        }
        
        /// <summary>
        /// Decimal left, boolean right. The decimal difference is cast to int, which truncates it,
        /// so 2.7m against true gives 1.
        /// </summary>
        private class DecimalBooleanOperation : BooleanOperationBase
        {
            public override int CompareValues(DynamicValue left, DynamicValue right)
            {
                decimal leftNumber = (decimal)left.GetValue();
                decimal rightNumber = ((bool)right.GetValue() == true) ? new decimal(1) : new decimal(0);
                int difference = (int)(leftNumber - rightNumber);
                return difference;
            }
            /// <summary>
            /// Compares with 1 by value, so 1.0m and 1.00m both give true, and every other decimal
            /// gives false.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                bool isOne = decimal.Compare((decimal)source.GetValue(), new decimal(1)) == 0;
                DynamicValue result = new ValueWrapper((object)isOne);
                return result;
            }
            
            public static DecimalBooleanOperation Instance = new DecimalBooleanOperation();
        }

        /// <summary>
        /// Boolean left, decimal right. The operands are swapped and the result negated, so false
        /// against 3m gives -(3 - 0) = -3.
        /// </summary>
        private sealed class SwappedDecimalBooleanOperation : DecimalBooleanOperation
        {
            public override int CompareValues(DynamicValue left, DynamicValue right)
            {
                int order = -(base.CompareValues(right, left));
                return order;
            }
            /// <summary>
            /// Boolean to Decimal is not converted. The boolean source comes back unchanged.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = source;
                return result;
            }

            public static SwappedDecimalBooleanOperation Instance34 = new SwappedDecimalBooleanOperation();
        }
        
        /// <summary>
        /// Two bytes. C# promotes both to int, so 3 minus 5 gives the int -2 instead of wrapping,
        /// and the sum of two bytes is an Int-kind value.
        /// </summary>
        private class ByteOperation : OperationBase
        {
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = (byte)left.GetValue() + (byte)right.GetValue();
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                object result = (byte)left.GetValue() - (byte)right.GetValue();
                return result;
            }
            public override int CompareValues(DynamicValue left, DynamicValue right)
            {
                // Unboxes as int because of that promotion. ByteParsingOperation inherits this and
                // reaches its own SubtractValues through the virtual call.
                int difference = (int)SubtractValues(left, right);
                int sign = difference == 0 ? 0 : difference > 0 ? 1 : -1;
                return sign;
            }
            /// <summary>
            /// Byte to Byte returns the source unchanged.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = source;
                return result;
            }
            
            public static ByteOperation Instance = new ByteOperation();
        }

        /// <summary>
        /// Byte left, short right. Both are promoted to int, so results are boxed ints.
        /// </summary>
        private class ByteShortOperation : OperationBase
        {
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = (byte)left.GetValue() + (short)right.GetValue();
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                object result = (byte)left.GetValue() - (short)right.GetValue();
                return result;
            }
            public override int CompareValues(DynamicValue left, DynamicValue right)
            {
                int difference = (int)SubtractValues(left, right);
                int sign = difference == 0 ? 0 : difference > 0 ? 1 : -1;
                return sign;
            }
            /// <summary>
            /// Widens the byte to short, producing a new value with the Short kind.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = new ValueWrapper((object)(Int16)(byte)source.GetValue());
                return result;
            }
            
            public static ByteShortOperation Instance = new ByteShortOperation();
        }
        
        /// <summary>
        /// Byte left, int right. The byte is promoted to int, so byte 0 against int -1 gives 1.
        /// </summary>
        private class ByteIntOperation : OperationBase
        {
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = (byte)left.GetValue() + (int)right.GetValue();
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                object result = (byte)left.GetValue() - (int)right.GetValue();
                return result;
            }
            public override int CompareValues(DynamicValue left, DynamicValue right)
            {
                int difference = (int)SubtractValues(left, right);
                int sign = difference == 0 ? 0 : difference > 0 ? 1 : -1;
                return sign;
            }
            /// <summary>
            /// Widens the byte to int, producing a new value with the Int kind.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = new ValueWrapper((object)(int)(byte)source.GetValue());
                return result;
            }
            
            public static ByteIntOperation Instance = new ByteIntOperation();
        }
        
        /// <summary>
        /// Byte left, long right. The byte is promoted to long, so results are boxed longs.
        /// </summary>
        private class ByteLongOperation : OperationBase
        {
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = (byte)left.GetValue() + (long)right.GetValue();
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                object result = (byte)left.GetValue() - (long)right.GetValue();
                return result;
            }
            public override int CompareValues(DynamicValue left, DynamicValue right)
            {
                long difference = (long)SubtractValues(left, right);
                int sign = difference == 0L ? 0 : difference > 0L ? 1 : -1;
                return sign;
            }
            /// <summary>
            /// Widens the byte to long, producing a new value with the Long kind.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = new ValueWrapper((object)(long)(Byte)source.GetValue());
                return result;
            }
            
            public static ByteLongOperation Instance = new ByteLongOperation();
        }

        /// <summary>
        /// Byte left, float right. The byte is converted exactly to float.
        /// </summary>
        private class ByteFloatOperation : OperationBase
        {
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = (byte)left.GetValue() + (Single)right.GetValue();
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                object result = (byte)left.GetValue() - (Single)right.GetValue();
                return result;
            }
            public override int CompareValues(DynamicValue left, DynamicValue right)
            {
                Single difference = (Single)SubtractValues(left, right);
                int sign = difference == 0 ? 0 : difference > 0 ? 1 : -1;
                return sign;
            }
            /// <summary>
            /// Widens the byte to float, producing a new value with the Single kind.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = new ValueWrapper((object)(Single)(byte)source.GetValue());
                return result;
            }
            
            public static ByteFloatOperation Instance = new ByteFloatOperation();
        }

        /// <summary>
        /// Byte left, double right. The byte is converted exactly to double.
        /// </summary>
        private class ByteDoubleOperation : OperationBase
        {
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = (byte)left.GetValue() + (double)right.GetValue();
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                object result = (byte)left.GetValue() - (double)right.GetValue();
                return result;
            }
            public override int CompareValues(DynamicValue left, DynamicValue right)
            {
                double difference = (double)SubtractValues(left, right);
                int sign = difference == 0 ? 0 : difference > 0 ? 1 : -1;
                return sign;
            }
            /// <summary>
            /// Widens the byte to double, producing a new value with the Double kind.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = new ValueWrapper((object)(double)(Byte)source.GetValue());
                return result;
            }
            
            public static ByteDoubleOperation Instance = new ByteDoubleOperation();
        }
        
        /// <summary>
        /// Short left, byte right. The operands are swapped into ByteShortOperation and subtraction
        /// is negated, so short 300 minus byte 4 gives -(4 - 300) = 296.
        /// </summary>
        private sealed class ReversedByteShortOperation : ByteShortOperation
        {
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = base.AddValues(right, left);
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                // The base returns a boxed int because byte minus short promotes to int.
                object result = -(int)base.SubtractValues(right, left);
                return result;
            }
            /// <summary>
            /// Short to Byte would narrow, so the short source is returned unchanged.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = source;
                return result;
            }
            
            public static ReversedByteShortOperation Instance38 = new ReversedByteShortOperation();
        }
        
        /// <summary>
        /// Int left, byte right. The operands are swapped and subtraction is negated, so int 9
        /// minus byte 2 gives 7.
        /// </summary>
        private sealed class ReversedByteIntOperation : ByteIntOperation
        {
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = base.AddValues(right, left);
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                object result = -(int)base.SubtractValues(right, left);
                return result;
            }
            /// <summary>
            /// Int to Byte would narrow, so the int source is returned unchanged.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = source;
                return result;
            }
            
            public static ReversedByteIntOperation Instance36 = new ReversedByteIntOperation();
        }

        /// <summary>
        /// Long left, byte right. The operands are swapped and subtraction is negated, with the
        /// base result unboxed as long.
        /// </summary>
        private sealed class ReversedByteLongOperation : ByteLongOperation
        {
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = base.AddValues(right, left);
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                object result = -((long)base.SubtractValues(right, left));
                return result;
            }
            /// <summary>
            /// Long to Byte would narrow, so the long source is returned unchanged.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = source;
                return result;
            }
            
            public static ReversedByteLongOperation Instance42 = new ReversedByteLongOperation();
        }

        /// <summary>
        /// Float left, byte right. The operands are swapped and subtraction is negated, so 2.5f
        /// minus byte 1 gives 1.5.
        /// </summary>
        private sealed class ReversedByteFloatOperation : ByteFloatOperation
        {
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = base.AddValues(right, left);
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                object result = -(Single)base.SubtractValues(right, left);
                return result;
            }
            /// <summary>
            /// Single to Byte would narrow, so the float source is returned unchanged.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = source;
                return result;
            }
            
            public static ReversedByteFloatOperation Instance39 = new ReversedByteFloatOperation();
        }

        /// <summary>
        /// Double left, byte right. The operands are swapped and subtraction is negated, with the
        /// base result unboxed as double.
        /// </summary>
        private sealed class ReversedByteDoubleOperation : ByteDoubleOperation
        {
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = base.AddValues(right, left);
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                object result = -(double)base.SubtractValues(right, left);
                return result;
            }
            /// <summary>
            /// Double to Byte would narrow, so the double source is returned unchanged.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = source;
                return result;
            }
            
            public static ReversedByteDoubleOperation Instance31 = new ReversedByteDoubleOperation();
        }

        /// <summary>
        /// Decimal left, byte right; this is the Decimal row's Byte column. The byte is widened
        /// through int into an exact decimal.
        /// </summary>
        private class ByteDecimalOperation : DecimalOperation
        {
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = (decimal)left.GetValue() + new decimal((int)(Byte)right.GetValue());
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                object result = (decimal)left.GetValue() - new decimal((int)(Byte)right.GetValue());
                return result;
            }
            /// <summary>
            /// Decimal to Byte would narrow, so the decimal source is returned unchanged.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = source;
                return result;
            }
            
            public static ByteDecimalOperation Instance32 = new ByteDecimalOperation();
        }
        
        /// <summary>
        /// Byte left, decimal right; this is the Byte row's Decimal column. The operands are
        /// swapped and subtraction is negated, so byte 5 minus 0.5m gives 4.5.
        /// </summary>
        private sealed class ReversedByteDecimalOperation : ByteDecimalOperation
        {
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = base.AddValues(right, left);
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                object result = -(decimal)base.SubtractValues(right, left);
                return result;
            }
            /// <summary>
            /// Converts a byte exactly into decimal, so 200 becomes 200m.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                decimal converted = new decimal((int)(Byte)source.GetValue());
                DynamicValue result = new ValueWrapper((object)converted);
                return result;
            }
            
            public static ReversedByteDecimalOperation Instance33 = new ReversedByteDecimalOperation();
        }
        
        /// <summary>
        /// Byte left, string right. Text outside 0 to 255, such as "256" or "-1", fails Byte.Parse
        /// and becomes a parsing error.
        /// </summary>
        private class ByteParsingOperation : ByteOperation
        {
            /// <summary>
            /// Follows the ParseShort pattern: parse, then WriteBack, and on failure rethrow with a
            /// "Parsing error " message and no inner exception.
            /// </summary>
            protected Byte ParseByte(DynamicValue source)
            {
                try
                {
                    Byte parsed = Byte.Parse(source.GetValue().ToString());
                    source.WriteBack(parsed);
                    return parsed;
                }
                catch (Exception ex)
                {
                    throw new Exception("Parsing error " + ex.Message);
                }
            }
            /// <summary>
            /// Byte 200 plus "100" returns the int 300, because byte arithmetic promotes to int.
            /// </summary>
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = (byte)left.GetValue() + this.ParseByte(right);
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                object result = (byte)left.GetValue() - this.ParseByte(right);
                return result;
            }
            /// <summary>
            /// Byte to String is not converted. The byte source comes back unchanged.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = source;
                return result;
            }
            
            public static ByteParsingOperation Instance35 = new ByteParsingOperation();
        }
        
        /// <summary>
        /// String left, byte right. The operands are swapped and subtraction is negated, so "10"
        /// minus byte 3 gives -(3 - 10) = 7.
        /// </summary>
        private sealed class ReversedByteParsingOperation : ByteParsingOperation
        {
            public override object AddValues(DynamicValue left, DynamicValue right)
            {
                object result = base.AddValues(right, left);
                return result;
            }
            public override object SubtractValues(DynamicValue left, DynamicValue right)
            {
                // The base returns a boxed int because byte minus byte promotes to int.
                object result = -(int)base.SubtractValues(right, left);
                return result;
            }
            /// <summary>
            /// Converting a String value to Byte parses it and writes the parsed byte back into the
            /// source.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = new ValueWrapper((object)(this.ParseByte(source)));
                return result;
            }
            
            public static ReversedByteParsingOperation Instance37 = new ReversedByteParsingOperation();
        }
        
        /// <summary>
        /// Byte left, boolean right. true counts as 1, so byte 0 against true gives -1.
        /// </summary>
        private class ByteBooleanOperation : BooleanOperationBase
        {
            public override int CompareValues(DynamicValue left, DynamicValue right)
            {
                Byte leftNumber = (Byte)left.GetValue();
                Byte rightNumber = ((bool)right.GetValue() == true) ? (Byte)1 : (Byte)0;
                int difference = leftNumber - rightNumber;
                return difference;
            }
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                // Any non-zero byte becomes true, so 2 gives true, whereas the other numeric kinds
                // turn only 1 into true.
                DynamicValue result = new ValueWrapper((object)((Byte)source.GetValue() != 0));
                return result;
            }
            
            public static ByteBooleanOperation Instance = new ByteBooleanOperation();
        }
        
        /// <summary>
        /// Boolean left, byte right. The operands are swapped and the result negated, so true
        /// against byte 3 gives -(3 - 1) = -2.
        /// </summary>
        private sealed class ReversedByteBooleanOperation : ByteBooleanOperation
        {
            public override int CompareValues(DynamicValue left, DynamicValue right)
            {
                int order = -(base.CompareValues(right, left));
                return order;
            }
            /// <summary>
            /// Boolean to Byte is not converted. The boolean source comes back unchanged.
            /// </summary>
            public override DynamicValue ConvertValue(DynamicValue source, int typeCode)
            {
                DynamicValue result = source;
                return result;
            }
            
            public static ReversedByteBooleanOperation Instance40 = new ReversedByteBooleanOperation();
        }
        
        /// <summary>
        /// A closed set of eleven instances whose ordinals index operations. The private
        /// constructor is not accessible even to ValueBase, so only the instances declared below
        /// exist.
        /// </summary>
        public sealed class ValueKind : IComparable<ValueKind>
        {
            private int ordinal = 0;
            /// <summary>
            /// Declared before the instances, and static initializers run in textual order, so Byte
            /// gets 0, Short 1, and so on up to Null at 10. Reordering these fields shifts every
            /// ordinal and misaligns the table.
            /// </summary>
            private static int counter = 0;
            private ValueKind()
            {
                // Post-increment stores the current count as this ordinal, then advances the
                // counter for the next instance.
                ordinal = counter++;
            }
            public int GetOrdinal()
            {
                int result = ordinal;
                return result;
            }
            public int CompareTo(ValueKind other)
            {
                // Orders kinds by declaration position, so Int (2) against Double (5) gives -3.
                int result = ordinal - other.ordinal;
                return result;
            }

            public static ValueKind Byte = new ValueKind();
            public static ValueKind Short = new ValueKind();
            public static ValueKind Int = new ValueKind();
            public static ValueKind Long = new ValueKind();
            public static ValueKind Single = new ValueKind();
            public static ValueKind Double = new ValueKind();
            public static ValueKind String = new ValueKind();
            public static ValueKind Boolean = new ValueKind();
            public static ValueKind DateTime = new ValueKind();
            public static ValueKind Decimal = new ValueKind();
            /// <summary>
            /// Last ordinal, 10. KindOf gives it both to null values and to values of unrecognised
            /// types.
            /// </summary>
            public static ValueKind Null = new ValueKind();
        }
        
        /// <summary>
        /// Shared default wrappers, created once when the class is first used. DefaultValueFor
        /// hands out these same instances on every call.
        /// </summary>
        private sealed class DefaultValues
        {
            public static DynamicValue ZeroByte = new ValueWrapper((object)(Byte)0);
            public static DynamicValue ZeroShort = new ValueWrapper((object)(Int16)0);
            public static DynamicValue ZeroInt = new ValueWrapper((object)0);
            public static DynamicValue ZeroLong = new ValueWrapper((object)0L);
            public static DynamicValue ZeroFloat = new ValueWrapper((object)0f);
            public static DynamicValue ZeroDouble = new ValueWrapper((object)0d);
            public static DynamicValue EmptyString = new ValueWrapper((object)"");
            public static DynamicValue TrueValue = new ValueWrapper((object)true);
            /// <summary>
            /// DateTime.Now is read once, when this class is first initialised, so every later
            /// request for a date default gets that same moment rather than the time of the call.
            /// </summary>
            public static DynamicValue CurrentTime = new ValueWrapper((object)DateTime.Now);
            public static DynamicValue ZeroDecimal = new ValueWrapper((object)new decimal(0));
            /// <summary>
            /// A wrapper around null. It is a separate object from the ConstantValue.Null that
            /// Divide returns.
            /// </summary>
            public static DynamicValue NullValue = new ValueWrapper((object)null);
        }
    }

}
