using System;
using MelmeTro;

namespace EvdeFen.Functions {
    /// <summary>
    /// Returns the hexadecimal representation of a number or of each character of a string.
    /// </summary>
    /// <seealso cref="DbFunction"/>
    /// <example>
    /// <code>
    /// SELECT HEX('1000') FROM Campground
    /// </code>
    /// </example>
    public class HEX : DbFunction {
    
    /// <summary>
    /// Name of the function used from within a query. (Or other expression)
    /// Unique for the function. Not empty or null.
    /// </summary>
    /// <seealso cref="DbFunction.FunctionName"/>
    /// <seealso cref="DataType"/>
    /// <seealso cref="MinimumParameterCount"/>
    /// <seealso cref="MaximumParameterCount"/>

      public HEX() 
        :base(@"HEX" , DataTypes.CHAR , 1 , 1)
     {}

    #region Function Implementation

    /// <summary>
    /// Evaluates the function based upon its inputs (parameters).
    /// </summary>
    /// <returns>A mix of datatypes</returns>
    /// <seealso cref="DbFunction.Evaluate"/>
    public override object Evaluate(object[] parameters) {
      CheckParameters(parameters); // will throw exceptions if parameters are invalid

      string retVal = "";
      if (parameters[0] == null) {
        retVal="null";
      }
      else if (parameters[0] as long? != null || parameters[0] as int? != null || parameters[0] as double? != null) {
        // extract & convert parameters first.
        long val = Converter.GetValueAsLong(parameters[0], 0);

        retVal = val.ToString(@"X");
      }
      else if (parameters[0] as string != null) {
        // extract & convert parameters first.
        string val = Converter.GetValueAsString(parameters[0], null);

        for (int x = 0; x < val.Length; x++) {
          int c = (int) val[x];
          retVal+=string.Format(@"{0:X}", c);
        }
      }
      else {
        throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage(FunctionExceptions.INVALID_PARAM));
      }

      return retVal.ToUpper();
    }
    #endregion Function Implementation
  }//End class
}//End namespace
