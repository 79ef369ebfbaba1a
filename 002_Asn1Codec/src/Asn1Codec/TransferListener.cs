/*
 * Adapts IEventSink3 callbacks to overridable virtual methods: each explicit interface member
 * passes its arguments, unchanged and in the same order, to one virtual method with a different
 * name. Every virtual method has an empty body, so a subclass overrides only the events it cares
 * about and the rest are ignored. The class holds no state.
 */
using System;
using MelmeTro;
namespace Asn1Codec
{
public abstract class TransferListener : IEventSink3
{
		/// <summary>
		/// Pairings go by position, not by name: OnError goes to OnWarning, OnSSLStatus to OnText
		/// and OnStartTransfer to OnCount.
		/// </summary>
		void IEventSink3.OnConnectionStatus(string eventType, int reqID, string marker) { this.OnHeader(eventType, reqID, marker); }
		void IEventSink3.OnEndTransfer(int id) { this.OnLineNumber(id); }
		void IEventSink3.OnError(int reqID, string cookies) { this.OnWarning(reqID, cookies); }
		void IEventSink3.OnFileInfo(string eventType, long timeout, long percentDone, bool wasCanceled) { this.OnRange(eventType, timeout, percentDone, wasCanceled); }
		void IEventSink3.OnEntry(long reqID, string dataField, string strParam, string strParam1, string strParam2, string strParam3, long retAmt, long loc, string strRetData) { this.OnRecord(reqID, dataField, strParam, strParam1, strParam2, strParam3, retAmt, loc, strRetData); }
		void IEventSink3.OnNotice(long recCount, string resultXmlRow) { this.OnOffset(recCount, resultXmlRow); }
		void IEventSink3.OnParameter(string eventType, string message) { this.OnPair(eventType, message); }
		void IEventSink3.OnPITrail(int reqID, string strRetData) { this.OnCode(reqID, strRetData); }
		/// <summary>
		/// cancel is an array, so an override can set its elements and the caller that passed that
		/// array sees the change.
		/// </summary>
		void IEventSink3.OnSSLServerAuthentication(byte[] emailBody, string emailSubject, string emailFrom, string emailTo, bool[] cancel) { this.OnData(emailBody, emailSubject, emailFrom, emailTo, cancel); }
		void IEventSink3.OnSSLStatus(string errorText) { this.OnText(errorText); }
		void IEventSink3.OnStartTransfer(int emailID) { this.OnCount(emailID); }
		void IEventSink3.OnTransfer(int reqID, long percentDone, int lastByteReceived, byte[] content, bool wasCanceled) { this.OnBlock(reqID, percentDone, lastByteReceived, content, wasCanceled); }
#region Methods
/// <summary>
/// Receives OnConnectionStatus; the default does nothing.
/// </summary>
public virtual void OnHeader(string eventType, Int32 reqID, string marker)
{
}

public virtual void OnLineNumber(Int32 id)
{
}

/// <summary>
/// Receives IEventSink3.OnError.
/// </summary>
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

public virtual void OnData(byte[] emailBody, string emailSubject, string emailFrom, string emailTo, Boolean[] cancel)
{
}

public virtual void OnText(string errorText)
{
}

public virtual void OnCount(Int32 emailID)
{
}

/// <summary>
/// Receives OnTransfer, with content and wasCanceled passed through as given.
/// </summary>
public virtual void OnBlock(Int32 reqID, Int64 percentDone, Int32 lastByteReceived, byte[] content, Boolean wasCanceled)
{
}
#endregion //Methods
}
}
