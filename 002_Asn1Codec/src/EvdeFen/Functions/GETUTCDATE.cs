using MelmeTro;

namespace EvdeFen.Functions {
    /// <summary>
    /// This is the function for the Informix function GETUTCDATE. It returns current date
    /// </summary>
    /// <seealso cref="DbFunction"/>
    /// <example>
    /// <code>
    /// GETUTCDATE()
    /// </code>
    /// <para> Current Date </para>
    /// </example>
    public class GETUTCDATE : DbFunction {
    
    /// <summary>
    /// Name of the function used from within a query. (Or other expression)
    /// Unique for the function. Not empty or null.
    /// </summary>
    /// <seealso cref="DbFunction.FunctionName"/>
    /// <seealso cref="DataType"/>
    /// <seealso cref="MinimumParameterCount"/>
    /// <seealso cref="MaximumParameterCount"/>

      public GETUTCDATE() 
        :base("GETUTCDATE" , DataTypes.DATETIME , 0 , 0)
     {}

    public override object Evaluate(object[] parameters) {

        CheckParameters(parameters); // will throw exceptions if parameters are invalid

        DbFunction dtFunction = new SYSUTCDATETIME();
        object retValue = (dtFunction as SYSUTCDATETIME).Evaluate(parameters);

        return retValue;
    }//End of Evaluate

  }//End class
}//End namespace
