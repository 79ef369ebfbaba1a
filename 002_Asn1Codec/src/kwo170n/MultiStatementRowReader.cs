/*
 * Presents several statements as one row source, with one reader open at a time. The constructor
 * builds a reader for the first statement through provider.b. WW moves on to the next statement
 * once the current reader has no further page. Wp keeps advancing past statements whose page is
 * null or whose h() is zero. Wn, Wo and WU act only on the current reader.
 */
namespace kwo170n
{
    internal sealed class MultiStatementRowReader : njB
    {
        private ESa[] statements;
        private njB current;
        private nTv provider;
        private StatementParameterList context;
        private int mode;
        private int option;
        private string text;
        private nk properties;
        private JsonWriterState.q position = new JsonWriterState.q();

        public MultiStatementRowReader(nTv provider, ESa[] statements, StatementParameterList context, int mode, int option, string text, nk properties)
        {
            this.position.A = 0;
            this.text = text;
            this.statements = statements;
            this.provider = provider;
            this.mode = mode;
            this.option = option;
            this.properties = properties;
            this.context = context;
            // statements must hold at least one entry, since index 0 is read here without a check.
            this.current = this.provider.b(this.statements[this.position.A], this.context, this.mode, this.option, this.text, this.properties);
        }

        public ng<IScriptItem> Wp()
        {
            ng<IScriptItem> rows = this.current.Wp();
            // Stops when a page is neither null nor has an h() of zero, or when WW reports no
            // further statement, so a trailing empty result is returned as it is.
            while ((rows == null || rows.h() == 0) && this.WW())
            {
                rows = this.current.Wp();
            }
            return rows;
        }

        public ng<IScriptItem> Wn()
        {
            return this.current.Wn();
        }

        public npw Wo()
        {
            return this.current.Wo();
        }

        public bool WW()
        {
            if (this.current.WW())
            {
                return true;
            }
            // On the last statement there is nothing to move to, so false ends the whole sequence.
            if (this.position.A + 1 >= this.statements.Length)
            {
                return false;
            }
            this.position.A++;
            this.current = this.provider.b(this.statements[this.position.A], this.context, this.mode, this.option, this.text, this.properties);
            return true;
        }

        public void WU()
        {
            this.current.WU();
        }
    }
}
