using System;

namespace SqlFunctions
{

/// <summary>
/// A mutable text box that starts empty, never null.
/// </summary>
internal sealed class TextHolder2
{
    internal String Text = "";

    /**
     * <p>Default constructor for this class.</p>
     */
    public TextHolder2()
    {
    }
}
}
