using System;
using System.Threading;

namespace Asn1Codec
{
	internal sealed partial class OperationDispatcher
	{
        internal sealed class RequestContext
        {
            internal SyncStateProxy Request;
            internal CalendarEvent Response;
            internal VTimeZone Client;
            internal EntryList Input;
            internal EntryList Output;
            internal EntryList Error;
            internal EntryList Trace;

            internal string Host;
            internal int Port;
            internal bool UseTls;
            internal string UserName;
            internal string Password;
            internal string Realm;
            internal string Path;
            internal string Method;
            internal ByteBuffer3 Session;

            internal ConnectionOptions Primary;
            internal ConnectionOptions Secondary;
        }
	}
}
