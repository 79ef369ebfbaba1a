namespace SqlFunctions
{
    /// <summary>
    /// The web host's context of the request being served (none outside a web host).
    /// </summary>
    internal interface CacheManager
    {
        /// <summary>The request.</summary>
        HostEntry E();
        /// <summary>The response.</summary>
        HostResponse H();
    }

    /// <summary>
    /// The response of the request being served.
    /// </summary>
    internal interface HostResponse
    {
        /// <summary>Sets a response header.</summary>
        void p(string name, string value);
    }
}
