/*
 * Implements PI: Info describes a parameterless function returning a double, and Evaluate returns
 * the framework's pi constant as text.
 */
namespace SqlFunctions {
    using System;

    internal class PiFunction : FunctionBase, RssFormatterBase {
        public string Info() {
            string info = "<mirorel:info title='PI ( )' desc='Returns the constant value of pi.'><ns prefix=SqlMath        name=http://www.sqlfunctions.example/formatters/string /><output desc='The constant value of pi.' xs:type='double'/></mirorel:info>";
            return info;
        }

        public override string Evaluate(string[] args) {
            // Any argument at all is rejected with an error rather than ignored.
            if (args.Length != 0) {
                throw ErrorMessages2.CreateException("PI", "No parameters are accepted.", new object[0]);
            }
            // ToString uses the current culture, so the decimal separator follows it.
            return System.Math.PI.ToString();
        }
    }
}
