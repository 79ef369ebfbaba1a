/*
 * Sends log lines to the request context's output settings, tagged with the response Id;
 * LogException and LogMessage both log at level "error", and LogException passes only the
 * exception message.
 */
using System;

namespace SqlFunctions
{

internal sealed class ErrorLogger2 : ILogger2
{
    private RequestContext context;

    public ErrorLogger2(RequestContext context)
    {
        this.context = context;
    }

    public void LogException(System.Exception e)
    {
        Log("error", e.Message);
    }

    public void LogMessage(String message)
    {
        Log("error", message);
    }

    public void Log(String level, String message)
    {
        // A null response Id is passed on as an empty string.
        context.outputSettings.Log(context.response.Id == null ? "" : context.response.Id, level, message);
    }
}
}
