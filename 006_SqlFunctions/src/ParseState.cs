/*
 * Mutable parse position and element data with no logic; Index starts at -1, strings at null and
 * both flags false.
 */
using System;

namespace SqlFunctions
{

internal sealed class ParseState
{
    internal int Index = -1;

    internal String ElementName = (String)null;

    internal String ElementValue = (String)null;

    internal bool HasChildren = false;

    internal String ParentName = (String)null;

    internal String Key = (String)null;

    internal bool IsNested = false;

    internal bool IsComplete = false;

    public ParseState()
    {
    }
}
}
