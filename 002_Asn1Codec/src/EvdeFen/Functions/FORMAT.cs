using System;
using MelmeTro;
using Asn1Codec;

namespace EvdeFen.Functions {
    /// <summary>
    /// Converts an expression of date/time or numeric type to the specified format.
    /// <br>
    /// <b>Syntax</b>
    /// <p>FORMAT( X , 'Format', ['Culture'])</p>
    /// </br>
    /// </summary>
    /// <seealso cref="DbFunction"/>
    /// <example>
    /// <code>
    /// SELECT FORMAT(Orders.OrderDate,'dddd, MMMM dd, yyyy') AS Date FROM TypesDemo.Orders
    /// </code>
    /// Substitute the following letters for the format strings:<br></br>
    /// d = day<br></br>
    /// m = month<br></br>
    /// y = year<br></br>
    /// h = hour<br></br>
    /// m = minute<br></br>
    /// s = seconds<br></br>
    /// f = fractional seconds<br></br>
    /// 
    /// Specify multiple letters for more detailed formatting.
    /// This function accepts .NET-style format strings.
    /// See <a href="https://msdn.microsoft.com/en-us/library/8kb3ddd4%28v=vs.110%29.aspx">this page</a>
    /// for all formatting options, including those for dates and numbers.
    /// <br></br>
    /// Results for the example would return a value similar to:<br></br>
    /// <param>Saturday, November 04, 2006</param>
    /// </example>
    public class FORMAT : DbFunction {
    
    /// <summary>
    /// Name of the function used from within a query. (Or other expression)
    /// Unique for the function. Not empty or null.
    /// </summary>
    /// <seealso cref="DbFunction.FunctionName"/>
    /// <seealso cref="DataType"/>
    /// <seealso cref="MinimumParameterCount"/>
    /// <seealso cref="MaximumParameterCount"/>

      public FORMAT() 
        :base("FORMAT" , DataTypes.CHAR , 2 , 3)
     {}

    #region Function Implementation

    /// <summary>
    /// Evaluates the function based upon its inputs (parameters).
    /// </summary>
    /// <returns>A mix of datatypes</returns>
    /// <seealso cref="DbFunction.Evaluate"/>
    public override object Evaluate(object[] parameters) {
      CheckParameters(parameters); // will throw exceptions if parameters are invalid

      object expression = parameters[0];
      if (expression == null) {
        return null;
      }

      object format = null;
      object culture = null;
      if (parameters.Length > 2) {// Culture
        format =  Converter.GetValueAsString(parameters[1], null);
        culture =  Converter.GetValueAsString(parameters[2], null);
      }
      else {
        format =  Converter.GetValueAsString(parameters[1], null);
      }

      // What format type do we have.
      if (expression is string) {
        try {
          object dt = (culture as string)!=null?FlexDate.ParseCulture((string)(expression), false, new System.Globalization.CultureInfo(culture as string)):FlexDate.TryParse((string)(expression));
          // if they didn't throw an exception this is a date.
          return (dt as FlexDate).FormatWith((string)format);
        }catch (Exception) {
          //ignore
        }
      }
      // formatted date handling
      else if (expression is FlexDate) {
         return (expression as FlexDate).FormatWith((string)format);
      }

      string numericExpression = Convert.ToString(expression);

      decimal val;
      if (decimal.TryParse(numericExpression, System.Globalization.NumberStyles.Any, new System.Globalization.NumberFormatInfo(), out val)) {
        return val.ToString(format as string);
      }
      return expression;
    }
    #endregion Function Implementation

  }//End class
}//End namespace
