/*
 * Holds everything a query run needs and prepares the engine for it, while subclasses decide how
 * to open and read the source. A subclass's WA first calls f to look for a global override of the
 * object name, then calls x. x publishes the connection, parameters, behavior, query id, data
 * access and logger as named context items. It then sets the request method in the options and
 * hands them to the engine with SetInput.
 */
using System.Collections;
using System.Web.Caching;
using MelmeTro;
using MelmeTro.AppOps;

namespace kwo170n
{
    internal abstract class nQO : njT
    {
        protected internal MIRORELEngine K;

        protected internal FOg e;

        protected internal nLX boundStatement;

        protected internal nvL T;

        protected internal nTv Q;

        /// <summary>
        /// The object name being queried. f and the subclasses read it as a string.
        /// </summary>
        protected internal object dkh;

        protected internal int S;

        protected internal ESa F;

        protected internal nk extraOptions;

        protected internal StatementParameterList E;

        /// <summary>
        /// Null unless f finds an override for the object name.
        /// </summary>
        internal nRM a;

        protected internal int B;

        protected internal nTF m;

        /// <summary>
        /// The opened source, set by nQM's WA. It stays null when nothing was opened.
        /// </summary>
        internal nnY t;

        public abstract void WA();

        public nQO(MIRORELEngine context, nvL connection, nLX statement, FOg natProcs, ESa querydef, StatementParameterList pdef, int behavior, object object_, int resultTypes, nTF dataAccess, nk moreOptions, nTv bufferManager)
        {
            this.K = context;
            this.T = connection;
            this.boundStatement = statement;
            this.e = natProcs;
            this.F = querydef;
            this.E = pdef;
            this.S = behavior;
            this.dkh = object_;
            this.B = resultTypes;
            this.m = dataAccess;
            this.extraOptions = moreOptions;
            this.Q = bufferManager;
        }

        public nvL L()
        {
            return this.T as nvL;
        }

        /// <summary>
        /// Looks up the object name in the global ProcessOptions.d table. On a match, a holds the resolved
        /// entry and the subclass calls it instead of resolving a table or stored query.
        /// </summary>
        protected internal void f()
        {
            // Cleared first so that a repeated run does not keep an override left over from an
            // earlier name.
            this.a = null;
            if (ProcessOptions.d != null && OrdinalKeyList.b<object, Hashtable>(ProcessOptions.d, this.dkh, 744, 'ˬ'))
            {
                this.a = (nRM)vn.fw(ProcessOptions.d.e((string)this.dkh));
            }
        }

        protected internal void x(ESa querydef, StatementParameterList pdef, EFX parameters, int behavior, nk moreOptions, int resultTypes, nTg callBack)
        {
            // A missing query definition publishes an empty query id.
            this.SetContextItems(this.T, parameters, pdef, behavior, (querydef == null) ? "" : querydef.B());
            if (callBack != null)
            {
                this.K.SetResponseCallBack(callBack);
            }
            // Values 0 to 4 map to GET, POST, MERGE, DELETE and GETDELETED, and any other value
            // leaves @x-http-method unset. moreOptions must not be null, so both subclasses create
            // one before calling here.
            switch (resultTypes)
            {
            case 0:
                moreOptions.R("@x-http-method", "GET");
                break;
            case 1:
                moreOptions.R("@x-http-method", "POST");
                break;
            case 2:
                moreOptions.R("@x-http-method", "MERGE");
                break;
            case 3:
                moreOptions.R("@x-http-method", "DELETE");
                break;
            case 4:
                moreOptions.R("@x-http-method", "GETDELETED");
                break;
            }
            this.K.SetInput(moreOptions);
        }

        private void SetContextItems(nvL connection, EFX dynamicParameters, StatementParameterList staticParameters, int behavior, string queryid)
        {
            object context = this.K.GetContext();
            (context as Zv).O().cty.i = true;
            (context as Zv).O().cty.W = true;
            this.K.GetContext().xe("query", dynamicParameters);
            this.K.GetContext().xe("parameters", staticParameters);
            this.K.GetContext().xe("behavior", behavior);
            this.K.GetContext().xe("connection", connection);
            this.K.GetContext().xe("queryid", queryid);
            this.K.GetContext().xe("dataaccess", this.m);
            this.K.GetContext().xe("logger", connection.GetLogger());
            // Registers the connection and the parameter set as special items, in addition to the
            // named context items above.
            this.K.SetSpecialItems(new nRQ[]
            {
                new nvY(connection),
                new nLS(dynamicParameters, staticParameters, behavior)
            });
            if (this.boundStatement != null)
            {
                this.K.GetContext().xe("statement", this.boundStatement);
            }
        }
    }
}
