/*
 * Declares an empty internal sealed class with no members and no behaviour.
 */
namespace kwo170n
{
internal sealed class FSB
{
}
}
