using System;

namespace kwo170n {
    /// <summary>
    /// MONTH function; it checks for exactly one argument and delegates the date handling to the month formatter
    /// instance.
    /// </summary>
    public class EnE : TemplateFunctionBase, iw {
        public string Iq() {
            string getinfo = "<mirorel:info title='MONTH(date)' desc='Returns the integer that represents the month of the specified date.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='date' desc='The datetime string.' req=true/><output desc='The integer that represents the month of the specified date.' xs:type='int'/></mirorel:info>";
            return getinfo;
        }

        public override string Wq(string[] args)
        {
            if (args.Length != 1)
            {
                throw SqlFunctionMessages.f("MONTH", "You must set one parameter.");
            }

            // An empty option array is passed; any failure to parse the date is left to the formatter.
            return A.Format(args[0], new string[0]) as string;
        }

        private static MelmeTro.Formatters.month A = new MelmeTro.Formatters.month();
    }
}
