using System;
using System.Collections;
using Asn1Codec;
using EvdeFen.Functions;
using EvdeFen.Sql;

namespace EvdeFen.Functions
{
public partial class ASCII
{
        internal sealed class QueryState
        {
            internal RsaWrapper SelectContext;
            internal RsaKeyContainer LeftOperand;
            internal RsaKeyContainer RightOperand;
            internal RsaKeyContainer ValueOperand;
            internal int Position;
            internal CertificateHolder Source;
            internal CryptoBase JoinSpec;
            internal ByteBuffer3 Condition;
            internal ByteBuffer3 Limit;
            internal ByteBuffer3 OrderKey;
            internal bool IsDistinct;
            internal int Flags;
            internal bool IsGrouped;
            internal bool HasAlias;
            internal bool IsNegated;
            internal ByteBuffer3 Filter;
            internal ByteBuffer3 Result;
            internal bool IsOuter;

            internal QueryState()
            {
            }
        }
}
}
