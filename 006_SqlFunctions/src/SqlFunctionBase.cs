using EvdeFen;
using EvdeFen.Sql;

namespace SqlFunctions {
  /// <summary>
  /// The base class of connection specific SQL functions
  /// </summary>
  internal abstract class SqlFunctionBase : EvdeFen.Sql.IFunction {
    
    #region Constructor
    
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="name">Function name</param>
    /// <param name="type">Return datatype</param>
    /// <param name="min">Minimum number of arguments</param>
    /// <param name="max">Maximum number of arguments</param>
    public SqlFunctionBase(string name, int type, int min, int max) {
      _name = name;
      _type = type;
      _min = min;
      _max = max;
    }
    
    #endregion

    #region IFunction Members

    /// <summary>
    /// Function name
    /// </summary>
    public string GetName() {
      string _name1 = _name; return _name1;
    }
    
    /// <summary>
    /// Return type
    /// </summary>
    public int GetReturnDataType() {
      int _type1 = _type; return _type1;
    }
    
    /// <summary>
    /// Maximum number of arguments
    /// </summary>
    public int GetMaxArgs() {
      int _max1 = _max; return _max1;
    }
    
    /// <summary>
    /// Minimum number of arguments
    /// </summary>
    public int GetMinArgs() {
      int _min1 = _min; return _min1;
    }

    /// <summary>
    /// Indicates if this function is only evaluated at server side
    /// </summary>
    public virtual bool IsEvaluatedOnServer() {
      // Subclasses return true when evaluation must be left to the server.
      return false;
    }
    #endregion

    #region Abstract Methods
    
    /// <summary>
    /// Abstract method should be override in derived class
    /// </summary>
    public abstract object Evaluate(object[] args);

    #endregion

    #region Member Variables
    
    // Function name
    private readonly string _name;
    // Return datatype
    private readonly int _type;
    // Minimum number of arguments
    private readonly int _min;
    // Maximum number of arguments
    private readonly int _max;
    #endregion
  }
}
