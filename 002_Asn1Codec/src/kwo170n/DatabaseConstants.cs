/*
 * Holds only compile-time integer constants, with no behaviour. Because they are const, code in
 * other assemblies that uses them embeds the numbers, so changing a value needs those callers
 * rebuilt. Values repeat across groups, so a number means something only within its group.
 */
using System;
namespace kwo170n {
    class DatabaseConstants {
        public const int Code0 = 0;
        public const int Code1 = 1;
        public const int Code2 = 2;
        public const int Code3 = 3;
        public const int Code4 = 4;
        public const int Code5 = 5;
        public const int Code6 = 6;
        public const int Code7 = 7;
        public const int Code8 = 8;
        public const int Code9 = 9;
        public const int Code10 = 10;
        public const int Code11 = 11;
        public const int Code12 = 12;
        public const int Code13 = 13;
        /// <summary>
        /// ResultUnknown shares 0 with Code0, and NoResult shares 1 with Code1 and ColumnIn.
        /// </summary>
        public const int ResultUnknown = 0;
        public const int NoResult = 1;
        /// <summary>
        /// The column values are not contiguous: 1, 4, 5, then 101.
        /// </summary>
        public const int ColumnIn = 1;
        public const int ColumnOut = 4;
        public const int ColumnReturn = 5;
        public const int ColumnCursor = 101;
        public const int SubCode1 = 1;
        public const int SubCode2 = 2;
        public const int SubCode3 = 3;
        public const int SubCode4 = 4;
        public const int SubCode5 = 5;
        public const int SubCode6 = 6;
        public const int SubCode7 = 7;
        public const int SubCode8 = 8;
        public const int SubCode9 = 9;
        public const int SubCode10 = 10;
        public const int SubCode11 = 11;
        public const int SubCode12 = 12;
        public const int SubCode13 = 13;
        public const int SubCode14 = 14;
        /// <summary>
        /// SubCode121 breaks the run from 1 to 14.
        /// </summary>
        public const int SubCode121 = 121;
        /// <summary>
        /// The direction values skip 3 to 5, and the unknown case is -1 rather than 0.
        /// </summary>
        public const int DirectionUnknown = -1;
        public const int DirectionInput = 1;
        public const int DirectionOutput = 2;
        public const int DirectionReturnValue = 6;
    }
}
