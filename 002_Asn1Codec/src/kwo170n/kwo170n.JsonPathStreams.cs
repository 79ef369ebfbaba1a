/*
 * Three token-stream handlers that build a textual path while tokens arrive and pass matching
 * names and values to fir. JsonPathStream pushes a segment on each Wt call and pops it in WR, then
 * in GA looks up the current path in the map that qz loads. JsonIndexedPathStream adds an EaT
 * tracker that collects nested values under a matched key and emits them when the enclosing "]" or
 * "}" closes. JsonFlattenStream does not accept a map; it writes path/value pairs through
 * WriteValue, with array flattening bounded by flattenArrayLimit. In all three, an exception
 * caught in a handler is stored in d, and the handlers that check d then do nothing.
 */
using System;
using System.Collections;

namespace kwo170n
{
    internal class JsonPathStream : EaM
    {
        /// <summary>
        /// Set in qz when a map key passes the '[' check, enabling lookups by the full bracketed
        /// path in GA.
        /// </summary>
        protected internal bool keysContainBracket;
        /// <summary>
        /// Set in qz when a map key passes the FRC.F check against "]", enabling the
        /// path-plus-"[index]" lookup in GA.
        /// </summary>
        protected internal bool keysEndWithBracket;
        protected internal EF path;
        /// <summary>
        /// Only JsonIndexedPathStream assigns this; the base class never reads it.
        /// </summary>
        internal nk pendingKeys;

        public JsonPathStream(IOperationContext context) : base(context)
        {
            // M.m is the stack of saved path.x values used by PushPath and PopPath, and fiw is its
            // top index; -1 means empty.
            this.M = new FpF.c();
            keysContainBracket = false;
            this.keysEndWithBracket = false;
            path = new EF();
            // Holds 64 saved entries, so a 65th push without a pop indexes past the array and the
            // exception lands in d through Wt's catch.
            this.M.m = new int[64];
            fiw = -1;
        }

        /// <summary>
        /// Must run before tokens arrive, since the two bracket flags decide which lookups GA
        /// tries.
        /// </summary>
        public override void qz(nk map)
        {
            base.qz(map);
            if (fis)
            {
                // Each key is checked once, and a flag already set is not tested again.
                var keys = fip.k() as a;
                while (keys.l())
                {
                    string key = (string)keys.A();
                    if (!this.keysEndWithBracket && FRC.F<string, string>(key, "]", 158, 164))
                    {
                        this.keysEndWithBracket = true;
                    }
                    if (!keysContainBracket && StringIndexOfProxy.V<string>(key, '[', '΄', 969) > 0)
                    {
                        keysContainBracket = true;
                    }
                }
            }
        }

        /// <summary>
        /// Extends path by one segment for each Wt call, and each such push is undone by a later
        /// non-jd WR token.
        /// </summary>
        public override void Wt(string name)
        {
            if (this.d != null)
            {
                return;
            }
            base.Wt(name);
            if (!fir.O())
            {
                return;
            }
            try
            {
                // While path.x is above the aR.h value taken from fir.m(), the path grows from its
                // current state; otherwise the stack and path are reset and the path restarts from
                // h.
                if (path.x > aR.h<string>(fir.m(), '\u0099', 'ü'))
                {
                    if (fiv || fiu)
                    {
                        // The token two positions back in W decides the segment: if it is "[" the
                        // segment is "[" plus W.xC at that index plus "]", for example "[2]", and
                        // otherwise it is empty, so container tokens keep one stack entry each.
                        int index = W.xi() - 2;
                        if (StringEqualsProxy.Q<string, string>(W.xS(index), "[", 344, 354))
                        {
                            PushPath(StringConcatProxy.K<object, object, object>("[", W.xC(index), "]", '|', 44));
                        }
                        else
                        {
                            PushPath("");
                        }
                    }
                    else
                    {
                        PushPath(TwoPartConcatProxy.B<string, string>("/", name, 'ˈ', 728));
                    }
                }
                else
                {
                    // Resetting fiw together with path.j(0) keeps the saved values consistent with
                    // the restarted path.
                    fiw = -1;
                    path.j(0);
                    PushPath(nXk.Y<object>(h, 641, 'ˌ'));
                }
            }
            catch (Exception ex)
            {
                this.d = ex;
            }
        }

        public override void WR(string token)
        {
            if (this.d != null)
            {
                return;
            }
            try
            {
                base.WR(token);
                // Only tokens that fail StringTools.jd pop a segment, so tokens passing jd leave
                // the path unchanged.
                if (!StringTools.jd(token))
                {
                    PopPath();
                }
            }
            catch (Exception ex)
            {
                this.d = ex;
            }
        }

        /// <summary>
        /// Tries up to three ways to resolve the current token, in a fixed order.
        /// </summary>
        protected internal override void GA(string token)
        {
            if (this.keysEndWithBracket)
            {
                int index = W.xi() - 1;
                string key = SystemCertificateStore.B(new object[] { nXk.Y<object>(path, 197, '\u0088'), "[", W.xC(index), "]" }, 'ɐ', 628);
                if (OrdinalKeyList.b<object, Hashtable>(fip, key, 539, 'ȟ'))
                {
                    // The emitted name is the map's value for the key, and when g is set the value
                    // passed is null instead of M's text.
                    fir.v(key, (string)fip.K(key), this.g ? null : nXk.Y<object>(base.M, 741, 'ʨ'));
                }
            }
            // A hit on the full path returns at once, so neither the F branch nor base.GA runs for
            // that token.
            if (keysContainBracket)
            {
                string key = nXk.Y<object>(path, 406, 'Ǜ');
                if (OrdinalKeyList.b<object, Hashtable>(fip, key, 691, 'ʷ'))
                {
                    fir.v(key, (string)fip.K(key), this.g ? null : nXk.Y<object>(base.M, 986, 'Η'));
                    return;
                }
            }
            // With F and fir.O() the raw path is written through fir.f instead of being looked up
            // in the map.
            if (F && fir.O())
            {
                fir.f(nXk.Y<object>(path, 995, 'ή'), this.g ? null : base.M.ToString());
            }
            else if (fis)
            {
                base.GA(token);
            }
        }

        /// <summary>
        /// Saves path.x before appending, so PopPath can hand that exact value back to path.j.
        /// </summary>
        private void PushPath(string segment)
        {
            fiw++;
            this.M.m[fiw] = path.x;
            path.l(segment);
        }

        private void PopPath()
        {
            // A pop with nothing saved is ignored, so an extra closing token cannot make fiw
            // negative beyond -1.
            if (fiw >= 0)
            {
                path.j(this.M.m[fiw]);
                fiw--;
            }
        }
    }

    internal class JsonIndexedPathStream : JsonPathStream
    {
        /// <summary>
        /// While K() is false the tracker is collecting a nested value; Wt, WI and WR all feed it
        /// in that state.
        /// </summary>
        private EaT pathTracker;
        internal bool valueMapped;
        /// <summary>
        /// state.x stays true while map keys remain to be matched, and state.y buffers WI text for
        /// the current token.
        /// </summary>
        private ZY.W state;

        public JsonIndexedPathStream(IOperationContext context) : base(context)
        {
            state.x = true;
            this.pendingKeys = null;
            this.pathTracker = new EaT();
            state.y = new EF();
            valueMapped = false;
        }

        public void P(bool enabled)
        {
            this.pathTracker.a(enabled);
        }

        /// <summary>
        /// pendingKeys copies every key of fip with an empty value; GA removes each key as it is
        /// seen and turns state.x off once none remain.
        /// </summary>
        public override void qz(nk map)
        {
            base.qz(map);
            if (fis)
            {
                this.pendingKeys = new nk(fip.x());
                var keys = fip.k() as a;
                while (keys.l())
                {
                    this.pendingKeys.R((string)keys.A(), "");
                }
                state.x = true;
            }
            else
            {
                state.x = false;
            }
        }

        public override void WI(string value)
        {
            if (this.d != null)
            {
                return;
            }
            base.WI(value);
            try
            {
                // Text is buffered only while the tracker is collecting, and WR's finally block
                // clears it after every token.
                if (!this.pathTracker.K())
                {
                    state.y.l(value);
                }
            }
            catch (Exception ex)
            {
                this.d = ex;
            }
        }

        public override void Wt(string name)
        {
            if (this.d != null)
            {
                return;
            }
            base.Wt(name);
            if (!fir.O())
            {
                return;
            }
            try
            {
                // Once state.x is false, Wt stops matching keys and stops feeding the tracker.
                if (state.x)
                {
                    if (fiv || fiu)
                    {
                        string key = nXk.Y<object>(h, 19, '^');
                        if (OrdinalKeyList.b<object, Hashtable>(fip, key, 335, 'ŋ'))
                        {
                            // Starting on the same key the tracker already reports would restart
                            // it, so L is called only when the tracker is idle or holds a
                            // different key. Dropping pendingKeys also stops GA's key removal.
                            if (this.pathTracker.K() || !StringEqualsProxy.Q<string, string>(this.pathTracker.v(), key, 960, 1018))
                            {
                                this.pathTracker.L(key);
                                this.pendingKeys = null;
                            }
                        }
                        // The same start rule applies to the full path when any key contains '['.
                        if (keysContainBracket)
                        {
                            string indexedKey = nXk.Y<object>(path, 59, 'v');
                            if (OrdinalKeyList.b<object, Hashtable>(fip, indexedKey, 98, 'f'))
                            {
                                if (this.pathTracker.K() || !StringEqualsProxy.Q<string, string>(this.pathTracker.v(), indexedKey, 44, 22))
                                {
                                    this.pathTracker.L(indexedKey);
                                    this.pendingKeys = null;
                                }
                            }
                        }
                    }
                    // While collecting, each opener two tokens back goes to the tracker, through i
                    // after fiv and through f after fiu.
                    if (!this.pathTracker.K())
                    {
                        if (fiv)
                        {
                            this.pathTracker.i(W.xS(W.xi() - 2));
                        }
                        else if (fiu)
                        {
                            this.pathTracker.f(W.xS(W.xi() - 2));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.d = ex;
            }
        }

        public override void WR(string token)
        {
            if (this.d != null)
            {
                return;
            }
            try
            {
                // The tracker consumes closers and values before base.WR runs, so an "]" or "}"
                // that completes the tracked value is emitted first.
                if (!this.pathTracker.K())
                {
                    if (StringEqualsProxy.Q<string, string>(token, "]", 786, 808))
                    {
                        this.pathTracker.L();
                        if (this.pathTracker.C())
                        {
                            // The name comes from fip for the tracked key and the value from
                            // tracker.O(), after which f() is called on the tracker.
                            fir.v(this.pathTracker.v(), (string)fip.K(this.pathTracker.v()), this.pathTracker.O());
                            this.pathTracker.f();
                        }
                    }
                    else if (StringEqualsProxy.Q<string, string>(token, "}", 157, 167))
                    {
                        this.pathTracker.i();
                        if (this.pathTracker.C())
                        {
                            fir.v(this.pathTracker.v(), (string)fip.K(this.pathTracker.v()), this.pathTracker.O());
                            this.pathTracker.f();
                        }
                    }
                    else if (StringTools.jd(token) || !(W.w() == 0 || W.w() == 1))
                    {
                        if (!this.pathTracker.C())
                        {
                            this.pathTracker.f(token, nXk.Y<object>(state.y, 326, 'ċ'));
                            // valueMapped makes GA skip its normal lookups for jd tokens from then
                            // on.
                            valueMapped = true;
                        }
                    }
                }
                base.WR(token);
            }
            catch (Exception ex)
            {
                this.d = ex;
            }
            finally
            {
                // Runs even after an exception, so buffered text never carries over into the next
                // token.
                state.y.j(0);
            }
        }

        protected internal override void GA(string token)
        {
            // After the tracker has taken a value, jd tokens get only the bracket-suffix lookup
            // and never reach base.GA.
            if (valueMapped && StringTools.jd(token))
            {
                if (this.keysEndWithBracket)
                {
                    int index = W.xi() - 1;
                    string key = SystemCertificateStore.B(new object[] { nXk.Y<object>(path, 911, 'ς'), "[", W.xC(index), "]" }, 'Ĩ', 268);
                    if (OrdinalKeyList.b<object, Hashtable>(fip, key, 557, 'ȩ'))
                    {
                        fir.v(key, (string)fip.K(key), this.g ? null : nXk.Y<object>(this.M, 744, 'ʥ'));
                    }
                }
            }
            else
            {
                // pendingKeys is null either after the tracker started (see Wt) or after every key
                // was seen, and in both cases this bookkeeping is skipped.
                if (state.x && this.pendingKeys != null)
                {
                    string key = nXk.Y<object>(h, 781, '̀');
                    if (OrdinalKeyList.b<object, Hashtable>(this.pendingKeys, key, 219, 'ß'))
                    {
                        this.pendingKeys.H(key);
                    }
                    if (keysContainBracket)
                    {
                        string indexedKey = nXk.Y<object>(path, 1005, 'Π');
                        if (OrdinalKeyList.b<object, Hashtable>(this.pendingKeys, indexedKey, 566, 'Ȳ'))
                        {
                            this.pendingKeys.H(indexedKey);
                        }
                    }
                    // When the last key is removed, state.x turns off so Wt no longer tests keys
                    // on later tokens.
                    if (this.pendingKeys.x() == 0)
                    {
                        this.pendingKeys = null;
                        state.x = false;
                    }
                }
                base.GA(token);
            }
        }
    }

    internal class JsonFlattenStream : EaM
    {
        /// <summary>
        /// 0 disables array flattening, a negative value allows every index, and n allows indices 0
        /// to n-1; for example a limit of 2 accepts 0 and 1 but not 2.
        /// </summary>
        protected internal int flattenArrayLimit;
        protected internal bool flattenObjects;
        protected internal EaT valueCapture;
        protected internal EF capturedValue;
        protected internal EF flattenPath;
        /// <summary>
        /// Same save-and-restore stack as in JsonPathStream, with t as its top index and room for
        /// 64 entries.
        /// </summary>
        private nap.l pathLengths;

        public JsonFlattenStream(IOperationContext context) : base(context)
        {
            flattenArrayLimit = 0;
            flattenObjects = true;
            valueCapture = new EaT();
            capturedValue = new EF();
            this.flattenPath = new EF();
            pathLengths.y = new int[64];
            t = -1;
            // Set before any token arrives; dU later returns fir.C() cast to nn<string, string>.
            fir.v(true);
        }

        public override nn<string, string> dU()
        {
            return (nn<string, string>)fir.C();
        }

        public void J(int limit)
        {
            flattenArrayLimit = limit;
        }

        public void i(bool enabled)
        {
            flattenObjects = enabled;
        }

        public void P(bool enabled)
        {
            valueCapture.a(enabled);
        }

        public override void qz(nk map)
        {
            // This stream works only from the token path, so loading a map always throws.
            throw new ua("JsonStreamFlatten", "ElementMap is not available here.  Please use JsonStream, JsonStreamIndexed or JsonStreamAggregates");
        }

        public override void WI(string value)
        {
            // Unlike the other handlers, this base call runs even when d is already set.
            base.WI(value);
            try
            {
                if (!valueCapture.K())
                {
                    capturedValue.l(value);
                }
            }
            catch (Exception ex)
            {
                this.d = ex;
            }
        }

        public override void Wt(string name)
        {
            if (this.d != null)
            {
                return;
            }
            base.Wt(name);
            if (!fir.O())
            {
                return;
            }
            try
            {
                // When not capturing, a new flattened value starts only once h.x exceeds the aR.h
                // value from fir.m(): for objects when flattenObjects is off, and for arrays,
                // where the path stack also starts from h if arrays flatten.
                if (valueCapture.K())
                {
                    if (fiu && !flattenObjects)
                    {
                        if (h.x > aR.h<string>(fir.m(), 'ƨ', 'Ǎ'))
                        {
                            valueCapture.L(nXk.Y<object>(h, 763, 'ʶ'));
                        }
                    }
                    else if (fiv)
                    {
                        if (h.x > aR.h<string>(fir.m(), '\u0015', 'p'))
                        {
                            valueCapture.L(nXk.Y<object>(h, 818, 'Ϳ'));
                            if (FlattensArrays())
                            {
                                PushPath(nXk.Y<object>(h, 622, 'ȣ'));
                            }
                        }
                    }
                }
                else if (this.flattenPath.x > 0)
                {
                    if (fiv || fiu)
                    {
                        int index = W.xi() - 2;
                        // An index outside flattenArrayLimit clears the stack and flattenPath, so
                        // the rest of that array is not written under the path.
                        if (IsWithinArrayLimit(W.xC(index)))
                        {
                            if (StringEqualsProxy.Q<string, string>(W.xS(index), "[", 966, 1020))
                            {
                                PushPath(StringConcatProxy.K<object, object, object>("[", W.xC(index), "]", 'ɰ', 544));
                            }
                            else
                            {
                                PushPath("");
                            }
                            // Capture starts here only while m() is below 2.
                            if (valueCapture.m() < 2)
                            {
                                if (fiu && !flattenObjects)
                                {
                                    valueCapture.L(nXk.Y<object>(this.flattenPath, 14, 'C'));
                                }
                                else if (fiv && FlattensArrays())
                                {
                                    valueCapture.L(nXk.Y<object>(this.flattenPath, 30, 'S'));
                                }
                            }
                        }
                        else
                        {
                            t = -1;
                            this.flattenPath.j(0);
                        }
                    }
                    else
                    {
                        PushPath(TwoPartConcatProxy.B<string, string>("/", name, 'ʧ', 695));
                    }
                }
                if (!valueCapture.K())
                {
                    if (fiv)
                    {
                        valueCapture.i(W.xS(W.xi() - 2));
                    }
                    else if (fiu)
                    {
                        valueCapture.f(W.xS(W.xi() - 2));
                    }
                }
            }
            catch (Exception ex)
            {
                this.d = ex;
            }
        }

        /// <summary>
        /// For a value token inside a path, the name is the flattenPath text plus "[index]", for
        /// example index 3 under an unlimited limit gives a "[3]" suffix. Other tokens use
        /// flattenPath as it stands, and values whose index is past the limit are dropped.
        /// </summary>
        public override void WR(string token)
        {
            try
            {
                if (!valueCapture.K())
                {
                    bool isValue = StringTools.jd(token);
                    if (StringEqualsProxy.Q<string, string>(token, "]", 299, 273))
                    {
                        valueCapture.L();
                        if (valueCapture.C())
                        {
                            WriteValue(valueCapture.v(), valueCapture.O());
                            valueCapture.f();
                        }
                    }
                    else if (StringEqualsProxy.Q<string, string>(token, "}", 824, 770))
                    {
                        valueCapture.i();
                        if (valueCapture.C())
                        {
                            WriteValue(valueCapture.v(), valueCapture.O());
                            valueCapture.f();
                        }
                    }
                    else if (isValue || !(W.w() == 0 || W.w() == 1))
                    {
                        if (valueCapture.m() < 2 && this.flattenPath.x > 0)
                        {
                            if (isValue)
                            {
                                int index = W.xC(W.xi() - 1);
                                if (IsWithinArrayLimit(index))
                                {
                                    WriteValue(SystemCertificateStore.B(new object[] { nXk.Y<object>(this.flattenPath, 474, 'Ɨ'), "[", index, "]" }, 'D', 96), base.g ? null : nXk.Y<object>(this.M, 502, 'ƻ'));
                                }
                            }
                            else
                            {
                                WriteValue(nXk.Y<object>(this.flattenPath, 912, 'ϝ'), base.g ? null : nXk.Y<object>(this.M, 926, 'ϓ'));
                            }
                        }
                        if (!valueCapture.C())
                        {
                            valueCapture.f(token, nXk.Y<object>(capturedValue, 1007, '\u03A2'));
                        }
                    }
                    // Only non-jd tokens pop, matching the pushes made in Wt.
                    if (!isValue)
                    {
                        PopPath();
                    }
                }
                base.WR(token);
            }
            catch (Exception ex)
            {
                this.d = ex;
            }
            finally
            {
                // Clears the captured WI text after every token, even when an exception was
                // stored.
                capturedValue.j(0);
            }
        }

        protected internal override void GA(string token)
        {
            // Writes directly to fir.f instead of through WriteValue, and only while capture is
            // idle; base.GA is never called.
            if (fir.O() && valueCapture.K())
            {
                fir.f(nXk.Y<object>(h, 215, '\u009A'), base.g ? null : nXk.Y<object>(this.M, 150, 'Û'));
            }
        }

        /// <summary>
        /// Virtual so a subclass can redirect the flattened writes made in WR; the direct write in
        /// GA does not pass through here.
        /// </summary>
        protected internal virtual void WriteValue(string name, string value)
        {
            fir.f(name, value);
        }

        private bool FlattensArrays()
        {
            return flattenArrayLimit != 0;
        }

        private bool IsWithinArrayLimit(int index)
        {
            // A negative limit accepts any index, so flattening is unlimited.
            return flattenArrayLimit < 0 || index < flattenArrayLimit;
        }

        private void PushPath(string segment)
        {
            t++;
            pathLengths.y[t] = this.flattenPath.x;
            this.flattenPath.l(segment);
        }

        private void PopPath()
        {
            // Ignored when the stack is empty, keeping t at -1.
            if (t >= 0)
            {
                this.flattenPath.j(pathLengths.y[t]);
                t--;
            }
        }
    }
}
