/*
 * Declares an empty class whose only member is a parameterless constructor.
 */
namespace dbops
{
    public class MariaDBDataAccess
    {
        public MariaDBDataAccess()
        {
        }
    }
}
