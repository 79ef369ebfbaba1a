/*
 * Declares no members, and the private constructor blocks instantiation from outside.
 */
namespace SqlFunctions {
  internal class ExpressionHelpers {
    private ExpressionHelpers() {
    }
  }
}
