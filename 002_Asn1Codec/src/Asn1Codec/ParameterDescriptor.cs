/*
 * Holds the metadata for one named parameter: its name, size, value type and required flag, plus
 * an optional alias and description. Every non-empty constructor ends in the four-argument one,
 * which defaults the type to string and the required flag to false. The With methods change this
 * same instance and return it, so several settings can be chained in one expression.
 */
using System;

namespace Asn1Codec
{
    internal sealed class ParameterDescriptor
    {
        internal ParameterDescriptor()
        {
        }

        internal ParameterDescriptor(string c, int d) : this(c, d, typeof(string), false)
        {
        }

        internal ParameterDescriptor(string c, int d, Type e) : this(c, d, e, false)
        {
        }

        internal ParameterDescriptor(string c, int d, bool e) : this(c, d, typeof(string), e)
        {
        }

        internal ParameterDescriptor(string c, int d, Type e, bool f)
        {
            this.Name = c;
            this.Size = d;
            this.DataType = e;
            this.IsRequired = f;
        }

        /// <summary>
        /// Changes this instance rather than a copy, so every holder of the reference sees the new
        /// type.
        /// </summary>
        internal ParameterDescriptor WithType(Type c)
        {
            this.DataType = c;
            return this;
        }

        internal ParameterDescriptor WithAlias(string c)
        {
            this.Alias = c;
            return this;
        }

        internal ParameterDescriptor WithDescription(string c)
        {
            this.Description = c;
            return this;
        }

        internal string Name;

        internal int Size;

        internal Type DataType;

        internal string Alias;

        internal string Description;

        internal bool IsRequired;
    }
}
