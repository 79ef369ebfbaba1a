/*
 * Declares an empty internal class in the SqlFunctions namespace, with no members.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    class DefaultHelper
    {
    }
}
