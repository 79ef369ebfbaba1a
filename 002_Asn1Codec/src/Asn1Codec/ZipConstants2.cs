/*
 * Groups integer codes whose values equal the numbers in their names, ranging from 100 to 301 with
 * gaps.
 */
namespace Asn1Codec
{
    internal sealed class ZipConstants2
    {
        /// <summary>
        /// The values do not form a dense range: 107 to 110, 123, 136 to 149, 157 to 198, 200 to
        /// 249 and 251 to 299 have no constant, so code must not assume consecutive numbering.
        /// Because these are const, each value is inlined into the code that uses it, so changing
        /// one requires rebuilding every caller.
        /// </summary>
        internal const int ErrorCode100 = 100;
        internal const int ErrorCode101 = 101;
        internal const int ErrorCode102 = 102;
        internal const int ErrorCode103 = 103;
        internal const int ErrorCode104 = 104;
        internal const int ErrorCode105 = 105;
        internal const int ErrorCode106 = 106;
        internal const int ErrorCode111 = 111;
        internal const int ErrorCode112 = 112;
        internal const int ErrorCode113 = 113;
        internal const int ErrorCode114 = 114;
        internal const int ErrorCode115 = 115;
        internal const int ErrorCode116 = 116;
        internal const int ErrorCode117 = 117;
        internal const int ErrorCode118 = 118;
        internal const int ErrorCode119 = 119;
        internal const int ErrorCode120 = 120;
        internal const int ErrorCode121 = 121;
        internal const int ErrorCode122 = 122;
        internal const int ErrorCode124 = 124;
        internal const int ErrorCode125 = 125;
        internal const int ErrorCode126 = 126;
        internal const int ErrorCode127 = 127;
        internal const int ErrorCode128 = 128;
        internal const int ErrorCode129 = 129;
        internal const int ErrorCode130 = 130;
        internal const int ErrorCode131 = 131;
        internal const int ErrorCode132 = 132;
        internal const int ErrorCode133 = 133;
        internal const int ErrorCode134 = 134;
        internal const int ErrorCode135 = 135;
        internal const int ErrorCode150 = 150;
        internal const int ErrorCode151 = 151;
        internal const int ErrorCode152 = 152;
        internal const int ErrorCode153 = 153;
        internal const int ErrorCode154 = 154;
        internal const int ErrorCode155 = 155;
        internal const int ErrorCode156 = 156;
        internal const int ErrorCode199 = 199;
        internal const int ErrorCode250 = 250;
        internal const int ErrorCode300 = 300;
        internal const int ErrorCode301 = 301;
    }
}
