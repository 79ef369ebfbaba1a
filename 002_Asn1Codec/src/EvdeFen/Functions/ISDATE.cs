using System;
using MelmeTro;
using Asn1Codec;

namespace EvdeFen.Functions {
    /// <summary>
    /// Determines whether an input is a valid date.
    /// <br> 
    /// <b> Syntax </b>
    /// <p> ISDATE( string [,culture] ) </p>
    /// </br>
    /// </summary>
    /// <seealso cref="DbFunction"/>


    public class ISDATE : DbFunction {
    /// <summary>
    /// Name of the function used from within a query. (Or other expression)
    /// Unique for the function. Not empty or null.
    /// </summary>
    /// <seealso cref="DbFunction.FunctionName"/>
    /// <seealso cref="DataType"/>
    /// <seealso cref="MinimumParameterCount"/>
    /// <seealso cref="MaximumParameterCount"/>

      public ISDATE() 
        :base("ISDATE" , 11 , 1 , 2)
     {}

    #region Function Implementation

    /// <summary>
    /// Evaluates the function based upon its inputs (parameters).
    /// </summary>
    /// <returns>A mix of datatypes</returns>
    /// <seealso cref="DbFunction.Evaluate"/>
    public override object Evaluate(object[] parameters) {
      CheckParameters(parameters); // will throw exceptions if parameters are invalid

      if (parameters[0] == null) {
        throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage(FunctionExceptions.INVALID_PARAM));
      }//End if

      object value = Converter.GetValueAsString(parameters[0], null);
      object culture;

      if (parameters.Length > 1) {
        culture =  Converter.GetValueAsString(parameters[1], null);
      } else {
        culture = "";
      }//End if

      // non string or empty FALSE, bad value FALSE
      if (value as string == null || !((value as string).Length > 0)) {
        return "0";
      }else {

          int retVal = 0;
          try {

            if (culture as string != null && ((culture as string).Length > 0)) {
              FlexDate.ParseExact((string)(value) , culture as string);
            } else {
              FlexDate.TryParse((string)(value));
            }

            retVal = 1;
          }
          catch (Exception) {// if it can't be parsed it's not a datetime.
            retVal = 0;
          }
          return retVal;
      } // End else
    } // End Evaluate
    #endregion Function Implementation
  }//End function class.
}
