using System;
using MelmeTro;
using MelmeTro.Formatters;

namespace EvdeFen.Functions {
    /// <summary>
    /// Returns the position of a value within a string. 0 means not found.
    /// </summary>
    /// <seealso cref="DbFunction"/>

    public class INDEXOF : DbFunction {
    /// <summary>
    /// The format instance.
    /// </summary>
    private static lfind formatter = new lfind();

      /// <summary>
      /// Name of the function used from within a query. (Or other expression)
      /// Unique for the function. Not empty or null.
      /// </summary>
      /// <seealso cref="DbFunction.FunctionName"/>
      /// <seealso cref="DataType"/>
      /// <seealso cref="MinimumParameterCount"/>
      /// <seealso cref="MaximumParameterCount"/>
      public INDEXOF() 
        :base("INDEXOF" , 11 , 2 , 3)
     {}

    #region Function Implementation

    /// <summary>
    /// Evaluates the function based upon its inputs (parameters).
    /// </summary>
    /// <returns>A integer.</returns>
    /// <seealso cref="DbFunction.Evaluate"/>
    public override object Evaluate(object[] parameters) {
      CheckParameters(parameters); // will throw exceptions if parameters are invalid

      if (parameters[0] == null || parameters[1] == null) {
        throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage(FunctionExceptions.INVALID_PARAM));
      }

      object value;
      if (parameters.Length==2) {
        value = formatter.Format(Converter.GetValueAsString(parameters[0], null),new string[] {
          Converter.GetValueAsString(parameters[1], null)
          });
      }else {
        value = formatter.Format(Converter.GetValueAsString(parameters[0], null),new string[] {
          Converter.GetValueAsString(parameters[1], null),
          Converter.GetValueAsString(parameters[2], null)
          });
      }
      object retVal = Converter.GetValueAsInt((string)value, -1);

      return retVal;
    }
    #endregion Function Implementation
  }
}
