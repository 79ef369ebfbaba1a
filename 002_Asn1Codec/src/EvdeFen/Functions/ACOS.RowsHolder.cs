using System;
using System.Collections;
using Asn1Codec;
using EvdeFen.Functions;
using EvdeFen.Sql;

namespace EvdeFen.Functions
{
public partial class ACOS
{
        internal sealed class RowsHolder
        {
            internal TypedList<execmodel.IRow> Rows;

            internal RowsHolder()
            {
            }
        }
}
}
