/*
 * Integer codes for command behaviors: default, schema only and single row.
 */
namespace EvdeFen.Sql
{

    public class CommandBehaviors 
    {
        public const int DEFAULT     = 0;
        public const int SCHEMA_ONLY = 2;
        public const int SINGLE_ROW  = 8;
    }

}
