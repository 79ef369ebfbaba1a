using System;
using MelmeTro;
namespace Asn1Codec
{
/// <summary>
/// Every handler body is empty, so a subclass overrides only the events it cares about. Events it
/// does not override are ignored.
/// </summary>
public abstract class TransferListener : IEventSink3
{
#region Methods
public virtual void OnHeader(string eventType, Int32 reqID, string marker)
{
}

public virtual void OnLineNumber(Int32 id)
{
}

public virtual void OnWarning(Int32 reqID, string cookies)
{
}

public virtual void OnRange(string eventType, Int64 timeout, Int64 percentDone, Boolean wasCanceled)
{
}

public virtual void OnRecord(Int64 reqID, string dataField, string strParam, string strParam1, string strParam2, string strParam3, Int64 retAmt, Int64 loc, string strRetData)
{
}

public virtual void OnOffset(Int64 recCount, string resultXmlRow)
{
}

public virtual void OnPair(string eventType, string message)
{
}

public virtual void OnCode(Int32 reqID, string strRetData)
{
}

/// <summary>
/// cancel is an array so a handler can write a result back through it.
/// </summary>
public virtual void OnData(byte[] emailBody, string emailSubject, string emailFrom, string emailTo, Boolean[] cancel)
{
}

public virtual void OnText(string errorText)
{
}

public virtual void OnCount(Int32 emailID)
{
}

public virtual void OnBlock(Int32 reqID, Int64 percentDone, Int32 lastByteReceived, byte[] content, Boolean wasCanceled)
{
}
#endregion //Methods
}
}
