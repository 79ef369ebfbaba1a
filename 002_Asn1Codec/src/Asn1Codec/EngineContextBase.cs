/*
 * Base for column mappers that implement MapColumn; PrepareContext creates the engine on the first
 * call, resets it on later calls, then readies its context for the given connection.
 */
using MelmeTro;
using EvdeFen.Sql;

namespace Asn1Codec
{
    public abstract class EngineContextBase : BinaryDataHandler
    {
        protected internal MIRORELEngine Engine;

        protected EngineContextBase() { }

        public abstract OutputStream MapColumn(ApiServerConnectionBase p0, ColumnInfo p1, MIRORELItem p2);

        protected internal MIRORELContext PrepareContext(ApiServerConnectionBase connection)
        {
            if (Engine == null)
            {
                Engine = DataAccessBase.CreateEngine(connection);
            }
            else
            {
                Engine.Reset();
            }

            // The context is used as both OperationContext and MIRORELContext, and the connection
            // is stored under "connection" and also supplied as a special item.
            object context = Engine.GetContext();

            (context as OperationContext).GetSource().output.l = true;
            (context as OperationContext).GetSource().output.t = true;

            (context as MIRORELContext).SetObject("connection", connection);
            Engine.SetSpecialItems(new SpecialItem[] { new ConnectionPropertyAccessor(connection) });
            return (MIRORELContext)context;
        }
    }
}
