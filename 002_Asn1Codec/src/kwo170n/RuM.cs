/*
 * On a flush, the local bytes are cleared, sent as text to Ha, or sent as bytes to the base VA. Fj
 * prefers the local bytes and falls back otherwise. Two static state loops, w and F, either
 * relabel a DateTime kind or read a RowUpdatingEventArgs statement type, depending on key and
 * seed.
 */
namespace kwo170n
{
    /// <summary>
    /// Variant of RuQ built with mode 11 that collects written data in its own GrowableByteBuffer buffer instead
    /// of passing it to the base class.
    /// </summary>
    internal sealed class RuM : RuQ
    {
        private Tu.aau buffer;
        public RuM(object ab, object ac) : base(ab, ac, 11)
        {
            buffer = new Tu.aau();
            buffer.w = new GrowableByteBuffer();
        }
        /// <summary>
        /// A true reset only empties the local buffer. Otherwise the buffered content goes out
        /// once: as text through Ha when pZ() holds, and otherwise as bytes through base.VA,
        /// because this class's own VA only stores data locally.
        /// </summary>
        protected internal override void Vl(bool reset)
        {
            if (reset)
            {
                buffer.w.D();
            }
            else if (this.pZ())
            {
                this.Ha(buffer.w.i());
            }
            else
            {
                base.VA(buffer.w.w());
            }
        }
        /// <summary>
        /// The local buffer is cleared after the base reset so that leftover written data is not
        /// returned later by Fj.
        /// </summary>
        public override void Fb()
        {
            base.Fb();
            buffer.w.D();
        }
        /// <summary>
        /// Writes stay here until Vl passes them on.
        /// </summary>
        public override void VA(byte[] data)
        {
            buffer.w.SR(data);
        }
        /// <summary>
        /// A non-empty local buffer takes priority; only when it is empty does pZ() choose between
        /// the text form of dr() and the base result.
        /// </summary>
        public override byte[] Fj()
        {
            if (buffer.w.O() > 0)
            {
                return buffer.w.w();
            }
            return this.pZ() ? TextByteUtil.HP(dr()) : base.Fj();
        }
        /// <summary>
        /// When key XOR seed equals 40 on the first check, the next state is read from a shared
        /// array. State 5 applies SpecifyKind, which only changes the Kind label and leaves the
        /// ticks as they are, while state 1 returns value as given.
        /// </summary>
        internal static System.DateTime w(System.DateTime value, System.DateTimeKind kind, short seed, int key)
        {
            System.DateTime result = default;
            int first, second;
            char[] tableA = FYH.A;
            char[] tableB = nXQ.DK;
            char[] tableC = npL.P;
            byte[] tableD = wF.y;
            int round = 0;
            int state = 9;
            while (true)
            {
                switch (state)
                {
                    case 0:
                    case 9:
                        state = ((key ^ seed) - 40 ^ round) == 0 ? tableB[165] - 50206 : tableA[292] - 3233;
                        break;
                    case 1:
                        result = value;
                        state = tableC[389] - 32330;
                        break;
                    case 2:
                    case 4:
                        round++;
                        first = 1587;
                        second = 448;
                        // 1587 / 3 is 529 and 529 - 448 is 81, so 529 < 81 is false and the next
                        // state always comes from tableD.
                        state = 529 < first / 3 - second ? 9 : tableD[166] - 47;
                        break;
                    case 3:
                        return result;
                    case 5:
                        result = System.DateTime.SpecifyKind(value, kind);
                        state = 2;
                        break;
                    case 7:
                        round = 0;
                        state = 9;
                        break;
                    case 8:
                        state = tableC[389] - 32330;
                        break;
                    case 10:
                        state = 9;
                        break;
                    default:
                        state = 7;
                        break;
                }
            }
        }
        /// <summary>
        /// Reads args.StatementType on one path and sets StatementType.Select in state 6. When seed
        /// differs from key, the first check (round 0) goes straight to state 6.
        /// </summary>
        internal static System.Data.StatementType F<T0>(T0 args, int seed, int key) where T0 : System.Data.Common.RowUpdatingEventArgs
        {
            System.Data.StatementType result = default;
            int number = 0, parity = 0;
            int[] tableA = SaslPlainMechanism.S;
            byte[] tableB = nYd.t;
            byte[] tableC = ETd.gW.DI;
            byte[] tableD = FvF.e;
            byte[] tableE = MelmeTro.AppOps.GetUsers.DH;
            int round = 0;
            int state = 10;
            while (true)
            {
                switch (state)
                {
                    case 0:
                        parity = number + parity;
                        state = parity % 2 != 0 ? tableD[122] - tableD[160] : 5;
                        break;
                    case 1:
                        round++;
                        number = 230;
                        // 230 * 230 is 52900, which is even. A later parity test in state 8, or in
                        // state 0 after adding number (230 + 52900 = 53130), therefore finds an
                        // even value and branches to the return state 5.
                        parity = number * number;
                        state = tableC[50];
                        break;
                    case 2:
                        state = tableE[40] - 158;
                        break;
                    case 3:
                        result = args.StatementType;
                        state = 1;
                        break;
                    case 4:
                        state = tableC[50];
                        break;
                    case 5:
                        return result;
                    case 6:
                        result = System.Data.StatementType.Select;
                        state = tableA[76] - 14530;
                        break;
                    case 8:
                        state = parity % 2 != 0 ? tableD[122] - tableD[160] : 5;
                        break;
                    case 9:
                        round = 0;
                        state = 10;
                        break;
                    case 10:
                        state = ((seed ^ key) - 0 ^ round) == 0 ? tableB[233] - tableB[59] : 6;
                        break;
                    default:
                        state = tableA[86] - 55409;
                        break;
                }
            }
        }
    }
}
