/*
 * Adds batched updates to DbDataAdapter by routing each queued command into a batch object held in
 * batchState.h. InitializeBatching must run first, because it creates the command list and picks
 * the batch object from the connection and a process option. AddToBatch then passes each command's
 * text and parameters into that object, and ExecuteBatch runs it and sums the per-command counts.
 * TerminateBatching drops both. Update first passes the connection's "BatchSize" setting to nQj.Q,
 * but only when SetBatchSize has not been called, and then defers to the base class.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace kwo170n
{
	public abstract class BatchingDataAdapter : DbDataAdapter
	{
		#region Fields

		/// <summary>
		/// Holds the commands in the order they were added, so the index that AddToBatch returns
		/// also finds the command here in GetBatchedParameter.
		/// </summary>
		private System.Collections.Generic.IList<System.Data.IDbCommand> batchCommands;

		private kwo170n.ngM.acb batchState;

		/// <summary>
		/// Becomes true once SetBatchSize runs, and from then on Update stops reading "BatchSize"
		/// from the connection.
		/// </summary>
		private bool batchSizeSet=false;

		#endregion

		#region Constructors

		protected BatchingDataAdapter()
		{
		}

		#endregion

		#region Methods

		protected abstract kwo170n.nSn GetConnection();

		internal int GetBatchSize()
		{
			return batchState.G;
		}

		internal void SetBatchSize(int value)
		{
			// Zero is accepted, and only negative sizes are rejected.
			if (0 > value)
			{
				throw new System.ArgumentOutOfRangeException("value");
			}
			batchSizeSet=true;
			batchState.G = value;
		}

		protected override void InitializeBatching()
		{
			batchCommands=new System.Collections.Generic.List<System.Data.IDbCommand>();
			// The option is read as ICloneable and then tested as a string, so a non-string option
			// value falls through to the nwn branch below.
			System.ICloneable mode=kwo170n.ProcessOptions.A.L(kwo170n.OptionKey.u, (string)null) as System.ICloneable;
			System.Data.Common.DbConnection connection=GetConnection();
			// When the connection is not an nSn, batchState.h keeps whatever it held before.
			if (null!=(connection as kwo170n.nSn))
			{
				if(null!=(mode as string) &&
					kwo170n.FYF.d<string,string>(mode as string, "General", System.StringComparison.InvariantCultureIgnoreCase, 596, 611))
				{
					batchState.h=new kwo170n.njS(((connection as kwo170n.nSn).w())) as kwo170n.njd;
				}
				else
				{
					batchState.h=new kwo170n.nwn(((connection as kwo170n.nSn).w()));
				}
			}
		}

		protected override int AddToBatch(System.Data.IDbCommand command)
		{
			batchCommands.Add(command);
			kwo170n.CloneableList<kwo170n.StatementParameter> parameters=((kwo170n.ndu)command).f();
			batchState.h.ej(((command as kwo170n.ndu).v(command.CommandText)), (object)parameters as kwo170n.StatementParameterList);
			// The identifier is the zero-based position of the new command: after the third add,
			// UM() gives 3 and 2 is returned, which is the same index the command has in
			// batchCommands.
			int index=batchState.h.UM()-1;
			return index;
		}

		protected override void ClearBatch()
		{
			batchCommands.Clear();
			// Both lists are cleared together so that identifiers keep matching between
			// batchCommands and the batch object.
			batchState.h.Us();
		}

		protected override int ExecuteBatch()
		{
			object results=batchState.h.Uh();
			// Every command's count is added and its error read before anything is thrown, and
			// only the first non-null error is rethrown. For example, counts {1, 0, 2} with no
			// errors return 3.
			int total=0,commandIndex=0;
			System.Exception firstError=null;
			System.Array counts=results as int[];
			for(int i=0; i<(results as int[]).Length; i++)
			{
				int count=((int[])counts)[i];
				total += count;
				System.Exception error=batchState.h.Ul(commandIndex);
				commandIndex++;
				if ((error!=null) && (firstError==null))
				{
					firstError=error;
				}
			}
			if (firstError!=null)
			{
				throw firstError;
			}
			return total;
		}

		protected override void TerminateBatching()
		{
			batchState.h=(null as kwo170n.njd);
			batchCommands=null;
		}

		protected override System.Data.IDataParameter GetBatchedParameter(int commandIdentifier, int parameterIndex)
		{
			ValidateCommandIdentifier(commandIdentifier);
			System.Data.IDbCommand command=batchCommands[commandIdentifier];
			// A command with a null parameter collection counts as having none, so any
			// parameterIndex is then rejected.
			int count=command.Parameters==null
				? 0
				: command.Parameters.Count;
			if(parameterIndex<0 || parameterIndex>=count)
			{
				throw new System.ArgumentOutOfRangeException("parameterIndex");
			}
			System.Data.IDataParameter parameter=(System.Data.IDataParameter)((System.Collections.IList)command.Parameters)[parameterIndex];
			return parameter;
		}

		protected override bool GetBatchedRecordsAffected(int commandIdentifier, out int recordsAffected, out System.Exception error)
		{
			// Always reports success and reads both results straight from the batch object,
			// without the range check that GetBatchedParameter applies.
			recordsAffected=batchState.h.UA(commandIdentifier);
			error=batchState.h.Ul(commandIdentifier);
			return true;
		}

		private void ValidateCommandIdentifier(int commandIdentifier)
		{
			if(commandIdentifier<0 || commandIdentifier>=batchState.h.UM())
			{
				throw new System.ArgumentOutOfRangeException("commandIdentifier");
			}
		}

		protected override int Update(System.Data.DataRow[] dataRows, System.Data.Common.DataTableMapping tableMapping)
		{
			kwo170n.nSk connection=GetConnection();
			// The connection setting applies only while no size was set explicitly through
			// SetBatchSize.
			if(null!=(connection as nSn) &&
				!batchSizeSet)
			{
				kwo170n.nQj.Q<System.Data.Common.DbDataAdapter>(this, (connection as kwo170n.nSn).w().N("BatchSize",
					0),  '\u028b',  '\u02c3');
			}
			int updated=base.Update(dataRows, tableMapping);
			return updated;
		}

		#endregion
	}
}
