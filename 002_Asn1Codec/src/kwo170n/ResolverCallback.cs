namespace kwo170n
{
  /// <summary>
  /// Returns the resolved result for the given name in the given context.
  /// </summary>
  internal delegate IResultCursor ResolverCallback(IOperationContext context, nvL source, string name, StatementParameterList options);
}
