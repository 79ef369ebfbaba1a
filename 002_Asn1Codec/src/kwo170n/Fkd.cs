/*
 * Compiles a text expression into a matcher and tests tree nodes against it. T parses the
 * expression into one of four modes, v is called as nodes are entered to keep a list of partial
 * path matches, and B reports whether a given node matches. An empty expression, or one that Sc
 * accepts for "/", matches every node. One that Sv accepts for "@" gives a single attribute-style
 * step, one that Sv accepts for "/" gives a multi-step path, and anything else gives a single
 * element step. L clears all state and runs in the constructor and at the start of every T call.
 */
using System;

namespace kwo170n
{
    internal sealed class Fkd
    {
        /// <summary>
        /// The mode field stores these values as bare numbers, from 0 for ModeAttribute up to 3 for
        /// ModeAll.
        /// </summary>
        private const int ModeAttribute = 0;
        private const int ModeElement = 1;
        private const int ModePath = 2;
        private const int ModeAll = 3;
        private const int IndexCurrent = 0;
        private const int IndexNext = 1;
        private int mode;
        private FkF singleStep;
        /// <summary>
        /// Partial path matches. Each entry is given a node through J and a step index through Q,
        /// and P later reads that index back.
        /// </summary>
        private ObjectVector openStates;
        /// <summary>
        /// Holds the raw expression text in f and the parsed path steps in l.
        /// </summary>
        private dbops.GenericDataAccess.L pathData;
        public Fkd()
        {
            pathData = new dbops.GenericDataAccess.L();
            GrowableByteBuffer text = new GrowableByteBuffer();
            pathData.f = text;
            singleStep = new FkF();
            ObjectVector steps = new ObjectVector();
            pathData.l = steps;
            openStates = new ObjectVector();
            this.L();
        }
        public void L()
        {
            this.mode = 0;
            pathData.f.D();
            singleStep.T();
            pathData.l.Clear();
            openStates.Clear();
        }
        public string S()
        {
            object obj = pathData.f.i();
            return (string)obj;
        }
        /// <summary>
        /// Returns 0 on success. A nonzero result comes from a step's P, or is forced to 1 for a
        /// plain element step whose L() or B() is true. In either case mode stays at ModeAttribute,
        /// as set by L().
        /// </summary>
        public int T(string b)
        {
            this.L();
            // A separate copy goes through C() for the tests, while the untouched text is stored
            // and, in the single-step cases, parsed.
            GrowableByteBuffer text = new GrowableByteBuffer();
            text.m(b);
            text.C();
            pathData.f.m(b);
            int num = 0;
            if (text.O() == 0 || text.Sc("/"))
            {
                this.mode = 3;
            }
            else if (text.Sv("@"))
            {
                num = singleStep.P(b);
                if (num == 0)
                {
                    this.mode = 0;
                }
            }
            else if (text.Sv("/"))
            {
                GrowableByteBuffer segment = new GrowableByteBuffer();
                Fpp parts = new Fpp();
                parts.L(b, "/");
                while (parts.v())
                {
                    segment.m(parts.y());
                    segment.C();
                    // Segments left empty after C() add no step.
                    if (segment.O() > 0)
                    {
                        FkF step = new FkF();
                        num = step.P(segment.i());
                        if (num != 0)
                        {
                            // Parsing stops at the first failing segment; steps already added stay
                            // in the list, but mode is not set to ModePath.
                            break;
                        }
                        pathData.l.Add(step);
                    }
                }

                if (num == 0)
                {
                    this.mode = 2;
                }
            }
            else
            {
                num = singleStep.P(b);
                if (singleStep.L() || singleStep.B())
                {
                    num = 1;
                }
                if (num == 0)
                {
                    this.mode = 1;
                }
            }
            return num;
        }
        public bool B(FkE b)
        {
            if (this.mode == 3)
            {
                return true;
            }
            if (this.mode == 0)
            {
                return singleStep.u(b);
            }
            if (this.mode == 1)
            {
                return singleStep.L(b);
            }
            if (this.mode == 2)
            {
                // In path mode, no open state means no match.
                if (openStates.v() == 0)
                {
                    return false;
                }
                Fkg state = (Fkg)openStates.g();
                if (state.Q() == null)
                {
                    // A state whose Q() is null matches once its step index has reached or passed
                    // the step count.
                    if (state.P() >= pathData.l.v())
                    {
                        return true;
                    }
                }
                else
                {
                    FkF step = (FkF)pathData.l.r(state.P());
                    if (state.f(b, step))
                    {
                        // Matching the last step completes the path. Otherwise a state for the
                        // next step is opened on b; with three steps, matching step 1 opens a
                        // state expecting step 2.
                        if (state.P() == pathData.l.v() - 1)
                        {
                            return true;
                        }
                        Fkg nextState = new Fkg();
                        nextState.J(b);
                        nextState.Q(state.P() + 1);
                        if (pathData.l.v() > state.P() + 1)
                        {
                            FkF nextStep = (FkF)pathData.l.r(state.P() + 1);
                            nextState.i(nextStep.v());
                        }
                        openStates.Add(nextState);
                    }
                }
                return false;
            }
            return false;
        }
        public void v(FkE b, FkE c)
        {
            if (this.mode != 2)
            {
                return;
            }
            // A null parent makes c the root: all states are dropped and a fresh one is built from
            // step 0, so path mode needs at least one parsed step here.
            if (b == null)
            {
                openStates.Clear();
                Fkg state = new Fkg();
                state.J(c);
                FkF step = (FkF)pathData.l.r(0);
                bool flag = false;
                // When step 0 reports L() or B(), the state starts at index 0; when step 0 accepts
                // c, it starts at index 1; otherwise no state is kept.
                if (step.L() || step.B())
                {
                    state.Q(0);
                    flag = true;
                }
                else if (step.L(c))
                {
                    state.Q(1);
                    flag = true;
                }
                if (pathData.l.v() > 1)
                {
                    FkF nextStep = (FkF)pathData.l.r(1);
                    state.i(nextStep.v());
                }
                if (flag)
                {
                    openStates.Add(state);
                }
                return;
            }
            for (int i = 0; i < openStates.v(); i++)
            {
                Fkg state2 = (Fkg)openStates.r(i);
                // Comparing as object checks reference identity and bypasses any overloaded
                // equality on the node type.
                if ((object)state2.w() == (object)b)
                {
                    state2.v(c);
                    // States after the matching one are removed, walking back from the end so the
                    // indices still to be visited stay valid.
                    for (int j = openStates.v() - 1; j > i; j--)
                    {
                        openStates.je(j);
                    }
                }
            }
        }
        /// <summary>
        /// Casts b through object to string and parses it with provider c. A non-string b throws
        /// InvalidCastException, and a null string makes DateTime.Parse throw
        /// ArgumentNullException.
        /// </summary>
        internal static DateTime j<T0, T1>(T0 b, T1 c, short e, short h) where T0 : class where T1 : IFormatProvider
        {
            return DateTime.Parse((string)(object)b, c);
        }
    }
}
