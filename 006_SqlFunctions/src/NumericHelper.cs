/*
 * Shared numeric helpers for the SQL functions. They include parse attempts that report success
 * and write the value into a one-element array, rounding and truncation to a number of decimal
 * places, and angle conversion. There are also random numbers and exception throwers with fixed
 * messages.
 */
using System;

namespace SqlFunctions {

internal class NumericHelper {

 /// <summary>
 /// The one-element array acts as an out slot. On success, varray[0] holds the value; on any parse
 /// exception, it is left unchanged and false is returned. Parsing follows double.Parse with the
 /// current culture.
 /// </summary>
 public static bool TryParseDouble( string value, double[] varray) {
  bool result = false;
  try {
   varray[0] = double.Parse( value);
   result = true;
  } catch (Exception) {
  }
  return result;
 }

 public static bool TryParseInt( string value, int[] varray) {
  bool result = false;
  try {
   varray[0] = int.Parse( value);
   result = true;
  } catch (Exception) {
  }
  return result;
 }

 public static bool TryParseFloat( string value, float[] varray) {
  bool result = false;
  try {
   varray[0] = float.Parse( value);
   result = true;
  } catch (Exception) {
  }
  return result;
 }

 public static double NextRandom() {
  return SeededRandom( SystemHelper.NowUnixMillis());
 }

 /// <summary>
 /// The seed is num cast to int, its low 32 bits, so NextRandom calls within the same millisecond
 /// return the same value.
 /// </summary>
 public static double SeededRandom( long num) {
  Random random = new Random( (int)num);
  return random.NextDouble();
 }

 /// <summary>
 /// num is the number of decimal places; negative counts round to tens, hundreds and so on.
 /// Round(2, 3.14159) scales to 314.159, rounds to 314 and gives 3.14. Round(-2, 1250) scales to
 /// 12.5, rounds to 13 and gives 1300.
 /// </summary>
 public static double Round( int num, double value) {
  if (num == 0) {
   return RoundHalfAway( value);
  }
  if (num > 0) {
   double num2 = Math.Pow( 10.0, num);
   return (RoundHalfAway( value * num2)) / num2;
  }
  double num3 = Math.Pow( 10.0, Math.Abs( num));
  return (RoundHalfAway( value / num3)) * num3;
 }

 /// <summary>
 /// Halves round away from zero: 2.5 gives 3 and -2.5 gives -3.
 /// </summary>
 public static double RoundHalfAway( double num) {
  int num2 = (num < 0.0) ? -1 : 1;
  num = Math.Abs( num);
  return num2 * Math.Floor( num + 0.5);
 }

 public static double Ceiling( double num) {
  return Math.Ceiling( num);
 }

 /// <summary>
 /// Uses Math.Floor, so values move toward negative infinity: Truncate(1, 3.79) gives 3.7 and
 /// Truncate(0, -2.7) gives -3.
 /// </summary>
 public static double Truncate( int num, double value) {
  if (num == 0) {
   return Math.Floor( value);
  }
  if (num > 0) {
   double num2 = Math.Pow( 10.0, num);
   return (Math.Floor( value * num2)) / num2;
  }
  double num3 = Math.Pow( 10.0, Math.Abs( num));
  return (Math.Floor( value / num3)) * num3;
 }

 /// <summary>
 /// Multiplies by 180/π; ToRadians below multiplies by π/180.
 /// </summary>
 public static double ToDegrees( double num) {
  return num * 57.29577951308232;
 }

 public static double ToRadians( double num) {
  return num * 0.017453292519943295;
 }

 public static void ThrowCastFloat( string name, string value) {
  throw ErrorMessages2.CreateException( name, "Unable to cast [{0}] to a float.", new object[]
  {
value
  });
 }

 public static void ThrowCastInteger( string name, string value) {
  throw ErrorMessages2.CreateException( name, "Unable to cast [{0}] to an integer.", new object[]
  {
value
  });
 }

 public static void ThrowCastNumber( string name, string value) {
  throw ErrorMessages2.CreateException( name, "Unable to cast [{0}] to number.", new object[]
  {
value
  });
 }

 public static void ThrowPositiveRequired( string name, string value) {
  throw ErrorMessages2.CreateException( name, "This argument requires a positive number. Provided: [{0}].", new object[]
  {
value
  });
 }

 /// <summary>
 /// The cast drops the fraction toward zero, so -2.7 gives -2.
 /// </summary>
 public static long ToInt64( double num) {
  return (long)num;
 }

}
}
