using System;
using MelmeTro;

namespace EvdeFen.Functions {
    /// <summary>
    /// Returns the largest integer less than or equal to the given number.
    /// </summary>
    /// <seealso cref="DbFunction"/>
    /// <example>
    /// <code>
    /// SELECT FLOOR(Price) FROM Campground
    /// </code>
    /// </example>
    public class FLOOR : DbFunction {
    
    /// <summary>
    /// Name of the function used from within a query. (Or other expression)
    /// Unique for the function. Not empty or null.
    /// </summary>
    /// <seealso cref="DbFunction.FunctionName"/>
    /// <seealso cref="DataType"/>
    /// <seealso cref="MinimumParameterCount"/>
    /// <seealso cref="MaximumParameterCount"/>

      public FLOOR() 
        :base("FLOOR" , 11 , 1 , 1)
     {}

    #region Function Implementation

    /// <summary>
    /// Evaluates the function based upon its inputs (parameters).
    /// </summary>
    /// <returns>An integer.</returns>
    /// <seealso cref="DbFunction.Evaluate"/>
    public override object Evaluate(object[] parameters) {
      CheckParameters(parameters); // will throw exceptions if parameters are invalid

      if (parameters[0] == null) {
        throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage(FunctionExceptions.INVALID_PARAM));
      }
      
      // extract & convert parameters first.
      double param0 = Converter.GetValueAsDouble(parameters[0], 0d);

      double val0 =  Math.Floor(param0); // 0 defaults if wrong.

      object final = Converter.GetValueAsInt(val0, 0);
      return final; 
    }
    #endregion Function Implementation
  }//End class
}//End namespace
