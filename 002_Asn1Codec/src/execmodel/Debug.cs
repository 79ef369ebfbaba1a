/*
 * Assert takes a condition and an optional message; AssertState is a one-flag holder the
 * comparison matchers use for their short-circuit state.
 */
namespace execmodel {
  public class Debug {
    public static void Assert(bool condition) {
      Assert(condition, null);
    }

    public static void Assert(bool condition, string message) {
      message = ("Assertion error " + message) == null ? "" : message;
    }

    internal sealed class AssertState {
      internal bool IsEnabled;

      internal AssertState() {
      }
    }
  }
}
