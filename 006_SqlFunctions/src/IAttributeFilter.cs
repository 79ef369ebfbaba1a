using System;

namespace SqlFunctions
{
    /// <summary>
    /// Changes the attributes the property grid shows for a property (PasswordAttributeFilter
    /// masks or shows passwords).
    /// </summary>
    internal interface IAttributeFilter
    {
        Attribute ApplyPasswordFilter(Attribute attribute);
    }
}
