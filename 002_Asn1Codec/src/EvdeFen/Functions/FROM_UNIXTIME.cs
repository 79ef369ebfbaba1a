using System;
using MelmeTro;
using Asn1Codec;

namespace EvdeFen.Functions {
    /// <summary>
    /// Converts Unix epoch time to a date-time value.
    /// <br>
    /// <b>Syntax</b>
    /// <p>FROM_UNIXTIME(unix_timestamp, true?)</p>
    /// </br>

    /// </summary>
    /// <seealso cref="DbFunction"/>
    /// <example>
    /// <code>
    /// SELECT FROM_UNIXTIME(CreatedDate) from Images
    /// </code>
    /// Returns the date as the data type 'DATETIME'
    /// <code>
    /// SELECT FROM_UNIXTIME(CreatedDate, true) from Images
    /// </code>
    /// First parameter is a Unix epoch time value. When the second parameter is true (the default)
    /// the value is read as seconds, otherwise as milliseconds.
    /// 
    /// </example>
    public partial class FROM_UNIXTIME : DbFunction {
    
    /// <summary>
    /// Name of the function used from within a query. (Or other expression)
    /// Unique for the function. Not empty or null.
    /// </summary>
    /// <seealso cref="DbFunction.FunctionName"/>
    /// <seealso cref="DataType"/>
    /// <seealso cref="MinimumParameterCount"/>
    /// <seealso cref="MaximumParameterCount"/>

      public FROM_UNIXTIME() 
        :base("FROM_UNIXTIME" , DataTypes.DATETIME , 1 , 2)
     {}

    #region Function Implementation

    /// <summary>
    /// Evaluates the function based upon its inputs (parameters).
    /// </summary>
    /// <returns>A FlexDate</returns>
    /// <seealso cref="DbFunction.Evaluate"/>
    public override object Evaluate(object[] parameters) {
      CheckParameters(parameters); // will throw exceptions if parameters are invalid
      
      // extract & convert parameters first.
      long seconds  = Converter.GetValueAsLong(parameters[0], -1);
      bool isMilliseconds = true;
      if (parameters.Length > 1) {
        isMilliseconds =  Converter.GetValueAsBoolean(parameters[1], true);
      }

      if (isMilliseconds) {
        seconds*=1000;
      }
      
      return GetTime(seconds) as object;
    }//End of Evaluate

    /// <summary>
    /// Returns the time from a timestamp
    /// </summary>
    /// <param name="val">timestamp value in milliseconds</param>
    /// <returns>FlexDate for the epoch time.</returns>
    private FlexDate GetTime (long val) {
      
      try {
        // default is midnight in utc for the date.
        DateTime baseDate = new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        return new FlexDate ((baseDate).AddMilliseconds (val));
      } catch (Exception e) {
        throw FunctionExceptions.Exception("Function", e.Message);
      }

    }// End of GetTime
    #endregion Function Implementation
  }//End class
}//End namespace
