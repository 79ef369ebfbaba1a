/*
 * Copies request parameters into the context's "_input" item. The item is first called with
 * RW("*"). Each non-null parameter name is then written with its first value, and any further
 * values are written under a key built from the name and "#".
 */
namespace kwo170n
{
    internal sealed class nEB : uj
    {
        public IFeedElement lh(nnH context, nki request)
        {
            IFeedElement input = (IFeedElement)context.yk("_input");
            input.RW("*");
            string[] names = (string[])(object)request.Rz();
            for (int index = 0; index < names.Length; index++)
            {
                string name = names[index];
                if (name != null)
                {
                    string[] values = (string[])request.RM(name);
                    if (values.Length == 0)
                    {
                        // A name that has no values still appears in the input, with an empty
                        // string as its value.
                        input.xn(name, "");
                    }
                    else
                    {
                        for (int valueIndex = 0; valueIndex < values.Length; valueIndex++)
                        {
                            if (valueIndex == 0)
                            {
                                input.xn(name, values[valueIndex]);
                            }
                            else
                            {
                                input.xn(TwoPartConcatProxy.B<string, string>(name, "#", 'Σ', 947), values[valueIndex]);
                            }
                        }
                    }
                }
            }
            return input;
        }

        public nEB()
        {
        }
    }
}
