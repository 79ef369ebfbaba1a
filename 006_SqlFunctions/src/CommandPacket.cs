/*
 * A command packet carrying a command code and text, which it turns into readable labels.
 * CommandNameFor maps codes 0 to 28 to their COM_ names and any other code to an empty string.
 * ToString puts a Database, SQL or Table prefix before the text for commands that carry one, and
 * otherwise falls back to the bare name.
 */
namespace SqlFunctions
{
	internal class CommandPacket : PacketHeader
	{
		private int commandCode;

		private string commandText;

		private string secondaryText;

		private byte optionFlags;

		private short statementFlags;

		private long statementId;

		private long iterationCount;

		private byte[] payload;

		/// <summary>
		/// The constructor is protected, so only subclasses can create instances. Code -1 has no
		/// name, so ToString on a fresh packet returns an empty string.
		/// </summary>
		protected CommandPacket()
		{
			this.commandCode = -1;
			this.commandText = null;
			this.secondaryText = null;
			this.optionFlags = 0;
			this.statementFlags = 0;
			this.statementId = 0L;
			this.iterationCount = 0L;
			this.payload = null;
		}
		public string GetCommandName()
		{
			return CommandPacket.CommandNameFor(this.commandCode);
		}
		/// <summary>
		/// The table follows the command numbering of the MySQL client/server protocol: for example
		/// 3 gives COM_QUERY and 29 gives an empty string.
		/// </summary>
		public static string CommandNameFor(int code)
		{
			int num = code;
			string result;
			switch (num)
			{
			case 0:
				result = "COM_SLEEP";
				break;
			case 1:
				result = "COM_QUIT";
				break;
			case 2:
				result = "COM_INIT_DB";
				break;
			case 3:
				result = "COM_QUERY";
				break;
			case 4:
				result = "COM_FIELD_LIST";
				break;
			case 5:
				result = "COM_CREATE_DB";
				break;
			case 6:
				result = "COM_DROP_DB";
				break;
			case 7:
				result = "COM_REFRESH";
				break;
			case 8:
				result = "COM_SHUTDOWN";
				break;
			case 9:
				result = "COM_STATISTICS";
				break;
			case 10:
				result = "COM_PROCESS_INFO";
				break;
			case 11:
				result = "COM_CONNECT";
				break;
			case 12:
				result = "COM_PROCESS_KILL";
				break;
			case 13:
				result = "COM_DEBUG";
				break;
			case 14:
				result = "COM_PING";
				break;
			case 15:
				result = "COM_TIME";
				break;
			case 16:
				result = "COM_DELAYED_INSERT";
				break;
			case 17:
				result = "COM_CHANGE_USER";
				break;
			case 18:
				result = "COM_BINLOG_DUMP";
				break;
			case 19:
				result = "COM_TABLE_DUMP";
				break;
			case 20:
				result = "COM_CONNECT_OUT";
				break;
			case 21:
				result = "COM_REGISTER_SLAVE";
				break;
			case 22:
				result = "COM_STMT_PREPARE";
				break;
			case 23:
				result = "COM_STMT_EXECUTE";
				break;
			case 24:
				result = "COM_STMT_SEND_LONG_DATA";
				break;
			case 25:
				result = "COM_STMT_CLOSE";
				break;
			case 26:
				result = "COM_STMT_RESET";
				break;
			case 27:
				result = "COM_SET_OPTION";
				break;
			case 28:
				result = "COM_STMT_FETCH";
				break;
			default:
				result = "";
				break;
			}
			return result;
		}
		public override string ToString()
		{
			string result;
			// Codes 2, 5 and 6 show "Database:", 3 and 22 show "SQL:", and 4 shows "Table:". A
			// null commandText leaves just the prefix, so COM_QUERY with the text SELECT 1 prints
			// "SQL: SELECT 1".
			switch (this.commandCode)
			{
			case 2:
				result = "Database: " + ((this.commandText != null) ? this.commandText : "");
				break;
			case 3:
			case 22:
				result = "SQL: " + ((this.commandText != null) ? this.commandText : "");
				break;
			case 4:
				result = "Table: " + ((this.commandText != null) ? this.commandText : "");
				break;
			case 5:
			case 6:
				result = "Database: " + ((this.commandText != null) ? this.commandText : "");
				break;
			default:
				result = this.GetCommandName();
				break;
			}
			return result;
		}
	}
}
