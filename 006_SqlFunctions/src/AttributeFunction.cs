/*
 * Format returns the single non-null value it receives and raises a localized evaluation error
 * otherwise, while Info returns its descriptor markup.
 */
using System;

namespace SqlFunctions
{

internal sealed class AttributeFunction : RssFormatterBase
{
    public String Format(String[] values, String[] args)
    {
        // Two or more values are rejected first; an empty array or a null first value falls
        // through to the not-exists error below.
        if (values.Length > 1) {
            throw LocalizedMessages.CreateError("mirorel:evaluation", "An array was accessed as a value. Use name# to get the count, or name#1 to reference a value.", new object[0]);
        }
        String returnValue;
        if (values.Length > 0 && values[0] != (String)null) {
            returnValue = values[0];
            return returnValue;
        }
        throw LocalizedMessages.CreateError("mirorel:evaluation", "The value of the attribute could not be accessed: The attribute does not exist.", new object[0]);
    }

    public String Info()
    {
        String returnValue = "<mirorel:info title='[item.attr]' descr='Gets the value of the attribute specified.'/>";
        return returnValue;
    }

    public AttributeFunction()
    {
    }
}
}
