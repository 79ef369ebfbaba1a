using System;
using System.Collections;
using Asn1Codec;
using EvdeFen.Functions;
using EvdeFen.Sql;

namespace EvdeFen.Functions
{
    using System;

    public partial class ABS : DbFunction
    {
        public ABS()
            : base("ABS", 8, 1, 1)
        {
        }

        public override object Evaluate(object[] parameters)
        {
            CheckParameters(parameters);
            double a;
            object b;
            bool c = !(parameters[0] == null);
            if (!c)
            {
                throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("You must set one parameter.", new object[0]),
                          new object[0]);
            }

            a = DbFunction.Converter.GetValueAsDouble(parameters[0], 0);
            b = System.Math.Abs(a);
            return b;
        }
    }
}

namespace EvdeFen.Functions
{
    public partial class ACOS : DbFunction
    {
        public ACOS()
            : base("ACOS", 8, 1, 1)
        {
        }

        public override object Evaluate(object[] parameters)
        {
            CheckParameters(parameters);
            float a;
            object b;
            bool c = !(parameters[0] == null);
            if (!c)
            {
                throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("The parameter is not a valid value.", new object[0]),
                          new object[0]);
            }

            // The fallback -2 lies outside [-1, 1], so a value that cannot be converted yields
            // null instead of a result.
            a = DbFunction.Converter.GetValueAsFloat(parameters[0], (float) -2);
            // Inputs outside [-1, 1] give null rather than an error, e.g. 1.5 gives null and -1 is
            // accepted.
            c = !(((float) -1) > a) && !(a > 1);
            if (!c)
            {
                b = null;
            }
            else
            {
                b = Asn1Codec.MathHelper.ComputeInverse(a, 'ē', 294);
            }

            return b;
        }

    }
}

namespace EvdeFen.Functions
{
    using System;

    public partial class ASCII : DbFunction
    {
        public ASCII()
            : base("ASCII", 11, 1, 1)
        {
        }

        public override object Evaluate(object[] parameters)
        {
            CheckParameters(parameters);
            // An empty string gives 0, and otherwise only the first character's code is returned,
            // e.g. "AB" gives the code of 'A'.
            string a = DbFunction.Converter.GetValueAsString(parameters[0], "\0");
            int c;
            if (Asn1Codec.ValueHelper.MeasureStringLength<string>(a, 650, 671) <= 0)
            {
                c = 0;
            }
            else
            {
                c = Asn1Codec.ColumnVisitor.ReadCharAt<string>(a, 0, 'ɫ', 'Ȅ');
            }

            object b = c;
            return b;
        }


        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        internal struct NameSet
        {
            internal TypedStack<string> Names;
            internal TypedHashtable<string, TypedStack<string>> NameMap;
        }
    }
}

namespace EvdeFen.Functions
{
    using System;

    public partial class ASIN : DbFunction
    {
        public ASIN()
            : base("ASIN", 8, 1, 1)
        {
        }

        public override object Evaluate(object[] parameters)
        {
            CheckParameters(parameters);
            double a;
            object b;
            bool c = !(parameters[0] == null);
            if (!c)
            {
                throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("The parameter is not a valid value.", new object[0]),
                          new object[0]);
            }

            a = DbFunction.Converter.GetValueAsDouble(parameters[0], 0);
            b = Asn1Codec.MathHelper.ComputeInverse(a, 'Ȍ', 570);
            return b;
        }

        internal sealed class Metadata
        {
            internal string Title;
            internal string Caption;
            internal string Hint;
            internal string Description;
            internal int Width;
            internal EntryList Info;
            internal string Tag;

            internal Metadata()
            {
            }
        }
    }
}

namespace EvdeFen.Functions
{
    public class ATAN : DbFunction
    {
        public ATAN()
            : base("ATAN", 8, 1, 1)
        {
        }

        public override object Evaluate(object[] parameters)
        {
            CheckParameters(parameters);
            double a;
            object b;
            bool c = !(parameters[0] == null);
            if (!c)
            {
                throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("The parameter is not a valid value.", new object[0]),
                          new object[0]);
            }

            a = DbFunction.Converter.GetValueAsDouble(parameters[0], 0);
            b = MelmeTro.includes.cron_rst.ComputeAngleValue(a, '˓', 652);
            return b;
        }

        internal sealed class Options
        {
            internal bool IsEnabled;
            internal bool IsReadOnly;
            internal bool IsRequired;
            internal bool IsHidden;
            internal bool IsDefault;
            internal string Label;
            internal bool IsVisible;
            internal EntryList Details;
            internal FunctionArgs Args;

            internal Options()
            {
            }
        }
    }
}

namespace EvdeFen.Functions
{
    public class ATAN2 : DbFunction
    {
        /// <summary>
        /// Takes exactly two arguments and hands them on unchanged to ATN2, which does the
        /// checking.
        /// </summary>
        public ATAN2()
            : base("ATAN2", 8, 2, 2)
        {
            Context = new ATN2();
        }

        public override object Evaluate(object[] parameters)
        {
            return Context.Evaluate(parameters);
        }
    }
}

namespace EvdeFen.Functions
{
    using System;

    public class ATN2 : DbFunction
    {
        public ATN2()
            : base("ATN2", 8, 2, 2)
        {
        }

        public override object Evaluate(object[] parameters)
        {
            CheckParameters(parameters);
            double a, b;
            object c;
            // Both arguments are required. A null in either one is an error rather than a null
            // result.
            bool d = parameters[0] != null && (parameters[1] != null);
            if (!d)
            {
                throw FunctionExceptions.Exception("Function",
                          FunctionExceptions.LocalizedMessage("The parameter is not a valid value.", new object[0]), new object[0]);
            }

            a = DbFunction.Converter.GetValueAsDouble(parameters[0], 0);
            b = DbFunction.Converter.GetValueAsDouble(parameters[1], 0);
            c = Asn1Codec.RsaPublicKeySpec.ComputeAngle(a, b, 424, 448);
            return c;
        }
    }
}
