using System;

namespace kwo170n {
    /// <summary>
    /// Helpers shared by the SQL functions for parsing numbers, rounding, converting angles and
    /// raising parse errors.
    /// </summary>
    internal class SqlFunctionHelpers
    {
        /// <summary>
        /// Parses a string to a double value.
        /// </summary>
        /// <param name="s">The string to be parsed as double.</param>
        /// <param name="outs">The double value returned.</param>
        /// <returns>If true, the string can be converted to a float, otherwise if false.</returns>
        public static bool w(string s, double[] outs) {

            bool success = false;
            try {
                // double.Parse uses the current culture, so the accepted decimal separator depends
                // on the host's culture.
                outs[0] = double.Parse(s);
                success = true;
            } catch (Exception e) {
            }
            return success;
        }

        /// <summary>
        /// Parses a string to a integer value.
        /// </summary>
        /// <param name="s">The string to be parsed as integer.</param>
        /// <param name="outs">The integer value returned.</param>
        /// <returns>True it if was possible to convert the string to a integer; otherwise it is False.</returns>
        public static bool Q(string s, int[] outs) {

            bool success = false;
            try {
                outs[0] = Int32.Parse(s);
                success = true;
            } catch (Exception e) {
            }
            return success;
        }

        /// <summary>
        /// Parses a string to a float value.
        /// </summary>
        /// <param name="s">The string to be parsed as float.</param>
        /// <param name="outs">The float value returned.</param>
        /// <returns>If true, the string can be converted to a float, otherwise if false.</returns>
        public static bool C(string s, float[] outs) {

            bool success = false;
            try {
                outs[0] = Single.Parse(s);
                success = true;
            } catch (Exception e) {
            }
            return success;
        }

        /// <summary>
        /// Gets a ramdon double value.
        /// </summary>
        /// <returns>The random double value.</returns>
        public static double r() {
            return P(kwo170n.E.T());
        }
        /// <summary>
        /// Gets a ramdon double value.
        /// </summary>
        /// <param name="seed">The integer seed.</param>
        /// <returns>The double value.</returns>
        public static double P(long seed) {
            // Only the low 32 bits of the seed are kept, because of the cast to int. A fresh
            // Random is built on each call, so the same seed always gives the same value, which
            // lies in [0, 1).
            return new Random((int)seed).NextDouble();
        }

        /// <summary>
        /// Rounds a value to a specified decimal places.
        /// </summary>
        /// <param name="decimals"> The number of decimals.</param>
        /// <param name="value">The number to be rounded.</param>
        /// <returns>The value rounded.</returns>
        public static double N(int decimals, double value) {

            double ret;
            if(decimals == 0) {
                ret = u(value);

            } else if (decimals > 0) {

                double r = Math.Pow(10, decimals);
                ret = u(value * r) / r;

            } else {

                double r = Math.Pow(10, -decimals);
                ret = u(value / r) * r;
            }
            return ret;
        }

        /// <summary>
        /// Rounds a double value half away from zero.
        /// </summary>
        /// <param name="d">The double value to round.</param>
        /// <returns>The rounded value.</returns>
        public static double u(double d) {

            int sign = d < 0 ? -1 : 1;
            d = Math.Abs(d);
            // Rounding the absolute value and then restoring the sign makes negative halves round
            // away from zero instead of toward positive infinity.
            return sign * Math.Floor(d + 0.5);
        }

        /// <summary>
        /// Gets the double smallest integer greater than or equal to the specified one.
        /// </summary>
        /// <param name="d">The double to get the greater integer from.</param>
        /// <returns>The result of the rounding falling to cross.</returns>
        public static double L(double d) {
            return Math.Ceiling(d);
        }


        /// <summary>
        /// Rounds a integer value to a specified decimal places.
        /// </summary>
        /// <param name="decimals"> The number of decimals.</param>
        /// <param name="value">The number to be rounded.</param>
        /// <returns>The value rounded.</returns>
        public static double u(int decimals, double value) {

            double ret;

            if (decimals == 0) {

                ret = Math.Round(value);

            } else if (decimals > 0) {

                double r = Math.Pow(10, decimals);
                ret = Math.Round(value * r) / r;

            } else {

                double r = Math.Pow(10, -decimals);
                ret = Math.Round(value / r) * r;
            }

            return ret;
           
        }
        
        /// <summary>
        /// Transforms a radian value into a degree one.
        /// </summary>
        /// <param name="x">The value to transform.</param>
        /// <returns>The value already transformed.</returns>
        public static double i(double x) {
            // Converts radians to degrees; π gives 180.
            return x * (180.0 / Math.PI);
        }
        /// <summary>
        /// Transforms a degree value into a radian one.
        /// </summary>
        /// <param name="x">The value to transform.</param>
        /// <returns>The value already transformed.</returns>
        public static double r(double x) {
            // Converts degrees to radians; 180 gives π.
            return x * (Math.PI / 180.0);
        }

        /// <summary>
        /// Generates a ParseException if the string s can't be parsed to a float number.
        /// </summary>
        /// <param name="funcName">The name of the function.</param>
        /// <param name="s">The string with the value to be parsed.</param>
        /// <exception cref = "ParseException">A parse exception.</exception>
        public static void K(string funcName, string s) {
            throw SqlFunctionMessages.f(funcName, "Unable to cast [{0}] to a float.", s);
        }

        /// <summary>
        /// Generates a ParseException if the string s can't be parsed to an integer number.
        /// </summary>
        /// <param name="funcName">The name of the function.</param>
        /// <param name="s">The string with the value to be parsed.</param>
        /// <exception cref = "ParseException">A parse exception.</exception>
        public static void a(string funcName, string s) {
            throw SqlFunctionMessages.f(funcName, "Unable to cast [{0}] to an integer.", s);
        }

        /// <summary>
        /// Generates a ParseException if the string s can't be parsed to a number.
        /// </summary>
        /// <param name="funcName">The name of the function.</param>
        /// <param name="s">The string with the value to be parsed.</param>
        /// <exception cref = "ParseException">A parse exception.</exception>

        public static void D(string funcName, string s) {
            throw SqlFunctionMessages.f(funcName, "Unable to cast [{0}] to number.", s);
        }

        /// <summary>
        /// Generates a <code>ParseException</code> if the string <code>s</code> can't be parsed to a number.
        /// </summary>
        /// <param name="funcName">The name of the function.</param>
        /// <param name="s">The string with the value to be parsed.</param>
        /// <exception cref = "ParseException">A parse exception.</exception>
        public static void E(string funcName, string s) {
            throw SqlFunctionMessages.f(funcName, "This argument requires a positive number. Provided: [{0}].", s);
        }


        /// <summary>
        /// Converts a double to a long integer.
        /// </summary>
        /// <param name="d">The double value.</param>
        /// <returns>A long value.</returns>
        public static long Q(double d) {
            // The cast truncates toward zero, so 2.9 gives 2 and -2.9 gives -2.
            return (long)d;
        }

    }
}
