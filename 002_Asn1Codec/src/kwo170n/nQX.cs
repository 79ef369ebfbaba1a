/*
 * Runs a query once through the engine and collects its result through a response callback, rather
 * than reading a source item by item. WA resolves the object name much as nQM does, minus the
 * direct-open branch: first a global override, then a stored query, then a table whose collection
 * comes from the natProcs table. Wl returns whatever list the callback holds. No slot or semaphore
 * is taken, so nothing needs releasing.
 */
using System;
using MelmeTro;
using MelmeTro.AppOps;

namespace kwo170n
{
    internal sealed class nQX : nQO
    {
        private nTg responseCallBack;

        public nQX(MIRORELEngine context, nvL connection, nLX statement, FOg natProcs, ESa querydef, StatementParameterList pdef, int behavior, object object_, int resultTypes, nTF dataAccess, nk moreOptions, nTv bufferManager) : base(context, connection, statement, natProcs, querydef, pdef, behavior, object_, resultTypes, dataAccess, moreOptions, bufferManager)
        {
        }

        public override void WA()
        {
            this.f();
            if (this.extraOptions == null)
            {
                this.extraOptions = new nk();
            }
            // A fresh callback is made for each run and passed through x to the engine, so Wl only
            // sees the result of the latest WA.
            this.responseCallBack = new nTg();
            object query = (this.F == null) ? null : this.F.y();
            this.x(this.F, this.E, query as EFX, this.S, this.extraOptions, this.B, this.responseCallBack);
            if (this.a != null)
            {
                this.K.Call(this.a);
            }
            else
            {
                object value = this.T.u(this.T.mR(), false);
                object result = StringTools.C(this.K.GetContext(), (string)this.dkh);
                object obj = StringTools.FQ(this.K.GetContext(), (string)this.dkh);
                object value2 = StringTools.T(value as string, result as string);
                // A name that resolves to a stored query runs it and skips the table lookup.
                if (StringTools.Kj(value2 as string))
                {
                    this.RunStoredQuery(value2 as string);
                    return;
                }
                object obj2 = this.e.T(result as string);
                // An unresolved collection is logged as an invalid name and nothing runs. The name
                // is prefixed with mF and a dot when aR.h of mF is positive.
                if (StringTools.jd(obj2 as string))
                {
                    string name = obj as string;
                    string mF = this.T.mF();
                    if (mF != null && aR.h<string>(mF, 'ο', 'Ϛ') > 0)
                    {
                        name = (( mF as System.String) + "." + ( name));
                    }
                    this.T.et(ProviderLogMessages.E("Invalid object name '{0}'.", new object[]
                    {
                        name
                    }), 2);
                    return;
                }
                this.QueryTable((string)obj2, (string)result, (string)value);
            }
        }

        public override ng<IScriptItem> Wl()
        {
            // Gives an empty list before WA has run or when the callback holds nothing.
            return (this.responseCallBack == null || this.responseCallBack.g() == null) ? new ng<IScriptItem>() : (this.responseCallBack.g() as ng<IScriptItem>);
        }

        private void RunStoredQuery(string query)
        {
            object context = this.K.GetContext();
            (context as Zv).RI(query);
        }

        private void QueryTable(string collection, string container, string tableName)
        {
            object context = this.K.GetContext();
            object connection = (context as Zv).O();
            nkB v = new nkB((string)null);
            (connection as nnH).be().h = true;
            (connection as nnH).be().cnu = this.T.mV();
            v.j(tableName, container, collection, null, null);
            // Unlike nQM, the table is run through nkB.Ro on the context's nnH instead of being
            // opened as a source.
            v.Ro(connection as nnH);
        }
    }
}
