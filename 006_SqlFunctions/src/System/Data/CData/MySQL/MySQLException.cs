/*
 * A DbException whose message begins with its numeric code in brackets, such as "[201] " before
 * the text; the code is kept through serialization under the "code" key.
 */
using System;
using System.Data.Common;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace System.Data.CData.MySQL
{
	[Serializable]
	public class MySQLException : DbException
	{
		internal int code;

		public MySQLException(int code, string message) : base("[" + code + "] " + message)
		{
			this.code = code;
		}

		public MySQLException(int code, string message, Exception innerException) : base("[" + code + "] " + message, innerException)
		{
			this.code = code;
		}

		/// <summary>
		/// Reads the value GetObjectData stores under the same key, so renaming either side breaks
		/// deserialization.
		/// </summary>
		protected MySQLException(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt)
		{
			this.code = info.GetInt32("code");
		}

		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("code", this.code);
			base.GetObjectData(info, context);
		}
	}
}
