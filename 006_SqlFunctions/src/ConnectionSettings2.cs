/*
 * Groups connection, paging and retry settings as public mutable fields with no logic; strings
 * start null, UseSsl false, MaxRows, PageSize and PageNumber -1, Retries 0 and TimeoutSeconds 60.
 */
using System;

namespace SqlFunctions
{

internal sealed class ConnectionSettings2
{
    public int MaxRows = -1;

    public String Server = (String)null;

    public String Database = (String)null;

    public String User = (String)null;

    public String Password = (String)null;

    public String Driver = (String)null;

    public String Charset = (String)null;

    public int TimeoutSeconds = 60;

    public String Path = (String)null;

    public int Retries = 0;

    public String Label = (String)null;

    public String Target = (String)null;

    public int PageSize = -1;

    public int PageNumber = -1;

    public bool UseSsl = false;

    public ConnectionSettings2()
    {
    }
}
}
