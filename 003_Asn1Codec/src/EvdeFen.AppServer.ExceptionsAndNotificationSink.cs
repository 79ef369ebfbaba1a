/*
 * Defines two exception types that store an integer code taken from an OpmlException passed in, or
 * -1 when there is none, and that store as their inner cause the first exception below any chain
 * of OpmlException wrappers. Each writes its code under the name "code" in GetObjectData and reads
 * it back in its protected constructor, so both places must use the same name for the code to
 * survive serialization. The file also has small helpers whose result depends on the XOR of two
 * arguments, and an abstract event sink whose handlers all do nothing unless a subclass overrides
 * them.
 */
using System.Runtime.Serialization;
using System.Runtime.Versioning;
using System.Security.Permissions;
using System.Web;
using System.Windows.Forms;

namespace Asn1Codec
{
	internal partial class CryptoWrapperException : System.SystemException
	{
		/// <summary>
		/// Stays -1 unless a OpmlException inner or deserialized data supplies a code.
		/// </summary>
		private int errorCode = -1;

		protected CryptoWrapperException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
		{
			errorCode = (int)SourceReadStream.R<System.Runtime.Serialization.SerializationInfo, System.Type, string>(info, "code", typeof(int), 'C', 25);
		}

		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			base.GetObjectData(info, context);
			EncryptedKeyInserter.l<string, System.Runtime.Serialization.SerializationInfo>(info, "code", errorCode, 412, 478);
		}

		/// <summary>
		/// Walks down the InnerException chain past every OpmlException, so the stored cause is the
		/// first non-OpmlException below it, or null if the chain holds only PgpExceptions.
		/// </summary>
		private static System.Exception UnwrapException(System.Exception exception)
		{
			System.Exception result = null;
			// The is test is false for null, so a null inner gives null. For example,
			// OpmlException(A) wrapping OpmlException(B) wrapping an IOException gives the
			// IOException.
			while (exception != null && exception is OpmlException)
			{
				exception = SetOfWriter.GetInnerException<System.Exception>(exception, 755, '\u029E');
			}

			result = exception;

			return result;
		}

		public CryptoWrapperException()
		{
		}

		public CryptoWrapperException(string message) : this(message, null)
		{
		}

		/// <summary>
		/// FormatMessage is called on inner before any other step, so inner must not be null. The
		/// chained constructor then copies the code from it.
		/// </summary>
		internal CryptoWrapperException(OpmlException inner) : this(inner.FormatMessage(), inner)
		{
		}

		/// <summary>
		/// The base gets the unwrapped cause, but the code below comes from the inner that was
		/// passed in. That is the outermost OpmlException, not any deeper one.
		/// </summary>
		public CryptoWrapperException(string message, System.Exception inner) : base(message, UnwrapException(inner))
		{
			if (inner != null && inner is OpmlException)
			{
				errorCode = ((OpmlException)inner).GetCode();
			}
		}

		public int ErrorCode
		{
			get
			{
				int code = 0;

				code = errorCode;

				return code;
			}
		}

		public int GetErrorCode()
		{
			int code = 0;

			code = errorCode;

			return code;
		}

		internal static System.TimeZone GetCurrentTimeZone(short key, int seed)
		{
			System.TimeZone zone = null;

			// Gives the current time zone only when seed XOR key equals 118. Every other pair of
			// values gives null.
			switch ((seed ^ key) - 118)
			{
			case 0:
				zone = System.TimeZone.CurrentTimeZone;

				break;
			default:
				zone = null;

				break;
			}

			return zone;
		}
	}

	internal partial class StatusException : System.SystemException
	{
		private Support.ParseState state;

		protected StatusException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
		{
			// The code is set to -1 and then replaced by the deserialized value, so a successful
			// read always overwrites it.
			this.state = new Support.ParseState();
			this.state.k = -1;
			this.state.k = (int)SourceReadStream.R<System.Runtime.Serialization.SerializationInfo, System.Type, string>(info, "code", typeof(int), 'B', 24);
		}

		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			base.GetObjectData(info, context);
			// Writes the same "code" name that the protected constructor reads, so a
			// serialize-and-deserialize round trip keeps the status code.
			EncryptedKeyInserter.l<string, System.Runtime.Serialization.SerializationInfo>(info, "code", this.state.k, 188, 254);
		}

		private static System.Exception UnwrapException(System.Exception exception)
		{
			System.Exception result = null;
			while (exception != null && exception is OpmlException)
			{
				exception = SetOfWriter.GetInnerException<System.Exception>(exception, 218, '\u00B7');
			}

			result = exception;

			return result;
		}

		public StatusException()
		{
			this.state = new Support.ParseState();
			this.state.k = -1;
		}

		public StatusException(string message) : this(message, null)
		{
		}

		public StatusException(string message, System.Exception inner) : base(message, UnwrapException(inner))
		{
			this.state = new Support.ParseState();
			// A null inner or one that is not an OpmlException gives -1, the same as the
			// parameterless constructor.
			this.state.k = (inner is OpmlException) ? ((OpmlException)inner).GetCode() : -1;
		}

		internal StatusException(OpmlException inner) : this(inner.FormatMessage(), inner)
		{
		}

		public int ErrorCode
		{
			get
			{
				int code = 0;

				code = this.state.k;

				return code;
			}
		}

		public int GetStatusCode()
		{
			int code = 0;

			code = this.state.k;

			return code;
		}

		internal static bool IsUpperLetter(char value, int first, int second)
		{
			bool result = false;

			// The character is tested only when first XOR second equals 18. Any other pair returns
			// true, whatever the character is.
			switch ((first ^ second) - 18)
			{
			case 0:
				result = char.IsUpper(value);

				break;
			default:
				result = true;

				break;
			}

			return result;
		}

		internal sealed class PayloadHolder
		{
			internal object Payload;

			internal PayloadHolder()
			{
			}
		}

		/// <summary>
		/// Auto layout lets the runtime order the three fields as it chooses, so the struct has no
		/// fixed memory layout for interop.
		/// </summary>
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
		internal struct ReferenceTriple
		{
			internal ByteBuffer2 Primary;
			internal ByteBuffer2 Secondary;
			internal ByteBuffer2 Tertiary;
		}
	}

	/// <summary>
	/// Every handler is an empty virtual method, so a subclass overrides only the events it needs,
	/// and all other events are ignored.
	/// </summary>
	internal abstract class NotificationSinkBase : IServerEventSink
	{
		public virtual void OnMessageReceived(int code, string text)
		{
		}

		public virtual void OnArrayReceived(int code, string[] values)
		{
		}

		public virtual void OnTextReceived(int code, string text)
		{
		}

		public virtual void OnNamedValueReceived(string name, int code, string value)
		{
		}

		public virtual void OnListReceived(string[] values)
		{
		}

		public virtual void OnCodeReceived(int code, string text)
		{
		}
		public virtual void OnRecordReceived(string first, string second, string third, string[] values, bool flag)
		{
		}

		public virtual void OnRangeReceived(string name, int first, int second, int third, int fourth, int fifth, int sixth, int seventh, bool[] flags)
		{
		}

		public virtual void OnBlockReceived(byte[] data, string first, string second, string third, string fourth, string fifth, bool[] flags)
		{
		}

		public virtual void OnTextNotified(string text)
		{
		}
	}
}
