namespace execmodel {
  public partial class ConditionExecutor {
    internal sealed class ConditionState {
      internal string Name;
      internal string Alias;
      internal int Position;
      internal ConditionState Copy() {
        return (ConditionState)MemberwiseClone();
      }
    }
  }
}
