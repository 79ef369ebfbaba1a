/*
 * Abstract base for column-producing binary expression nodes whose BuildColumnInfo override
 * supplies no column metadata and returns null.
 */
using SqlFunctions;
using System.Resources;
using System.Windows.Forms;
using System;
using System.Data.Common;
using EvdeFen.Sql;
namespace SqlFunctions
{
    internal abstract class ColumnNodeBase : BinaryExpression, ColumnSource, IQueryMember
    {
        public ColumnNodeBase(String name, ColumnSource parent) : base(name, parent)
        {
        }

        protected override ColumnInfo BuildColumnInfo()
        {
            ColumnInfo result = null;
            return result;
        }
    }

}
