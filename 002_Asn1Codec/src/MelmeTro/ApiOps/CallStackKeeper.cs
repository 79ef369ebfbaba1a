/*
 * Funnels the metadata operations (listing stored procedures, their parameters, tables and table
 * columns, and testing a connection) into one private dispatcher. Each public static method only
 * tags the call with an operation code. ExecOData checks that the context, the operation and the
 * input item exist. For the four listing codes it then resolves the "connectionname" input into a
 * connection string and provider name before calling the matching ConnectionTester method. Info
 * returns null and Exec always throws, so the class is used only through its static entry points.
 */
using System.Runtime.CompilerServices;
using System.Security.Principal;
using MelmeTro;
using MelmeTro.AppOps;
using EvdeFen.Sql;
using Asn1Codec;

namespace MelmeTro.ApiOps
{
public partial class CallStackKeeper : MIRORELOperation
{
	/// <summary>
	/// Operation codes used only as switch labels in ExecOData; they need only be distinct.
	/// </summary>
	private const	int		OPERATION_TYPE_GETSP			= 0;
	private const	int		OPERATION_TYPE_GETSPPARAMETER	= 1;
	private const	int		OPERATION_TYPE_GETTABLECOLUMNS	= 2;
	private const	int		OPERATION_TYPE_GETTABLES		= 3;
	private const	int		OPERATION_TYPE_TESTCONNECTION	= 4;

	public string Info()
	{
		string sRet = null;
		return sRet;
	}

	public void Exec(MIRORELContext ctx)
	{
		throw new MIRORELException("CallStackKeeper", "You can't call this.");
	}

	public static void GetSPs(ConnectionBase3 operation, MIRORELContext ctx)
	{
		ExecOData(OPERATION_TYPE_GETSP, operation, ctx);
		return;
	}

	public static void GetSPsParameters(ConnectionBase3 operation, MIRORELContext ctx)
	{
		ExecOData(OPERATION_TYPE_GETSPPARAMETER, operation, ctx);
		return;
	}

	public static void GetTableColumns(ConnectionBase3 operation, MIRORELContext ctx)
	{
		ExecOData(OPERATION_TYPE_GETTABLECOLUMNS, operation, ctx);
		return;
	}

	public static void GetTables(ConnectionBase3 operation, MIRORELContext ctx)
	{
		ExecOData(OPERATION_TYPE_GETTABLES, operation, ctx);
		return;
	}

	public static void TestConnection(ConnectionBase3 operation, MIRORELContext ctx)
	{
		ExecOData(OPERATION_TYPE_TESTCONNECTION, operation, ctx);
		return;
	}

	/// <summary>
	/// NoInlining keeps ExecOData as its own frame in call stacks.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	private static void ExecOData(int opType, ConnectionBase3 operation, MIRORELContext ctx)
	{
		if (ctx == null)
		{
			throw new MIRORELException("CallStackKeeper", "Context can't null.");
		}
		if (operation == null)
		{
			throw new MIRORELException("CallStackKeeper", "Operation can't null.");
		}
		// Every path reads inputs, so a missing input item is rejected before any connection
		// lookup.
		if (ctx.GetInputItem() == null)
		{
			throw new MIRORELException("CallStackKeeper", "Can't find input item.");
		}
		TypedHashtable<string, string> ht = null;

		switch (opType)
		{
			case OPERATION_TYPE_GETSP:
				ht = GetConnections.BuildConnectionInfo(ctx, ctx.GetInput("connectionname"));
				ConnectionTester.GetSPs(operation, ctx, ht.Get2("connectionstring"), ht.Get2("providername"));
				break;
			case OPERATION_TYPE_GETSPPARAMETER:
				ht = GetConnections.BuildConnectionInfo(ctx, ctx.GetInput("connectionname"));
				ConnectionTester.GetSPsParameters(operation, ctx, ht.Get2("connectionstring"), ht.Get2("providername"));
				break;
			case OPERATION_TYPE_GETTABLECOLUMNS:
				ht = GetConnections.BuildConnectionInfo(ctx, ctx.GetInput("connectionname"));
				ConnectionTester.GetTableColumns(operation, ctx, ht.Get2("connectionstring"), ht.Get2("providername"));
				break;
			case OPERATION_TYPE_GETTABLES:
				ht = GetConnections.BuildConnectionInfo(ctx, ctx.GetInput("connectionname"));
				ConnectionTester.GetTables(operation, ctx, ht.Get2("connectionstring"), ht.Get2("providername"));
				break;
			// Testing takes the raw "connectionstring" and "providerClass" inputs, so no
			// named-connection lookup happens and ht stays null.
			case OPERATION_TYPE_TESTCONNECTION:
				ConnectionTester.TestConnection(operation, ctx, ctx.GetInput("connectionstring"), ctx.GetInput("providerClass"));
				break;
			// The wrappers above pass only the five known codes, so only another caller with a
			// different value reaches this.
			default:
				throw new MIRORELException("CallStackKeeper", "Unknown Operation.");
		}
	}
}

}
