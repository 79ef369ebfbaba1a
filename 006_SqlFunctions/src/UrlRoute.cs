/*
 * Holds a route's name, alias, base address and relative path, joins the base address and relative
 * path into one address, and tests a string against the alias, the path and that address.
 */
namespace SqlFunctions
{
    using System;

    internal sealed class UrlRoute
    {
        public string RelativePath;
        public string Name;
        public string Alias;
        public string BaseAddress;

        public UrlRoute()
        {
            this.RelativePath = "";
            this.Name = "";
            this.BaseAddress = "";
            this.Alias = "";
        }

        public UrlRoute(string c)
        {
            this.RelativePath = c;
            this.Name = "";
            this.BaseAddress = "";
            this.Alias = c;
        }

        /// <summary>
        /// Parameter order differs from field order: c is the name, e the relative path, g the base
        /// address and h the alias.
        /// </summary>
        public UrlRoute(string c, string e, string g, string h)
        {
            this.RelativePath = e;
            this.Name = c;
            this.BaseAddress = g;
            this.Alias = h;
        }

        public string BuildFullPath()
        {
            string c = this.RelativePath;
            string e;
            // Adds a slash only for a non-empty base without a trailing one: base "a" with path
            // "b" gives "a/b", base "a/" gives "a/b", and an empty base gives "b".
            bool g = (this.BaseAddress.Length <= 0) || this.BaseAddress.EndsWith("/");
            if (!g)
            {
                c = "/" + c;
            }
            c = this.BaseAddress + c;
            e = c;
            return e;
        }

        public bool Matches(string c)
        {
            // Stops at the first StringUtil.n call that returns true; the last call takes the
            // input first.
            return ((StringUtil.n(this.Alias, c) || StringUtil.n(this.RelativePath, c)) || StringUtil.n(c, this.BuildFullPath()));
        }
    }
}
