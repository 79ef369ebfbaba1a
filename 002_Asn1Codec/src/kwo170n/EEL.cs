namespace kwo170n {
    using System.Security.Policy;

    /// <summary>
    /// YEAR hands the date string to one shared static EjH with no options.
    /// </summary>
    public class EEL : nZE, iw {
        private static EjH yearFormatter = new EjH();
        public override string Wq(string[] args) {
            if (args.Length != 1) {
                throw EkS.f("YEAR", "You must set one parameter.", new object[0]);
            }

            return (string)yearFormatter.lW(args[0], new string[0]);
        }

        public string Iq() {
            string info = @"<mirorel:info title='YEAR(date)' desc='Returns the integer that specifies the year of the specified date.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><input name='date' desc='The datetime string.' req=true/><output desc='The integer that specifies the year of the specified date.' xs:type='int'/></mirorel:info>";

            return info;
        }
    }
}
