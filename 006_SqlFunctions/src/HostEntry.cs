namespace SqlFunctions
{
    /// <summary>
    /// The HTTP request being served, as the web host gives it: body, headers, query string, form,
    /// server variables and the host's paths.
    /// </summary>
    internal interface HostEntry
    {
        /// <summary>The request body.</summary>
        string V();
        /// <summary>A value by name from the query string, form, cookies or server variables.</summary>
        string S(string name);
        /// <summary>A header value.</summary>
        string n(string name);
        /// <summary>The header names.</summary>
        string[] o();
        /// <summary>A host or application detail by name.</summary>
        string i(string name);
        /// <summary>A query string value.</summary>
        string b(string name);
        /// <summary>The query string names.</summary>
        string[] q();
        /// <summary>The form field names.</summary>
        string[] e();
        /// <summary>The values of a form field.</summary>
        string[] L(string name);
        /// <summary>A server variable.</summary>
        string Q(string name);
        /// <summary>The server variable names.</summary>
        string[] d();
        /// <summary>Whether the request's user is authenticated.</summary>
        bool w();
        /// <summary>The application's virtual path.</summary>
        string M();
        /// <summary>The URL of the request.</summary>
        string B();
        /// <summary>The physical path of a virtual path.</summary>
        string v(string path);
        /// <summary>Transfers the request to another path.</summary>
        void c(string path);
    }
}
