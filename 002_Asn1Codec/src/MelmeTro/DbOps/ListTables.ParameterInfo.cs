namespace MelmeTro.DbOps {
  public partial class ListTables {

    /// <summary>
    /// A parameter's name, type and direction, held by kwo170n's parameter classes.
    /// </summary>
    public sealed class V {
      public string v;

      public int g;

      public int W;
    }
  }
}
